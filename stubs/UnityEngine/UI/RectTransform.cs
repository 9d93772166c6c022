// Stand-in for the engine's RectTransform and RectTransformUtility (UnityEngine), plus the UI enums and RectOffset:
// anchors, pivot, sizeDelta and anchoredPosition, and the screen rectangle they give under a canvas.
// anchoredPosition is kept in localPosition.x/y (one source of truth): localPosition of a UI object is its
// offset from its anchor reference point, so anchoredPosition and localPosition animate the same thing.
// Not engine API: ScreenRect (pixels, bottom-left origin) for the player and the raycasts.
using System;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
        public override string ToString() { return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")"; }
    }

    public sealed class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }
        public enum Axis { Horizontal, Vertical }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Vector2 anchoredPosition
        {
            get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }

        // Local rectangle: pivot at the origin, in this object's own units.
        public Rect rect
        {
            get
            {
                Vector2 o, u, s;
                Frame(out o, out u, out s);
                return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
            }
        }

        public Rect ScreenRect
        {
            get
            {
                Vector2 o, u, s;
                Frame(out o, out u, out s);
                float x0 = o.x - m_Pivot.x * s.x * u.x, x1 = o.x + (1 - m_Pivot.x) * s.x * u.x;
                float y0 = o.y - m_Pivot.y * s.y * u.y, y1 = o.y + (1 - m_Pivot.y) * s.y * u.y;
                return Rect.MinMaxRect(Math.Min(x0, x1), Math.Min(y0, y1), Math.Max(x0, x1), Math.Max(y0, y1));
            }
        }

        // Pixels per local unit of the parent space this rect is placed in.
        internal Vector2 ParentUnit
        {
            get
            {
                RectTransform p = parent as RectTransform;
                if (IsScreenRoot || p == null) return Vector2.one;
                Vector2 o, u, s;
                p.Frame(out o, out u, out s);
                return u;
            }
        }

        internal bool IsScreenRoot
        {
            get
            {
                Canvas c = gameObject == null ? null : gameObject.GetComponent<Canvas>();
                return c != null && c.renderMode != RenderMode.WorldSpace && c.isRootCanvas;
            }
        }

        // origin: screen position of the pivot; unit: pixels per own local unit; size: rect size in own units.
        internal void Frame(out Vector2 origin, out Vector2 unit, out Vector2 size)
        {
            // Rotation and z are ignored here, and a world-space canvas is placed in screen pixels
            // through its parents with no camera projection. In Unity the screen rectangle follows
            // rotation, and world-space canvases go through their camera.
            Vector2 screen = new Vector2(Screen.width, Screen.height);
            if (IsScreenRoot)
            {
                float f = gameObject.GetComponent<Canvas>().scaleFactor;
                if (f <= 0) f = 1;
                unit = new Vector2(f, f);
                size = new Vector2(screen.x / f, screen.y / f);
                origin = Vector2.Scale(m_Pivot, screen);
                return;
            }
            Vector2 pOrigin, pUnit, pSize, pPivot;
            RectTransform p = parent as RectTransform;
            if (p != null)
            {
                p.Frame(out pOrigin, out pUnit, out pSize);
                pPivot = p.m_Pivot;
            }
            else
            {
                pOrigin = Vector2.zero; pUnit = Vector2.one; pSize = screen; pPivot = Vector2.zero;
            }
            size = Vector2.Scale(pSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
            Vector2 anchorRef = new Vector2(Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            Vector2 refLocal = Vector2.Scale(anchorRef - pPivot, pSize) + anchoredPosition;
            origin = pOrigin + Vector2.Scale(refLocal, pUnit);
            Vector3 ls = localScale;
            unit = Vector2.Scale(pUnit, new Vector2(ls.x, ls.y));
        }

        internal Vector2 ParentSize
        {
            get
            {
                RectTransform p = parent as RectTransform;
                if (p == null) return new Vector2(Screen.width, Screen.height);
                return p.rect.size;
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = m_SizeDelta;
            Vector2 ps = ParentSize;
            sd[i] = size - ps[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int i = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float a = end ? 1 : 0;
            Vector2 amin = m_AnchorMin, amax = m_AnchorMax, sd = m_SizeDelta, ap = anchoredPosition;
            amin[i] = a; amax[i] = a;
            sd[i] = size;
            ap[i] = end ? -inset - size * (1 - m_Pivot[i]) : inset + size * m_Pivot[i];
            m_AnchorMin = amin; m_AnchorMax = amax; m_SizeDelta = sd;
            anchoredPosition = ap;
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return Contains(rect.ScreenRect, screenPoint);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            // Here cam is ignored, as in the overload without it. Unity projects through the
            // camera for camera-space and world-space canvases and treats null as overlay.
            return Contains(rect.ScreenRect, screenPoint);
        }

        internal static bool Contains(Rect r, Vector2 p)
        {
            return p.x >= r.xMin && p.x < r.xMax && p.y >= r.yMin && p.y < r.yMax;
        }
    }
}
