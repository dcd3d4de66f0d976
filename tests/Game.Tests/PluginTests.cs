/*
 * Exercises the plugin layer without the menu. Each test builds a game start from saved progress
 * and a PluginManager object. It then drives ads, purchases, connectivity, cloud sync, language
 * and scene loading, and checks the raised events and the saved data. Every test gets its own
 * random folder under the temp path as persistent data. Dispose removes that folder and sets the
 * store and network back. Calling StartGame again mid-test shows what a fresh start reads back
 * from that folder.
 */
using System.Collections.Generic;
using System.IO;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    public class PluginTests : System.IDisposable {
        public PluginTests() {
            Engine.Reset();
            // A random folder per test keeps save files apart, so a later StartGame reads only
            // what this test wrote.
            Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "plugin-tests-" + Path.GetRandomFileName());
            BillingService.AnswerPaidForTests(false);
        }

        public void Dispose() {
            BillingService.AnswerPaidForTests(false);
            Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // The folder is removed with all it holds, but only if the test created it.
            if (Directory.Exists(Engine.PersistentDataPath)) Directory.Delete(Engine.PersistentDataPath, true);
        }

        /// <summary>A start of the game: the saved progress, and the PluginManager as the first scene holds it.</summary>
        static void StartGame() {
            // Resetting first keeps a repeated start from seeing objects left by the earlier one
            // in the same test.
            Engine.Reset();
            SaveTests.StartDatabasesAndSave(false);
            new GameObject("PluginManager").AddComponent<PluginManager>();
        }

        [Fact]
        public void ARewardedVideoReportsItsPlacementsRewardOnce() {
            StartGame();
            var rewards = new List<eAdReward>();
            bool cancelled = false;
            PluginManager.ads.OnVideoFinished += r => rewards.Add(r);
            PluginManager.ads.OnVideoCancelled += () => cancelled = true;
            // Showing the rewarded placement raises OnVideoFinished once with revive, and the
            // cancel event never fires.
            Assert.True(PluginManager.ads.IsFullscreenAdAvailable(eAdNetwork.SuperSonic));
            PluginManager.ads.ShowFullscreenAd("ReviveRewarded");
            Assert.Equal(new[] { eAdReward.revive }, rewards);
            Assert.False(cancelled);
        }

        [Fact]
        public void OfferwallCreditsAreSavedAsCandyAndReportedAsEarned() {
            StartGame();
            int earned = -1;
            PluginManager.ads.OnVirtualCurrencyEarned += e => earned = e;
            // 40 credits waiting at the offerwall are reported as 40 earned when it is shown. A
            // fresh start then reads 40 candies from the save.
            IronSourceStandIn.AddOfferwallCredits(40);
            Assert.True(PluginManager.ads.IsOfferwallAvailable());
            PluginManager.ads.ShowOfferwall();
            Assert.Equal(40, earned);
            StartGame();
            Assert.Equal(40, SaveManager.Instance.GetPlayerData().totalCandies);
        }

        [Fact]
        public void APurchaseAndARestoreFailUnpaidAndAPaidPurchaseIsCreditedAndSaved() {
            StartGame();
            var failed = new List<eIAP>();
            var succeeded = new List<eIAP>();
            PluginManager.iap.OnPurchaseFailed += (id, error) => failed.Add(id);
            PluginManager.iap.OnPurchaseSuccess += id => succeeded.Add(id);
            Assert.True(PluginManager.iap.IsAvailable());
            Assert.Equal("0.99", PluginManager.iap.GetIAPProducts()[eIAP.candyPackSmall].price);

            // Unpaid, the purchase fails with its id, and the restore ends done but unsuccessful.
            // restoreDone is cleared first, so the true seen afterwards comes from this restore.
            PluginManager.iap.PurchaseProduct(eIAP.candyPackSmall);
            PluginManager.restoreDone = false;
            PluginManager.iap.RestorePurchase();
            Assert.Equal(new[] { eIAP.candyPackSmall }, failed);
            Assert.Empty(succeeded);
            Assert.Equal(0, SaveManager.Instance.GetPlayerData().totalCandies);
            Assert.True(PluginManager.restoreDone);
            Assert.False(PluginManager.restoreSuccess);

            // Paid, allBoost succeeds, and the next start reads 5 helmets and 5 twins from the
            // save.
            BillingService.AnswerPaidForTests(true);
            PluginManager.iap.PurchaseProduct(eIAP.allBoost);
            Assert.Equal(new[] { eIAP.allBoost }, succeeded);
            StartGame();
            Assert.Equal(5, SaveManager.Instance.GetPlayerData().helmetIAP);
            Assert.Equal(5, SaveManager.Instance.GetPlayerData().twinsIAP);
        }

        [Fact]
        public void AnEarlyUnlockOpensItsSectionBeforeSuccessIsRaised() {
            StartGame();
            BillingService.AnswerPaidForTests(true);
            bool openAtSuccess = false;
            // The handler reads isOpened at the moment success is raised, so true means the
            // section opened before the event.
            PluginManager.iap.OnPurchaseSuccess += id => openAtSuccess = SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(SectionID.antigravity).isOpened;
            PluginManager.iap.PurchaseProduct(eIAP.earlyUnlockAntigravity);
            Assert.True(openAtSuccess);
        }

        [Fact]
        public void IsConnectedAnswersBeforeItReturns() {
            StartGame();
            bool? connected = null;
            // The nullable is checked straight after each call, so the callback must have run
            // before IsConnected returns.
            PluginManager.Instance.IsConnected(c => connected = c);
            Assert.True(connected);
            Engine.InternetReachability = NetworkReachability.NotReachable;
            PluginManager.Instance.IsConnected(c => connected = c);
            Assert.False(connected);
        }

        [Fact]
        public void ANewInstallGetsTheProgressBackFromTheCloudSave() {
            StartGame();
            SaveManager.Instance.GetPlayerData().totalStars = 10;
            bool? synced = null;
            // Syncing puts the 10 stars in the cloud copy. After save.json is deleted, the new
            // start has 0, and the next sync brings 10 back.
            SaveManager.Instance.Syncronize(ok => synced = ok);
            Assert.True(synced);

            File.Delete(Path.Combine(Engine.PersistentDataPath, "save.json"));
            StartGame();
            Assert.Equal(0, SaveManager.Instance.GetPlayerData().totalStars);
            SaveManager.Instance.Syncronize(ok => synced = ok);
            Assert.Equal(10, SaveManager.Instance.GetPlayerData().totalStars);
        }

        [Fact]
        public void LanguageSetComesAfterTheSavedLanguageIsApplied() {
            StartGame();
            SaveManager.Instance.GetPlayerData().language = "de";
            SaveManager.Instance.Save();
            // The flag is cleared and the engine reset, so the new PluginManager starts with no
            // databases or save. One step later it must still be waiting.
            PluginManager.languageSet = false;
            Engine.Reset();
            new GameObject("PluginManager").AddComponent<PluginManager>();
            Engine.Step(0.1f);
            Assert.False(PluginManager.languageSet);
            // Once the databases and save exist, the next step applies the saved de and only then
            // sets languageSet.
            SaveTests.StartDatabasesAndSave(false);
            // Its Start dresses the runners, which needs skin sprites these databases lack.
            Object.FindObjectOfType<CharacterConfigDatabase>().enabled = false;
            Engine.Step(0.1f);
            Assert.True(PluginManager.languageSet);
            Assert.Equal("de", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        }

        [Fact]
        public void ALevelEnteredFromTheMenuIsAFirstTryButARestartIsNot() {
            StartGame();
            SaveManager.Instance.GetPlayerData();
            // Each scene is registered with an empty body, so loading it only runs the scene
            // change.
            foreach (var scene in new[] { "mainMenu", "loadingScene", "simple_001" }) Engine.AddScene(scene, () => { });
            AchievementManager.firstTry = false;
            // Loading mainMenu, then loadingScene, then the level marks a first try.
            foreach (var scene in new[] { "mainMenu", "loadingScene", "simple_001" }) { SceneManager.LoadScene(scene); Engine.Step(0.1f); }
            Assert.True(AchievementManager.firstTry);

            AchievementManager.firstTry = false;
            // Going to loadingScene and the level without mainMenu first, as a restart does,
            // leaves firstTry false.
            foreach (var scene in new[] { "loadingScene", "simple_001" }) { SceneManager.LoadScene(scene); Engine.Step(0.1f); }
            Assert.False(AchievementManager.firstTry);
        }
    }
}
