/*
 * Builds the bookshelf of other apps and its parent gate as prefabs for UIMenu, plus two objects
 * kept for the run that load the product list. Edge and Corner place elements by anchors: the
 * shelf panel is a strip along the bottom, the item row grows from the left inside a horizontal
 * ScrollRect, and each item has a cover with two corner pictures. The gate reuses the no-internet
 * prefab that Dialogues stored on k.menu, so Dialogues must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using static Player.Kit;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The shelf of the maker's other apps: the loader and the product list kept for the whole
        /// run, and the shelf that the "more from" button opens, with its items and parent gate.
        /// </summary>
        static void Shelf(Kept k)
        {
            // The loader's product URL comes from the game options that Register stored.
            BookShelfAssetsLoader loader = Obj("BookShelfAssetLoader").Add<BookShelfAssetsLoader>();
            loader.bundleIdentifier = "org.example.caterpillar";
            loader.allProductsUrl = options.ProductsUrl;
            Obj("BookShelfContent").Add<BookShelfContent>();

            GameObject shelf = Prefab("BookShelf");
            Layout(shelf, "BookShelf");
            BookShelfUnityUI ui = shelf.Add<BookShelfUnityUI>();
            On(Button("BookShelfFade", shelf.transform, Vector2.zero, new Vector2(1024, 768)).onClick, ui, "fadeTapped");
            // Anchors 0,0 to 1,0 with the pivot at bottom centre give a 256-high strip across the
            // full bottom of the shelf.
            GameObject panel = Edge("BookShelfPanel", shelf.transform, new Vector2(0, 0), new Vector2(1, 0), new Vector2(0.5f, 0), 256);
            Image(panel);
            ui.bookShelfPanel = (RectTransform)panel.transform;
            GameObject scroll = Fill("BookShelfScroll", panel.transform);
            ui.scrollRect = scroll.Add<ScrollRect>();
            // Horizontal scrolling only, clamped so the row cannot be dragged past its ends.
            ui.scrollRect.vertical = false;
            ui.scrollRect.movementType = ScrollRect.MovementType.Clamped;
            // Pinned to the left and stretched to full height. The ContentSizeFitter sets its
            // width to the row's preferred width, which is 20 padding on each side plus the items
            // and 20-wide gaps, so the ScrollRect scrolls once that is wider than the panel.
            GameObject items = Edge("BookShelfItems", scroll.transform, new Vector2(0, 0), new Vector2(0, 1), new Vector2(0, 0.5f), 0);
            HorizontalLayoutGroup row = items.Add<HorizontalLayoutGroup>();
            row.spacing = 20;
            row.padding = new RectOffset(20, 20, 0, 0);
            row.childAlignment = TextAnchor.MiddleLeft;
            row.childForceExpandWidth = row.childForceExpandHeight = false;
            items.Add<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            ui.contentPanel = items.transform;
            ui.scrollRect.content = (RectTransform)items.transform;
            // 40-wide shadows stretched over the full height at each end of the panel.
            ui.leftEdgeShadow = Image(Edge("LeftEdgeShadow", panel.transform, new Vector2(0, 0), new Vector2(0, 1), new Vector2(0, 0.5f), 0, 40));
            ui.rightEdgeShadow = Image(Edge("RightEdgeShadow", panel.transform, new Vector2(1, 0), new Vector2(1, 1), new Vector2(1, 0.5f), 0, 40));
            ui.alphaMaskMaterial = Mat("AlphaMask");

            GameObject item = Prefab("BookShelfItem");
            Layout(item, "BookShelfItem");
            item.Add<LayoutElement>();
            BookShelfItem itemScript = item.Add<BookShelfItem>();
            // The cover fills the item; the tick (40) and strap (80) are squares pinned to its
            // top-right corner.
            itemScript.mainPicture = Fill("Cover", item.transform);
            itemScript.mainPicture.Add<RawImage>();
            itemScript.tick = Corner("Tick", item.transform, 40);
            itemScript.strap = Corner("Strap", item.transform, 80);
            On(item.Add<Button>().onClick, itemScript, "onClick");
            ui.bookShelfItemPrefab = item;

            // The gate has its own half-black fade, with ParentGateGeneric on the same root as
            // BookShelfParentGate.
            GameObject gate = Prefab("BookShelfParentGate");
            Layout(gate, "BookShelfParentGate");
            Image(Fill("GateFade", gate.transform), new Color(0, 0, 0, 0.5f));
            BookShelfParentGate gateScript = gate.Add<BookShelfParentGate>();
            GameObject gatePanel = UI("GatePanel", gate.transform, Vector2.zero, new Vector2(500, 360));
            Image(gatePanel);
            gate.Add<ParentGateGeneric>().panelRectTransform = (RectTransform)gatePanel.transform;
            gateScript.parentsOnly = Label("ParentsOnly", gatePanel.transform, new Vector2(0, 140), new Vector2(460, 50), "");
            gateScript.instructions = Label("GateInstructions", gatePanel.transform, new Vector2(0, -120), new Vector2(460, 80), "");
            // The 128 icon sits centred in a 140 frame, leaving 6 on each side.
            gateScript.icon = UI("Icon", UI("IconFrame", gatePanel.transform, new Vector2(0, 20), new Vector2(140, 140)).transform, Vector2.zero, new Vector2(128, 128)).Add<RawImage>();
            gateScript.iconMaterial = Mat("IconMask");
            gateScript.noInternetPrefab = k.menu.noInternetPrefab;
            ui.parentGatePrefab = gate;

            k.menu.bookShelfPrefab = shelf;
        }

        /// <summary>A UI element on an edge of its parent: anchors, pivot, and its height (or width) across the anchors.</summary>
        static GameObject Edge(string name, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, float height, float width = 0)
        {
            // The size goes in as (width, height). Along an axis whose anchors differ, that
            // component adds to the parent's span, so 0 there means the full span.
            GameObject go = UI(name, parent, Vector2.zero, new Vector2(width, height));
            RectTransform rt = (RectTransform)go.transform;
            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
            rt.pivot = pivot;
            return go;
        }

        /// <summary>A picture in the top right corner of an item (a tick or a strap).</summary>
        static GameObject Corner(string name, Transform parent, float size)
        {
            // Anchors and pivot all at 1,1, so the square hangs inward from the parent's top-right
            // corner.
            GameObject go = Edge(name, parent, Vector2.one, Vector2.one, Vector2.one, size, size);
            go.Add<RawImage>();
            return go;
        }
    }
}
