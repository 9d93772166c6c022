using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Games.Tests
{
    /// <summary>Starts the game as the player does, in a fresh data folder, with the log kept in memory.</summary>
    static class Run
    {
        public static Game Start(ProductVersion version = ProductVersion.Google_Global, SystemLanguage language = SystemLanguage.English, string dataPath = null, string scene = null)
        {
            Engine.Output = null;
            UnityEngine.Random.InitState(1);
            Utopia.InAppPurchaseFactory.Instance.Reset();
            return Game.Start(new GameOptions
            {
                Version = version,
                Language = language,
                Scene = scene,
                DataPath = dataPath ?? NewDataPath(),
            });
        }

        public static string NewDataPath()
        {
            return Path.Combine(Path.GetTempPath(), "games-tests", Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Starts and waits past the splash into level <paramref name="level"/>: a free one is loaded as it is, 13 and 14 only
        /// once Chapter2 is bought as a user buys it (menu, panel, parent gate) and its button has loaded level 13.
        /// </summary>
        public static Game InLevel(int level = 1, ProductVersion version = ProductVersion.Google_Global)
        {
            Game game = Start(version);
            game.Wait(5.5f);
            if (level >= 13) BuyChapter2(game, Utopia.InAppPurchaseResult.SUCCEEDED);
            if (level != 1 && level != 13)
            {
                Application.LoadLevel(level);
                game.Frames(2);
            }
            return game;
        }

        // The gate's rolls: 0 left, 1 down, 2 right, 3 up.
        public static string GateDirection(bool wrong = false) { return new[] { "left", "down", "right", "up" }[(ParentGateGeneric.lastRoll + (wrong ? 2 : 0)) % 4]; }

        /// <summary>Buys Chapter2 as a user does, the store answering <paramref name="answer"/>, and loads level 13 with its button.</summary>
        public static void BuyChapter2(Game game, Utopia.InAppPurchaseResult answer)
        {
            game.Click("MenuButton");
            game.Click("Chapter2");
            Utopia.InAppPurchaseFactory.Instance.NextPurchaseResult = answer;
            PassGate(game);
            game.Click("Chapter2");
            game.Frames(1);
            Assert.Equal(13, Application.loadedLevel);
            Assert.True(IAPManager.Instance.levelUnlockStatuses[14]);
        }

        public static void PassGate(Game game)
        {
            game.Click("BuyButton");
            game.Frames(2);
            game.Swipe(GateDirection());
            game.Frames(2);
        }

        public static Touch Finger(int id, Vector2 at, TouchPhase phase) { return new Touch { fingerId = id, position = at, phase = phase }; }

        /// <summary>One frame with these touches, as a device reports them.</summary>
        public static void Touches(Game game, params Touch[] touches) { Input.SetTouches(touches); game.Frames(1); }

        public static bool Logged(string text) { return Engine.Lines.Any(l => l.Contains(text)); }

        public static GameObject Find(string name) { return Game.Find(name); }
    }
}
