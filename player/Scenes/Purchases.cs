/*
 * Builds the purchase prefabs that scene 0 hands to UIMenu: Purchases fills four prefab fields on
 * k.menu, two of them from Carousel and TwoOptions. Each root goes through Layout so it stretches
 * over whatever it is put on, and each has a full-size fade behind a panel. On the carousel and
 * two-options menus that fade is a button wired to the script's fadeTapped. Labels are mostly
 * created empty and handed to the scripts by reference. Carousel uses CarouselColumn for both its
 * main panel and its bullet list.
 */
using UnityEngine;
using UnityEngine.UI;
using static Player.Kit;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The purchase panels that UIMenu instantiates on the canvas: the carousel (Google_Global),
        /// the two options (SE editions), the IAP parent gate and the purchase-in-progress notice.</summary>
        static void Purchases(Kept k)
        {
            k.menu.carouselMenuPrefab = Carousel();
            k.menu.twoOptionsMenuPrefab = TwoOptions();

            // The gate root carries both IAPParentGate and ParentGateGeneric. The generic script
            // only gets the panel's RectTransform, while IAPParentGate gets the two labels and the
            // icon.
            GameObject gate = Prefab("ParentGateIAP");
            Layout(gate, "ParentGateIAP");
            IAPParentGate iapGate = gate.Add<IAPParentGate>();
            ParentGateGeneric generic = gate.Add<ParentGateGeneric>();
            // A half-transparent black fill, added before the panel so that, as an earlier
            // sibling, it draws under it.
            Image(Fill("ParentGateFade", gate.transform), new Color(0, 0, 0, 0.5f));
            GameObject panel = UI("ParentGatePanel", gate.transform, Vector2.zero, new Vector2(600, 400));
            Image(panel);
            generic.panelRectTransform = (RectTransform)panel.transform;
            iapGate.parentsOnlyText = Label("ParentsOnlyText", panel.transform, new Vector2(0, 150), new Vector2(560, 50), "");
            iapGate.icon = Image(UI("GateIcon", panel.transform, new Vector2(0, 30), new Vector2(160, 160)));
            iapGate.instructionsText = Label("InstructionText", panel.transform, new Vector2(0, -130), new Vector2(560, 60), "");
            k.menu.parentGateIAPPrefab = gate;

            // The in-progress notice gets no script and no button, and its text is fixed, so
            // nothing here wires a tap.
            GameObject progress = Prefab("PurchaseInProgress");
            Layout(progress, "PurchaseInProgress");
            Image(Fill("PurchaseInProgressFade", progress.transform), new Color(0, 0, 0, 0.5f));
            GameObject progressPanel = UI("PurchaseInProgressPanel", progress.transform, Vector2.zero, new Vector2(500, 300));
            Image(progressPanel);
            Label("PurchaseInProgressText", progressPanel.transform, Vector2.zero, new Vector2(460, 200), "Purchase in progress");
            k.menu.purchaseInProgressPrefab = progress;
        }

        /// <summary>
        /// Builds the carousel menu: a full-screen fade button, then a vertical ScrollRect whose
        /// content is the main panel. That panel holds the picture area, text rows, bullet template
        /// and buy/restore buttons, all assigned to BuyAllCarouselMenu fields.
        /// </summary>
        static GameObject Carousel()
        {
            GameObject root = Prefab("CarouselMenu");
            Layout(root, "CarouselMenu");
            BuyAllCarouselMenu menu = root.Add<BuyAllCarouselMenu>();
            // The 1024 by 768 fade button comes first, so the scroll view added later draws above
            // it; a tap outside the scroll view reaches fadeTapped.
            On(Button("CarouselFade", root.transform, Vector2.zero, new Vector2(1024, 768)).onClick, menu, "fadeTapped");

            GameObject scroll = UI("CarouselScroll", root.transform, Vector2.zero, new Vector2(700, 738));
            menu.scrollRect = scroll.Add<ScrollRect>();
            menu.scrollRect.horizontal = false;
            // The scroll view is 700 wide, so its right edge is at 350. Centring the 20-wide bar
            // at 340 puts it flush against that edge, from 330 to 350.
            menu.scrollRect.verticalScrollbar = UI("CarouselScrollbar", scroll.transform, new Vector2(340, 0), new Vector2(20, 738)).Add<Scrollbar>();
            GameObject panel = UI("CarouselPanel", scroll.transform, Vector2.zero, new Vector2(660, 700));
            Image(panel);
            // The same panel is both the scroll content and mainPanelRect, so resizing
            // mainPanelRect changes how far the view scrolls.
            menu.scrollRect.content = menu.mainPanelRect = (RectTransform)panel.transform;
            // With padding 20 on every side, the 700-high panel leaves 660 for its rows and their
            // 10 spacing.
            menu.mainPanelLayoutGroup = CarouselColumn(panel, 10, 20);

            GameObject area = UI("CarouselArea", panel.transform, Vector2.zero, new Vector2(620, 300));
            menu.carouselImageHolder = Image(UI("CarouselImage", area.transform, new Vector2(0, 20), new Vector2(600, 240)));
            GameObject crumbs = UI("Breadcrumbs", area.transform, new Vector2(0, -130), new Vector2(600, 30));
            HorizontalLayoutGroup row = crumbs.Add<HorizontalLayoutGroup>();
            row.spacing = 10;
            row.childAlignment = TextAnchor.MiddleCenter;
            row.childControlWidth = row.childControlHeight = row.childForceExpandWidth = row.childForceExpandHeight = false;
            // One breadcrumb is built as a template. Its Button passes the crumb's own transform
            // to BreadcrumbTapped, and its Toggle, which is not interactable, only shows state
            // through the dot image.
            GameObject crumb = UI("Breadcrumb", crumbs.transform, Vector2.zero, new Vector2(24, 24));
            Image dot = Image(crumb);
            On(crumb.Add<Button>().onClick, menu, "BreadcrumbTapped", crumb.transform);
            menu.breadcrumbToggle = crumb.Add<Toggle>();
            menu.breadcrumbToggle.targetGraphic = dot;
            menu.breadcrumbToggle.interactable = false;

            menu.title = Label("Title", panel.transform, Vector2.zero, new Vector2(620, 50), "");
            menu.paragraph = Label("Paragraph", panel.transform, Vector2.zero, new Vector2(620, 60), "");
            menu.paragraphSpacer = (RectTransform)UI("ParagraphSpacer", panel.transform, Vector2.zero, new Vector2(620, 10)).transform;
            GameObject bullets = UI("Bullets", panel.transform, Vector2.zero, new Vector2(620, 110));
            // The bullet list is a nested column with spacing 5 and no padding; BulletPoint inside
            // it is the row template kept as bulletPointRect.
            CarouselColumn(bullets, 5, 0);
            GameObject bullet = UI("BulletPoint", bullets.transform, Vector2.zero, new Vector2(620, 30));
            Label("BulletText", bullet.transform, Vector2.zero, new Vector2(580, 30), "");
            menu.bulletPointRect = (RectTransform)bullet.transform;

            GameObject buttons = UI("Buttons", panel.transform, Vector2.zero, new Vector2(620, 80));
            // The 260-wide buttons centred at -150 and 150 span -280 to -20 and 20 to 280, leaving
            // a 40 gap inside the 620-wide row.
            Button buy = Button("BuyButton", buttons.transform, new Vector2(-150, 0), new Vector2(260, 70), menu, "BuyAllButtonTapped");
            menu.buyButtonText = Label("BuyButtonText", buy.transform, Vector2.zero, new Vector2(240, 60), "");
            Button restore = Button("RestoreButton", buttons.transform, new Vector2(150, 0), new Vector2(260, 70), menu, "RestorePurchasesTapped");
            menu.restoreButtonText = Label("RestoreButtonText", restore.transform, Vector2.zero, new Vector2(240, 60), "");
            // Only the picture area, title, bullets and button row go into vertSpaceRects;
            // paragraph and spacer are kept separately.
            menu.vertSpaceRects = new[] { (RectTransform)area.transform, (RectTransform)menu.title.transform, (RectTransform)bullets.transform, (RectTransform)buttons.transform };
            return root;
        }

        /// <summary>A column that keeps its children's heights and stretches their widths.</summary>
        static VerticalLayoutGroup CarouselColumn(GameObject go, float spacing, int padding)
        {
            VerticalLayoutGroup column = go.Add<VerticalLayoutGroup>();
            column.spacing = spacing;
            column.padding = new RectOffset(padding, padding, padding, padding);
            column.childControlHeight = column.childForceExpandHeight = false;
            return column;
        }

        /// <summary>
        /// Builds the two-options menu: a fade button wired to fadeTapped, then a panel with a
        /// buy-all button, a single-chapter button with its picture and text, and a restore button,
        /// each calling its own TwoOptionsPanel handler.
        /// </summary>
        static GameObject TwoOptions()
        {
            GameObject root = Prefab("TwoOptionsMenu");
            Layout(root, "TwoOptionsMenu");
            TwoOptionsPanel options = root.Add<TwoOptionsPanel>();
            On(Button("TwoOptionsFade", root.transform, Vector2.zero, new Vector2(1024, 768)).onClick, options, "fadeTapped");
            GameObject panel = UI("TwoOptionsPanel", root.transform, Vector2.zero, new Vector2(800, 520));
            Image(panel);
            // The 340-wide buttons at -200 and 200 span -370 to -30 and 30 to 370, inside the
            // 800-wide panel's half-width of 400.
            Button all = Button("UnlockAllButton", panel.transform, new Vector2(-200, 40), new Vector2(340, 300), options, "BuyAllButtonTapped");
            options.unlockAllText = Label("UnlockAllText", all.transform, Vector2.zero, new Vector2(320, 200), "");
            Button chapter = Button("UnlockChapterButton", panel.transform, new Vector2(200, 40), new Vector2(340, 300), options, "BuyIAPButtonTapped");
            options.iapImage = Image(UI("ChapterImage", chapter.transform, new Vector2(0, 60), new Vector2(160, 120)));
            options.iapImage.raycastTarget = false;
            options.iapText = Label("ChapterText", chapter.transform, new Vector2(0, -80), new Vector2(320, 100), "");
            Button restore = Button("RestoreButton", panel.transform, new Vector2(0, -200), new Vector2(300, 70), options, "RestorePurchasesTapped");
            options.restorePurchasesText = Label("RestoreText", restore.transform, Vector2.zero, new Vector2(280, 60), "");
            return root;
        }
    }
}
