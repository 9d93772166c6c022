using System.IO;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void StringsLoadInTheSystemLanguageUnlessAChoiceIsStoredAndFallBackToEnglish()
        {
            Run.Start(language: SystemLanguage.French);
            Assert.Equal("Plus d'applis", TextLocalization.GetString("MoreFrom"));

            string data = Run.NewDataPath();
            Directory.CreateDirectory(data);
            Run.Start(language: SystemLanguage.French, dataPath: data);
            Object.FindObjectOfType<LocalizationScript>().switchLanguage(Languages.en);
            Run.Start(language: SystemLanguage.French, dataPath: data);
            Assert.Equal("More apps", TextLocalization.GetString("MoreFrom"));

            Run.Start(ProductVersion.Google_SE);
            Assert.Equal("その他のアプリ", TextLocalization.GetString("MoreFrom"));
            Assert.Equal("Buy now", TextLocalization.GetString("BuyNow"));
            Assert.True(Run.Logged("'BuyNow' doesn't have a 'ja' string, falling back to English!"));
        }
    }
}
