/*
 * Tests a separate "legacy" scene with a no-internet dialogue and a PriveTecButton that opens a
 * bookshelf. Legacy starts that scene and lets two frames run so its objects exist. The first test
 * calls it again for each scripted touch case. The dialogue takes taps meant for the button until
 * a tap on its fade or on its blue background removes it. After that, the activated button, tagged
 * Button, opens BookShelf(Clone).
 */
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class LegacyTests
    {
        static Game Legacy()
        {
            Game game = Run.Start(scene: "legacy");
            game.Frames(2);
            return game;
        }

        static PriveTecButton Button() { return Run.Find("PriveTecButton").GetComponent<PriveTecButton>(); }

        [Fact]
        public void DialogueLayerHoldsTheMainCamerasInputUntilItsFadeOrBlueBackgroundRemovesIt()
        {
            Game game = Legacy();
            // Takes six log lines from the first "No internet", skipping warnings and errors: the
            // message in three languages, with ga repeating the English.
            string[] demo = Engine.Lines.Where(l => !l.Contains("WARNING") && !l.Contains("ERROR")).SkipWhile(l => !l.Contains("No internet")).Take(6).ToArray();
            string[] said = { "No internet", "Swipe up", "Pas de connexion", "Glissez vers le haut", "No internet", "Swipe up" }; // en, fr, ga falls back to en
            Assert.All(Enumerable.Range(0, 6), i => Assert.Contains(said[i], demo[i]));

            GameObject message = Run.Find("Message");
            // The text shown on screen is the Japanese one, on the UIDialogues layer.
            Assert.StartsWith("インターネットに", message.GetComponent<TextMesh>().text);
            Assert.Equal(LayerMask.NameToLayer("UIDialogues"), message.layer);
            game.Wait(0.6f);
            // After 0.6 seconds the fade's alpha has reached 0.75.
            Assert.Equal(0.75f, Run.Find("Fade").GetComponent<Renderer>().material.color.a, 3);

            Run.Find("PriveTecButton").SendMessage("activateButton");
            game.Wait(1.1f);
            game.Tap("PriveTecButton"); // the fade covers the screen and takes the tap; the button does not see it
            Assert.True(Run.Logged("Fade tapped"));
            // The tap on the fade removes the dialogue camera, but the shelf opens only on a
            // second tap.
            Assert.Null(Run.Find("DialogueCamera"));
            Assert.Null(Run.Find("BookShelf(Clone)"));
            game.Tap("PriveTecButton"); // the main camera's input is back
            Assert.NotNull(Run.Find("BookShelf(Clone)"));

            // A touch on the fade (over the button) that the system cancels, or that lifts behind three untracked touches, ends as a lift does.
            Vector2 at = Game.ScreenPoint("PriveTecButton");
            foreach (Touch[] end in new[] { new[] { Run.Finger(0, at, TouchPhase.Canceled) }, new[] { Run.Finger(3, at, TouchPhase.Began), Run.Finger(4, at, TouchPhase.Began), Run.Finger(5, at, TouchPhase.Began), Run.Finger(0, at, TouchPhase.Ended) } })
            {
                game = Legacy();
                Run.Touches(game, Run.Finger(0, at, TouchPhase.Began));
                Run.Touches(game, end);
                Run.Touches(game);
                // Both the cancelled touch and the touch lifted behind three other touches log
                // Fade tapped and remove the dialogue camera.
                Assert.True(Run.Logged("Fade tapped") && Run.Find("DialogueCamera") == null);
            }
        }

        [Fact]
        public void MoreFromButtonFadesInBouncesAndATapOpensTheShelf()
        {
            Game game = Legacy();
            game.Tap("BlueBG"); // the dialogue's blue background removes it too
            Assert.Null(Run.Find("NoInternetDialogue"));
            Assert.False(Run.Logged("Fade tapped"));
            PriveTecButton button = Button();
            GUITexture texture = button.GetComponent<GUITexture>();
            // The button is a square 17% of 768 px wide, 10 px from the right of a 1024-wide
            // screen and 10 px up. 768 * 0.17 = 130.56, so x = 1024 - 130.56 - 10 = 883.44.
            Assert.Equal(new Rect(1024 - 768 * 0.17f - 10, 10, 768 * 0.17f, 768 * 0.17f), texture.pixelInset);
            // The glow is twice the size (34%) and centred on the button by offsetting half the
            // button's size: x = 883.44 - 65.28 = 818.16.
            Assert.Equal(new Rect(texture.pixelInset.x - 768 * 0.17f / 2, 10 - 768 * 0.17f / 2, 768 * 0.34f, 768 * 0.34f), button.glowGuiTexture.pixelInset);
            Assert.Equal("More apps", button.moreFromGuiText.text);
            Assert.Equal(0f, texture.color.a);
            game.Tap("PriveTecButton"); // not tagged Button yet
            Assert.Null(Run.Find("BookShelf(Clone)"));

            game.Send("PriveTecButton", "activateButton", null);
            game.Wait(1.1f);
            Assert.Equal("Button", button.tag);
            // After activateButton and 1.1 seconds, the button is tagged Button, its alpha has
            // risen from 0 to 0.5 and the glow is visible.
            Assert.Equal(0.5f, texture.color.a);
            Assert.True(button.glowGuiTexture.color.a > 0);

            game.Send("PriveTecButton", "bounce", null);
            game.Wait(0.2f);
            // Within 0.2 seconds a bounce lifts the inset above 30 px.
            Assert.True(texture.pixelInset.y > 30);
            game.Tap("PriveTecButton");
            game.Wait(0.3f); // the jump ends where it stands, rests 0.2 s and stops
            Assert.False(button.bouncing);
            Assert.Equal(10f, texture.pixelInset.y);
            Assert.NotNull(Run.Find("BookShelf(Clone)"));
            // Opening the shelf stores 1 under UserLookedAtLatestBookshelf in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt("UserLookedAtLatestBookshelf"));
        }
    }
}
