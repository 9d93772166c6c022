// Stand-in for the engine's Collider, BoxCollider, SphereCollider and MeshCollider (UnityEngine): shapes placed
// by the transform's position, rotation and scale, world bounds, and exact raycasts (a mesh by its triangles).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool isEnabled = true;
        public bool isTrigger;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>
        /// These bounds ignore enabled and activeInHierarchy, unlike Unity, which gives an empty
        /// box for a disabled collider or an inactive object.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!isEnabled || gameObject == null || !gameObject.activeInHierarchy) return false;
            return RaycastShape(ray, maxDistance, out hitInfo);
        }

        internal virtual bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            return false;
        }

        internal RaycastHit Hit(Ray ray, float distance, Vector3 normal)
        {
            return new RaycastHit { point = ray.GetPoint(distance), normal = normal.normalized, distance = distance, collider = this };
        }

        // World bounds of a local box.
        internal Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Transform t = transform;
            Vector3 h = size * 0.5f;
            Bounds b = new Bounds(t.TransformPoint(center - h), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
            return b;
        }

        // A direction in this object's local (scaled) space turned to world space as a surface normal.
        internal Vector3 WorldNormal(Vector3 localNormal)
        {
            Vector3 s = transform.lossyScale;
            Vector3 n = new Vector3(Div(localNormal.x, s.x), Div(localNormal.y, s.y), Div(localNormal.z, s.z));
            return (transform.rotation * n).normalized;
        }

        static float Div(float a, float b) { return Math.Abs(b) < 1e-12f ? a : a / b; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return WorldBox(center, size); } }

        internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin);
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axisIn = -1;
            float signIn = 0f;
            for (int a = 0; a < 3; a++)
            {
                if (Math.Abs(d[a]) < 1e-12f)
                {
                    if (o[a] < lo[a] || o[a] > hi[a]) return false;
                    continue;
                }
                float t1 = (lo[a] - o[a]) / d[a], t2 = (hi[a] - o[a]) / d[a];
                float s = -1f;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
                if (t1 > tmin) { tmin = t1; axisIn = a; signIn = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0f || axisIn < 0) return false; // the ray starts inside the box: no hit, as in the engine
            if (tmin > maxDistance) return false;
            Vector3 n = Vector3.zero;
            n[axisIn] = signIn;
            hit = Hit(ray, tmin, WorldNormal(n));
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds { get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f); } }

        internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float q = oc.sqrMagnitude - r * r;
            if (q <= 0f) return false; // starts inside
            float disc = b * b - q;
            if (disc < 0f) return false;
            float dist = -b - Mathf.Sqrt(disc);
            if (dist < 0f || dist > maxDistance) return false;
            Vector3 p = ray.GetPoint(dist);
            hit = Hit(ray, dist, p - c);
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        public override Bounds bounds
        {
            get
            {
                if (sharedMesh == null) return base.bounds;
                Bounds mb = sharedMesh.bounds;
                return WorldBox(mb.center, mb.size);
            }
        }

        // Both faces of every triangle count.
        internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            if (sharedMesh == null) return false;
            Vector3[] v = sharedMesh.vertices;
            int[] tris = sharedMesh.triangles;
            Transform t = transform;
            Vector3[] w = new Vector3[v.Length];
            for (int i = 0; i < v.Length; i++) w[i] = t.TransformPoint(v[i]);
            float best = maxDistance;
            Vector3 bestNormal = Vector3.zero;
            bool found = false;
            Vector3 d = ray.direction, o = ray.origin;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = w[tris[i]], b = w[tris[i + 1]], c = w[tris[i + 2]];
                Vector3 e1 = b - a, e2 = c - a;
                Vector3 p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-12f) continue;
                float inv = 1f / det;
                Vector3 s = o - a;
                float u = Vector3.Dot(s, p) * inv;
                if (u < 0f || u > 1f) continue;
                Vector3 qv = Vector3.Cross(s, e1);
                float vv = Vector3.Dot(d, qv) * inv;
                if (vv < 0f || u + vv > 1f) continue;
                float dist = Vector3.Dot(e2, qv) * inv;
                if (dist < 0f || dist > best) continue;
                best = dist;
                Vector3 n = Vector3.Cross(e1, e2);
                // Unity raycasts skip the back faces of a mesh collider unless
                // Physics.queriesHitBackfaces is set. This stub hits them and turns the normal
                // toward the ray.
                bestNormal = Vector3.Dot(n, d) > 0f ? -n : n;
                found = true;
            }
            if (found) hit = Hit(ray, best, bestNormal);
            return found;
        }
    }
}
