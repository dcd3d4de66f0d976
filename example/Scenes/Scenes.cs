using UnityEngine;

namespace Example {
    /// <summary>The game's scenes in build order, and the prefabs that src loads with Resources.Load.</summary>
    public static class Scenes {
        public static void Register() {
            Prefabs.Register();
            Engine.AddScene("loadingScene", LoadingSceneBuilder.Build);
            Engine.AddScene("mainMenu", MainMenuScene.Build);
            foreach (var id in Databases.LevelIds()) Engine.AddScene(id, LevelScene.Build);
            Engine.AddScene(EndlessScene.Id, EndlessScene.Build);
        }
    }
}
