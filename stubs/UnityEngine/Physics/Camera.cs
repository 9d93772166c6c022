// Stand-in for the engine's Camera (UnityEngine): the main camera by tag, perspective (vertical field of view)
// and orthographic projection over the whole screen, screen <-> world points and screen rays. Draws nothing.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float depth;
        public int cullingMask = -1;
        [SerializeField] float aspectOverride; // 0: from the screen

        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.AllComponents<Camera>())
                    if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float aspect
        {
            get { return aspectOverride > 0f ? aspectOverride : (float)Screen.width / Screen.height; }
            set { aspectOverride = value; }
        }


        // Half the visible width and height at distance z along the view.
        void HalfSize(float z, out float halfWidth, out float halfHeight)
        {
            halfHeight = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            halfWidth = halfHeight * aspect;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            HalfSize(local.z, out float hw, out float hh);
            return new Vector3((local.x / hw + 1f) * 0.5f * Screen.width, (local.y / hh + 1f) * 0.5f * Screen.height, local.z);
        }

        // position.z is the distance along the view.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            HalfSize(position.z, out float hw, out float hh);
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * hw, (position.y / Screen.height * 2f - 1f) * hh, position.z);
            return t.position + t.rotation * local;
        }

        // Starts on the near plane.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, direction);
        }
    }
}
