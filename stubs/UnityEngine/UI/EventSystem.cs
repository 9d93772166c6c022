// Stand-in for the engine's event system (UnityEngine.EventSystems): UIBehaviour, pointer event data,
// raycast results, raycasters and the EventSystem, which turns one finger/mouse into clicks on
// Selectables (press and release over the same one) and drags of ScrollRects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public bool used { get; private set; }
        public void Use() { used = true; }
        public void Reset() { used = false; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } set { m_GameObject = value; } }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
        public void Clear() { this = new RaycastResult(); }
        public override string ToString() { return "Name: " + (gameObject == null ? "null" : gameObject.name) + " module: " + module + " distance: " + distance + " index: " + index + " depth: " + depth; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public virtual Camera eventCamera { get { return null; } }
        public virtual int sortOrderPriority { get { return int.MinValue; } }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        public int pixelDragThreshold = 10;

        [NonSerialized] bool pointerDown, dragging;
        [NonSerialized] Vector2 pressPos, lastPos;
        [NonSerialized] Selectable pressed;
        [NonSerialized] ScrollRect dragScroll;

        public static EventSystem current
        {
            get
            {
                if (s_Current == null || !s_Current.isActiveAndEnabled)
                {
                    EventSystem found = Engine.AllComponents<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled);
                    if (found != null) s_Current = found;
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        // The core calls these by name, as for scripts.
        void OnEnable() { if (s_Current == null || !s_Current.isActiveAndEnabled) s_Current = this; }

        // All active raycasters' hits, topmost first (higher canvas sorting order first, then each raycaster's own order).
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<RaycastResult> all = new List<RaycastResult>();
            List<BaseRaycaster> casters = Engine.AllComponents<BaseRaycaster>().Where(r => r.isActiveAndEnabled).ToList();
            casters.Reverse();
            foreach (BaseRaycaster r in casters) r.Raycast(eventData, all);
            // Hits here are ordered only by canvas sorting order, keeping each raycaster's own
            // order on a tie, with raycasters visited in reverse of AllComponents. Unity's
            // comparer also weighs camera depth, sort order priority, sorting layer, graphic depth
            // and distance.
            raycastResults.AddRange(all.OrderByDescending(h => h.sortingOrder));
        }

        GameObject HitAt(Vector2 pos)
        {
            PointerEventData data = new PointerEventData(this) { position = pos };
            List<RaycastResult> results = new List<RaycastResult>();
            RaycastAll(data, results);
            return results.Count > 0 ? results[0].gameObject : null;
        }

        static T FindUp<T>(GameObject go) where T : Behaviour
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
                foreach (T c in t.gameObject.GetComponents<T>())
                    if (c.isActiveAndEnabled) return c;
            return null;
        }

        /// <summary>
        /// Here the event system reads the first touch or the left mouse button itself, and it only
        /// clicks Selectables and drags ScrollRects. Unity's EventSystem instead ticks an input
        /// module that sends pointer events to any handler interfaces on the objects hit.
        /// </summary>
        void Update()
        {
            if (current != this) return;
            Vector2 pos;
            bool down, up;
            if (Input.touchCount > 0)
            {
                Touch t = Input.GetTouch(0);
                pos = t.position;
                down = t.phase == TouchPhase.Began;
                up = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
            }
            else
            {
                Vector3 m = Input.mousePosition;
                pos = new Vector2(m.x, m.y);
                down = Input.GetMouseButtonDown(0);
                up = Input.GetMouseButtonUp(0);
            }
            if (down) Press(pos);
            else if (pointerDown) Move(pos);
            if (up && pointerDown) Release(pos);
        }

        void Press(Vector2 pos)
        {
            pointerDown = true;
            dragging = false;
            pressPos = lastPos = pos;
            GameObject hit = HitAt(pos);
            pressed = FindUp<Selectable>(hit);
            dragScroll = FindUp<ScrollRect>(hit);
        }

        void Move(Vector2 pos)
        {
            if (dragScroll != null && dragScroll.isActiveAndEnabled)
            {
                if (!dragging && (pos - pressPos).magnitude >= pixelDragThreshold)
                {
                    dragging = true;
                    pressed = null;
                }
                if (dragging && pos != lastPos) dragScroll.DragBy(pos - lastPos);
            }
            lastPos = pos;
        }

        void Release(Vector2 pos)
        {
            Move(pos);
            Selectable target = pressed;
            pointerDown = false;
            dragging = false;
            pressed = null;
            dragScroll = null;
            if (target == null || !target.isActiveAndEnabled) return;
            if (FindUp<Selectable>(HitAt(pos)) == target) target.SimulateClick();
        }
    }
}
