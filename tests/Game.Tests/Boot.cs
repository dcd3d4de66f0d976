using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    /// <summary>Starts the game the way `dotnet run --project example` does, on a fresh save folder.</summary>
    public class Boot : IDisposable {
        public readonly Host Host = new Host();
        readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());

        public Boot() {
            Engine.PersistentDataPath = saveFolder;
            PluginManager.firstStart = true;
            PluginManager.wait = true;
            PluginManager.languageSet = false;
            PluginManager.hardCoreModeOn = PluginManager.endlessModeOn = false;
            Host.Start();
            Host.Wait(2f);
        }

        public static GummyPanelManager Panels { get { return GummyPanelManager.Instance; } }
        public static PlayerData Player { get { return SaveManager.Instance.GetPlayerData(); } }
        protected static CharacterHandler Crowd { get { return CharacterHandler.Instance; } }
        protected static LevelData Level { get { return SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name); } }
        protected static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

        /// <summary>How the level played from Play ended: true for a win.</summary>
        protected bool? won;

        /// <summary>Opens every section, pages the map to the level's section, clicks the level and taps through the loading screen; the tutorial is done.</summary>
        protected void Play(string level) {
            Player.tutorialCompleted = true;
            foreach (var s in SaveManager.Instance.GetMapData().sectionDataList) s.isOpened = s.id != SectionID.continued;
            var parts = level.Split('_');
            for (int i = 0; Databases.Sections[i].id.ToString() != parts[0]; i++) {
                Host.Click("NextSection");
                Host.Wait(3f);
            }
            Host.Click(parts[0] + " - " + int.Parse(parts[1]) + ". Level Button");
            Host.Wait(1f);
            Host.Tap();
            Host.Wait(2f);
            Assert.Equal(level, SceneManager.GetActiveScene().name);
            GameStateController.Instance.OnGameEnding += win => won = win;
        }

        /// <summary>Runs frames until the condition holds, at most the given time.</summary>
        protected static void WaitUntil(Func<bool> condition, float seconds = 5f) {
            for (float t = 0; t < seconds && !condition(); t += Host.Frame) Engine.Step(Host.Frame);
            Assert.True(condition());
        }

        /// <summary>The game started again on the same save folder.</summary>
        protected void Restart() {
            PluginManager.firstStart = true;
            PluginManager.wait = true;
            PluginManager.languageSet = false;
            Host.Start();
            Host.Wait(2f);
        }

        public void Dispose() {
            Engine.Reset();
            if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
        }
    }
}
