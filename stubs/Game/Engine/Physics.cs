// Stand-in for the engine's physics (UnityEngine): colliders (boxes, spheres, capsules taken as boxes), queries
// against the live colliders of the scene by layer mask, and rigidbodies moved by gravity and forces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { Ignore, Collide }

    public partial struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public partial struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    // World shape: a sphere (radius > 0) or an oriented box (centre, rotation, half size).
    public abstract partial class Collider : Behaviour
    {
        internal abstract void Shape(out Vector3 c, out Quaternion r, out Vector3 h, out float radius);

        public Vector3 ClosestPoint(Vector3 p)
        {
            Shape(out var c, out var r, out var h, out float rad);
            if (rad > 0f) return (p - c).magnitude <= rad ? p : c + (p - c).normalized * rad;
            return c + r * Physics.Clamp(Quaternion.Inverse(r) * (p - c), h);
        }

        internal void Box(Vector3 center, Vector3 s, out Vector3 c, out Quaternion r, out Vector3 h, out float rad)
        {
            Vector3 l = Vector3.Scale(s, transform.lossyScale) * 0.5f;
            c = transform.TransformPoint(center);
            r = transform.rotation;
            h = new Vector3(Math.Abs(l.x), Math.Abs(l.y), Math.Abs(l.z));
            rad = 0f;
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override void Shape(out Vector3 c, out Quaternion r, out Vector3 h, out float rad) => Box(Vector3.zero, size, out c, out r, out h, out rad);
    }

    public partial class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override void Shape(out Vector3 c, out Quaternion r, out Vector3 h, out float rad)
        {
            Box(Vector3.zero, Vector3.one, out c, out r, out h, out rad);
            rad = radius * 2f * Math.Max(h.x, Math.Max(h.y, h.z));
        }
    }

    // An upright capsule, taken as the box around it.
    public partial class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        internal override void Shape(out Vector3 c, out Quaternion r, out Vector3 h, out float rad) =>
            Box(center, new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f), out c, out r, out h, out rad);
    }

    // Unless kinematic, moved each physics step by gravity and its velocity.
    public partial class Rigidbody : Component
    {
        static Rigidbody() { StandIn.Engine.physicsStep += Simulate; }

        /// <summary>
        /// freezeRotation has no effect in this stub, since Simulate never rotates a body.
        /// </summary>
        public bool useGravity = true, isKinematic, freezeRotation;
        public Vector3 velocity { get; set; }

        private static void Simulate(float dt)
        {
            foreach (var rb in StandIn.Engine.LiveObjects().OfType<Rigidbody>().ToList())
            {
                if (!rb || rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += Physics.gravity * dt;
                // Position is advanced with no drag and no collision response, so bodies pass
                // through colliders, unlike in Unity's physics.
                rb.transform.position += rb.velocity * dt;
            }
        }
    }

    public partial class CharacterJoint : Component
    {
        public Rigidbody connectedBody;
    }

    // Queries on live enabled colliders by layer mask; no collider is a trigger.
    public static partial class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        internal static Vector3 Clamp(Vector3 l, Vector3 h) => new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));

        internal static Bounds BoxBounds(Vector3 c, Quaternion r, Vector3 h)
        {
            Vector3 a = r * new Vector3(h.x, 0f, 0f), b = r * new Vector3(0f, h.y, 0f), d = r * new Vector3(0f, 0f, h.z);
            return new Bounds(c, 2f * new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(d.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(d.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(d.z)));
        }

        private static IEnumerable<Collider> Colliders(int mask) => StandIn.Engine.LiveObjects().OfType<Collider>().Where(c => c.enabled
            && (mask & (1 << c.gameObject.layer)) != 0);

        // A ray starting inside a collider does not hit it, as in the engine.
        public static bool Raycast(Vector3 o, Vector3 direction, out RaycastHit hit, float maxDistance, int mask)
        {
            Vector3 dir = direction.normalized;
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (var col in Colliders(mask))
            {
                col.Shape(out var c, out var r, out var h, out float rad);
                float t = -1f;
                Vector3 n = Vector3.zero;
                if (rad > 0f)
                {
                    float b = Vector3.Dot(o - c, dir), cc = (o - c).sqrMagnitude - rad * rad;
                    if (cc > 0f && b * b >= cc)
                    {
                        t = -b - Mathf.Sqrt(b * b - cc);
                        n = (o + dir * t - c).normalized;
                    }
                }
                else
                {
                    Vector3 lo = Quaternion.Inverse(r) * (o - c), ld = Quaternion.Inverse(r) * dir;
                    float near = float.NegativeInfinity, far = float.PositiveInfinity;
                    int axis = -1;
                    for (int i = 0; i < 3; i++)
                    {
                        if (Math.Abs(ld[i]) < 1e-8f)
                        {
                            if (Math.Abs(lo[i]) > h[i]) far = -1f;
                            continue;
                        }
                        float t1 = (-Math.Sign(ld[i]) * h[i] - lo[i]) / ld[i], t2 = (Math.Sign(ld[i]) * h[i] - lo[i]) / ld[i];
                        if (t1 > near)
                        {
                            near = t1;
                            axis = i;
                        }
                        far = Math.Min(far, t2);
                    }
                    if (axis >= 0 && near <= far && near >= 0f)
                    {
                        t = near;
                        n[axis] = -Math.Sign(ld[axis]);
                        n = r * n;
                    }
                }
                if (t >= 0f && t <= maxDistance && t < hit.distance) hit = new RaycastHit { distance = t, normal = n, point = o + dir * t, collider = col };
            }
            return hit.collider;
        }

        /// <summary>
        /// The q argument is ignored here and in the overlap queries, while Unity uses it to
        /// include or skip trigger colliders.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask, QueryTriggerInteraction q) => Linecast(start, end, out _, layerMask, q);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask, QueryTriggerInteraction q) =>
            Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction q) =>
            Colliders(layerMask).Where(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction q) =>
            Colliders(layerMask).Where(col =>
            {
                col.Shape(out var c, out var r, out var h, out float rad);
                Vector3 l = Quaternion.Inverse(orientation) * (c - center);
                return rad > 0f ? (Clamp(l, halfExtents) - l).sqrMagnitude <= rad * rad : BoxesOverlap(center, orientation, halfExtents, c, r, h);
            }).ToArray();

        // Separating-axis test.
        private static bool BoxesOverlap(Vector3 ca, Quaternion ra, Vector3 ha, Vector3 cb, Quaternion rb, Vector3 hb)
        {
            Vector3[] a = { ra * Vector3.right, ra * Vector3.up, ra * Vector3.forward }, b = { rb * Vector3.right, rb * Vector3.up, rb * Vector3.forward };
            float Extent(Vector3[] u, Vector3 h, Vector3 ax) => Math.Abs(Vector3.Dot(u[0], ax)) * h.x + Math.Abs(Vector3.Dot(u[1], ax)) * h.y + Math.Abs(Vector3.Dot(u[2], ax)) * h.z;
            return a.Concat(b).Concat(a.SelectMany(x => b.Select(y => Vector3.Cross(x, y)))).Where(ax => ax.sqrMagnitude > 1e-8f)
                .All(ax => Math.Abs(Vector3.Dot(cb - ca, ax)) <= Extent(a, ha, ax) + Extent(b, hb, ax));
        }
    }
}
