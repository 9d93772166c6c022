/*
 * Plays the menu through clicks and key presses. Opening the menu stops time and loading a chapter
 * closes it. The back key unwinds dialogues one at a time down to an exit dialogue. The audio
 * toggle stops the music and is remembered on the next launch. A level change fades through white
 * while input is held off. Each test starts a fresh game, so saved state carries over only where
 * the same data path is passed to Run.Start again.
 */
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class MenuTests
    {
        [Fact]
        public void MenuButtonOpensTheMenuWhichStopsTimeAndChapter1LoadsLevelOne()
        {
            Game game = Run.InLevel(2);
            game.Click("MenuButton");
            Assert.NotNull(Run.Find("MainMenu"));
            // Time stops while the menu is open; it runs again once Chapter1 has loaded its level.
            Assert.Equal(0, Time.timeScale);
            Assert.Contains(UIMenu.Instance.mainMenu, UIMenu.Instance.openDialogues);
            game.Click("Chapter1");
            // One frame lets the level load take effect before the checks.
            game.Frames(1);
            Assert.Equal(1, Application.loadedLevel);
            Assert.Null(Run.Find("MainMenu"));
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void BackKeyClosesTheTopmostDialogueThenShowsTheExitDialogueWhoseYesQuits()
        {
            Game game = Run.InLevel();
            game.Click("MenuButton");
            game.Click("AudioToggle");
            game.Click("AudioToggle");
            Assert.NotNull(Run.Find("MutePanel"));
            // Escape closes only the topmost dialogue: first the mute panel, then the main menu,
            // after which time runs again.
            game.Key("escape");
            Assert.Null(Run.Find("MutePanel"));
            Assert.NotNull(Run.Find("MainMenu"));
            game.Key("escape");
            Assert.Null(Run.Find("MainMenu"));
            Assert.Equal(1, Time.timeScale);

            UIMenu.Instance.DisplayNoConnectionDialogue();
            game.Frames(1);
            Assert.Equal("No internet connection. Please connect and try again.", Run.Find("NoInternetText").GetComponent<Text>().text);
            // The no-connection dialogue is closed by escape like any other dialogue.
            game.Key("escape");
            Assert.Null(Run.Find("NoInternet(Clone)"));

            // With nothing open, escape opens the exit dialogue. It stops time, and its panel
            // starts below full scale and grows to 1 within 0.4 s.
            game.Key("escape");
            Assert.NotNull(Run.Find("ExitDialogue(Clone)"));
            Assert.Equal(0, Time.timeScale);
            Assert.True(Run.Find("ExitPanel").transform.localScale.x < 1);
            game.Wait(0.4f);
            Assert.Equal(1, Run.Find("ExitPanel").transform.localScale.x);
            game.Key("escape");
            Assert.Null(Run.Find("ExitDialogue(Clone)"));
            Assert.Equal(1, Time.timeScale);
            // A second round: escape opens the exit dialogue again, and its yes button quits.
            game.Key("escape");
            game.Click("ExitYes");
            Assert.True(game.Quit);
        }

        [Fact]
        public void AudioTogglePausesTheMusicAndTheNextLaunchStartsMuted()
        {
            string data = Run.NewDataPath();
            Game game = Run.Start(dataPath: data);
            // 5.5 s gets past the splash, the same wait Run.InLevel uses.
            game.Wait(5.5f);
            AudioSource music = AudioManager.Instance.bgMusicSource;
            Assert.True(music.isPlaying);
            Assert.Equal("background", music.clip.name);
            // While the music fades in, the volume sits between 0.1 and 0.9; two seconds later it
            // is full.
            Assert.InRange(music.volume, 0.1f, 0.9f);
            game.Wait(2);
            Assert.Equal(1f, music.volume);
            game.Click("MenuButton");
            game.Click("AudioToggle");
            Assert.False(music.isPlaying);
            Assert.Equal(1, PlayerPrefs.GetInt("MusicMuted"));

            // With the same data folder, the stored MusicMuted flag keeps the music silent and the
            // toggle on at the next launch.
            game = Run.Start(dataPath: data);
            game.Wait(5.5f);
            Assert.False(AudioManager.Instance.bgMusicSource.isPlaying);
            Assert.True(UIMenu.Instance.audioToggle.isOn);
        }

        [Fact]
        public void LevelChangeFadesWhiteLoadsTheNextLevelAndReenablesInput()
        {
            Game game = Run.InLevel();
            game.Wait(1);
            Assert.Equal(60, Application.targetFrameRate);
            Camera.main.SendMessage("enableInput", false);
            GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("loadNextLevel");
            // 1.45 s after loadNextLevel the white fade is nearly opaque and the level has not
            // changed. By 1.55 s level 2 has loaded, with input still off. Input returns 0.2 s
            // later while the fade clears, and the fade object is off a second after that.
            game.Wait(1.45f);
            Image fade = UIMenu.Instance.fadeImage;
            Assert.True(fade.gameObject.activeSelf && fade.color.a > 0.9f);
            Assert.True(Run.Logged("sound: whiteFade0"));
            game.Wait(0.1f);
            Assert.Equal(2, Application.loadedLevel);
            Assert.False(TapAndSwipeController.inputEnabled);
            game.Wait(0.2f);
            Assert.True(TapAndSwipeController.inputEnabled);
            Assert.True(fade.gameObject.activeSelf && fade.color.a < 0.9f);
            game.Wait(1);
            Assert.False(fade.gameObject.activeSelf);
            Assert.NotNull(Run.Find("Settings"));
        }
    }
}
