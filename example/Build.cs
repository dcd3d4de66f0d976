using System;
using ALLETOR.GuiManager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example {
    /// <summary>
    /// Makes a scene's objects the way the editor would: GameObjects under their parent, components
    /// with their inspector values, buttons wired to the methods the inspector names.
    /// </summary>
    public static class Build {
        /// <summary>The click that every button plays, under Resources/GUI Button Audio.</summary>
        public const string ButtonClip = "Button Click";

        public static GameObject Go(string name, Transform parent = null) {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static GameObject Ui(string name, Transform parent) {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static T With<T>(this GameObject go, Action<T> set = null) where T : Component {
            var c = go.GetComponent<T>() ?? go.AddComponent<T>();
            set?.Invoke(c);
            return c;
        }

        public static Text Text(string name, Transform parent, string text = "") {
            var t = Ui(name, parent).With<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(string name, Transform parent) { return Ui(name, parent).With<Image>(); }

        /// <summary>A UI button with its GuiButton and its click sound; onClick is what the inspector wires.</summary>
        public static Button Button(string name, Transform parent, UnityAction onClick = null) {
            var go = Ui(name, parent);
            go.With<Image>();
            var b = go.With<Button>();
            go.With<GuiButton>();
            go.With<ButtonAudioClips>(a => { a.audioClips = ButtonClip; a.clip = new CustomClip { audioMixerGroupType = AudioMixerGroupTypes.Gui, volume = 1f }; });
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        /// <summary>A panel or popup: inactive until the panel manager opens it, with its animator.</summary>
        public static T Panel<T>(string id, Transform parent) where T : GuiAnimatorControlledByPanel {
            var go = Ui(id, parent);
            go.SetActive(false);
            var p = go.With<T>();
            p.id = id;
            p.animator = go.With<Animator>();
            return p;
        }

        public static Sprite Sprite(string name) { return Engine.Asset<Sprite>(name); }

        public static Sprite[] Sprites(string name, int count) {
            var sprites = new Sprite[count];
            for (int i = 0; i < count; i++) sprites[i] = Sprite(name + " " + i);
            return sprites;
        }

        public static AnimationCurve Linear() { return AnimationCurve.Linear(0f, 0f, 1f, 1f); }

        /// <summary>A camera object; the main one is tagged MainCamera.</summary>
        public static Camera Camera(string name, bool main, float size = 13f) {
            var go = Go(name);
            if (main) go.tag = "MainCamera";
            var cam = go.With<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = size;
            return cam;
        }
    }
}
