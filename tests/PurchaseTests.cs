/*
 * Drives the paid chapter from the menu. Tapping locked Chapter2 opens a carousel in the default
 * version and a two-option panel in the other. Buying goes through a parent gate and a scripted
 * store, and unlocks, restores and level order follow only what the store reports. The store is
 * the shared InAppPurchaseFactory instance, reset by each Run.Start, so prices, owned items, next
 * results and delayed answers are set on it between clicks. Chapter2 counts as open when levels 13
 * and 14 are both unlocked.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Utopia;
using Xunit;

namespace Games.Tests
{
    public class PurchaseTests
    {
        static InAppPurchaseStore Store { get { return InAppPurchaseFactory.Instance; } }

        /// <summary>Starts, opens the main menu and taps the locked Chapter2 button.</summary>
        static Game Chapter2Tapped(ProductVersion version = ProductVersion.Google_Global, string price = null)
        {
            // The price is set after Run.Start, which resets the store. The default version prices
            // BuyAll and the other prices Chapter2, and the other version also waits longer, 11 s
            // against 6, before the menu is clicked.
            Game game = Run.Start(version);
            if (price != null) Store.SetPrice(version == ProductVersion.Google_Global ? "BuyAll" : "Chapter2", price);
            game.Wait(version == ProductVersion.Google_Global ? 6 : 11);
            game.Click("MenuButton");
            game.Click("Chapter2");
            game.Frames(2);
            return game;
        }

        static string Text(string name) { return Run.Find(name).GetComponent<Text>().text; }

        /// <summary>
        /// offsetMin.y is −1024 while a purchase panel covers the menu and 0 once the panel closes.
        /// </summary>
        static float MenuOffset() { return ((RectTransform)Run.Find("MainMenu").transform).offsetMin.y; }

        /// <summary>
        /// Levels 13 and 14 are the ones Chapter2 unlocks.
        /// </summary>
        static bool Chapter2Open() { return IAPManager.Instance.levelUnlockStatuses[13] && IAPManager.Instance.levelUnlockStatuses[14]; }

        [Fact]
        public void LockedChapterOpensTheCarouselOrTheTwoOptionsAndEscapeClosesThem()
        {
            Game game = Chapter2Tapped(price: "2,99 €");
            Assert.Equal(-1024, MenuOffset());
            Assert.Equal("Unlock every puzzle", Text("Title"));
            Assert.Equal("Get every chapter of the game with one purchase.", Text("Paragraph"));
            // The carousel shows three bullets and exactly three breadcrumbs, the first one on.
            // Clicking the third breadcrumb moves the selection there and shows Slide3.
            Assert.Equal(new[] { "New shape puzzles", "New pattern puzzles", "No ads" }, Enumerable.Range(1, 3).Select(i => Text("BulletText#" + i)));
            Assert.Equal("2,99 €", Text("BuyButtonText"));
            Toggle[] crumbs = Enumerable.Range(1, 3).Select(i => Run.Find("Breadcrumb(Clone)#" + i).GetComponent<Toggle>()).ToArray();
            Assert.Null(Run.Find("Breadcrumb(Clone)#4"));
            Assert.Equal(new[] { true, false, false }, crumbs.Select(t => t.isOn));
            game.Click("Breadcrumb(Clone)#3");
            Assert.Equal(new[] { false, false, true }, crumbs.Select(t => t.isOn));
            Assert.Contains(Engine.AllComponents<Image>(), i => i.enabled && i.sprite != null && i.sprite.name == "Slide3");
            game.Key("escape");
            Assert.Null(Run.Find("CarouselMenu(Clone)"));
            Assert.Equal(0, MenuOffset());

            game = Chapter2Tapped(ProductVersion.Google_SE, "0,99 €");
            Assert.Equal(-1024, MenuOffset());
            // The two-option panel takes its texts from TextLocalization, and the chapter line
            // carries the store price on a second line.
            Assert.Equal(TextLocalization.GetString("Unlock-All"), Text("UnlockAllText"));
            Assert.Equal(TextLocalization.GetString("Unlock-Chapter2") + "\n0,99 €", Text("ChapterText"));
            Assert.Equal(TextLocalization.GetString("RestorePurchases"), Text("RestoreText"));
            game.Key("escape");
            Assert.Null(Run.Find("TwoOptionsMenu(Clone)"));
            Assert.Equal(0, MenuOffset());
        }

        [Fact]
        public void ParentGateAsksForARolledSwipeWobblesAtWrongOnesAndClosesOnATapOutside()
        {
            Game game = Chapter2Tapped();
            game.Click("BuyButton");
            game.Frames(2);
            Assert.Equal("For parents only", Text("ParentsOnlyText"));
            Assert.Equal("Chapter2Icon", Run.Find("GateIcon").GetComponent<Image>().sprite.texture.name);
            Assert.Equal("Swipe " + Run.GateDirection() + " with two fingers", Text("InstructionText"));
            RectTransform panel = (RectTransform)Run.Find("ParentGatePanel").transform;
            // GateDirection(wrong: true) moves two steps round the roll, to the opposite
            // direction. The panel shifts sideways and is back at 0 within a second.
            game.Swipe(Run.GateDirection(wrong: true));
            game.Frames(3);
            Assert.NotEqual(0, panel.anchoredPosition.x);
            game.Wait(1);
            Assert.Equal(0, panel.anchoredPosition.x);
            // A tap on the panel itself also shifts it. A tap at 100,100, outside the panel,
            // closes the gate and leaves the carousel open.
            game.Tap("ParentGatePanel");
            game.Frames(1);
            Assert.NotEqual(0, panel.anchoredPosition.x);
            game.Tap("100,100");
            Assert.Null(Run.Find("ParentGateIAP(Clone)"));
            Assert.NotNull(Run.Find("CarouselMenu(Clone)"));

            // Opening the gate again rolls a new direction, and swiping that direction closes the
            // gate and starts buying BuyAll.
            int lastRoll = ParentGateGeneric.lastRoll;
            game.Click("BuyButton");
            Assert.NotEqual(lastRoll, ParentGateGeneric.lastRoll);
            game.Swipe(Run.GateDirection());
            game.Frames(2);
            Assert.Null(Run.Find("ParentGateIAP(Clone)"));
            Assert.True(Run.Logged("StartBuyProcess: BuyAll"));
        }

        [Fact]
        public void BuyingUnlocksChapter2OnlyWhenTheStoreSaysSoAndItsButtonThenLoadsLevel13()
        {
            Game game = Chapter2Tapped();
            // Offline, passing the gate shows NoInternet and sends nothing to the store.
            game.Network(false);
            Run.PassGate(game);
            Assert.NotNull(Run.Find("NoInternet(Clone)"));
            Assert.Empty(Store.PurchaseRequests);
            game.Click("NoInternetFade");
            game.Network(true);

            // With no result scripted, the purchase ends in the PurchaseFailed dialogue.
            Run.PassGate(game);
            Assert.NotNull(Run.Find("PurchaseFailed(Clone)"));
            game.Click("PurchaseFailedFade");
            game.Click("Chapter2");
            // CANCELLED shows no failure dialogue and leaves Chapter2 locked.
            Store.NextPurchaseResult = InAppPurchaseResult.CANCELLED;
            Run.PassGate(game);
            Assert.Null(Run.Find("PurchaseFailed(Clone)"));
            Assert.False(Chapter2Open());
            Assert.NotNull(Run.Find("Chapter2Lock"));

            game.Click("Chapter2");
            // AnswerLater holds the store's reply. Once a purchase is pending, tapping buy shows
            // PurchaseInProgress instead of the gate.
            Store.AnswerLater = true;
            Run.PassGate(game);
            game.Click("Chapter2");
            game.Click("BuyButton");
            Assert.NotNull(Run.Find("PurchaseInProgress(Clone)"));
            Assert.Null(Run.Find("ParentGateIAP(Clone)"));
            // The delayed SUCCEEDED closes the progress dialogue, unlocks 13 and 14, stores
            // BuyAllPurchased, removes the lock and registers exactly one purchase.
            Store.AnswerPending(InAppPurchaseResult.SUCCEEDED);
            game.Frames(1);
            Assert.Null(Run.Find("PurchaseInProgress(Clone)"));
            Assert.True(Chapter2Open());
            Assert.Equal(1, PlayerPrefs.GetInt("BuyAllPurchased"));
            Assert.Null(Run.Find("Chapter2Lock"));
            RegisteredPurchase told = Assert.Single(Store.RegisteredPurchases);
            Assert.Equal(("BuyAll", "com.example.app.free.android"), (told.sku, told.productId));
            // Three requests, one for each gate passed while online: the failed one, the cancelled
            // one and the delayed one.
            Assert.Equal(new[] { "BuyAll", "BuyAll", "BuyAll" }, Store.PurchaseRequests);

            // Once unlocked, Chapter2's button loads level 13.
            game.Click("Chapter2");
            game.Frames(1);
            Assert.Equal(13, Application.loadedLevel);
        }

        [Fact]
        public void RestoreUnlocksWhatTheStoreSaysIsOwned()
        {
            Game game = Chapter2Tapped();
            // Restoring with Chapter2 owned stores Chapter2Purchased rather than BuyAllPurchased
            // and still opens both levels.
            Store.SetOwned("Chapter2", true);
            game.Click("RestoreButton");
            Assert.Null(Run.Find("CarouselMenu(Clone)"));
            Assert.True(Chapter2Open());
            Assert.Equal(1, PlayerPrefs.GetInt("Chapter2Purchased"));
            Assert.Equal(0, PlayerPrefs.GetInt("BuyAllPurchased", 0));
            Assert.Null(Run.Find("Chapter2Lock"));
        }

        [Fact]
        public void AnEndedLevelLoadsTheNextUnlockedOneAndWrapsToLevelOne()
        {
            Game game = Run.InLevel(12);
            // Ends the current level and expects the given level 1.6 s later.
            void Next(int expected)
            {
                GameObject.FindWithTag("Caterpillar").SendMessage("loadNextLevel");
                game.Wait(1.6f);
                Assert.Equal(expected, Application.loadedLevel);
            }
            // With Chapter2 locked, the level after 12 wraps to 1. Once it is bought, 13 leads to
            // 14, and 14 wraps to 1.
            Next(1);
            Run.BuyChapter2(game, InAppPurchaseResult.ALREADY_OWNED); // unlocks as SUCCEEDED does
            Next(14);
            Next(1);
        }

        [Fact]
        public void GateGestureNeedsOneAxisOverThreeTimesTheOtherAndAFifthOfTheScreenHeight()
        {
            // At height 768 a fifth is 153.6 px, so 154 up passes and 153 down fails. One axis
            // must also exceed three times the other. 250 against 60 passes, 150 alone is too
            // short, 300 against 100 is exactly three and fails, and 200 against 200 has no ruling
            // axis.
            ParentGateGeneric gate = new GameObject("Gate").AddComponent<ParentGateGeneric>();
            Assert.Equal(768, Screen.height);
            Assert.Equal(GateInstructionType.Right, gate.evaluateGesture(new Vector2(250, 60)));
            Assert.Equal(GateInstructionType.Left, gate.evaluateGesture(new Vector2(-160, 50)));
            Assert.Equal(GateInstructionType.Up, gate.evaluateGesture(new Vector2(0, 154)));
            Assert.Equal(GateInstructionType.Down, gate.evaluateGesture(new Vector2(40, -300)));
            Assert.Equal(GateInstructionType.Invalid, gate.evaluateGesture(new Vector2(150, 0)));
            Assert.Equal(GateInstructionType.Invalid, gate.evaluateGesture(new Vector2(0, -153)));
            Assert.Equal(GateInstructionType.Invalid, gate.evaluateGesture(new Vector2(300, 100)));
            Assert.Equal(GateInstructionType.Invalid, gate.evaluateGesture(new Vector2(-200, 200)));
        }
    }
}
