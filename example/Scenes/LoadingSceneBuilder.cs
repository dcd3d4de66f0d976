/*
 * Builds the loading scene from code. It creates a root object, a LoadDatabases component told to
 * load the databases prefab under that root, the save, plugin and button-audio services, a camera
 * and an event system. It also creates a 1920 by 1080 canvas whose LoadingScene component gets its
 * texts, the hidden load text and a Next button bound to its own NextScene. Prefabs.Register must
 * have run first, since Prefabs.Databases is read here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example {
    /// <summary>"loadingScene", the first scene: the persistent services, the databases, and the loading screen.</summary>
    public static class LoadingSceneBuilder {
        /// <summary>
        /// Example.Build is written out in full because this method's own name, Build, would hide
        /// the Build class inside it.
        /// </summary>
        public static void Build() {
            var root = Example.Build.Go("Root").With<GameObjectRoot>();
            Example.Build.Go("LoadDatabases").With<LoadDatabases>(l => {
                l.prefabsRootTransform = root.transform;
                l.loadPrefabs = new System.Collections.Generic.List<GameObject> { Prefabs.Databases };
            });
            // After the databases, which the save is merged with on first use.
            Example.Build.Go("SaveManager").With<SaveManager>();
            Example.Build.Go("PluginManager").With<PluginManager>();
            Example.Build.Camera("Main Camera", true);
            Example.Build.Go("EventSystem").With<EventSystem>();
            Example.Build.Go("ButtonAudioClipsManager").With<ButtonAudioClipsManager>();
            var canvas = Example.Build.Ui("Canvas", null);
            canvas.With<Canvas>();
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            var loadText = Example.Build.Text("LoadText", canvas.transform, "Loading...").gameObject;
            loadText.SetActive(false);
            canvas.With<LoadingScene>(l => {
                l.text = Example.Build.Text("LoadingText", canvas.transform);
                l.loadText = loadText;
                l.hintText = Example.Build.Text("Hint", canvas.transform).gameObject;
                l.next = Example.Build.Button("Next", canvas.transform, l.NextScene);
            });
        }
    }
}
