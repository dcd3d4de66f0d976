/*
 * Tests that play levels of the first section from the map through to the results panel, then
 * check what it shows, what it saves and where its buttons lead. Play starts a level, and either
 * RunToResults or JumpTheGap followed by WaitForResults carries the run to the panel. The static
 * helpers read the live scene by object name and read the save file from
 * Application.persistentDataPath. The Player, PluginManager and Host state comes from Boot, and
 * the tests set that state before a level starts so the run sees it. Interstitial pacing, hardcore
 * mode and the first-level tutorial are driven through that same shared state.
 */
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
    /// <summary>The results panel after a level of example/, the interstitials, hardcore mode and the tutorial.</summary>
    public class ResultsTests : Boot {
        /// <summary>
        /// Reads the saved entry for a level id, such as "simple_004", straight from SaveManager,
        /// so asserts see what the game stored rather than what the panel shows.
        /// </summary>
        static LevelData SavedLevel(string id) { return SaveManager.Instance.GetLevelData(id); }
        /// <summary>
        /// Reads save.json fresh on each access, so the asserts on it check what was written to
        /// disk, not what is held in memory.
        /// </summary>
        static string Save { get { return File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")); } }
        /// <summary>
        /// GameObject.Find returns null for a missing or inactive object, so asking for a hidden
        /// element fails with an exception rather than returning empty text.
        /// </summary>
        static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
        static bool Shown(string name) { return GameObject.Find(name) != null; }
        /// <summary>
        /// Reads the toggles "Star 1" to "Star 3" in order, so index 0 of the result is the first
        /// star.
        /// </summary>
        static bool[] Stars { get { return Enumerable.Range(1, 3).Select(i => GameObject.Find("Star " + i).GetComponent<Toggle>().isOn).ToArray(); } }

        /// <summary>Clicks the first section's level on the map (the tutorial done unless said) and taps through the loading screen.</summary>
        void Play(int number, bool tutorialDone = true) {
            // Set before the level button is clicked so the level that loads sees the tutorial
            // flag chosen here.
            Player.tutorialCompleted = tutorialDone;
            // The map button for level n is named "simple - n. Level Button", for example "simple
            // - 4. Level Button".
            Host.Click("simple - " + number + ". Level Button");
            Host.Wait(1f);
            // This tap dismisses the loading screen.
            Host.Tap();
            Host.Wait(2f);
        }

        /// <summary>Starts the run and lets it go until the results panel is open.</summary>
        void RunToResults() {
            Host.Tap();
            WaitForResults();
        }

        void WaitForResults() {
            // Steps one frame at a time for up to 12 seconds of game time and stops as soon as the
            // results panel is open; the assert after the loop turns a timeout into a failure.
            for (float t = 0; t < 12f && Panels.GetCurrentlyOpenPanelID() != "Results Panel"; t += Host.Frame) Engine.Step(Host.Frame);
            Assert.Equal("Results Panel", Panels.GetCurrentlyOpenPanelID());
            // Gives the panel a second to fill in its texts and toggles before they are read.
            Host.Wait(1f);
        }

        /// <summary>Jumps the gap of every level but the first (the leader's jump, which the followers repeat).</summary>
        void JumpTheGap() {
            // Advances frames until the leader's collider centre is within 1.5 units of the gap
            // start, for at most 5 seconds. The down, 0.2 second wait and up commands then press
            // and release the jump.
            for (float t = 0; t < 5f && CharacterHandler.Instance.leadingPlayer.physicalCollider.bounds.center.x < LevelScene.GapFrom - 1.5f; t += Host.Frame) Engine.Step(Host.Frame);
            Host.Command("down");
            Host.Wait(0.2f);
            Host.Command("up");
        }

        [Fact]
        public void AWinShowsTheLevelTheStarsOfTheFreedCaptivesSurvivorsAndCandiesSavesThemAndNextPlaysTheNextLevel() {
            Play(4);
            Host.Tap();
            JumpTheGap();
            WaitForResults();
            Assert.Equal("Level 4", Text("ResultLevel"));
            Assert.Equal("6", Text("Survivors"));
            Assert.Equal("5", Text("CandiesCollected"));
            Assert.Equal(new[] { true, true, true }, Stars);
            // The firsttry achievement is expected because this is the level's first attempt.
            Assert.True(PluginManager.social.achievements.ContainsKey(eAchievement.firsttry));
            Assert.Equal(3, SavedLevel("simple_004").achievedStars);
            Assert.Contains("\"totalStars\": 3,", Save);
            Assert.Contains("\"totalCharactersRescued\": 6,", Save);
            Assert.Contains("\"totalCandies\": 5,", Save);

            Host.Click("NextLevel");
            Host.Wait(1f);
            // The tap dismisses the loading screen of the next level, simple_005.
            Host.Tap();
            Host.Wait(1f);
            Assert.Equal("simple_005", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AWinOffersTheDoublerWhoseVideoAddsTheLevelsCandyOnceMoreAndOfflineItSaysSo() {
            Play(4);
            Host.Tap();
            JumpTheGap();
            WaitForResults();
            // Taken after the win has already added the level's candy, so the doubler's effect
            // alone is measured.
            int total = Player.totalCandies;
            Host.Command("offline");
            Host.Click("CandyDoublerVideo");
            Assert.Contains("No internet connection.", Text("Message"));
            Host.Click("Yes");
            Host.Command("online");

            Host.Click("CandyDoublerVideo");
            Assert.False(Shown("CandyDoubler"));
            Assert.Equal("10", Text("CandiesCollected"));
            Assert.Equal(total + 5, Player.totalCandies);
        }

        [Fact]
        public void BelowNinetyPercentSavedTheStarsAreFewerAndTheHintCountsTheRunnersMissing() {
            Play(1);
            RunToResults();
            // 3 of the level's 6 is one star; the third needs more than 90%, so 3 more.
            Assert.Equal(new[] { true, false, false }, Stars);
            // Reached from 3 saved out of 6: the hint gives the count still needed for the third
            // star.
            Assert.Equal("Save 3 more for three stars!", Text("PerfectionHint"));
            Assert.Equal(1, SavedLevel("simple_001").achievedStars);
        }

        [Fact]
        public void NextAfterTheLastLevelOfASectionGoesBackToTheMap() {
            // Level 9 is played as the section's last, so Next leaves for the main menu instead of
            // loading a level.
            Play(9);
            RunToResults();
            Host.Click("NextLevel");
            Host.Wait(3f);
            Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal("New Map Panel", Panels.GetCurrentlyOpenPanelID());
        }

        [Fact]
        public void ALossWithoutACheckpointShowsTheCryingPanelAndRestartPlaysTheLevelAgain() {
            Play(2);
            RunToResults();
            Assert.True(Shown("CryingPanel"));
            Assert.False(Shown("ContinuePanel"));
            Assert.False(Shown("WinPanel"));
            Assert.Equal(1, SavedLevel("simple_002").failedTimes);

            Host.Click("RestartLevel");
            Host.Wait(1f);
            // The first tap dismisses the loading screen and the second starts the run, which is
            // when the try is counted.
            Host.Tap();
            Host.Wait(1f);
            Host.Tap();
            Assert.Equal("simple_002", SceneManager.GetActiveScene().name);
            Assert.Equal(2, SavedLevel("simple_002").tries);
        }

        /// <summary>Plays simple_004 with this much candy past its checkpoint and into the gap, to the continue offers.</summary>
        void LoseAfterTheCheckpoint(int candies) {
            Player.totalCandies = candies;
            Play(4);
            RunToResults();
            Assert.True(Shown("ContinuePanel"));
            Assert.Equal("100", Text("CheckpointCost"));
        }

        /// <summary>
        /// Called after a continue option is chosen. It dismisses the loading screen, checks the
        /// reload began from the checkpoint, and starts the run. Every character must then stand
        /// between 5 units before and 1 unit after LevelPickups.CheckPointX.
        /// </summary>
        void AssertContinuedFromTheCheckpoint() {
            Host.Wait(1f);
            Host.Tap();
            Host.Wait(2f);
            Assert.Equal("simple_004", SceneManager.GetActiveScene().name);
            Assert.True(GameStateController.Instance.startedFromCheckPoint);
            Host.Tap();
            Assert.All(CharacterHandler.Instance.characters, c => Assert.InRange(c.transform.position.x, LevelPickups.CheckPointX - 5f, LevelPickups.CheckPointX + 1f));
        }

        [Fact]
        public void ALossAfterACheckpointContinuesThereForCandy() {
            LoseAfterTheCheckpoint(150);
            Host.Click("ContinueCandy");
            AssertContinuedFromTheCheckpoint();
            Assert.Equal(155 - 100, Player.totalCandies);
        }

        [Fact]
        public void TooLittleCandyToContinueOpensThePopupAndChangesNothing() {
            LoseAfterTheCheckpoint(50);
            Host.Click("ContinueCandy");
            Host.Wait(1f);
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.Equal("Results Panel", Panels.GetCurrentlyOpenPanelID());
            Assert.Equal("simple_004", SceneManager.GetActiveScene().name);
            Assert.Equal(55, Player.totalCandies);
        }

        [Fact]
        public void AWatchedVideoContinuesFromTheCheckpointForFree() {
            LoseAfterTheCheckpoint(50);
            Host.Click("ContinueVideo");
            AssertContinuedFromTheCheckpoint();
            Assert.Equal(55, Player.totalCandies);
        }

        [Fact]
        public void TheStoreAnswersTheFreeCheckpointsUnpaidAndNothingChanges() {
            LoseAfterTheCheckpoint(50);
            Assert.Equal("Free checkpoints for 2.99 USD", Text("StorePrice"));
            Host.Click("ContinueStore");
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.StartsWith("<color=#ff0000ff>Purchase failed.", Text("Message"));
            Assert.False(Player.freeCheckpointsPurchased);
            Assert.True(Shown("ContinueCandy"));
            Assert.False(Shown("ContinueFree"));
            Host.Wait(1f);
            Assert.Equal("simple_004", SceneManager.GetActiveScene().name);
        }

        /// <summary>Plays the level to its results this many times, restarting in between: for each result, whether an interstitial followed.</summary>
        bool[] InterstitialsAfter(int results) {
            int shown = 0;
            PluginManager.ads.OnInterstitialEnded += () => shown++;
            var after = new bool[results];
            for (int i = 0; i < results; i++) {
                // Every run after the first needs a restart: the tap dismisses the loading screen
                // and the wait lets the level settle before RunToResults taps to start.
                if (i > 0) {
                    Host.Click("RestartLevel");
                    Host.Wait(1f);
                    Host.Tap();
                    Host.Wait(2f);
                }
                int before = shown;
                RunToResults();
                after[i] = shown > before;
            }
            return after;
        }

        [Fact]
        public void AResultShowsAnInterstitialWhenTheLevelStartsHaveBroughtTheCounterToAMultipleOfTheRate() {
            // Traced with rate 3: Play moves the counter from 1 to 2, so the first result shows no
            // ad. The restart takes it to 3, a multiple, so the second result shows one, and the
            // ad takes it to 4. The next restart makes 5 (no ad), the one after makes 6 (ad),
            // giving false, true, false, true.
            PluginManager.interstitialCounter = 1;
            PluginManager.interstitialRate = 3;
            Play(1);
            // Each level start moves the counter on unless it is at a multiple; the shown ad moves it on too.
            Assert.Equal(new[] { false, true, false, true }, InterstitialsAfter(4));
        }

        [Fact]
        public void ALossBeforeTheTutorialKeepsNextLockedAfterTheInterstitial() {
            Play(2);
            // Cleared after the level has loaded, so the results panel treats the tutorial as
            // unfinished.
            Player.tutorialCompleted = false;
            PluginManager.interstitialCounter = 3;
            PluginManager.interstitialRate = 3;
            RunToResults();
            // The counter starts at 3, a multiple of 3, so the level start leaves it there and the
            // shown ad alone moves it to 4.
            Assert.Equal(4, PluginManager.interstitialCounter);
            Assert.False(Find<Button>("NextLevel").interactable);
            Assert.True(Find<Button>("RestartLevel").interactable);
        }

        [Fact]
        public void NoInterstitialIsShownOnceAdsAreRemoved() {
            PluginManager.interstitialCounter = 2;
            PluginManager.interstitialRate = 3;
            Player.removeAdsPurchased = true;
            Play(1);
            Assert.Equal(new[] { false }, InterstitialsAfter(1));
        }

        /// <summary>Gives the level its three stars, which hardcore needs, and plays it in hardcore chosen on the reopened map.</summary>
        void PlayHardcore(int number) {
            Player.tutorialCompleted = true;
            SavedLevel("simple_00" + number).releasedCharacters = 6;
            Host.Back();
            Host.Wait(2f);
            Host.Click("Play");
            Host.Wait(2f);
            Host.Click("Hardcore");
            Play(number);
            Assert.True(PluginManager.hardCoreModeOn);
        }

        [Fact]
        public void HardcoreChosenOnTheMapCountsTheTriesAndAWinShowsTheHardcorePanel() {
            PlayHardcore(7);
            // This level's captives are flagged to leave in hardcore rather than turn into mines.
            Assert.Null(GameObject.Find("Captive"));
            Assert.Empty(Object.FindObjectsOfType<MineTrap>());
            Assert.Equal("HardcoreBackground(Clone)", GameObject.Find("Background").transform.GetChild(0).name);
            Host.Tap();
            Assert.Equal(1, Player.TotalHardcoreTries);
            JumpTheGap();
            WaitForResults();
            Assert.True(Shown("HardcoreWinPanel"));
            Assert.False(Shown("WinPanel"));
            Assert.Equal("Hardcore completed!", Text("HardcoreWinText"));
            Assert.Equal("<color=white>Level 7</color>", Text("HardcoreLevel"));
            Assert.True(SavedLevel("simple_007").hardCoreModeCompleted);

            Host.Click("HardcoreOk");
            Host.Wait(3f);
            Assert.Equal("New Map Panel", Panels.GetCurrentlyOpenPanelID());
        }

        [Fact]
        public void InHardcoreTheCaptivesAreMinesThatKillTheRunnersAndTheCandiesAreGone() {
            PlayHardcore(4);
            Assert.Null(GameObject.Find("Captive"));
            Assert.Null(GameObject.Find("Normal Candy"));
            // Sorted so that it can be compared in order with LevelPickups.CaptiveXs.
            var mines = Object.FindObjectsOfType<MineTrap>().Select(m => m.transform.position.x).OrderBy(x => x);
            Assert.Equal(LevelPickups.CaptiveXs, mines);
            Host.Tap();
            Host.Wait(2.5f);
            Assert.Empty(CharacterHandler.Instance.characters);
        }

        [Fact]
        public void OnTheFirstLevelTheJumpHintsStopTheGameUntilATapAndTheWinCompletesTheTutorial() {
            // The tutorial flag is left unset for this run, which turns on the jump hints.
            Play(1, tutorialDone: false);
            Host.Tap();
            var leader = CharacterHandler.Instance.leadingPlayer;
            foreach (var hint in new[] { "Tap to jump!", "Tap again in the air to jump higher!", "Jump over the gap!" }) {
                // A hint pauses the game by setting Time.timeScale to 0. Frames are stepped until
                // that happens, for at most 5 seconds per hint.
                for (float t = 0; t < 5f && Time.timeScale > 0f; t += Host.Frame) Engine.Step(Host.Frame);
                Assert.Contains(hint, Object.FindObjectsOfType<Text>().Select(x => x.text));
                float x = leader.transform.position.x;
                // While paused the leader must not move for a full second; the tap must restore a
                // positive time scale.
                Host.Wait(1f);
                Assert.Equal(x, leader.transform.position.x);
                Host.Tap();
                Assert.True(Time.timeScale > 0f);
            }
            // The three hints alone do not finish the tutorial; only reaching the results of a won
            // run sets the flag and writes it to save.json.
            Assert.False(Player.tutorialCompleted);
            RunToResults();
            Assert.True(Player.tutorialCompleted);
            Assert.Contains("\"tutorialCompleted\": true", Save);
        }
    }
}
