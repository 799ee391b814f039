// Stand-in for the Unity engine's physics (not Unity, and no physics engine): bodies move by their
// forces and drag, boxes that start to overlap send their messages, and rays find the nearest box.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionY = 4, FreezeRotationX = 16, FreezeRotationZ = 64 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public float mass = 1f, drag;
        Vector3 pushed;

        /// <summary>Changes the velocity at the next physics step, as in Unity.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
            => pushed += force * (mode == ForceMode.Force ? Time.deltaTime : 1f) / mass;

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);

        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeForce(new Vector3(x, y, z), mode);

        public void AddRelativeTorque(float x, float y, float z)
        {
            // This stub scales torque by mass alone and ignores the FreezeRotation constraints,
            // unlike Unity, which divides by the inertia tensor and holds frozen axes.
            if (!isKinematic) angularVelocity += transform.rotation * new Vector3(x, y, z) * Time.deltaTime / mass;
        }

        internal void Step()
        {
            Vector3 push = pushed;
            pushed = Vector3.zero;
            // No gravity is added here, and angularVelocity never turns the body, unlike Unity,
            // where a body falls under gravity by default and spins by its angular velocity.
            if (isKinematic) return;
            velocity = (velocity + push) * Math.Max(0f, 1f - drag * Time.deltaTime);
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            transform.position += velocity * Time.deltaTime;
        }
    }

    /// <summary>A box of the given size around its object.</summary>
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;

        /// <summary>
        /// The box keeps its size and axes whatever the object's rotation or scale, unlike Unity,
        /// whose bounds enclose the rotated and scaled shape.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, size);
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 min => center - size / 2;
        public Vector3 max => center + size / 2;

        internal bool Holds(Vector3 point)
        {
            Bounds box = this;
            return Enumerable.Range(0, 3).All(a => box.min[a] <= point[a] && point[a] <= box.max[a]);
        }

        internal bool Overlaps(Bounds other)
        {
            Bounds box = this;
            return Enumerable.Range(0, 3).All(a => box.min[a] < other.max[a] && other.min[a] < box.max[a]);
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        public Collision(GameObject other) { gameObject = other; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        /// <summary>The nearest box the ray reaches, triggers included, leaving out any that holds the origin.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                Bounds box = collider.bounds;
                if (box.Holds(origin)) continue;
                float near = 0, far = nearest;
                for (int a = 0; a < 3 && near <= far; a++)
                {
                    if (Math.Abs(direction[a]) < 1e-6f)
                    {
                        if (origin[a] < box.min[a] || origin[a] > box.max[a]) far = -1;
                        continue;
                    }
                    float t1 = (box.min[a] - origin[a]) / direction[a], t2 = (box.max[a] - origin[a]) / direction[a];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far)
                {
                    nearest = near;
                    hitInfo.collider = collider;
                }
            }
            return !(hitInfo.collider is null);
        }

        /// <summary>Moves the bodies, then tells both sides of each pair of boxes that starts to overlap.</summary>
        internal static void Step()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step();
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            List<(Collider, Collider)> touching = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.GetComponent<Rigidbody>() is null && b.GetComponent<Rigidbody>() is null) || !a.bounds.Overlaps(b.bounds)) continue;
                    touching.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    // Only the enter message is sent: no stay or exit messages follow, and
                    // overlapping boxes are never pushed apart, unlike Unity.
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.Send(a.gameObject, "OnTriggerEnter", b);
                        Engine.Send(b.gameObject, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Engine.Send(a.gameObject, "OnCollisionEnter", new Collision(b.gameObject));
                        Engine.Send(b.gameObject, "OnCollisionEnter", new Collision(a.gameObject));
                    }
                }
            }
            contacts.Clear();
            contacts.UnionWith(touching);
        }
    }
}
