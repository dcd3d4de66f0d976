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
        static LevelData Level(string id) { return SaveManager.Instance.GetLevelData(id); }
        static string Save { get { return File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")); } }
        static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
        static bool Shown(string name) { return GameObject.Find(name) != null; }
        static bool[] Stars { get { return Enumerable.Range(1, 3).Select(i => GameObject.Find("Star " + i).GetComponent<Toggle>().isOn).ToArray(); } }

        /// <summary>Clicks the level on the map (the tutorial done unless said) and taps through the loading screen.</summary>
        void Play(string section, int number, bool tutorialDone = true) {
            Player.tutorialCompleted = tutorialDone;
            if (section != "simple") {
                foreach (var s in SaveManager.Instance.GetMapData().sectionDataList) s.isOpened = s.id != SectionID.continued;
                Host.Click("NextSection");
                Host.Wait(2f);
            }
            Host.Click(section + " - " + number + ". Level Button");
            Host.Wait(1f);
            Host.Tap();
            Host.Wait(2f);
        }

        /// <summary>Starts the run and lets it go until the results panel is open.</summary>
        void RunToResults(float seconds = 12f) {
            Host.Tap();
            for (float t = 0; t < seconds && Panels.GetCurrentlyOpenPanelID() != "Results Panel"; t += Host.Frame) Engine.Step(Host.Frame);
            Assert.Equal("Results Panel", Panels.GetCurrentlyOpenPanelID());
            Host.Wait(1f);
        }

        [Fact]
        public void AWinShowsTheLevelStarsSurvivorsAndCandiesSavesThemAndNextPlaysTheNextLevel() {
            Play("simple", 1);
            RunToResults();
            Assert.Equal("Level 1", Text("ResultLevel"));
            Assert.Equal("3", Text("Survivors"));
            Assert.Equal("0", Text("CandiesCollected"));
            // 3 of the level's 6 is one star; the third needs more than 90%.
            Assert.Equal(new[] { true, false, false }, Stars);
            Assert.Equal("Save 3 more for three stars!", Text("PerfectionHint"));
            Assert.True(PluginManager.social.achievements.ContainsKey(eAchievement.firsttry));
            Assert.Equal(1, Level("simple_001").achievedStars);
            Assert.Contains("\"totalStars\": 1,", Save);
            Assert.Contains("\"totalCharactersRescued\": 3,", Save);

            Host.Click("NextLevel");
            Host.Wait(1f);
            Host.Tap();
            Host.Wait(1f);
            Assert.Equal("simple_002", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void NextAfterTheLastLevelOfASectionGoesBackToTheMap() {
            Play("simple", 9);
            RunToResults();
            Host.Click("NextLevel");
            Host.Wait(3f);
            Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal("New Map Panel", Panels.GetCurrentlyOpenPanelID());
        }

        [Fact]
        public void ALossWithoutACheckpointShowsTheCryingPanelAndRestartPlaysTheLevelAgain() {
            Play("simple", 2);
            RunToResults();
            Assert.True(Shown("CryingPanel"));
            Assert.False(Shown("ContinuePanel"));
            Assert.False(Shown("WinPanel"));
            Assert.Equal(1, Level("simple_002").failedTimes);

            Host.Click("RestartLevel");
            Host.Wait(1f);
            Host.Tap();
            Host.Wait(1f);
            Host.Tap();
            Assert.Equal("simple_002", SceneManager.GetActiveScene().name);
            Assert.Equal(2, Level("simple_002").tries);
        }

        int Interstitials(int results) {
            int shown = 0;
            PluginManager.ads.OnInterstitialEnded += () => shown++;
            for (int i = 0; i < results; i++) {
                RunToResults();
                if (i < results - 1) {
                    Host.Click("RestartLevel");
                    Host.Wait(1f);
                    Host.Tap();
                    Host.Wait(2f);
                }
            }
            return shown;
        }

        [Fact]
        public void EveryThirdResultShowsAnInterstitial() {
            PluginManager.interstitialCounter = 1;
            PluginManager.interstitialRate = 3;
            Play("simple", 1);
            Assert.Equal(0, Interstitials(1));
            Assert.Equal(1, Interstitials(3));
        }

        [Fact]
        public void NoInterstitialIsShownOnceAdsAreRemoved() {
            PluginManager.interstitialCounter = 2;
            PluginManager.interstitialRate = 3;
            Player.removeAdsPurchased = true;
            Play("simple", 1);
            Assert.Equal(0, Interstitials(1));
        }

        [Fact]
        public void HardcoreChosenOnTheMapCountsTheTriesAndAWinShowsTheHardcorePanel() {
            Player.tutorialCompleted = true;
            Level("simple_001").releasedCharacters = 6;
            Host.Back();
            Host.Wait(2f);
            Host.Click("Play");
            Host.Wait(2f);
            Host.Click("Hardcore");
            Play("simple", 1);
            Assert.True(PluginManager.hardCoreModeOn);
            RunToResults();
            Assert.Equal(1, Player.TotalHardcoreTries);
            Assert.True(Shown("HardcoreWinPanel"));
            Assert.False(Shown("WinPanel"));
            Assert.Equal("Hardcore completed!", Text("HardcoreWinText"));
            Assert.Equal("<color=white>Level 1</color>", Text("HardcoreLevel"));
            Assert.True(Level("simple_001").hardCoreModeCompleted);

            Host.Click("HardcoreOk");
            Host.Wait(3f);
            Assert.Equal("New Map Panel", Panels.GetCurrentlyOpenPanelID());
        }

        [Fact]
        public void OnTheFirstLevelTheJumpHintsStopTheGameUntilATapAndTheWinCompletesTheTutorial() {
            Play("simple", 1, tutorialDone: false);
            Host.Tap();
            var leader = CharacterHandler.Instance.leadingPlayer;
            foreach (var hint in new[] { "Tap to jump!", "Tap again in the air to jump higher!", "Jump over the gap!" }) {
                for (float t = 0; t < 5f && Time.timeScale > 0f; t += Host.Frame) Engine.Step(Host.Frame);
                Assert.Contains(hint, Object.FindObjectsOfType<Text>().Select(x => x.text));
                float x = leader.transform.position.x;
                Host.Wait(1f);
                Assert.Equal(x, leader.transform.position.x);
                Host.Tap();
                Assert.True(Time.timeScale > 0f);
            }
            Assert.False(Player.tutorialCompleted);
            RunToResults();
            Assert.True(Player.tutorialCompleted);
            Assert.Contains("\"tutorialCompleted\": true", Save);
        }
    }
}
