// Stand-in for the Unity engine's physics, plain: rigid bodies move by their velocity under gravity,
// spheres collide with spheres and with planes (any other collider) unless their layers are set apart,
// contacts raise OnCollisionEnter/Stay/Exit.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        public bool useGravity = true;
        public bool freezeRotation;
        public float maxAngularVelocity = 7;
        /// <summary>
        /// Unity's Rigidbody has no friction field; there friction comes from the physic material
        /// of the colliders.
        /// </summary>
        public float friction = 0.6f;
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z), ForceMode.Force);
        /// <summary>
        /// Velocity changes at once here, so it can be read right after the call; Unity holds added
        /// forces until the next physics step.
        /// </summary>
        public void AddForce(Vector3 f, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += f * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: velocity += f * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * f, mode);
        public void AddTorque(Vector3 t) => AddTorque(t, ForceMode.Force);
        public void AddTorque(float x, float y, float z) => AddTorque(new Vector3(x, y, z), ForceMode.Force);
        public void AddTorque(Vector3 t, ForceMode mode)
        {
            if (isKinematic) return;
            // Inertia is taken as the mass, and Acceleration adds t unscaled like VelocityChange;
            // Unity divides by the inertia tensor and scales Acceleration by the time step.
            angularVelocity += mode == ForceMode.Force ? t * (Time.fixedDeltaTime / mass) : mode == ForceMode.Impulse ? t / mass : t;
        }
        public void AddExplosionForce(float force, Vector3 at, float radius)
        {
            Vector3 d = transform.position - at;
            float dist = d.magnitude;
            // With radius 0 a body anywhere but the exact point gets nothing here, while Unity
            // applies the full force at any distance when the radius is 0.
            if (dist > radius || isKinematic) return;
            AddForce(d.normalized * (force * (1 - dist / radius)), ForceMode.Force);
        }
    }

    public class Collider : Component
    {
        internal bool enabledValue = true;
        public bool enabled { get => enabledValue; set => enabledValue = value; }
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }
    /// <summary>A sphere of radius times the largest scale.</summary>
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
    }
    /// <summary>Plain: a plane through the object's position facing its up direction.</summary>
    public class BoxCollider : Collider { public Vector3 size = Vector3.one; public Vector3 center; }

    public struct ContactPoint { public Vector3 point; public Vector3 normal; }
    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Rigidbody rigidbody { get; internal set; }
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }
    public struct RaycastHit
    {
        public Vector3 point; public Vector3 normal; public float distance; public Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        /// <summary>Bodies this close count as touching, so a body at rest keeps one contact.</summary>
        const float ContactOffset = 0.01f;
        static Dictionary<(Collider, Collider), ContactPoint> touching = new Dictionary<(Collider, Collider), ContactPoint>();
        /// <summary>The pairs of layers that the project's settings keep from colliding.</summary>
        static HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        internal static void Reset() { gravity = new Vector3(0, -9.81f, 0); touching.Clear(); ignored.Clear(); }
        public static void IgnoreLayerCollision(int layer1, int layer2) { ignored.Add((layer1, layer2)); ignored.Add((layer2, layer1)); }

        /// <summary>
        /// Triggers are left out of contacts and raycasts, so no OnTrigger messages are raised,
        /// while Unity's raycasts hit triggers by default.
        /// </summary>
        static List<Collider> Colliders() => Engine.LiveComponents().OfType<Collider>().Where(c => c.enabledValue && !c.isTrigger && c.gameObject.activeInHierarchy).ToList();

        internal static void Step(float dt)
        {
            foreach (var rb in Engine.LiveComponents().OfType<Rigidbody>().Where(r => !r.isKinematic && r.gameObject.activeInHierarchy).ToList())
            {
                if (rb.useGravity) rb.velocity += gravity * dt;
                if (rb.drag > 0) rb.velocity = rb.velocity * Mathf.Max(0, 1 - rb.drag * dt);
                rb.transform.position = rb.transform.position + rb.velocity * dt;
                if (rb.angularVelocity.magnitude > rb.maxAngularVelocity) rb.angularVelocity = rb.angularVelocity.normalized * rb.maxAngularVelocity;
                if (!rb.freezeRotation && rb.angularVelocity.sqrMagnitude > 0)
                {
                    rb.transform.rotation = Quaternion.Euler(rb.angularVelocity * (dt * Mathf.Rad2Deg)) * rb.transform.rotation;
                    rb.angularVelocity = rb.angularVelocity * Mathf.Max(0, 1 - rb.angularDrag * dt);
                }
            }
            var cols = Colliders();
            var now = new Dictionary<(Collider, Collider), ContactPoint>();
            var spheres = cols.OfType<SphereCollider>().ToList();
            foreach (var a in spheres)
                foreach (var b in cols)
                {
                    if (a == b || (b is SphereCollider && now.ContainsKey((b, a))) || ignored.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == rb) continue;
                    bool da = ra != null && !ra.isKinematic, db = rb != null && !rb.isKinematic;
                    if (!da && !db) continue;
                    if (Contact(a, b, ra, rb, da, db, out var cp)) now[(a, b)] = cp;
                }
            foreach (var kv in now) Send(kv.Key, kv.Value, touching.ContainsKey(kv.Key) ? "OnCollisionStay" : "OnCollisionEnter");
            foreach (var kv in touching.Where(k => !now.ContainsKey(k.Key)).ToList())
                if (kv.Key.Item1 && kv.Key.Item2) Send(kv.Key, kv.Value, "OnCollisionExit");
            touching = now;
        }

        static bool Contact(SphereCollider a, Collider b, Rigidbody ra, Rigidbody rb, bool da, bool db, out ContactPoint cp)
        {
            cp = default;
            Vector3 pa = a.transform.TransformPoint(a.center);
            float r = a.WorldRadius;
            Vector3 n; float pen;
            if (b is SphereCollider sb)
            {
                Vector3 pb = sb.transform.TransformPoint(sb.center);
                Vector3 d = pa - pb;
                float dist = d.magnitude, rr = r + sb.WorldRadius;
                if (dist >= rr + ContactOffset) return false;
                n = dist > 1e-5f ? d / dist : Vector3.up;
                pen = Mathf.Max(0, rr - dist);
                cp.point = pb + n * sb.WorldRadius;
            }
            else
            {
                n = b.transform.up;
                float d = Vector3.Dot(pa - b.transform.position, n);
                if (d >= r + ContactOffset) return false;
                pen = Mathf.Max(0, r - d);
                cp.point = pa - n * r;
                if (!da) return pen > 0;
            }
            cp.normal = n;
            // n points from b to a: push the dynamic bodies apart and take away their closing speed.
            float share = da && db ? 0.5f : 1;
            if (da) ra.transform.position = ra.transform.position + n * (pen * share);
            if (db) rb.transform.position = rb.transform.position - n * (pen * share);
            Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
            float closing = Vector3.Dot(va - vb, n);
            if (closing < 0)
            {
                if (da && db)
                {
                    float ma = ra.mass, mb = rb.mass;
                    ra.velocity -= n * (closing * mb / (ma + mb));
                    rb.velocity += n * (closing * ma / (ma + mb));
                }
                else if (da) ra.velocity -= n * closing;
                else if (db) rb.velocity += n * closing;
            }
            if (!(b is SphereCollider) && da)
            {
                // Sliding and spinning on a plane slow down by friction.
                Vector3 tangent = ra.velocity - n * Vector3.Dot(ra.velocity, n);
                float slow = ra.friction * gravity.magnitude * Time.fixedDeltaTime;
                ra.velocity -= tangent.magnitude <= slow ? tangent : tangent.normalized * slow;
                ra.angularVelocity = ra.angularVelocity * Mathf.Max(0, 1 - ra.friction * 5 * Time.fixedDeltaTime);
            }
            return true;
        }

        static void Send((Collider a, Collider b) pair, ContactPoint cp, string message)
        {
            Deliver(pair.a, pair.b, cp, message);
            Deliver(pair.b, pair.a, cp, message);
        }
        static void Deliver(Collider self, Collider other, ContactPoint cp, string message)
        {
            var c = new Collision { gameObject = other.gameObject, collider = other, rigidbody = other.attachedRigidbody, contacts = new[] { cp } };
            if (c.rigidbody != null) c.gameObject = c.rigidbody.gameObject;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            // Disabled scripts are skipped; Unity sends collision messages to disabled
            // MonoBehaviours too.
            foreach (var g in targets)
                foreach (var m in g.components.OfType<MonoBehaviour>().Where(m => m.enabledValue && m.awoken).ToList())
                    Engine.Call(m, message, c);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            direction = direction.normalized;
            float best = maxDistance; bool found = false;
            foreach (var c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                float t;
                if (c is SphereCollider s)
                {
                    Vector3 oc = origin - s.transform.TransformPoint(s.center);
                    float bq = Vector3.Dot(oc, direction), cq = oc.sqrMagnitude - s.WorldRadius * s.WorldRadius, disc = bq * bq - cq;
                    if (disc < 0) continue;
                    t = -bq - Mathf.Sqrt(disc);
                    // A ray starting inside a sphere hits its far side here; Unity's Raycast
                    // reports no hit for a collider the ray starts in.
                    if (t < 0) t = -bq + Mathf.Sqrt(disc);
                }
                else
                {
                    Vector3 n = c.transform.up;
                    float den = Vector3.Dot(direction, n);
                    if (Mathf.Abs(den) < 1e-6f) continue;
                    t = Vector3.Dot(c.transform.position - origin, n) / den;
                }
                if (t < 0 || t > best) continue;
                best = t; found = true;
                // The normal is the collider's up direction even for a sphere, where Unity gives
                // the surface normal at the hit point.
                hit = new RaycastHit { point = origin + direction * t, distance = t, collider = c, normal = c.transform.up };
            }
            return found;
        }
    }
}
