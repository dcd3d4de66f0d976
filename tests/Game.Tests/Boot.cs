using System;
using System.IO;
using Example;
using UnityEngine;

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

        public void Dispose() {
            Engine.Reset();
            if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
        }
    }
}
