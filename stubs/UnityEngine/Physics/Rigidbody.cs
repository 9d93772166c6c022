// Stand-in for the engine's Rigidbody, Joint and SpringJoint (UnityEngine): forces and torques by ForceMode,
// gravity, drag and spin integrated each fixed step by Physics.Simulate, sleeping, and a spring joint that
// acts as a string: it keeps the body within maxDistance of the connected anchor.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7f;
        public bool useGravity = true;
        public bool isKinematic;

        [NonSerialized] internal bool sleeping;
        [NonSerialized] Vector3 pendingAcceleration;
        [NonSerialized] Vector3 pendingAngularAcceleration;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        float Mass { get { return mass > 1e-7f ? mass : 1e-7f; } }

        internal bool AtRest { get { return sleeping || (velocity.magnitude < 0.05f && angularVelocity.magnitude < 0.05f); } }
        internal bool IsMoving { get { return !AtRest; } }

        /// <summary>
        /// The centre of the enabled solid colliders' joint bounds stands in for the centre of
        /// mass, while Unity derives it from the collider shapes and lets scripts set it.
        /// </summary>
        internal Vector3 WorldCenterOfMass
        {
            get
            {
                Collider[] cols = GetComponents<Collider>();
                Bounds b = default(Bounds);
                bool any = false;
                foreach (Collider c in cols)
                {
                    if (!c.enabled || c.isTrigger) continue;
                    if (!any) { b = c.bounds; any = true; }
                    else b.Encapsulate(c.bounds);
                }
                return any ? b.center : transform.position;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / Mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: velocity += force / Mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            sleeping = false;
            Vector3 perInertia = mode == ForceMode.Force || mode == ForceMode.Impulse ? DivideByInertia(torque) : torque;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) pendingAngularAcceleration += perInertia;
            else angularVelocity = ClampSpin(angularVelocity + perInertia);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - WorldCenterOfMass, force), mode);
        }

        public void WakeUp() { sleeping = false; }

        Vector3 ClampSpin(Vector3 w) { return w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w; }

        // Principal moments from the first box or sphere collider on the object (else a unit cube).
        Vector3 DivideByInertia(Vector3 torque)
        {
            // Inertia comes from one box or sphere alone, ignoring its centre offset and any other
            // colliders; Unity builds the tensor from all attached colliders.
            float m = Mass;
            Vector3 inertia = Vector3.one * (m / 6f);
            BoxCollider box = GetComponent<BoxCollider>();
            SphereCollider sphere = GetComponent<SphereCollider>();
            if (box != null)
            {
                Vector3 s = Vector3.Scale(box.size, transform.lossyScale);
                inertia = new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (m / 12f);
            }
            else if (sphere != null)
            {
                float r = sphere.WorldRadius;
                inertia = Vector3.one * (0.4f * m * r * r);
            }
            Quaternion rot = transform.rotation;
            Vector3 local = Quaternion.Inverse(rot) * torque;
            float min = m * 1e-4f;
            local = new Vector3(local.x / Math.Max(inertia.x, min), local.y / Math.Max(inertia.y, min), local.z / Math.Max(inertia.z, min));
            return rot * local;
        }

        // One fixed step: forces, gravity and drag into the velocities, then the pose (turning about the centre).
        internal void Integrate(float dt, Vector3 centerOfMass)
        {
            Vector3 acceleration = pendingAcceleration, angularAcceleration = pendingAngularAcceleration;
            pendingAcceleration = Vector3.zero;
            pendingAngularAcceleration = Vector3.zero;
            if (isKinematic || sleeping) return;
            if (useGravity) acceleration += Physics.gravity;
            velocity = (velocity + acceleration * dt) * Math.Max(0f, 1f - drag * dt);
            angularVelocity = ClampSpin((angularVelocity + angularAcceleration * dt) * Math.Max(0f, 1f - angularDrag * dt));
            Transform t = transform;
            Vector3 move = velocity * dt;
            Vector3 pos = t.position + move;
            float speed = angularVelocity.magnitude;
            if (speed > 1e-6f)
            {
                Quaternion q = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity / speed);
                Vector3 c = centerOfMass + move;
                pos = c + q * (pos - c);
                t.rotation = q * t.rotation;
            }
            t.position = pos;
        }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 connectedAnchor; // local to the connected body, or a world point when there is none
    }

    public class SpringJoint : Joint
    {
        /// <summary>
        /// spring and minDistance are never read: the joint is a hard limit at maxDistance, unlike
        /// Unity's SpringJoint, which pulls with a force scaled by spring.
        /// </summary>
        public float spring = 2f;
        public float minDistance;
        public float maxDistance;

        // Like a string: past maxDistance both ends are pulled together (by inverse mass) and the
        // separating speed is taken away.
        internal void Solve()
        {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body == null) return;
            Rigidbody other = connectedBody;
            if (other != null && (other.gameObject == null || !other.gameObject.activeInHierarchy)) return;
            float wa = Physics.IsDynamic(body) ? 1f / Math.Max(body.mass, 1e-7f) : 0f;
            float wb = Physics.IsDynamic(other) ? 1f / Math.Max(other.mass, 1e-7f) : 0f;
            if (wa + wb <= 0f) return;
            Vector3 a = transform.TransformPoint(anchor);
            Vector3 c = other != null ? other.transform.TransformPoint(connectedAnchor) : connectedAnchor;
            Vector3 d = a - c;
            float dist = d.magnitude;
            if (dist <= maxDistance || dist < 1e-6f) return;
            Vector3 n = d / dist;
            float excess = dist - maxDistance;
            float share = wa / (wa + wb);
            if (wa > 0f) body.transform.position -= n * (excess * share);
            if (wb > 0f) other.transform.position += n * (excess * (1f - share));
            Vector3 vb = other != null ? other.velocity : Vector3.zero;
            float separating = Vector3.Dot(body.velocity - vb, n);
            if (separating > 0f)
            {
                if (wa > 0f) body.velocity -= n * (separating * share);
                if (wb > 0f) other.velocity += n * (separating * (1f - share));
            }
        }
    }
}
