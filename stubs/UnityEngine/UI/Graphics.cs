// Stand-in for the engine's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image, RawImage, Text
// and the GraphicRaycaster that finds the raycast-target graphics under a screen point. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        /// <summary>
        /// This gives null here, and Image does not override it. In Unity, Graphic falls back to a
        /// white texture and Image returns its sprite's texture.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // Nearest Canvas on this object or its parents.
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Canvas c = t.gameObject.GetComponent<Canvas>();
                    if (c != null) return c;
                }
                return null;
            }
        }


        /// <summary>
        /// Only the screen rectangle is tested here, and eventCamera is ignored. Unity also asks
        /// raycast filters on the object and its parents, such as masks and canvas groups, and it
        /// uses the camera for camera-space and world-space canvases.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            RectTransform rt = rectTransform;
            return rt != null && RectTransformUtility.Contains(rt.ScreenRect, sp);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] Sprite m_Sprite;

        public Type type = Type.Simple;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public override Texture mainTexture { get { return m_Texture; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public int fontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        Canvas OwnCanvas { get { return gameObject == null ? null : gameObject.GetComponent<Canvas>(); } }

        public override Camera eventCamera
        {
            get
            {
                Canvas c = OwnCanvas;
                return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera;
            }
        }

        public override int sortOrderPriority { get { Canvas c = OwnCanvas; return c == null ? 0 : c.EffectiveSortingOrder; } }

        // Is g under this canvas, and not under a nested canvas that has a raycaster of its own?
        bool Covers(Graphic g, Canvas own)
        {
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                if (t.gameObject == own.gameObject) return true;
                if (t.gameObject.GetComponent<Canvas>() != null)
                {
                    GraphicRaycaster other = t.gameObject.GetComponent<GraphicRaycaster>();
                    if (other != null && other.isActiveAndEnabled) return false;
                }
            }
            return false;
        }

        // Hierarchy path (sibling indices from the canvas down): later in this order is drawn on top.
        static List<int> Path(Transform t, Transform top)
        {
            List<int> path = new List<int>();
            for (; t != null && t != top; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            return path;
        }

        static int ComparePaths(List<int> a, List<int> b)
        {
            for (int i = 0; i < Math.Min(a.Count, b.Count); i++)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas own = OwnCanvas;
            if (own == null) return;
            Vector2 pos = eventData.position;
            List<KeyValuePair<List<int>, Graphic>> hits = new List<KeyValuePair<List<int>, Graphic>>();
            foreach (Graphic g in Engine.AllComponents<Graphic>())
            {
                if (!g.isActiveAndEnabled || !g.raycastTarget || !Covers(g, own)) continue;
                if (!g.Raycast(pos, eventCamera)) continue;
                hits.Add(new KeyValuePair<List<int>, Graphic>(Path(g.transform, own.transform), g));
            }
            hits.Sort((a, b) => ComparePaths(b.Key, a.Key));
            int order = own.EffectiveSortingOrder;
            for (int i = 0; i < hits.Count; i++)
            {
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = hits[i].Value.gameObject,
                    module = this,
                    distance = 0,
                    index = resultAppendList.Count,
                    depth = hits.Count - i,
                    sortingOrder = order,
                    screenPosition = pos,
                });
            }
        }
    }
}
