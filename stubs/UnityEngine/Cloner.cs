// Plain stand-in for the Unity engine: Object.Instantiate. A GameObject tree is deep-copied; each
// component's serialized fields are copied, references that point inside the copied tree are
// re-pointed at the copies, other references are shared. The copy is named "X(Clone)".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component comp)
            {
                GameObject copy = CloneTree(comp.gameObject, out Dictionary<object, object> map);
                return (Object)map[comp];
            }
            if (original is GameObject go) return CloneTree(go, out _);
            if (original is Material m) return new Material(m);
            if (original is Mesh mesh) return mesh.Copy();
            // Any other kind of Object throws here, a ScriptableObject among them, whereas Unity's
            // Instantiate copies those too.
            throw new NotSupportedException("Instantiate of " + original.GetType().Name);
        }

        static GameObject CloneTree(GameObject original, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> made = new List<GameObject>();
            GameObject root = Shell(original, null, map, made);
            root.name = original.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component src) CopyFields(src, pair.Value, src.GetType(), map);
            }
            foreach (GameObject go in made)
            {
                if (go != root) go.activeSelfFlag = ((GameObject)Find(map, go)).activeSelfFlag;
            }
            root.SetActive(original.activeSelf);
            return root;
        }

        static object Find(Dictionary<object, object> map, object copy)
        {
            foreach (KeyValuePair<object, object> pair in map) if (ReferenceEquals(pair.Value, copy)) return pair.Key;
            return null;
        }

        /// <summary>Makes the object and its components, inactive so that no Awake runs before the fields are in.</summary>
        static GameObject Shell(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> made)
        {
            Type[] kind = src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
            GameObject go = new GameObject(src.name, kind);
            go.activeSelfFlag = false;
            go.tag = src.tag;
            go.layer = src.layer;
            made.Add(go);
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            // Apart from the local position, rotation and scale, only sizeDelta is carried over to
            // a RectTransform copy, whereas Unity copies every RectTransform setting, anchors and
            // pivot included.
            if (src.transform is RectTransform rt) ((RectTransform)go.transform).sizeDelta = rt.sizeDelta;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                if (!child.destroyed) Shell(child.owner, go.transform, map, made);
            }
            return go;
        }

        static bool Serialized(FieldInfo f, bool engineType)
        {
            if (f.IsNotSerialized || f.IsLiteral || f.IsInitOnly) return false;
            if (engineType) return true;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform)) continue;
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (Serialized(f, engineType)) f.SetValue(dst, Map(f.GetValue(src), map, 0));
                }
            }
        }

        static object Map(object value, Dictionary<object, object> map, int depth)
        {
            // A null field stays null here, while Unity's serializer gives a null field of a
            // [Serializable] class type a new default instance.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (value is Delegate d)
            {
                if (d.Target is Object target && map.TryGetValue(target, out object newTarget) && d.GetInvocationList().Length == 1)
                    return Delegate.CreateDelegate(d.GetType(), newTarget, d.Method);
                return d;
            }
            if (depth > 8) return value;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            Type type = value.GetType();
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(Map(item, map, depth + 1));
                return copy;
            }
            if (!type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(type, true);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    bool engineType = t.Assembly == typeof(Object).Assembly;
                    foreach (FieldInfo f in t.GetFields(Fields))
                    {
                        if (Serialized(f, engineType)) f.SetValue(copy, Map(f.GetValue(value), map, depth + 1));
                    }
                }
                return copy;
            }
            // Structs land here and are copied as they are, so Object references inside a struct
            // keep pointing at the original tree, whereas Unity re-points them at the copies as it
            // does for classes.
            return value;
        }
    }
}
