using UnityEngine;

namespace Example {
    /// <summary>
    /// What a level holds for the tutorial and hardcore mode: on the first level ("simple_001") the
    /// TutorialController with its zoom, and its hint texts as prefabs under Resources
    /// ("tutorialMessage", "tutorialMessage_large"); in every level the mine that hardcore mode puts
    /// in each captive's place (GameStateController's mineTrapPrefab); on simple_007 captives at
    /// LevelPickups.CaptiveXs that hardcore removes instead, so that its three stars and its hardcore
    /// win can be had.
    /// </summary>
    public static class LevelModes {
        public const string HardcoreWinLevel = "simple_007";
        static GameObject mine;

        public static void Build(string id) {
            if (id == "simple_001") Tutorial();
            if (id == HardcoreWinLevel) {
                LevelPickups.Captives();
                foreach (var captive in Object.FindObjectsOfType<ReleasableChar>()) captive.shouldNotTurnIntoMineInHardcoreMode = true;
            }
            if (mine == null) {
                using (Engine.CreatingAssets()) mine = Mine();
            }
            GameObject.Find("gameController").GetComponent<GameStateController>().mineTrapPrefab = mine;
        }

        static void Tutorial() {
            if (Resources.Load<GameObject>("tutorialMessage") == null) {
                using (Engine.CreatingAssets()) {
                    TutorialMessage("tutorialMessage");
                    TutorialMessage("tutorialMessage_large");
                }
            }
            Example.Build.Go("Tutorial").With<TutorialController>(t => t.zoomCurve = Example.Build.Linear());
        }

        /// <summary>A hint over the level: its text on a world-space canvas, and the animator that closes it.</summary>
        static void TutorialMessage(string name) {
            var message = Example.Build.Go(name);
            message.With<Animator>();
            Example.Build.Text("TutorialText", Example.Build.Ui("Canvas", message.transform).With<Canvas>().transform);
            Engine.RegisterAsset(name, message);
        }

        /// <summary>A blinking mine that goes off when a runner touches it.</summary>
        static GameObject Mine() {
            var go = Example.Build.Go("Mine");
            go.With<SpriteRenderer>().sprite = Example.Build.Sprite("mine");
            go.With<BoxCollider2D>(b => { b.size = new Vector2(1f, 1f); b.isTrigger = true; });
            go.With<MineTrap>();
            return go;
        }
    }
}
