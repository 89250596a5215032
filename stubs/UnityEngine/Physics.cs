// Plain stand-in for the Unity engine: physics. A Rigidbody moves its transform by its velocity
// after each FixedUpdate, honouring the position constraints; there is no contact detection: a
// contact is delivered as the engine would, by SendMessage("OnCollisionEnter", collision).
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

        internal static void StepAll(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (GameObject go in Host.LiveObjects())
            {
                if (go.activeInHierarchy) bodies.AddRange(go.GetComponents<Rigidbody>());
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
