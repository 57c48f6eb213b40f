// Stand-in for the Unity engine's physics (colliders, Rigidbody, Physics.Raycast, trigger enter).
// Not Unity and no physics engine: every collider is an oriented box, rays skip the collider they
// start in, a trigger enters when two boxes begin to overlap, and a Rigidbody integrates its
// velocity and gravity. Bodies don't collide; the one contact kept is that a falling body comes to
// rest on the static collider it sank into during the step, so cars stand on the ground.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>The collider's box in its object's local space: centre and half size.</summary>
        internal abstract (Vector3 center, Vector3 extents) LocalBox { get; }

        internal Box WorldBox()
        {
            var (center, extents) = LocalBox;
            var s = transform.lossyScale;
            var r = transform.rotation;
            return new Box
            {
                center = transform.TransformPoint(center),
                axes = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward },
                extents = new[] { Math.Abs(extents.x * s.x), Math.Abs(extents.y * s.y), Math.Abs(extents.z * s.z) }
            };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override (Vector3, Vector3) LocalBox => (center, size / 2);
    }

    /// <summary>Upright, radius 0.5 and height 2, as on a Cylinder primitive.</summary>
    public class CapsuleCollider : Collider
    {
        internal override (Vector3, Vector3) LocalBox => (Vector3.zero, new Vector3(0.5f, 1, 0.5f));
    }

    /// <summary>The box is the bounds of its mesh, taken from the MeshFilter when it is added.</summary>
    public class MeshCollider : Collider
    {
        public bool convex;
        public Mesh sharedMesh;

        internal override (Vector3, Vector3) LocalBox
        {
            get
            {
                if (sharedMesh == null || sharedMesh.vertices.Length == 0) return (Vector3.zero, Vector3.zero);
                var v = sharedMesh.vertices;
                var min = new Vector3(v.Min(p => p.x), v.Min(p => p.y), v.Min(p => p.z));
                var max = new Vector3(v.Max(p => p.x), v.Max(p => p.y), v.Max(p => p.z));
                return ((min + max) / 2, (max - min) / 2);
            }
        }
    }

    internal struct Box
    {
        public Vector3 center;
        public Vector3[] axes;
        public float[] extents;

        public float Radius => (float)Math.Sqrt(extents.Sum(e => e * e));
        public float Bottom => center.y - Project(Vector3.up);
        public float Top => center.y + Project(Vector3.up);

        /// <summary>Separating axis test of two oriented boxes.</summary>
        public bool Overlaps(Box o)
        {
            if (Vector3.Distance(center, o.center) > Radius + o.Radius) return false;
            var tests = axes.Concat(o.axes).ToList();
            foreach (var a in axes)
                foreach (var b in o.axes)
                    tests.Add(Vector3.Cross(a, b));
            var d = o.center - center;
            foreach (var axis in tests.Where(t => t.magnitude > 1e-6f))
            {
                if (Math.Abs(Vector3.Dot(d, axis)) > Project(axis) + o.Project(axis)) return false;
            }
            return true;
        }

        private float Project(Vector3 axis)
        {
            float sum = 0;
            for (int i = 0; i < 3; i++) sum += extents[i] * Math.Abs(Vector3.Dot(axes[i], axis));
            return sum;
        }

        /// <summary>Distance along the ray to the box, or null; a ray that starts inside misses.</summary>
        public float? Ray(Vector3 origin, Vector3 direction, float maxDistance)
        {
            float tMin = 0, tMax = maxDistance;
            var d = origin - center;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                float o = Vector3.Dot(d, axes[i]), dir = Vector3.Dot(direction, axes[i]);
                inside &= Math.Abs(o) <= extents[i];
                if (Math.Abs(dir) < 1e-8f)
                {
                    if (Math.Abs(o) > extents[i]) return null;
                    continue;
                }
                float t1 = (-extents[i] - o) / dir, t2 = (extents[i] - o) / dir;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (!(tMin <= tMax)) return null;
            }
            return inside ? null : tMin;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        private Vector3 force;

        /// <summary>
        /// A force in the body's own space, turned into velocity at the next physics step. Like
        /// Unity, a force that is not a number is refused with an error.
        /// </summary>
        public void AddRelativeForce(Vector3 relativeForce)
        {
            if (float.IsNaN(relativeForce.x + relativeForce.y + relativeForce.z))
            {
                Debug.LogError($"Rigidbody.AddRelativeForce() : Input force is {relativeForce}");
                return;
            }
            force += transform.rotation * relativeForce;
        }

        internal void Integrate(float dt, List<(Collider collider, Box box, Rigidbody body)> world)
        {
            velocity += (force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
            force = Vector3.zero;
            transform.position += velocity * dt;
            if (velocity.y >= 0) return;

            float lift = -1;
            foreach (var own in gameObject.components.OfType<Collider>().Where(c => !c.isTrigger))
            {
                var box = own.WorldBox();
                foreach (var (_, otherBox, _) in world.Where(w => w.body == null && !w.collider.isTrigger && w.box.Overlaps(box)))
                {
                    float sink = otherBox.Top - box.Bottom;
                    if (sink >= 0 && sink <= -velocity.y * dt + 1e-4f) lift = Math.Max(lift, sink);
                }
            }
            if (lift >= 0)
            {
                transform.position += new Vector3(0, lift, 0);
                velocity.y = 0;
            }
        }
    }

    /// <summary>
    /// Queries see the boxes as they stood at the last physics step, as Unity does with
    /// autoSyncTransforms off.
    /// </summary>
    public static class Physics
    {
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static List<(Collider collider, Box box, Rigidbody body)> world;

        public static Vector3 gravity => new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            var dir = direction.normalized;
            foreach (var (collider, box, _) in world ??= Snapshot())
            {
                var distance = box.Ray(origin, dir, maxDistance);
                if (distance != null && collider && (hitInfo.collider == null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = collider, distance = distance.Value, point = origin + dir * distance.Value };
                }
            }
            return hitInfo.collider != null;
        }

        private static List<(Collider, Box, Rigidbody)> Snapshot() =>
            UnityEngine.Object.FindObjectsOfType<Collider>().Select(c => (c, c.WorldBox(), c.attachedRigidbody)).ToList();

        /// <summary>One fixed step: bodies move, then trigger pairs that began to overlap get OnTriggerEnter.</summary>
        internal static void Step(float dt)
        {
            world = Snapshot();
            foreach (var body in UnityEngine.Object.FindObjectsOfType<Rigidbody>()) body.Integrate(dt, world);
            world = Snapshot();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < world.Count; i++)
            {
                for (int j = i + 1; j < world.Count; j++)
                {
                    var (a, b) = (world[i], world[j]);
                    if (!(a.collider.isTrigger || b.collider.isTrigger) || (a.body == null && b.body == null) || a.body == b.body) continue;
                    if (a.box.Overlaps(b.box)) now.Add((a.collider, b.collider));
                }
            }
            var entered = now.Where(pair => !touching.Contains(pair)).ToList();
            touching.Clear();
            touching.UnionWith(now);
            foreach (var (a, b) in entered)
            {
                EngineHost.SendTrigger(a.gameObject, b);
                EngineHost.SendTrigger(b.gameObject, a);
            }
        }

        internal static void Reset()
        {
            touching.Clear();
            world = null;
        }
    }
}
