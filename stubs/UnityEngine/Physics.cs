// Stand-in for the Unity engine: colliders as boxes, spheres and capsules in world space, and the
// physics queries over them. No simulation: a Rigidbody only holds its values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        internal Collision(Collider c, Vector3 v) { collider = c; relativeVelocity = v; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }


    public abstract class Collider : Component
    {
        internal bool enabledValue = true;
        public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
        public bool isTrigger;
        public Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; }
        }
        /// <summary>The world-space box around the collider.</summary>
        public abstract Bounds bounds { get; }
        /// <summary>Where the ray enters the shape, grown by a radius (for sphere and capsule casts).</summary>
        internal abstract bool Cast(Ray ray, float inflate, out float distance, out Vector3 normal);
        public bool Raycast(Ray ray, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit();
            float d; Vector3 n;
            if (!Cast(ray, 0f, out d, out n) || d > distance) return false;
            hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d), normal = n };
            return true;
        }

        internal static bool CastSphere(Ray ray, Vector3 c, float r, out float d, out Vector3 n)
        {
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
            d = 0f; n = Vector3.zero;
            if (q <= 0f) { n = -ray.direction; return true; }
            float disc = b * b - q;
            if (b > 0f || disc < 0f) return false;
            d = -b - Mathf.Sqrt(disc);
            n = (ray.GetPoint(d) - c).normalized;
            return true;
        }
        internal static bool CastCapsule(Ray ray, Vector3 p0, Vector3 p1, float r, out float d, out Vector3 n)
        {
            // Sampled along the axis: the nearest of the spheres that make up the capsule.
            d = float.PositiveInfinity; n = Vector3.zero;
            int steps = Mathf.Max(2, Mathf.CeilToInt(Vector3.Distance(p0, p1) / Mathf.Max(r * 0.25f, 0.01f)));
            bool any = false;
            for (int i = 0; i <= steps; i++)
            {
                float sd; Vector3 sn;
                if (CastSphere(ray, Vector3.Lerp(p0, p1, i / (float)steps), r, out sd, out sn) && sd < d) { d = sd; n = sn; any = true; }
            }
            return any;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i >> 1 & 1) * 2 - 1, (i >> 2 & 1) * 2 - 1))));
                return b;
            }
        }
        internal override bool Cast(Ray ray, float inflate, out float distance, out Vector3 normal)
        {
            // In the box's own space, where it is axis-aligned.
            Vector3 s = transform.lossyScale;
            // Growing each half-size by the inflate radius makes a sharp-cornered box rather than
            // a rounded one, so sphere and capsule casts can hit near edges and corners a little
            // sooner than in Unity, which sweeps the true shape.
            Vector3 half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f + Vector3.one * inflate;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 localCenter = Vector3.Scale(center, s);
            Ray local = new Ray(inv * (ray.origin - transform.position) - localCenter, inv * ray.direction);
            Bounds box = new Bounds(Vector3.zero, half * 2f);
            normal = Vector3.zero;
            if (!box.IntersectRay(local, out distance)) return false;
            Vector3 p = local.GetPoint(distance);
            int axis = 0; float best = -1f;
            for (int i = 0; i < 3; i++) { float f = Mathf.Abs(p[i]) / Mathf.Max(half[i], 1E-06f); if (f > best) { best = f; axis = i; } }
            Vector3 ln = Vector3.zero; ln[axis] = Mathf.Sign(p[axis]);
            normal = distance == 0f ? -ray.direction : transform.rotation * ln;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * (WorldRadius * 2f)); } }
        internal override bool Cast(Ray ray, float inflate, out float distance, out Vector3 normal)
        {
            return CastSphere(ray, transform.TransformPoint(center), WorldRadius + inflate, out distance, out normal);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal virtual void Ends(out Vector3 p0, out Vector3 p1, out float r)
        {
            Vector3 s = transform.lossyScale;
            Vector3 axis = Vector3.zero; axis[direction] = 1f;
            r = radius * Mathf.Max(Mathf.Abs(s[(direction + 1) % 3]), Mathf.Abs(s[(direction + 2) % 3]));
            float half = Mathf.Max(height * Mathf.Abs(s[direction]) * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(center), a = transform.rotation * axis;
            p0 = c - a * half; p1 = c + a * half;
        }
        public override Bounds bounds
        {
            get
            {
                Vector3 p0, p1; float r; Ends(out p0, out p1, out r);
                Bounds b = new Bounds(p0, Vector3.one * r * 2f);
                b.Encapsulate(new Bounds(p1, Vector3.one * r * 2f));
                return b;
            }
        }
        internal override bool Cast(Ray ray, float inflate, out float distance, out Vector3 normal)
        {
            Vector3 p0, p1; float r; Ends(out p0, out p1, out r);
            return CastCapsule(ray, p0, p1, r + inflate, out distance, out normal);
        }
    }

    /// <summary>
    /// The mesh is never read: casts and bounds use the inherited box, which by default is a unit
    /// cube at the object's center, unlike Unity, which tests against the mesh's triangles.
    /// </summary>
    public class MeshCollider : BoxCollider
    {
        public Mesh sharedMesh;
    }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    /// <summary>An upright capsule that Move and SimpleMove move, with no sliding along walls.</summary>
    public class CharacterController : CapsuleCollider
    {
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        public bool detectCollisions = true;
        public CharacterController() { radius = 0.5f; height = 2f; }

        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            // The motion is applied in full with no sweep, so walls and ceilings never stop the
            // capsule and Sides or Above is never reported, unlike Unity, which stops the
            // controller at colliders in its path and sets those flags.
            transform.position = start + motion;
            // Grounded when the capsule's bottom reaches a collider below it.
            Vector3 p0, p1; float r; Ends(out p0, out p1, out r);
            RaycastHit hit;
            isGrounded = false;
            collisionFlags = CollisionFlags.None;
            if (motion.y <= 0f && Physics.Raycast(p0, Vector3.down, out hit, r + 0.05f, Physics.DefaultRaycastLayers, this))
            {
                transform.position += Vector3.up * (r - hit.distance);
                isGrounded = true;
                collisionFlags = CollisionFlags.Below;
            }
            velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            return collisionFlags;
        }
        /// <summary>Moves with the speed given (units a second) and gravity.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            speed.y = isGrounded ? 0f : Physics.gravity.y;
            Move(speed * Time.deltaTime);
            return isGrounded;
        }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    /// <summary>Holds its values; forces change its velocity, and nothing is simulated.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic, freezeRotation, detectCollisions = true;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                default: velocity += force / mass * Time.fixedDeltaTime; break;
            }
        }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
        /// <summary>
        /// Torque is divided by the mass instead of an inertia tensor, and Force and Acceleration
        /// add no time-step factor, so one call adds the whole torque at once; in Unity the inertia
        /// tensor scales the change and those two modes are spread over the fixed time step.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += torque / (mode == ForceMode.VelocityChange || mode == ForceMode.Acceleration ? 1f : mass); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }
        public void WakeUp() { }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        internal static void Reset() { ignored.Clear(); gravity = new Vector3(0, -9.81f, 0); }
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
        {
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
            else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }
        public static bool GetIgnoreLayerCollision(int a, int b) { return ignored.Contains((a, b)); }
        /// <summary>
        /// Does nothing in this stub, so no pair is recorded, unlike Unity, where the two colliders
        /// stop making contacts with each other.
        /// </summary>
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }

        internal static IEnumerable<Collider> Active()
        {
            return Host.objects.ToList().Where(g => g && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c && c.enabled);
        }
        static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int mask, float inflate, Collider except = null)
        {
            foreach (Collider c in Active())
            {
                if (c == except || (except != null && c.isTrigger) || (mask & (1 << c.gameObject.layer)) == 0) continue;
                float d, d0; Vector3 n, n0;
                // A collider the ray starts inside is not hit, as in Unity (one it starts on still is).
                if (c.Cast(ray, inflate, out d, out n) && d <= maxDistance && !(d == 0f && c.Cast(ray, inflate - 1E-04f, out d0, out n0) && d0 == 0f))
                    yield return new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = n };
            }
        }
        internal static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int mask, Collider except)
        {
            hit = Hits(new Ray(origin, direction), maxDistance, mask, 0f, except).OrderBy(h => h.distance).FirstOrDefault();
            return hit.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask, null);
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit; return Raycast(ray, out hit, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out hit, maxDistance, layerMask, null);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit; return Raycast(origin, direction, out hit, maxDistance, layerMask, null);
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Hits(ray, maxDistance, layerMask, 0f).OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit; return Linecast(start, end, out hit, layerMask);
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, out hit, Vector3.Distance(start, end), layerMask, null);
        }
        /// <summary>The ray's nearest hit on the colliders grown by the radius.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hit = Hits(new Ray(origin, direction), maxDistance, layerMask, radius).Where(h => h.distance > 0f)
                .OrderBy(h => h.distance).FirstOrDefault();
            return hit.collider != null;
        }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCast(ray.origin, radius, ray.direction, out hit, maxDistance, layerMask);
        }
        /// <summary>Casts from both ends of the capsule and its middle, each grown by the radius.</summary>
        public static bool CapsuleCast(Vector3 p1, Vector3 p2, float radius, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            // Only three rays are cast, from each end and from the middle, so a thin obstacle that
            // the capsule's side would strike between those points can be missed, unlike Unity,
            // which sweeps the whole capsule.
            hit = new[] { p1, (p1 + p2) * 0.5f, p2 }
                .SelectMany(p => Hits(new Ray(p, direction), maxDistance, layerMask, radius).Where(h => h.distance > 0f))
                .OrderBy(h => h.distance).FirstOrDefault();
            return hit.collider != null;
        }
        public static bool CapsuleCast(Vector3 p1, Vector3 p2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit; return CapsuleCast(p1, p2, radius, direction, out hit, maxDistance, layerMask);
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            // Each collider is tested through its world-space bounding box, so a sphere near the
            // corner of a rotated box, or near the corner of a sphere collider's box, can count as
            // overlapping where Unity, which tests the real shapes, finds no overlap.
            return Active().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            return OverlapSphere(position, radius, layerMask).Length > 0;
        }
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
        {
            // Only five spheres along the segment are tested, each through OverlapSphere's
            // bounding boxes, so a collider touching the capsule's surface between two samples can
            // be missed, unlike Unity, which tests the full capsule.
            for (int i = 0; i <= 4; i++) if (CheckSphere(Vector3.Lerp(start, end, i / 4f), radius, layerMask)) return true;
            return false;
        }
    }
}
