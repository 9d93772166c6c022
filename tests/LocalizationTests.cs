/*
 * Checks how TextLocalization picks its language: the system language on a first start, a language
 * switched to at run time on later starts, and English for any key the current language lacks.
 */
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void StringsLoadInTheSystemLanguageUnlessAChoiceIsStoredAndFallBackToEnglish()
        {
            string data = Run.NewDataPath();
            Game game = Run.Start(language: SystemLanguage.French, dataPath: data);
            game.Wait(5.5f);
            game.Click("MenuButton");
            Assert.Equal("Plus d'applis", Run.Find("MoreFromText").GetComponent<Text>().text);
            game.Send("LocalizationInit", "switchLanguage", "en");
            Assert.Equal("More apps", TextLocalization.GetString("MoreFrom"));

            // Reusing the same data folder keeps the switch to English made above, so English
            // beats the French system language.
            Run.Start(language: SystemLanguage.French, dataPath: data);
            Assert.Equal("More apps", TextLocalization.GetString("MoreFrom"));

            Run.Start(ProductVersion.Google_SE);
            Assert.Equal("その他のアプリ", TextLocalization.GetString("MoreFrom"));
            Assert.Equal("Buy now", TextLocalization.GetString("BuyNow"));
            Assert.True(Run.Logged("'BuyNow' doesn't have a 'ja' string, falling back to English!"));
        }
    }
}
