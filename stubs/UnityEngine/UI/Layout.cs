// Stand-in for the engine's auto layout (UnityEngine.UI): LayoutElement sizes as data, Horizontal/Vertical
// layout groups that place their active children plainly (in sibling order, from the top-left, with
// padding, spacing, alignment and flexible space), and ContentSizeFitter. Runs in every frame's LateUpdate.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float minWidth = -1, minHeight = -1;
        public float preferredWidth = -1, preferredHeight = -1;
        public float flexibleWidth = -1, flexibleHeight = -1;

        internal float Min(int axis) { return axis == 0 ? minWidth : minHeight; }
        internal float Preferred(int axis) { return axis == 0 ? preferredWidth : preferredHeight; }
        internal float Flexible(int axis) { return axis == 0 ? flexibleWidth : flexibleHeight; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding ?? (m_Padding = new RectOffset()); } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        protected List<RectTransform> LayoutChildren()
        {
            List<RectTransform> list = new List<RectTransform>();
            Transform t = transform;
            for (int i = 0; i < t.childCount; i++)
            {
                RectTransform c = t.GetChild(i) as RectTransform;
                if (c == null || !c.gameObject.activeInHierarchy) continue;
                LayoutElement le = Element(c);
                if (le != null && le.ignoreLayout) continue;
                list.Add(c);
            }
            return list;
        }

        static LayoutElement Element(RectTransform rt)
        {
            LayoutElement le = rt.gameObject.GetComponent<LayoutElement>();
            return le != null && le.isActiveAndEnabled ? le : null;
        }

        static LayoutGroup Group(RectTransform rt)
        {
            LayoutGroup g = rt.gameObject.GetComponent<LayoutGroup>();
            return g != null && g.isActiveAndEnabled ? g : null;
        }

        internal static float MinOf(RectTransform rt, int axis)
        {
            LayoutElement le = Element(rt);
            if (le != null && le.Min(axis) >= 0) return le.Min(axis);
            LayoutGroup g = Group(rt);
            return g != null ? g.Total(axis, false) : 0;
        }

        // With a LayoutElement: max(min, preferred or the nested group's); without one: the nested group's
        // preferred size, else the child's current size.
        internal static float PreferredOf(RectTransform rt, int axis)
        {
            LayoutElement le = Element(rt);
            LayoutGroup g = Group(rt);
            float min = MinOf(rt, axis);
            if (le != null && le.Preferred(axis) >= 0) return Math.Max(min, le.Preferred(axis));
            if (g != null) return Math.Max(min, g.Total(axis, true));
            if (le != null) return min;
            // Without a LayoutElement or nested group, a child's preferred size here is its
            // current size and its min is 0. Unity instead takes the largest values reported by
            // all layout elements on the object, so Image and Text add their content sizes, and an
            // object with none reports 0.
            return rt.rect.size[axis];
        }

        internal static float FlexibleOf(RectTransform rt, int axis)
        {
            LayoutElement le = Element(rt);
            return le != null && le.Flexible(axis) >= 0 ? le.Flexible(axis) : 0;
        }

        // The group's own min (preferred = false) or preferred size on an axis.
        internal abstract float Total(int axis, bool preferred);

        protected abstract void Arrange();

        public float minWidth { get { return Total(0, false); } }
        public float minHeight { get { return Total(1, false); } }
        public float preferredWidth { get { return Total(0, true); } }
        public float preferredHeight { get { return Total(1, true); } }

        // Fits, then lays out one rect (used by ScrollRect on its content before reading sizes).
        internal static void Rebuild(RectTransform rt)
        {
            // Here each group re-fits and re-arranges its own rect every frame from LateUpdate,
            // one level deep, and nested groups do this in their own LateUpdate. Unity instead
            // rebuilds layouts marked dirty once before rendering, computing sizes bottom-up and
            // setting them top-down across the whole tree.
            if (rt == null || !rt.gameObject.activeInHierarchy) return;
            ContentSizeFitter f = rt.gameObject.GetComponent<ContentSizeFitter>();
            if (f != null && f.isActiveAndEnabled) f.Fit();
            LayoutGroup g = Group(rt);
            if (g != null) g.Arrange();
        }

        // Called by the core by name, as for scripts (layout settles at the end of the frame).
        void LateUpdate() { Rebuild(rectTransform); }


        protected float AlignFraction(int axis)
        {
            int a = (int)m_ChildAlignment;
            return axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f;
        }

        // Places a child by its inset from the parent's left (axis 0) or top (axis 1) edge.
        protected static void Place(RectTransform child, int axis, float inset, float size)
        {
            child.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, inset, size);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true;
        public bool childForceExpandHeight = true;
        public bool childControlWidth = true;
        public bool childControlHeight = true;

        protected abstract int MainAxis { get; }

        float Pad(int axis) { return axis == 0 ? padding.horizontal : padding.vertical; }
        float PadStart(int axis) { return axis == 0 ? padding.left : padding.top; }
        bool Controls(int axis) { return axis == 0 ? childControlWidth : childControlHeight; }
        bool Expands(int axis) { return axis == 0 ? childForceExpandWidth : childForceExpandHeight; }

        float Size(RectTransform c, int axis, bool preferred)
        {
            if (!Controls(axis)) return c.rect.size[axis];
            return preferred ? PreferredOf(c, axis) : MinOf(c, axis);
        }

        internal override float Total(int axis, bool preferred)
        {
            List<RectTransform> kids = LayoutChildren();
            float total = Pad(axis);
            if (axis == MainAxis)
            {
                foreach (RectTransform c in kids) total += Size(c, axis, preferred);
                if (kids.Count > 1) total += spacing * (kids.Count - 1);
            }
            else if (kids.Count > 0) total += kids.Max(c => Size(c, axis, preferred));
            return total;
        }

        protected override void Arrange()
        {
            RectTransform self = rectTransform;
            if (self == null) return;
            List<RectTransform> kids = LayoutChildren();
            if (kids.Count == 0) return;
            int main = MainAxis, cross = 1 - main;
            Vector2 own = self.rect.size;

            // Main axis: preferred sizes, shrunk towards min when short of room, grown by flexible shares.
            float inner = own[main] - Pad(main) - spacing * (kids.Count - 1);
            float[] sizes = kids.Select(c => Size(c, main, true)).ToArray();
            float sumPref = sizes.Sum();
            float offset = 0;
            if (Controls(main) && sumPref > inner)
            {
                float[] mins = kids.Select(c => MinOf(c, main)).ToArray();
                float sumMin = mins.Sum();
                float t = sumPref - sumMin <= 0 ? 0 : Mathf.Clamp01((inner - sumMin) / (sumPref - sumMin));
                for (int i = 0; i < sizes.Length; i++) sizes[i] = Mathf.Lerp(mins[i], sizes[i], t);
            }
            else if (sumPref < inner)
            {
                float[] flex = kids.Select(c => Expands(main) ? Math.Max(FlexibleOf(c, main), 1) : FlexibleOf(c, main)).ToArray();
                float sumFlex = flex.Sum();
                if (Controls(main) && sumFlex > 0)
                    for (int i = 0; i < sizes.Length; i++) sizes[i] += (inner - sumPref) * flex[i] / sumFlex;
                else
                    offset = (inner - sumPref) * AlignFraction(main);
            }

            float pos = PadStart(main) + offset;
            float crossInner = own[cross] - Pad(cross);
            for (int i = 0; i < kids.Count; i++)
            {
                RectTransform c = kids[i];
                float cs;
                if (!Controls(cross)) cs = c.rect.size[cross];
                else if (Expands(cross) || FlexibleOf(c, cross) > 0) cs = Math.Max(crossInner, MinOf(c, cross));
                else cs = Math.Max(Math.Min(PreferredOf(c, cross), crossInner), MinOf(c, cross));
                float crossPos = PadStart(cross) + (crossInner - cs) * AlignFraction(cross);
                Place(c, main, pos, sizes[i]);
                Place(c, cross, crossPos, cs);
                pos += sizes[i] + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int MainAxis { get { return 0; } }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int MainAxis { get { return 1; } }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        public FitMode horizontalFit = FitMode.Unconstrained;
        public FitMode verticalFit = FitMode.Unconstrained;

        internal void Fit()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            for (int axis = 0; axis < 2; axis++)
            {
                FitMode m = axis == 0 ? horizontalFit : verticalFit;
                if (m == FitMode.Unconstrained) continue;
                // Min and preferred sizes come from LayoutGroup.MinOf and PreferredOf, so text and
                // images add no size here, and the fit runs every LateUpdate. Unity's fitter reads
                // all layout elements, including the size of a Text's text, and refits only when
                // marked dirty.
                float size = m == FitMode.MinSize ? LayoutGroup.MinOf(rt, axis) : LayoutGroup.PreferredOf(rt, axis);
                rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
            }
        }

        void LateUpdate() { Fit(); }

    }
}
