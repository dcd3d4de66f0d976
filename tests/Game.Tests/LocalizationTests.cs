/*
 * Checks text lookup in two ways. One key must give its English text. Every congratulation, hint
 * and three-star key must give a non-empty text in each supported language.
 */
using SmartLocalization;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class LocalizationTests {
        /// <summary>
        /// xUnit makes a new instance for every test, so this reset runs before each one.
        /// </summary>
        public LocalizationTests() { Engine.Reset(); }

        [Fact]
        public void GetTextValueReturnsTheLanguageFilesText() {
            Assert.Equal("Tap to continue", LanguageManager.Instance.GetTextValue("Text.TapToContinue"));
        }

        [Fact]
        public void EveryMessageVariantHasATextInEverySupportedLanguage() {
            foreach (SmartCultureInfo culture in LanguageManager.Instance.GetSupportedLanguages()) {
                LanguageManager.Instance.ChangeLanguage(culture.languageCode);
                // The language code and key form the failure message, so a failed assertion names
                // the exact language and key with no text.
                foreach (string[] variants in new[] { MessageVariants.congratulationVariants, MessageVariants.hintVariants, MessageVariants.threeStarsVariants })
                    foreach (string key in variants)
                        Assert.False(string.IsNullOrEmpty(LanguageManager.Instance.GetTextValue(key)), culture.languageCode + " " + key);
            }
        }
    }
}
