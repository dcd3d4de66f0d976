/*
 * Tests that the save survives a restart of the game. Each test starts from Engine.Reset, with a
 * persistent data path in a fresh temporary folder that Dispose deletes, so no save file passes
 * from one test to another. StartDatabasesAndSave builds the level and character databases as
 * scene objects and then adds a SaveManager, which loads the save against them. StartGame resets
 * the engine first, so calling it a second time acts as a restart that reads back what the first
 * run saved, optionally with more content in the databases.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class SaveTests : System.IDisposable {
        public SaveTests() {
            Engine.Reset();
            // A random folder name per test instance keeps parallel or repeated runs from reading
            // one another's save.json.
            Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "save-tests-" + Path.GetRandomFileName());
        }

        public void Dispose() {
            // Deleted recursively, and only if a test actually wrote something there.
            if (Directory.Exists(Engine.PersistentDataPath)) Directory.Delete(Engine.PersistentDataPath, true);
        }

        static LevelData Level(string id) { return new LevelData { id = id }; }
        static CharacterGraphicsData Item(string id, string unlockedOnLevel) { return new CharacterGraphicsData { id = id, unlockedOnLevel = unlockedOnLevel }; }

        /// <summary>A fresh start of the game: the databases' scene objects and a SaveManager. Later
        /// versions of the game add a level and a headwear to the databases.</summary>
        static void StartGame(bool laterVersion) {
            Engine.Reset();
            StartDatabasesAndSave(laterVersion);
        }

        /// <summary>The databases' scene objects and a SaveManager, in the running game.</summary>
        internal static void StartDatabasesAndSave(bool laterVersion) {
            // The base content is the open section simple with two levels, and antigravity with
            // one level that needs 5 stars to open. With laterVersion, simple_003 and a crown
            // headwear unlocked on it are added.
            var simple = new SectionData { id = SectionID.simple, isOpened = true, levelDataList = { Level("simple_001"), Level("simple_002") } };
            var antigravity = new SectionData { id = SectionID.antigravity, starsRequiredToOpen = 5, levelDataList = { Level("antigravity_001") } };
            var headwears = new List<CharacterGraphicsData> { Item("hat", "") };
            if (laterVersion) {
                simple.levelDataList.Add(Level("simple_003"));
                headwears.Add(Item("crown", "simple_003"));
            }
            var databases = new GameObject("Databases");
            databases.AddComponent<LevelDataConfigDatabase>().map = new MapData { sectionDataList = { simple, antigravity } };
            databases.AddComponent<CharacterConfigDatabase>().characterGraphicsCollection = new CharacterConfigDatabase.CharacterGraphicsCollection {
                characterHeadwears = headwears,
                characterGlasses = new List<CharacterGraphicsData>(),
                characterAccessories = new List<CharacterGraphicsData>(),
                characterStyles = new List<CharacterSyleData> { new CharacterSyleData { styleAcquired = true }, new CharacterSyleData() },
            };
            // Added last, after both databases exist.
            new GameObject("SaveManager").AddComponent<SaveManager>();
        }

        [Fact]
        public void ProgressIsThereAfterARestartWithTheDatabaseAdditionsMergedIn() {
            StartGame(false);
            SaveManager.Instance.GetPlayerData().totalCandies = 120;
            SaveManager.Instance.GetLevelData("simple_002").achievedStars = 3;
            SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(SectionID.antigravity).isOpened = true;
            SaveManager.Instance.GetSavedCharacterGraphicsDataWithID("hat").itemBought = true;
            SaveManager.Instance.GetGraphicsCollection().characterStyles[1].styleAcquired = true;
            SaveManager.Instance.Save();

            StartGame(true);
            SaveManager save = SaveManager.Instance;
            Assert.Equal(120, save.GetPlayerData().totalCandies);
            Assert.Equal(3, save.GetLevelData("simple_002").achievedStars);
            Assert.True(save.GetMapData().GetSectionDataWithSectionID(SectionID.antigravity).isOpened);
            Assert.Equal(5, save.GetMapData().GetSectionDataWithSectionID(SectionID.antigravity).starsRequiredToOpen);
            Assert.True(save.GetSavedCharacterGraphicsDataWithID("hat").itemBought);
            Assert.True(save.GetGraphicsCollection().characterStyles[1].styleAcquired);
            Assert.Equal(0, save.GetLevelData("simple_003").achievedStars);
            Assert.False(save.GetSavedCharacterGraphicsDataWithID("crown").itemBought);
        }

        [Fact]
        public void AMissingSaveStartsFreshFromTheDatabases() {
            StartGame(false);
            SaveManager save = SaveManager.Instance;
            Assert.Equal(0, save.GetPlayerData().totalCandies);
            Assert.True(save.GetPlayerData().musicEnabled);
            Assert.Equal("", save.GetPlayerData().lastPlayedLevelID);
            Assert.Equal(2, save.GetMapData().sectionDataList.Count);
            Assert.Same(save.GetLevelData("antigravity_001"), save.GetLevelData("antigravity_001"));
            Assert.Null(save.GetLevelData("mainMenu"));
            Assert.True(save.GetSavedCharacterGraphicsDataWithID("hat").itemUnlocked);
        }

        [Fact]
        public void ReloadingTheSceneThatHoldsTheSaveManagerKeepsTheFirstOne() {
            // The "splash" scene creates a SaveManager each time it loads, so the second load
            // brings a duplicate.
            Engine.AddScene("splash", () => new GameObject("SaveManager").AddComponent<SaveManager>());
            UnityEngine.SceneManagement.SceneManager.LoadScene("splash");
            Engine.Step(0.1f);
            SaveManager first = SaveManager.Instance;
            UnityEngine.SceneManagement.SceneManager.LoadScene("splash");
            Engine.Step(0.1f);
            // The first instance must stay SaveManager.Instance and must be the only SaveManager
            // left in the scene.
            Assert.Same(first, SaveManager.Instance);
            Assert.Single(Object.FindObjectsOfType<SaveManager>());
        }
    }
}
