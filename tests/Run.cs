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

        /// <summary>Starts and waits past the splash into level <paramref name="level"/> (1 unless a later one is loaded through the level panel).</summary>
        public static Game InLevel(int level = 1, ProductVersion version = ProductVersion.Google_Global)
        {
            Game game = Start(version);
            game.Wait(5.5f);
            if (level != 1)
            {
                Application.LoadLevel(level);
                game.Frames(2);
            }
            return game;
        }

        public static bool Logged(string text) { return Engine.Lines.Any(l => l.Contains(text)); }

        public static GameObject Find(string name) { return Game.Find(name); }
    }
}
