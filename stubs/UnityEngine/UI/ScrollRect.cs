// Stand-in for the engine's ScrollRect (UnityEngine.UI): content, axes, normalized positions (computed
// from the content's and viewport's screen rectangles), onValueChanged, and a plain drag used by the
// EventSystem. No inertia or elastic motion is simulated (velocity is data).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public bool inertia = true;
        public RectTransform viewport;
        public Scrollbar verticalScrollbar;
        public Vector2 velocity;

        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        // The normalized position last set or reached; kept when the content is not larger than the view.
        [SerializeField] Vector2 m_Normalized;
        [NonSerialized] Vector2 lastSizes = new Vector2(-1, -1);
        [NonSerialized] Vector2 lastViewSizes = new Vector2(-1, -1);
        [NonSerialized] bool positionSet;

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); }
            set { m_OnValueChanged = value; }
        }

        RectTransform ViewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(Get(0), Get(1)); }
            set
            {
                Vector2 old = normalizedPosition;
                m_Normalized = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                positionSet = true;
                Place(0); Place(1);
                Changed(old);
            }
        }

        public float horizontalNormalizedPosition { get { return Get(0); } set { SetAxis(value, 0); } }

        bool Scrollable(int axis, out Rect c, out Rect v)
        {
            c = v = new Rect();
            RectTransform view = ViewRect;
            if (content == null || view == null) return false;
            c = content.ScreenRect;
            v = view.ScreenRect;
            return c.size[axis] - v.size[axis] > 0.001f;
        }

        float Get(int axis)
        {
            Rect c, v;
            if (!Scrollable(axis, out c, out v)) return m_Normalized[axis];
            return (v.min[axis] - c.min[axis]) / (c.size[axis] - v.size[axis]);
        }

        void SetAxis(float value, int axis)
        {
            Vector2 old = normalizedPosition;
            Vector2 n = m_Normalized;
            n[axis] = Mathf.Clamp01(value);
            m_Normalized = n;
            positionSet = true;
            Place(axis);
            Changed(old);
        }

        // Moves the content so that it shows the stored normalized position on this axis.
        void Place(int axis)
        {
            Rect c, v;
            if (!Scrollable(axis, out c, out v)) return;
            float wantMin = v.min[axis] - m_Normalized[axis] * (c.size[axis] - v.size[axis]);
            float unit = content.ParentUnit[axis];
            if (unit == 0) return;
            Vector2 ap = content.anchoredPosition;
            ap[axis] += (wantMin - c.min[axis]) / unit;
            content.anchoredPosition = ap;
        }

        void Changed(Vector2 old)
        {
            Vector2 now = normalizedPosition;
            if (now != old) onValueChanged.Invoke(now);
        }

        // A drag by a screen-pixel delta (from the EventSystem): moves the content on the enabled axes.
        internal void DragBy(Vector2 screenDelta)
        {
            if (content == null) return;
            Vector2 old = normalizedPosition;
            positionSet = true;
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !horizontal : !vertical) continue;
                Rect c, v;
                if (!Scrollable(axis, out c, out v) && movementType != MovementType.Unrestricted) continue;
                float unit = content.ParentUnit[axis];
                if (unit == 0) continue;
                Vector2 ap = content.anchoredPosition;
                ap[axis] += screenDelta[axis] / unit;
                content.anchoredPosition = ap;
                float n = Get(axis);
                Vector2 stored = m_Normalized;
                stored[axis] = movementType == MovementType.Unrestricted ? n : Mathf.Clamp01(n);
                m_Normalized = stored;
                if (movementType != MovementType.Unrestricted && n != stored[axis]) Place(axis);
            }
            Changed(old);
        }

        // Called by the core by name, as for scripts (layout settles at the end of the frame).
        void LateUpdate()
        {
            if (content == null || ViewRect == null) return;
            LayoutGroup.Rebuild(content);
            // When the content or view changes size (e.g. after layout): once a position was set or dragged,
            // keep that normalized position; before that, the content stays where the scene put it.
            Vector2 size = content.ScreenRect.size, vsize = ViewRect.ScreenRect.size;
            if (size != lastSizes || vsize != lastViewSizes)
            {
                lastSizes = size;
                lastViewSizes = vsize;
                if (positionSet) { Place(0); Place(1); }
                else m_Normalized = normalizedPosition;
            }
        }
    }
}
