using UnityEngine;

namespace Example {
    /// <summary>
    /// What a level holds for the tutorial: on the first level ("simple_001") the TutorialController
    /// with its zoom, and its hint texts as prefabs under Resources ("tutorialMessage",
    /// "tutorialMessage_large").
    /// </summary>
    public static class LevelModes {
        public static void Build(string id) {
            if (id == "simple_001") Tutorial();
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
    }
}
