/*
 * Drives the main menu through the shared Boot base by clicking named objects, pressing back and
 * waiting. It then asserts on the top popup, the open panel, the active scene, player fields and
 * files written under the persistent data path. Each test starts connected, with the store
 * answering unpaid. Tests that cut the network or pay the store rely on that reset, or set the
 * value back themselves. OpenMainMenu is the usual first step, and ReopenMainMenu shows the menu a
 * second time within one test. The share tests model leaving the app by pausing the engine for a
 * set time around the Share click.
 */
using System.IO;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
    public class MenuTests : Boot {
        /// <summary>
        /// Runs before every test, because xUnit makes a new instance per test. Tests that switch
        /// the network off or the store to paid can leave them so and still start the next test
        /// connected and unpaid.
        /// </summary>
        public MenuTests() {
            Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            BillingService.AnswerPaidForTests(false);
        }

        /// <summary>
        /// Reads the object named Message. Tests read it right after a Message Popup opens to check
        /// what the popup says.
        /// </summary>
        static string Message { get { return Find<Text>("Message").text; } }

        /// <summary>
        /// Presses back, then waits two seconds before any assertion about the menu.
        /// </summary>
        void OpenMainMenu() {
            Host.Back();
            Host.Wait(2f);
        }

        /// <summary>
        /// Goes to Play and comes back, so the menu opens a second time in one test. This checks
        /// that a popup already answered does not return.
        /// </summary>
        void ReopenMainMenu() {
            Host.Click("Play");
            Host.Wait(2f);
            OpenMainMenu();
        }

        [Fact]
        public void FirstStartWaitsForTheLanguageThenSyncsTheSaveToTheCloudUnderTheBlocker() {
            // With languageSet false the menu holds off: the cloud indicator stays white and no
            // cloud save.json exists until the flag turns true.
            PluginManager.languageSet = false;
            OpenMainMenu();
            var indicator = Find<CloudSaveIndicator>("CloudSaveIndicator");
            Assert.Equal(Color.white, indicator.image.color);
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "cloud", "save.json")));

            PluginManager.languageSet = true;
            // A fifth of a second after the language is set is enough for the sync. The indicator
            // turns green, auto sync is on and the cloud copy exists.
            Host.Wait(0.2f);
            Assert.Equal(Color.green, indicator.image.color);
            Assert.True(Player.autoSyncEnabled);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "cloud", "save.json")));
            // No popup is left over once the sync is done. The endless best label shows the
            // English text with 0.
            Assert.Null(Panels.GetTopPopup());
            Assert.Equal("Best:\n0", Find<Text>("EndlessBest").text);
        }

        [Fact]
        public void At35DiamondsALaterOpenUnlocksTheEvilHeroesAndKeepsItsMessageOpen() {
            OpenMainMenu();
            Host.Click("Play");
            Host.Wait(2f);
            // The diamond count is raised while away from the menu, so the unlock is judged on the
            // later open and not the first one.
            Player.totalDiamondPickedUp = 35;
            OpenMainMenu();
            Assert.True(SaveManager.Instance.GetGraphicsCollection().characterStyles[1].styleAcquired);
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.Equal("The evil heroes are unlocked!", Message);

            // Opening customization stays in the mainMenu scene. After the wait, the customization
            // panel is open and the unlock message is gone.
            Host.Click("MenuCustomization");
            Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
            Host.Wait(2f);
            Assert.Equal("Character Customization Panel", Panels.GetCurrentlyOpenPanelID());
            Assert.Null(Panels.GetTopPopup());
        }

        [Fact]
        public void ThreePlayedLevelsOpenTheReviewPopupOnceAndRateAsksTheStore() {
            // Three levels played since the last rating bring up the review popup. Showing it
            // resets the counter to 0.
            Player.levelsPlayedSinceLastRating = 3;
            OpenMainMenu();
            Assert.Equal("Review Popup", Panels.GetTopPopup());
            Assert.Equal(0, Player.levelsPlayedSinceLastRating);

            Host.Click("Rate");
            Host.Wait(0.5f);
            Assert.Null(Panels.GetTopPopup());
            Assert.Equal(1, PluginManager.social.reviewRequests);
            // Rating stops the popup for good. The counter is set to 3 again, and the reopened
            // menu still shows nothing.
            Assert.True(Player.rateItSuppressed);

            Player.levelsPlayedSinceLastRating = 3;
            ReopenMainMenu();
            Assert.Null(Panels.GetTopPopup());
        }

        [Fact]
        public void RateWithoutInternetSaysSoAndAsksAgainLater() {
            Player.levelsPlayedSinceLastRating = 3;
            OpenMainMenu();
            // The network is cut only after the popup is up, so the Rate click is what meets no
            // connection. No review is requested and rating is not suppressed, so the popup can be
            // asked again.
            Engine.InternetReachability = NetworkReachability.NotReachable;
            Host.Click("Rate");
            Host.Wait(0.5f);
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.StartsWith("<color=#00DDFFFF>No internet connection.", Message);
            Assert.Equal(0, PluginManager.social.reviewRequests);
            Assert.False(Player.rateItSuppressed);
        }

        [Fact]
        public void EndlessWaitsForTheFirstAntigravityLevelThenLoadsThroughTheLoadingScene() {
            OpenMainMenu();
            Host.Click("PlayEndless");
            Host.Wait(0.5f);
            // Endless is refused with the level-10 message until antigravity_001 has a released
            // character.
            Assert.Equal("Complete level 10 first.", Message);

            Host.Click("Yes");
            // Once releasedCharacters is 1, the next click goes straight to loadingScene, with no
            // wait, and endless mode is on.
            SaveManager.Instance.GetLevelData("antigravity_001").releasedCharacters = 1;
            Host.Click("PlayEndless");
            Assert.Equal("loadingScene", SceneManager.GetActiveScene().name);
            Assert.True(PluginManager.endlessModeOn);
        }

        [Fact]
        public void MoreGamesOpensThePanelWhenConnectedAndSaysNoInternetOtherwise() {
            OpenMainMenu();
            // The shown count is read first, so the check is relative to whatever count earlier
            // use left.
            int shown = ZalderexMoreGames.MoreGamesPanelController.Instance.shown;
            Host.Click("MoreGames");
            Assert.Equal(shown + 1, ZalderexMoreGames.MoreGamesPanelController.Instance.shown);
            Assert.Null(Panels.GetTopPopup());

            Engine.InternetReachability = NetworkReachability.NotReachable;
            Host.Click("MoreGames");
            Assert.Equal(shown + 1, ZalderexMoreGames.MoreGamesPanelController.Instance.shown);
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            // Reachability is also set back within this test, not only by the next constructor.
            Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        [Fact]
        public void OptionsTogglesAndLanguageAreSavedOnCloseAndKeptAfterARestart() {
            OpenMainMenu();
            Host.Click("Options");
            Host.Wait(1f);
            // Each click flips one setting: music off, graphics quality down, and the language on
            // to German. The social toggle logs in on its first click and out on its second.
            Host.Click("MusicToggle");
            Host.Click("GraphicsToggle");
            Host.Click("Language");
            Host.Click("SocialToggle");
            Assert.True(PluginManager.social.IsLoggedIn());
            Host.Click("SocialToggle");
            Assert.False(PluginManager.social.IsLoggedIn());
            Assert.False(Player.musicEnabled);
            float volume;
            Assert.True(AudioConfigDatabase.Instance.audioMixer.GetFloat("MusicVolume", out volume));
            // With music off, the MusicVolume mixer parameter reads -80.
            Assert.Equal(-80f, volume);
            Assert.Equal("Deutsch", Find<Text>("LanguageName").text);

            // Leaving options puts the menu in German, as the Bestwert label shows.
            Host.Click("OptionsBack");
            Host.Wait(2f);
            Assert.Equal("Bestwert:\n0", Find<Text>("EndlessBest").text);

            // Starting the host again must bring back music off, sound on, low quality and de.
            // This shows the settings were saved and not only held in memory.
            Host.Start();
            Host.Wait(2f);
            Assert.False(Player.musicEnabled);
            Assert.True(Player.soundEnabled);
            Assert.False(Player.highQuality);
            Assert.Equal("de", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        }

        [Fact]
        public void WithoutTheCloudSavePluginOptionsOpenWithAutoSyncOffAndTheLanguageShown() {
            OpenMainMenu();
            Player.autoSyncEnabled = true;
            // With the cloud save plugin gone, the auto sync toggle starts at 0 even though the
            // player field says true.
            PluginManager.cloudSave = null;
            Host.Click("Options");
            Host.Wait(1f);
            Assert.Equal("English", Find<Text>("LanguageName").text);
            Assert.Equal(0, Find<ToggleButton>("AutoSyncToggle").startState);
        }

        [Fact]
        public void RestoreWithAnUnpaidStoreShowsTheFailMessage() {
            OpenMainMenu();
            Host.Click("Options");
            Host.Wait(1f);
            // The constructor left the store unpaid, so restore ends with the red Restore failed
            // message.
            Host.Click("RestorePurchases");
            Host.Wait(0.5f);
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.StartsWith("<color=#ff0000ff>Restore failed.", Message);
        }

        void OpenShareLooks() {
            OpenMainMenu();
            Host.Click("ShareLooks");
            Host.Wait(1f);
        }

        /// <summary>
        /// Share is clicked, the app is paused for the given seconds, and then unpaused. The half
        /// second after that lets a reward popup appear.
        /// </summary>
        void ShareAndComeBackAfter(float seconds) {
            Host.Click("Share");
            Engine.SetApplicationPaused(true);
            Host.Wait(seconds);
            Engine.SetApplicationPaused(false);
            Host.Wait(0.5f);
        }

        [Fact]
        public void ShareLooksShowsTheSavedOutfitsAndSharingPaysOnceIn24Hours() {
            var cap = SaveManager.Instance.GetSavedCharacterGraphicsDataWithID("hat_cap");
            // The cap goes on slot 0 only, so Look 1 shows its sprite and Look 2 has no headwear
            // active.
            SaveManager.Instance.SetCharacterItem(0, cap, CharacterCustomizationPanelController.CategoryType.headwear);
            OpenShareLooks();
            Assert.Same(cap.sprite, Find<UICharacter>("Look 1").headwear.sprite);
            Assert.False(Find<UICharacter>("Look 2").headwear.gameObject.activeSelf);

            // Six seconds away counts as a share: 15 candies are paid, a popup opens, and
            // save.json already holds the new total.
            ShareAndComeBackAfter(6f);
            Assert.Single(PluginManager.social.shared);
            Assert.Equal(15, Player.totalCandies);
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.Contains("\"totalCandies\": 15,", File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));

            Host.Click("Yes");
            Host.Wait(0.5f);
            // A second share is recorded by the social plugin but pays nothing more, so the total
            // stays at 15.
            ShareAndComeBackAfter(6f);
            Assert.Equal(2, PluginManager.social.shared.Count);
            Assert.Equal(15, Player.totalCandies);
        }

        [Fact]
        public void LeavingTheAppADayAfterARewardedShareWithoutSharingPaysNothing() {
            OpenShareLooks();
            ShareAndComeBackAfter(6f);
            Host.Click("Yes");
            // The share timer is set to now, then the app is left without clicking Share. Coming
            // back pays nothing, so the total stays at 15.
            Player.androidShareTimer = System.DateTime.Now;
            Engine.SetApplicationPaused(true);
            Host.Wait(6f);
            Engine.SetApplicationPaused(false);
            Assert.Equal(15, Player.totalCandies);
        }

        [Fact]
        public void ComingBackWithin5SecondsOfAShareIsNoShare() {
            OpenShareLooks();
            // Two seconds away is under the five-second limit, so no candies are paid and no popup
            // opens.
            ShareAndComeBackAfter(2f);
            Assert.Equal(0, Player.totalCandies);
            Assert.Null(Panels.GetTopPopup());
        }

        [Fact]
        public void AMapLeftWithinASecondStillDropsItsLocksWhenAllLevelsAreBought() {
            // Started again and left for the menu at once, so the map is up for less than a second.
            Host.Start();
            // The lock object is captured on the map just after the restart, before the menu
            // opens, so that map is up for less than a second.
            var locked = GameObject.Find("Locked antigravity");
            OpenMainMenu();
            Host.Click("Play");
            Host.Wait(2f);
            Host.Click("NextSection");
            Host.Wait(3f);
            // The store answers paid only for the EarlyUnlock click and is set back at once, so
            // the rest of the run sees unpaid.
            BillingService.AnswerPaidForTests(true);
            Host.Click("EarlyUnlock");
            BillingService.AnswerPaidForTests(false);
            // The lock captured from the briefly shown map must still be deactivated.
            Assert.False(locked.activeSelf);
        }

        [Fact]
        public void TheExitQuestionClosesOnNoAndQuitsOnExit() {
            OpenMainMenu();
            // Back on the main menu asks to quit. No closes the question without quitting, and a
            // second back then Exit sets QuitRequested.
            Host.Back();
            Host.Wait(0.5f);
            Assert.Equal("Do you want to quit?", Message);
            Host.Click("No");
            Host.Wait(0.5f);
            Assert.Null(Panels.GetTopPopup());
            Assert.False(Engine.QuitRequested);

            Host.Back();
            Host.Wait(0.5f);
            Host.Click("Exit");
            Assert.True(Engine.QuitRequested);
        }
    }
}
