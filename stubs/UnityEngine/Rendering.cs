// Plain stand-in for the Unity engine: rendering draws nothing; renderers, materials, meshes,
// textures, sprites, cameras, gizmos and immediate-mode GUI keep the state the scripts read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // A name that matches no shader still gets a new shader here, made once and then kept
            // per name, unlike Unity, where Shader.Find returns null for an unknown name.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name; shader = source.shader; color = source.color; mainTexture = source.mainTexture;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mip-chain arguments are dropped in this stub, while in Unity the texture
        /// keeps its format and its mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Reads the image's width and height from PNG or JPEG bytes; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = BigEndian(data, 16); height = BigEndian(data, 20);
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        static int BigEndian(byte[] d, int at) { return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3]; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Cubemap : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot is ignored in this stub, unlike Unity, where the sprite keeps it.
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// These arrays are handed out as they are, so changing an element changes the mesh, unlike
        /// Unity, whose getters return copies.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Color[] colors { get; set; } = new Color[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0];
            colors = new Color[0]; uv = new Vector2[0]; triangles = new int[0];
        }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name, vertices = (Vector3[])vertices.Clone(), normals = (Vector3[])normals.Clone(), tangents = (Vector4[])tangents.Clone(),
                colors = (Color[])colors.Clone(), uv = (Vector2[])uv.Clone(), triangles = (int[])triangles.Clone()
            };
        }

        /// <summary>Concatenates the meshes, each vertex moved by its instance's matrix.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> v = new List<Vector3>();
            List<int> tri = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                int offset = v.Count;
                foreach (Vector3 p in ci.mesh.vertices) v.Add(ci.transform.MultiplyPoint3x4(p));
                foreach (int i in ci.mesh.triangles) tri.Add(i + offset);
            }
            // Only vertices and triangles are combined here, and normals, tangents, colours and
            // UVs end up empty, unlike Unity, which carries those attributes over as well.
            Clear();
            vertices = v.ToArray();
            triangles = tri.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh shared;
        [NonSerialized] bool ownMesh;

        public Mesh sharedMesh { get { return shared; } set { shared = value; ownMesh = false; } }

        /// <summary>The filter's own copy of the shared mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (shared != null && !ownMesh) { shared = shared.Copy(); ownMesh = true; }
                return shared;
            }
            set { shared = value; ownMesh = true; }
        }
    }

    public class Renderer : Component
    {
        Material shared;
        [NonSerialized] bool ownMaterial;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool useLightProbes { get; set; } = true;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; } = Rendering.ReflectionProbeUsage.BlendProbes;

        public Material sharedMaterial { get { return shared; } set { shared = value; ownMaterial = false; } }

        /// <summary>The renderer's own copy of sharedMaterial, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial) { shared = shared != null ? new Material(shared) : new Material((Shader)null); ownMaterial = true; }
                return shared;
            }
            set { shared = value; ownMaterial = true; }
        }

        /// <summary>The world bounds of the object's mesh.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                // Starting from the object's position keeps the pivot inside the box even when the
                // mesh lies away from it, unlike Unity, whose bounds cover only the mesh.
                Bounds b = new Bounds(transform.position, Vector3.zero);
                if (f != null && f.sharedMesh != null)
                {
                    foreach (Vector3 v in f.sharedMesh.vertices) b.Encapsulate(transform.TransformPoint(v));
                }
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.LiveObjects())
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled && go.activeInHierarchy && go.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }
    }

    public class Animator : Behaviour
    {
        public string playing { get; private set; }
        public void Play(string stateName) { playing = stateName; }
    }

    public static class Gizmos
    {
        /// <summary>What the last frame drew: kind, position, and the colour or icon name.</summary>
        public static readonly List<string> drawn = new List<string>();
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) { drawn.Add("Cube " + center + " " + size + " " + color); }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { drawn.Add("Icon " + center + " " + name); }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public static class GUI
    {
        /// <summary>The textures the last frame drew, with where.</summary>
        public static readonly List<KeyValuePair<Rect, Texture>> drawn = new List<KeyValuePair<Rect, Texture>>();

        /// <summary>True on the frame the host clicks a button of this label.</summary>
        public static bool Button(Rect position, GUIContent content) { return Host.TakeGUIClick(content.text); }

        public static void DrawTexture(Rect position, Texture image) { drawn.Add(new KeyValuePair<Rect, Texture>(position, image)); }
    }
}
