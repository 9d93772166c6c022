// Stand-in for the engine's legacy GUI elements (UnityEngine): GUIElement, GUITexture and GUIText as data,
// with the hit test of the old GUI: the element's screen rectangle is pixelInset offset by the transform's
// position times the screen size (x = position.x * Screen.width + pixelInset.x, same for y). Nothing is drawn.
using System;

namespace UnityEngine
{
    public class GUIElement : Behaviour
    {
        public virtual Rect GetScreenRect() { return GetScreenRect(null); }
        public virtual Rect GetScreenRect(Camera camera) { return new Rect(); }

        public bool HitTest(Vector3 screenPosition) { return HitTest(screenPosition, null); }

        public bool HitTest(Vector3 screenPosition, Camera camera)
        {
            Rect r = GetScreenRect(camera);
            return screenPosition.x >= r.xMin && screenPosition.x < r.xMax && screenPosition.y >= r.yMin && screenPosition.y < r.yMax;
        }

        protected Vector2 ScreenOrigin()
        {
            Vector3 p = transform.position;
            return new Vector2(p.x * Screen.width, p.y * Screen.height);
        }
    }

    public sealed class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
        public RectOffset border = new RectOffset();

        public override Rect GetScreenRect(Camera camera)
        {
            Vector2 o = ScreenOrigin();
            Rect r = new Rect(o.x + pixelInset.x, o.y + pixelInset.y, pixelInset.width, pixelInset.height);
            return Rect.MinMaxRect(Math.Min(r.xMin, r.xMax), Math.Min(r.yMin, r.yMax), Math.Max(r.xMin, r.xMax), Math.Max(r.yMin, r.yMax));
        }
    }

    // No text measuring: the hit rectangle is the single point at the text's anchor position.
    public sealed class GUIText : GUIElement
    {
        public string text = "";
        public Color color = Color.white;
        public Material material;
        public Vector2 pixelOffset;
        public int fontSize;
        public TextAnchor anchor = TextAnchor.UpperLeft;

        public override Rect GetScreenRect(Camera camera)
        {
            Vector2 o = ScreenOrigin() + pixelOffset;
            return new Rect(o.x, o.y, 0, 0);
        }
    }
}
