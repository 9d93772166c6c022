// Stand-in for the engine's NavMeshAgent, NavMeshPath and NavMeshObstacle (UnityEngine): no navigation mesh;
// the agent walks straight to its destination on the XZ plane (keeping its height) at its speed, turning to
// face the way it goes, and stops within stoppingDistance. Obstacles only carry their enabled flag.
using System;

namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public class NavMeshObstacle : Behaviour
    {
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public bool updateRotation = true;

        [NonSerialized] Vector3 target;
        [NonSerialized] bool hasTarget;
        [NonSerialized] bool arrived;
        [NonSerialized] bool stopped;
        [NonSerialized] Vector3 currentVelocity;
        [NonSerialized] int lastUpdateFrame = -1;
        [NonSerialized] int targetFrame = -1;

        public Vector3 destination
        {
            get { return hasTarget ? target : transform.position; }
            set { SetDestination(value); }
        }

        // Also lifts a Stop(), as the game expects when it sends the agent on again.
        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasTarget = true;
            stopped = false;
            arrived = FlatDistance() <= stoppingDistance;
            targetFrame = Time.frameCount;
            return true;
        }

        public void Stop() { stopped = true; currentVelocity = Vector3.zero; }

        public Vector3 velocity { get { return currentVelocity; } }

        public float remainingDistance
        {
            get
            {
                if (!hasTarget || arrived) return 0f;
                float d = FlatDistance();
                return d < 1e-4f ? 0f : d;
            }
        }

        public NavMeshPath path
        {
            get
            {
                NavMeshPath p = new NavMeshPath();
                if (hasTarget)
                {
                    p.corners = new[] { transform.position, target };
                    p.status = NavMeshPathStatus.PathComplete;
                }
                return p;
            }
        }

        float FlatDistance()
        {
            Vector3 d = target - transform.position;
            d.y = 0f;
            return d.magnitude;
        }

        protected internal override void EngineUpdate()
        {
            // Turned off (or inactive) for a while: the old path is gone, as when the engine re-enables an agent.
            if (lastUpdateFrame >= 0 && Time.frameCount > lastUpdateFrame + 1 && targetFrame <= lastUpdateFrame) hasTarget = false;
            lastUpdateFrame = Time.frameCount;
            currentVelocity = Vector3.zero;
            float dt = Time.deltaTime;
            if (!hasTarget || stopped || arrived || dt <= 0f) return;
            Transform t = transform;
            Vector3 pos = t.position;
            Vector3 to = target - pos;
            to.y = 0f;
            float dist = to.magnitude;
            if (dist <= stoppingDistance + 1e-4f) { arrived = true; return; }
            Vector3 dir = to / dist;
            float travel = Math.Min(speed * dt, dist - stoppingDistance);
            t.position = pos + dir * travel;
            currentVelocity = dir * (travel / dt);
            if (dist - travel <= stoppingDistance + 1e-4f) arrived = true;
            if (updateRotation) t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(dir), angularSpeed * dt);
        }
    }
}
