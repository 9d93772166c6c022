/*
 * Registers every scene with the engine and builds each one in code when asked. Register stores
 * the options and gives the engine one builder per entry in Names. Build sends index 0 to Legacy
 * or Splash and every other index to its level builder. Splash calls KeptObjects, which creates
 * the run-long objects into a Kept and then lets Dialogues, Purchases and Shelf add the prefabs
 * UIMenu instantiates. Options must be set before any build.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Player.Kit;

namespace Player
{
    /// <summary>
    /// The scene list, built in code: 0 Splash with the objects kept for the whole run, then the
    /// levels. Scenes hold just the objects and references that the scripts look up.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The position in this array is the scene index. Basics and PatternsColor appear twice, at
        /// 1 and 13 and at 4 and 14, and the levels table builds the second copies with true.
        /// </summary>
        public static readonly string[] Names =
        {
            "Splash", "Basics", "Tangrams", "Patterns", "PatternsColor", "Buckets", "ColorBuckets",
            "BucketsAndShadedBalls", "Domino", "Bridge", "Garden", "Machines", "Train", "Basics", "PatternsColor",
        };

        /// <summary>
        /// Set by Register and read during builds: Build reads Scene to choose between Legacy and
        /// Splash, KeptObjects reads Version and Shelf reads ProductsUrl.
        /// </summary>
        static GameOptions options;

        /// <summary>Level builders by index.</summary>
        static readonly Dictionary<int, Action<Level>> levels = new Dictionary<int, Action<Level>>
        {
            [1] = l => Basics(l, false),
            [2] = Tangrams,
            [3] = Patterns,
            [4] = l => PatternsColor(l, false),
            [5] = Buckets,
            [6] = ColorBuckets,
            [7] = BucketsAndShadedBalls,
            [8] = Domino,
            [9] = Bridge,
            [10] = Garden,
            [11] = l => Machines(l, false),
            [12] = l => Machines(l, true),
            [13] = l => Basics(l, true),
            [14] = l => PatternsColor(l, true),
        };

        /// <summary>
        /// Must run before the engine builds any scene, since Build and the scene-0 builders read
        /// options.
        /// </summary>
        public static void Register(GameOptions gameOptions)
        {
            options = gameOptions;
            for (int i = 0; i < Names.Length; i++)
            {
                // The copy is needed because a C# for loop shares one variable among all its
                // lambdas. Without it, once the loop ends every builder would see i as 15, and
                // Build(15) would find no level.
                int index = i;
                Engine.RegisterScene(index, Names[index], () => Build(index));
            }
        }

        /// <summary>
        /// Index 0 picks Legacy or Splash by options.Scene. Any other index gets a new Level, and
        /// the builder from levels runs on it. Every index Register hands out, 1 to 14, has a
        /// builder; an index without one would construct the Level but run nothing on it.
        /// </summary>
        static void Build(int index)
        {
            if (index == 0)
            {
                if (options.Scene == "legacy") Legacy();
                else Splash();
                return;
            }
            Level level = new Level(index);
            if (levels.TryGetValue(index, out Action<Level> build)) build(level);
        }

        // ---- scene 0 -------------------------------------------------------------------------

        /// <summary>What scene 0 keeps for the whole run, for the feature builders to add to.</summary>
        public class Kept
        {
            /// <summary>
            /// Filled by KeptObjects; menu is where Dialogues, Purchases and Shelf store their
            /// prefabs.
            /// </summary>
            public GameObject uiCamera, canvas, mainMenu;
            public UIMenu menu;
            public IAPManager iap;
            public Sprite chapterIcon;
        }

        static void Splash()
        {
            Kept kept = KeptObjects();
            SplahScreen splash = Fill("SplashScreen", kept.canvas.transform).Add<SplahScreen>();
            // Four graphics handed to the splash script in this order; the SE graphic starts
            // inactive.
            Graphic[] graphics =
            {
                Image(Fill("SplashLogo", splash.transform)),
                Image(Fill("SplashSE", splash.transform).Inactive()),
                Image(UI("SplashTitle", splash.transform, new Vector2(0, 200), new Vector2(600, 120))),
                Image(UI("SplashCaterpillar", splash.transform, new Vector2(0, -150), new Vector2(300, 200))),
            };
            splash.splashGraphics = graphics;
            kept.menu.splashGOs = new[] { splash.gameObject };
            // The main camera is created here, after the kept objects, at height 1 and 10 back
            // along z, facing +z.
            Obj("Main Camera", null, new Vector3(0, 1, -10), "MainCamera").Add<Camera>();
        }

        static Kept KeptObjects()
        {
            Kept k = new Kept();
            // Only Settings and VersionController get DontDestroyOnLoad in this method.
            GameObject settings = Obj("Settings");
            settings.Add<TargetFramerate>();
            settings.Add<DontDestroyOnLoad>();

            VersionController version = Obj("VersionController").Add<VersionController>();
            version.version = options.Version;
            // An empty array rather than null: no objects are listed for the SE version.
            version.SEGameObjects = new GameObject[0];
            version.gameObject.Add<DontDestroyOnLoad>();

            LocalizationScript localization = Obj("LocalizationInit").Add<LocalizationScript>();
            localization.versionController = version;
            // Loads "strings" from a Resources folder; the as cast leaves xmlDoc null if the asset
            // is missing or not a TextAsset.
            localization.xmlDoc = Resources.Load("strings", typeof(TextAsset)) as TextAsset;

            AudioManager audio = Obj("AudioManager").Add<AudioManager>();
            audio.bgMusicSource = Obj("BGMusic", audio.transform).Add<AudioSource>();
            audio.oneShotAudioSource = Obj("OneShots", audio.transform).Add<AudioSource>();
            // The audio manager is given resource paths, not clips: background music, two fade
            // sounds, eight notes and three cardboard sounds.
            audio.bgMusicClipPath = "music/background";
            audio.whiteFadeAudioClips = new[] { "sfx/whiteFade01", "sfx/whiteFade02" };
            audio.shapeNotesPaths = new[] { "sfx/notes/note01", "sfx/notes/note02", "sfx/notes/note03", "sfx/notes/note04", "sfx/notes/note05", "sfx/notes/note06", "sfx/notes/note07", "sfx/notes/note08" };
            audio.cardboardShapeNotesPaths = new[] { "sfx/cardboard01", "sfx/cardboard02", "sfx/cardboard03" };

            k.uiCamera = Obj("UICamera", null, new Vector3(0, 0, -100), "UICamera");
            Camera uiCam = k.uiCamera.Add<Camera>();
            uiCam.orthographic = true;
            uiCam.depth = 1;
            // Layer 5 is Unity's built-in UI layer. The UI camera draws only that layer, and the
            // main camera mask stored on UIMenu below is its complement, so each layer belongs to
            // one camera. Depth 1 renders this camera after cameras of lower depth, so the UI
            // lands on top.
            uiCam.cullingMask = 1 << 5;
            k.menu = k.uiCamera.Add<UIMenu>();
            Hints(k.uiCamera.Add<HintsEngine>());
            Obj("EventSystem", k.uiCamera.transform).Add<UnityEngine.EventSystems.EventSystem>();

            k.canvas = Canvas("Canvas", k.uiCamera.transform);
            UIMenu menu = k.menu;
            menu.canvasRect = (RectTransform)k.canvas.transform;
            menu.canvasScaler = k.canvas.GetComponent<CanvasScaler>();
            menu.mainCameraCullingMask = ~(1 << 5);
            menu.openDialogues = new List<GameObject>();
            // Each sprite cuts a 4 by 4 pixel rectangle from the bottom-left of its texture,
            // pivoted at its centre; Sprite.Create needs the texture to be at least that large.
            menu.priveTecSprite = Sprite.Create(Tex("MoreFromLogo"), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            menu.SESprite = Sprite.Create(Tex("MoreFromSE"), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            k.chapterIcon = Sprite.Create(Tex("Chapter2Icon"), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));

            // The menu button starts inactive, and a click calls SetActive(true) on the main menu.
            menu.mainMenuButtonGO = Button("MenuButton", k.canvas.transform, new Vector2(-472, 344), new Vector2(64, 64)).gameObject.Inactive();
            k.mainMenu = Fill("MainMenu", k.canvas.transform).Inactive();
            menu.mainMenu = k.mainMenu;
            On(menu.mainMenuButtonGO.GetComponent<Button>().onClick, k.mainMenu, "SetActive", true);
            MainMenu mainMenu = k.mainMenu.Add<MainMenu>();
            On(Button("MenuFade", k.mainMenu.transform, Vector2.zero, new Vector2(1024, 768)).onClick, mainMenu, "fadeTapped");
            // Chapter 1 loads scene 1 directly. Chapter 2 goes through chapterButtonTapped with
            // the name Chapter2, which matches the iapName of the second IAP element below.
            Button("Chapter1", k.mainMenu.transform, new Vector2(-200, 60), new Vector2(240, 180), menu, "loadLevel", 1);
            Button chapter2 = Button("Chapter2", k.mainMenu.transform, new Vector2(200, 60), new Vector2(240, 180), menu, "chapterButtonTapped", "Chapter2");
            // This lock icon is the lockIcon given to the Chapter2 IAP element.
            GameObject lockIcon = UI("Chapter2Lock", chapter2.transform, new Vector2(80, 60), new Vector2(48, 48));
            Image(lockIcon);

            menu.audioToggle = Toggle("AudioToggle", k.mainMenu.transform, new Vector2(-420, -300), new Vector2(80, 80));
            // Two listeners on the same toggle, added in this order: UIMenu's handler, then the
            // audio manager's.
            On(menu.audioToggle.onValueChanged, menu, "audioToggleValueChanged");
            On(menu.audioToggle.onValueChanged, audio, "AudioToggleValueChanged");

            Button moreFrom = Button("MoreFromButton", k.mainMenu.transform, new Vector2(380, -300), new Vector2(200, 100), menu, "displayBookshelf");
            menu.moreFromImage = moreFrom.GetComponent<Image>();
            menu.moreFromTextGO = Label("MoreFromText", moreFrom.transform, new Vector2(0, -60), new Vector2(200, 30), "", "MoreFrom").gameObject;

            // The mute panel starts hidden; its popup animates in, and its fade button calls
            // MuteMsg.fadeTapped.
            menu.mutePanel = Fill("MutePanel", k.canvas.transform).Inactive();
            MuteMsg mute = menu.mutePanel.Add<MuteMsg>();
            On(Button("MuteFade", menu.mutePanel.transform, Vector2.zero, new Vector2(1024, 768)).onClick, mute, "fadeTapped");
            GameObject mutePopup = UI("MutePopup", menu.mutePanel.transform, Vector2.zero, new Vector2(500, 200));
            mutePopup.Add<AnimateIn>();
            Label("MuteText", mutePopup.transform, Vector2.zero, new Vector2(460, 160), "No sound? Check the mute switch and the volume.");

            // A white full-canvas image that starts inactive. With raycastTarget off, it does not
            // catch taps meant for the UI under it while it is shown.
            menu.fadeImage = Image(Fill("FadeImage", k.canvas.transform).Inactive(), Color.white);
            menu.fadeImage.raycastTarget = false;

            k.iap = Obj("IAPManager").Add<IAPManager>();
            // Both elements cover scenes 13 to 14, the second Basics and PatternsColor builds.
            // Both share the chapter icon, and only Chapter2 has a lock icon.
            IAPElement buyAll = Engine.NewSerializable<IAPElement>();
            buyAll.iapName = "BuyAll"; buyAll.levelStartIndex = 13; buyAll.levelEndIndex = 14; buyAll.icon = k.chapterIcon;
            IAPElement chapter2Element = Engine.NewSerializable<IAPElement>();
            chapter2Element.iapName = "Chapter2"; chapter2Element.levelStartIndex = 13; chapter2Element.levelEndIndex = 14;
            chapter2Element.lockIcon = lockIcon; chapter2Element.icon = k.chapterIcon;
            k.iap.iapElements = new[] { buyAll, chapter2Element };

            // Order matters: Shelf reads k.menu.noInternetPrefab, which Dialogues sets.
            Dialogues(k);
            Purchases(k);
            Shelf(k);
            return k;
        }

        /// <summary>
        /// Gives HintsEngine a dot prefab, a pool of 12 slots that are all null at creation, and a
        /// hand box placed at y -50 along with its renderer.
        /// </summary>
        static void Hints(HintsEngine hints)
        {
            GameObject dot = Prefab("HintDot");
            Shape(dot, new Vector3(0.3f, 0.05f, 0.3f), false);
            dot.layer = 5; // drawn by the UI camera, in whose space HintsEngine places them
            hints.dotPrefab = dot;
            hints.dotPool = new GameObject[12];
            GameObject hand = Box("HintHand", null, new Vector3(0, -50, 0), new Vector3(0.8f, 0.1f, 0.8f), false);
            hand.layer = 5;
            hints.handIconTransform = hand.transform;
            hints.handIconRenderer = hand.GetComponent<Renderer>();
        }

        /// <summary>The dialogues that UIMenu instantiates on the canvas: exit and no connection.</summary>
        static void Dialogues(Kept k)
        {
            GameObject exit = Prefab("ExitDialogue");
            exit.Add<ExitDialogue>();
            Layout(exit, "Exit");
            // The exit dialogue's fade and its No button both call fadeTapped; only Yes calls
            // yesTapped.
            On(Button("ExitFade", exit.transform, Vector2.zero, new Vector2(1024, 768)).onClick, exit.GetComponent<ExitDialogue>(), "fadeTapped");
            GameObject exitPanel = UI("ExitPanel", exit.transform, Vector2.zero, new Vector2(500, 300));
            exitPanel.Add<AnimateIn>();
            Button("ExitYes", exitPanel.transform, new Vector2(-100, -80), new Vector2(150, 80), exit.GetComponent<ExitDialogue>(), "yesTapped");
            Button("ExitNo", exitPanel.transform, new Vector2(100, -80), new Vector2(150, 80), exit.GetComponent<ExitDialogue>(), "fadeTapped");
            k.menu.exitDialoguePrefab = exit;

            GameObject noInternet = Prefab("NoInternet");
            Layout(noInternet, "NoInternet");
            NoInternet notice = noInternet.Add<NoInternet>();
            On(Button("NoInternetFade", noInternet.transform, Vector2.zero, new Vector2(1024, 768)).onClick, notice, "fadeTapped");
            // NoInternet gets the panel's Transform, and the label is parented to it, so the text
            // moves with the panel.
            notice.panel = UI("NoInternetPanel", noInternet.transform, Vector2.zero, new Vector2(500, 300)).transform;
            notice.noInternetMessageText = Label("NoInternetText", notice.panel, Vector2.zero, new Vector2(460, 200), "");
            k.menu.noInternetPrefab = noInternet;

            // The purchase-failed notice follows the same pattern: a fade button to fadeTapped and
            // an animated panel with fixed text.
            GameObject failed = Prefab("PurchaseFailed");
            Layout(failed, "PurchaseFailed");
            PurchaseFailed failedNotice = failed.Add<PurchaseFailed>();
            On(Button("PurchaseFailedFade", failed.transform, Vector2.zero, new Vector2(1024, 768)).onClick, failedNotice, "fadeTapped");
            GameObject failedPanel = UI("PurchaseFailedPanel", failed.transform, Vector2.zero, new Vector2(500, 300));
            failedPanel.Add<AnimateIn>();
            Label("PurchaseFailedText", failedPanel.transform, Vector2.zero, new Vector2(460, 200), "Purchase failed");
            k.menu.purchaseFailedPrefab = failed;
        }

        /// <summary>Gives a prefab root a RectTransform that fills the canvas it is put on.</summary>
        static void Layout(GameObject prefab, string name)
        {
            // AddComponent<RectTransform> replaces the plain Transform, which makes the cast below
            // valid; layer 5 puts the root on the UI layer.
            prefab.AddComponent<RectTransform>();
            prefab.layer = 5;
            RectTransform rt = (RectTransform)prefab.transform;
            // Anchors at 0 and 1 with a zero sizeDelta make the rect match its parent: on a 1024
            // by 768 canvas it is 1024 by 768.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
        }
    }
}
