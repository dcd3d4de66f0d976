using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example {
    /// <summary>
    /// Unity's part: the game's scenes, the frame loop, the player's input and what the screen shows.
    /// </summary>
    public class Host {
        public const float Frame = 1f / 30f;

        /// <summary>Registers the scenes and prefabs and loads the first scene.</summary>
        public void Start() {
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene("loadingScene");
            Wait(0.5f);
        }

        /// <summary>Plays one command: tap, down, up, click NAME, drag NAME PIXELS, back, wait SECONDS, pause, resume (the app leaves and returns), offline, online, quit.</summary>
        public bool Command(string line) {
            var parts = line.Split(new[] { ' ' }, 2);
            switch (parts[0]) {
                case "tap": Tap(); return true;
                case "down": Engine.TouchDown(Center); Engine.Step(Frame); return true;
                case "up": Engine.TouchUp(); Engine.Step(Frame); return true;
                case "click": Click(parts.Length > 1 ? parts[1] : ""); return true;
                case "drag": {
                    int split = parts.Length > 1 ? parts[1].LastIndexOf(' ') : -1;
                    if (split < 0) { Console.WriteLine("drag NAME PIXELS"); return true; }
                    Drag(parts[1].Substring(0, split), float.Parse(parts[1].Substring(split + 1), CultureInfo.InvariantCulture));
                    return true;
                }
                case "back": Back(); return true;
                case "wait": Wait(float.Parse(parts.Length > 1 ? parts[1] : "1", CultureInfo.InvariantCulture)); return true;
                case "pause": Engine.SetApplicationPaused(true); Engine.Step(Frame); return true;
                case "resume": Engine.SetApplicationPaused(false); Engine.Step(Frame); return true;
                case "offline": Engine.InternetReachability = NetworkReachability.NotReachable; return true;
                case "online": Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; return true;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + line); return true;
            }
        }

        static Vector2 Center { get { return new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f); } }

        public void Wait(float seconds) { Engine.Run(seconds, Frame); }

        public void Tap() {
            Engine.TouchDown(Center); Engine.Step(Frame);
            Engine.TouchUp(); Engine.Step(Frame);
        }

        public void Back() { Engine.KeyDown(KeyCode.Escape); Engine.Step(Frame); }

        /// <summary>Clicks the active Button, Toggle or ToggleButton on the object named name.</summary>
        public bool Click(string name) {
            var target = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(go => go.name == name)
                .Select(go => go.GetComponents<IPointerClickHandler>().FirstOrDefault()).FirstOrDefault(h => h != null);
            if (target == null) { Console.WriteLine("nothing to click: " + name); return false; }
            target.OnPointerClick(new PointerEventData(EventSystem.current));
            Engine.Step(Frame);
            return true;
        }

        /// <summary>Drags across the active object named name, by the given pixels to the right (left if negative), over a third of a second.</summary>
        public bool Drag(string name, float pixels) {
            var target = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(go => go.name == name)
                .Select(go => go.GetComponents<IDragHandler>().FirstOrDefault()).FirstOrDefault(h => h != null);
            if (target == null) { Console.WriteLine("nothing to drag: " + name); return false; }
            const int frames = 10;
            var down = new PointerEventData(EventSystem.current) { position = Center, pressPosition = Center };
            (target as IPointerDownHandler)?.OnPointerDown(down);
            for (int i = 0; i < frames; i++) {
                target.OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(pixels / frames, 0f) });
                Engine.Step(Frame);
            }
            (target as IEndDragHandler)?.OnEndDrag(new PointerEventData(EventSystem.current));
            Engine.Step(Frame);
            return true;
        }

        /// <summary>
        /// Whether the mixer silences the source's group: the music group by its exposed MusicVolume, the
        /// other groups, which the mixer holds under Sound, by SoundVolume (-80 dB is its floor).
        /// </summary>
        static bool Muted(AudioSource source) {
            var db = AudioConfigDatabase.Instance;
            if (source.outputAudioMixerGroup == null || db == null) return false;
            return db.audioMixer.GetFloat(source.outputAudioMixerGroup == db.musicAudioMixerGroup ? "MusicVolume" : "SoundVolume", out float volume) && volume <= -80f;
        }

        /// <summary>The scene, the open panel, the top popup, the clips that can be heard and the text of each active Text.</summary>
        public string Screen() {
            var sb = new StringBuilder();
            sb.Append("scene: ").Append(SceneManager.GetActiveScene().name);
            var panels = GummyPanelManager.Instance;
            if (panels != null) {
                sb.Append(" | panel: ").Append(panels.GetCurrentlyOpenPanelID());
                sb.Append(" | popup: ").Append(panels.GetTopPopup() ?? "-");
            }
            sb.AppendLine();
            var buttons = UnityEngine.Object.FindObjectsOfType<Selectable>().Where(b => b.interactable).Select(b => b.name)
                .Concat(UnityEngine.Object.FindObjectsOfType<ToggleButton>().Select(b => b.name)).Distinct().ToList();
            if (buttons.Count > 0) sb.Append("  [buttons] ").AppendLine(string.Join(", ", buttons));
            var playing = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.clip != null && !Muted(s)).Select(s => s.clip.name).ToList();
            if (playing.Count > 0) sb.Append("  [playing] ").AppendLine(string.Join(", ", playing));
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
                if (text.enabled && !string.IsNullOrEmpty(text.text))
                    sb.Append("  ").Append(text.name).Append(": ").AppendLine(System.Text.RegularExpressions.Regex.Replace(text.text, "<[^>]+>", "").Replace("\n", " / "));
            return sb.ToString().TrimEnd();
        }
    }
}
