// Stand-in for the engine's Physics (UnityEngine): raycasts against enabled colliders, gravity, and a plain
// fixed-step simulation (body integration, rope-like spring joints, resting on static tops, contact
// messages when bounds start to touch, and motion passed on from a moving body to a resting one);
// also RaycastHit, Collision, ForceMode and LayerMask.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        static readonly Dictionary<int, string> names = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" }, { 8, "UIDialogues" },
        };

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        /// <summary>
        /// Only the names in this fixed table resolve, so any other layer name gives -1; in Unity
        /// the project's layer settings supply the names.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            foreach (var kv in names) if (kv.Value == layerName) return kv.Key;
            return -1;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static Vector3 gravityValue = new Vector3(0f, -9.81f, 0f);
        public static Vector3 gravity { get { return gravityValue; } set { gravityValue = value; } }

        // ---- raycasts ------------------------------------------------------------------------

        public static bool Raycast(Ray ray) { return Raycast(ray, out _, Mathf.Infinity, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in Engine.AllComponents<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.RaycastShape(ray, maxDistance, out RaycastHit h) && (!found || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        // ---- simulation ----------------------------------------------------------------------

        const float TouchMargin = 0.02f;   // bounds grown by this before testing touch, so resting contact holds
        const float SinkTolerance = 0.05f; // a body whose bottom was this close above a top last step rests on it
        /// <summary>
        /// Friction here is a fixed fraction of gravity for every body, whereas Unity takes sliding
        /// friction from the colliders' physic materials.
        /// </summary>
        const float Friction = 0.4f;       // sliding on a support, as a fraction of gravity
        const float RollingFriction = 0.05f;
        const float MovingSpeed = 0.05f;   // below this (linear and angular) a body counts as at rest

        static HashSet<long> touching = new HashSet<long>();

        static long PairKey(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { int s = x; x = y; y = s; }
            return ((long)x << 32) | (uint)y;
        }

        internal static bool IsDynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }

        static Bounds Union(List<Collider> cols)
        {
            Bounds b = cols[0].bounds;
            for (int i = 1; i < cols.Count; i++) b.Encapsulate(cols[i].bounds);
            return b;
        }

        /// <summary>
        /// Unlike Unity, which keeps colliders from overlapping, this step only lifts dynamic
        /// bodies onto static or kinematic tops. Side contacts, and two dynamic bodies, are never
        /// pushed apart, apart from the velocity hand-off in PassOn.
        /// </summary>
        internal static void Simulate(float dt)
        {
            if (dt <= 0f) return;
            List<Rigidbody> bodies = Engine.AllComponents<Rigidbody>().ToList();
            if (bodies.Count == 0) { touching.Clear(); return; }
            List<Collider> colliders = Engine.AllComponents<Collider>().Where(c => c.enabled).ToList();
            var bodyOf = new Dictionary<Collider, Rigidbody>();
            var solids = new Dictionary<Rigidbody, List<Collider>>();
            foreach (Collider c in colliders)
            {
                Rigidbody rb = c.attachedRigidbody;
                bodyOf[c] = rb;
                if (rb == null || c.isTrigger) continue;
                if (!solids.TryGetValue(rb, out List<Collider> list)) solids[rb] = list = new List<Collider>();
                list.Add(c);
            }

            // 1. integrate (bottoms recorded first, to tell sinking from starting inside)
            var bottomBefore = new Dictionary<Rigidbody, float>();
            foreach (Rigidbody rb in bodies)
            {
                if (IsDynamic(rb) && solids.TryGetValue(rb, out List<Collider> own)) bottomBefore[rb] = Union(own).min.y;
                rb.Integrate(dt, solids.TryGetValue(rb, out List<Collider> cols) ? Union(cols).center : rb.transform.position);
            }

            // 2. joints
            foreach (SpringJoint j in Engine.AllComponents<SpringJoint>()) j.Solve();

            // 3. rest on static (or kinematic) tops: no sinking, friction, toppled bodies stop turning
            List<(Collider c, Bounds b)> supports = colliders
                .Where(c => !c.isTrigger && !IsDynamic(bodyOf[c])).Select(c => (c, c.bounds)).ToList();
            foreach (var kv in solids)
            {
                Rigidbody rb = kv.Key;
                if (!IsDynamic(rb) || rb.sleeping) continue;
                Bounds b = Union(kv.Value);
                float lift = 0f;
                bool supported = false;
                foreach (var s in supports)
                {
                    if (bodyOf[s.c] == rb) continue;
                    Bounds sb = s.b;
                    if (b.min.x >= sb.max.x || b.max.x <= sb.min.x || b.min.z >= sb.max.z || b.max.z <= sb.min.z) continue;
                    float top = sb.max.y;
                    if (b.max.y < sb.min.y || b.min.y > top + TouchMargin) continue;
                    bool wasAbove = bottomBefore.TryGetValue(rb, out float before) && before >= top - SinkTolerance;
                    if (!wasAbove && b.center.y < top) continue;
                    supported = true;
                    if (b.min.y < top) lift = Mathf.Max(lift, top - b.min.y);
                }
                if (!supported) continue;
                Vector3 v = rb.velocity;
                if (lift > 0f)
                {
                    rb.transform.position += Vector3.up * lift;
                    if (v.y < 0f) v.y = 0f;
                }
                bool round = kv.Value.All(c => c is SphereCollider);
                Vector3 flat = new Vector3(v.x, 0f, v.z);
                float speed = flat.magnitude;
                if (speed > 0f)
                {
                    float slow = (round ? RollingFriction : Friction) * gravity.magnitude * dt;
                    flat = speed <= slow ? Vector3.zero : flat * ((speed - slow) / speed);
                    v.x = flat.x;
                    v.z = flat.z;
                }
                rb.velocity = v;
                // Snapping a toppled non-sphere flat onto its nearest face has no Unity
                // counterpart, where such a body comes to rest through contact alone.
                if (!round && Vector3.Angle(rb.transform.up, Vector3.up) >= 89.5f) Settle(rb, b.center);
            }

            // 4. contacts: bounds that start to touch send messages; a moving body pushes a resting one
            var boxes = colliders.Select(c => { Bounds b = c.bounds; b.Expand(TouchMargin); return b; }).ToList();
            var now = new HashSet<long>();
            var events = new List<(Collider a, Collider b, bool trigger)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                Rigidbody ra = bodyOf[a];
                for (int k = i + 1; k < colliders.Count; k++)
                {
                    Collider b = colliders[k];
                    Rigidbody rb = bodyOf[b];
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;
                    // Touch is tested on axis-aligned bounds grown by TouchMargin, not on the
                    // collider shapes as in Unity, so rotated or diagonal neighbours can count as
                    // touching while their shapes are still apart.
                    if (!boxes[i].Intersects(boxes[k])) continue;
                    long key = PairKey(a, b);
                    now.Add(key);
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && IsDynamic(ra) && IsDynamic(rb))
                    {
                        if (ra.IsMoving && rb.AtRest) PassOn(ra, a.bounds, rb, b.bounds);
                        else if (rb.IsMoving && ra.AtRest) PassOn(rb, b.bounds, ra, a.bounds);
                    }
                    // Only the first step of a touch gives a message. Unlike Unity, this stub
                    // never sends OnCollisionStay, OnCollisionExit, OnTriggerStay or
                    // OnTriggerExit.
                    if (touching.Contains(key)) continue;
                    if (trigger || IsDynamic(ra) || IsDynamic(rb)) events.Add((a, b, trigger));
                }
            }
            touching = now;

            foreach (var e in events)
            {
                Deliver(e.a, e.b, e.trigger);
                Deliver(e.b, e.a, e.trigger);
            }
        }

        // A toppled body stops turning and lies on its nearest face.
        static void Settle(Rigidbody rb, Vector3 center)
        {
            rb.angularVelocity = Vector3.zero;
            Transform t = rb.transform;
            Quaternion rot = t.rotation;
            Vector3 best = Vector3.up;
            float bestDot = -1f;
            foreach (Vector3 axis in new[] { rot * Vector3.right, rot * Vector3.up, rot * Vector3.forward })
            {
                float d = Vector3.Dot(axis, Vector3.up);
                if (Math.Abs(d) > bestDot) { bestDot = Math.Abs(d); best = d < 0f ? -axis : axis; }
            }
            Quaternion q = Quaternion.FromToRotation(best, Vector3.up);
            t.rotation = q * rot;
            t.position = center + q * (t.position - center);
        }

        static void PassOn(Rigidbody mover, Bounds mb, Rigidbody rest, Bounds rb)
        {
            Vector3 dir = rb.center - mb.center;
            dir.y = 0f;
            if (dir.sqrMagnitude < 1e-6f) return;
            dir.Normalize();
            Vector3 p = mb.ClosestPoint(new Vector3(rb.center.x, rb.max.y, rb.center.z)); // as high as both reach: a tipping body strikes with its top
            Vector3 pointVelocity = mover.velocity + Vector3.Cross(mover.angularVelocity, p - mb.center);
            float push = Vector3.Dot(pointVelocity, dir);
            if (push <= MovingSpeed) return;
            rest.WakeUp();
            Vector3 given = new Vector3(pointVelocity.x, 0f, pointVelocity.z) * 0.5f;
            rest.velocity += given;
            float along = Vector3.Dot(mover.velocity, dir);
            if (along > 0f) mover.velocity -= dir * (along * 0.5f);
            float tip = Mathf.Max(mover.angularVelocity.magnitude * 0.8f, push / Mathf.Max(rb.extents.y, 0.1f));
            rest.angularVelocity = Vector3.Cross(Vector3.up, dir).normalized * Mathf.Min(tip, rest.maxAngularVelocity);
        }

        static void Deliver(Collider self, Collider other, bool trigger)
        {
            if (self == null || other == null) return;
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject go in targets)
            {
                if (go == null || !go.activeInHierarchy) continue;
                if (trigger)
                {
                    go.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
                    continue;
                }
                Rigidbody ob = other.attachedRigidbody;
                Vector3 mine = body == null ? Vector3.zero : body.velocity;
                Vector3 theirs = ob == null ? Vector3.zero : ob.velocity;
                var collision = new Collision { collider = other, rigidbody = ob, relativeVelocity = mine - theirs };
                go.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
