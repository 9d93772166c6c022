// Stand-in for the engine's Canvas (UnityEngine) and CanvasScaler (UnityEngine.UI): a screen-space root
// canvas covers the whole screen; the scaler gives the canvas units-to-pixels factor. Nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder;
        public bool overrideSorting;
        public Camera worldCamera;
        [SerializeField] float m_ScaleFactor = 1f;

        // Units-to-pixels factor: from the CanvasScaler on this object when there is one, else the own value.
        public float scaleFactor
        {
            get
            {
                UI.CanvasScaler s = gameObject == null ? null : gameObject.GetComponent<UI.CanvasScaler>();
                // The scaler is used whatever the render mode; Unity's scaler handles a
                // world-space canvas separately, through its dynamic pixels per unit.
                if (s != null && s.isActiveAndEnabled) return s.ComputeScaleFactor();
                return m_ScaleFactor;
            }
            set { m_ScaleFactor = value; }
        }

        public bool isRootCanvas { get { return ParentCanvas == null; } }

        public Canvas rootCanvas
        {
            get
            {
                Canvas c = this;
                for (Canvas p = ParentCanvas; p != null; p = p.ParentCanvas) c = p;
                return c;
            }
        }

        internal Canvas ParentCanvas
        {
            get
            {
                Transform t = transform == null ? null : transform.parent;
                for (; t != null; t = t.parent)
                {
                    Canvas c = t.gameObject.GetComponent<Canvas>();
                    if (c != null) return c;
                }
                return null;
            }
        }

        // The sorting order that decides which canvas is on top (nested canvases take their root's unless overriding).
        internal int EffectiveSortingOrder
        {
            get { return isRootCanvas || overrideSorting ? sortingOrder : rootCanvas.sortingOrder; }
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
        public float scaleFactor = 1f;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        public float matchWidthOrHeight;

        internal float ComputeScaleFactor()
        {
            switch (uiScaleMode)
            {
                case ScaleMode.ScaleWithScreenSize:
                    float rw = referenceResolution.x <= 0 ? 1 : referenceResolution.x;
                    float rh = referenceResolution.y <= 0 ? 1 : referenceResolution.y;
                    float sx = Screen.width / rw, sy = Screen.height / rh;
                    switch (screenMatchMode)
                    {
                        case ScreenMatchMode.Expand: return Mathf.Min(sx, sy);
                        case ScreenMatchMode.Shrink: return Mathf.Max(sx, sy);
                        default:
                            float w = Mathf.Clamp01(matchWidthOrHeight);
                            double log = (1 - w) * Math.Log(sx, 2) + w * Math.Log(sy, 2);
                            return (float)Math.Pow(2, log);
                    }
                // The stub always gives 1 here; Unity works this factor out from Screen.dpi and
                // the scaler's physical unit settings.
                case ScaleMode.ConstantPhysicalSize:
                    return 1f;
                default:
                    return scaleFactor <= 0 ? 1 : scaleFactor;
            }
        }
    }
}
