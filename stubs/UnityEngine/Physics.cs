// Plain stand-in for the Unity engine: physics. A Rigidbody moves its transform by its velocity
// after each FixedUpdate, honouring the position constraints; then each moving body's box collider
// meets every other enabled box collider on the ground plane: a contact pushes the moving body out
// and sends OnCollisionEnter/Stay/Exit to both objects, a trigger OnTriggerEnter/Exit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public bool isKinematic { get; set; }

        // Colliders this close count as touching, so a body resting against another keeps its contact.
        const float ContactOffset = 0.01f;
        // The pairs in contact after the last step, each with the moving body's collider first.
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        internal static void StepAll(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            List<BoxCollider> colliders = new List<BoxCollider>();
            foreach (GameObject go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                bodies.AddRange(go.GetComponents<Rigidbody>());
                colliders.AddRange(Array.FindAll(go.GetComponents<BoxCollider>(), c => c.enabled));
            }
            foreach (Rigidbody b in bodies)
            {
                if (b.isKinematic) continue;
                Vector3 move = b.velocity * dt;
                if ((b.constraints & RigidbodyConstraints.FreezePositionX) != 0) move.x = 0;
                if ((b.constraints & RigidbodyConstraints.FreezePositionY) != 0) move.y = 0;
                if ((b.constraints & RigidbodyConstraints.FreezePositionZ) != 0) move.z = 0;
                b.transform.position += move;
            }
            HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
            foreach (Rigidbody b in bodies)
            {
                if (b.isKinematic) continue;
                foreach (BoxCollider c in Array.FindAll(b.GetComponents<BoxCollider>(), x => x.enabled))
                {
                    foreach (BoxCollider o in colliders)
                    {
                        if (o.gameObject != b.gameObject && !now.Contains((o, c)) && Meet(c, o, out Vector3 normal, out float depth, out Vector3 point))
                        {
                            now.Add((c, o));
                            Contact(b, c, o, normal, depth, point, !touching.Contains((c, o)) && !touching.Contains((o, c)));
                        }
                    }
                }
            }
            foreach ((BoxCollider c, BoxCollider o) in touching)
            {
                if (c == null || o == null || now.Contains((c, o)) || now.Contains((o, c))) continue;
                if (c.isTrigger || o.isTrigger)
                {
                    c.SendMessage("OnTriggerExit", o, SendMessageOptions.DontRequireReceiver);
                    o.SendMessage("OnTriggerExit", c, SendMessageOptions.DontRequireReceiver);
                    continue;
                }
                c.SendMessage("OnCollisionExit", new Collision(o.gameObject, new ContactPoint[0], Vector3.zero), SendMessageOptions.DontRequireReceiver);
                o.SendMessage("OnCollisionExit", new Collision(c.gameObject, new ContactPoint[0], Vector3.zero), SendMessageOptions.DontRequireReceiver);
            }
            touching = now;
        }

        /// <summary>A trigger is told once; a collision pushes the moving bodies apart (halves when both move) and tells both.</summary>
        static void Contact(Rigidbody b, BoxCollider c, BoxCollider o, Vector3 normal, float depth, Vector3 point, bool entered)
        {
            if (c.isTrigger || o.isTrigger)
            {
                if (!entered) return;
                c.SendMessage("OnTriggerEnter", o, SendMessageOptions.DontRequireReceiver);
                o.SendMessage("OnTriggerEnter", c, SendMessageOptions.DontRequireReceiver);
                return;
            }
            Rigidbody other = o.GetComponent<Rigidbody>();
            bool bothMove = other != null && !other.isKinematic;
            Vector3 relative = (bothMove ? other.velocity : Vector3.zero) - b.velocity;
            if (depth > 0)
            {
                b.transform.position += normal * (bothMove ? depth / 2 : depth);
                if (bothMove) other.transform.position -= normal * depth / 2;
            }
            string message = entered ? "OnCollisionEnter" : "OnCollisionStay";
            c.SendMessage(message, new Collision(o.gameObject, new[] { new ContactPoint(point, normal) }, relative), SendMessageOptions.DontRequireReceiver);
            o.SendMessage(message, new Collision(c.gameObject, new[] { new ContactPoint(point, -normal) }, -relative), SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Two boxes on the ground plane, by separating axes: the axis of least overlap gives the normal
        /// (from o toward c) and the depth; the contact point is the corner deepest in the other box.
        /// </summary>
        static bool Meet(BoxCollider c, BoxCollider o, out Vector3 normal, out float depth, out Vector3 point)
        {
            normal = point = Vector3.zero;
            depth = 0;
            Vector3 apart = c.transform.position - o.transform.position;
            if (new Vector2(apart.x, apart.z).magnitude > c.Reach() + o.Reach() + ContactOffset) return false;
            Vector3[] cc = c.Corners(), oc = o.Corners();
            Vector3[] axes = { c.transform.right, c.transform.forward, o.transform.right, o.transform.forward };
            depth = float.MaxValue;
            int best = 0;
            for (int i = 0; i < axes.Length; i++)
            {
                Vector3 axis = new Vector3(axes[i].x, 0, axes[i].z).normalized;
                float overlap = Math.Min(Extent(cc, axis, 1) + Extent(oc, axis, -1), Extent(oc, axis, 1) + Extent(cc, axis, -1));
                if (overlap < -ContactOffset) return false;
                if (overlap < depth) { depth = overlap; normal = axis; best = i; }
            }
            if (Vector3.Dot(apart, normal) < 0) normal = -normal;
            Vector3[] corners = best < 2 ? oc : cc;
            float side = best < 2 ? 1 : -1, deepest = Extent(corners, normal, side);
            foreach (Vector3 p in corners)
            {
                if (Vector3.Dot(p, normal) * side >= deepest - 1e-4f) point = p;
            }
            return true;
        }

        /// <summary>The farthest projection of the corners along the axis (sign 1), or minus the nearest (sign -1).</summary>
        static float Extent(Vector3[] corners, Vector3 axis, float sign)
        {
            float most = float.MinValue;
            foreach (Vector3 p in corners) most = Math.Max(most, Vector3.Dot(p, axis) * sign);
            return most;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>Half the box's diagonal on the ground plane: nothing farther from its centre touches it.</summary>
        internal float Reach()
        {
            Vector3 half = Half();
            return new Vector2(half.x, half.z).magnitude;
        }

        /// <summary>Half the box's extents, by its size and the object's scale.</summary>
        Vector3 Half()
        {
            return Vector3.Scale(size, transform.lossyScale) / 2;
        }

        /// <summary>The box's four corners on the ground plane, by its size and the object's scale.</summary>
        internal Vector3[] Corners()
        {
            Vector3 half = Half();
            Vector3 x = transform.right * half.x, z = transform.forward * half.z, p = transform.position;
            return new[] { p + x + z, p + x - z, p - x - z, p - x + z };
        }
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    /// <summary>A contact as the engine reports it, made by the host or a test.</summary>
    public class Collision
    {
        public Collision(GameObject other, ContactPoint[] contacts, Vector3 relativeVelocity)
        {
            gameObject = other; this.contacts = contacts; this.relativeVelocity = relativeVelocity;
        }
        public GameObject gameObject { get; }
        public Transform transform { get { return gameObject.transform; } }
        public ContactPoint[] contacts { get; }
        public Vector3 relativeVelocity { get; }
    }
}
