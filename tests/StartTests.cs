/*
 * Tests the start of the game: the splash scene, level 0, hands over to level 1 after a few
 * seconds or at a tap. Once there, the caterpillar walks in and sits; the SE edition shows its own
 * splash instead of the logo.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashHandsOverToLevelOneWhereTheCaterpillarWalksInAndSits()
        {
            Game game = Run.Start();
            Assert.Equal(0, Application.loadedLevel);
            // Six seconds are enough for the splash to hand over by itself.
            game.Wait(6);
            Assert.Equal(1, Application.loadedLevel);
            Assert.Null(Run.Find("SplashScreen"));
            GameObject caterpillar = GameObject.FindGameObjectWithTag("Caterpillar");
            float startX = caterpillar.transform.position.x;
            game.Wait(6);
            // Another six seconds bring the caterpillar more than 5 units to the right of where it
            // started, and its activity ends as Sitting.
            Assert.True(caterpillar.transform.position.x > startX + 5);
            Assert.Equal("Sitting", CaterpillarAI.currentActivity);
        }

        [Fact]
        public void ATapHandsOverAtOnceAndTheSeEditionShowsItsSplashFirst()
        {
            Game game = Run.Start(ProductVersion.Google_SE);
            game.Tap("512,384");
            game.Wait(1.1f);
            Assert.NotNull(Run.Find("SplashSE"));
            Assert.Null(Run.Find("SplashLogo"));
            // The second tap, on the SE splash, hands over to level 1.
            game.Tap("512,384");
            game.Wait(1.1f);
            Assert.Equal(1, Application.loadedLevel);
        }
    }
}
