using UnityEngine;

namespace Example {
    /// <summary>A level scene, named by its level id.</summary>
    public static class LevelScene {
        public static void Build() {
            Example.Build.Camera("Main Camera", true);
        }
    }
}
