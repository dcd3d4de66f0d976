/*
 * Builds the options panel from code. It makes six two-state toggles, a language button with its
 * label, a scroll of service buttons with a display-only slider, and a Back button that opens the
 * main menu panel by name. The audio mixer comes from the databases prefab, so Prefabs.Register
 * must have run before Build.
 */
using ALLETOR.GuiManager;
using UnityEngine;
using UnityEngine.UI;

namespace Example {
    /// <summary>"Options Panel": the settings toggles, the language button, the scrolled service buttons and Back.</summary>
    public static class OptionsPanel {
        public static void Build(Transform panels) {
            var p = Example.Build.Panel<OptionsPanelController>("Options Panel", panels);
            var t = p.transform;
            // Left active in the scene, so that its Awake applies the saved mute when the menu loads.
            p.gameObject.SetActive(true);
            p.audioMixer = Prefabs.Databases.GetComponentInChildren<AudioConfigDatabase>().audioMixer;
            p.musicToggle = Toggle("MusicToggle", t);
            p.soundToggle = Toggle("SoundToggle", t);
            p.graphicsToggle = Toggle("GraphicsToggle", t);
            p.autoSyncToggle = Toggle("AutoSyncToggle", t);
            p.socialToggle = Toggle("SocialToggle", t);
            p.notificationToggle = Toggle("NotificationToggle", t);
            p.languageText = Example.Build.Text("LanguageName", Example.Build.Button("Language", t, p.ButtonLanugagePressed).transform);

            var scroll = Example.Build.Ui("Buttons", t);
            // The scroll's content is created inside the initializer and read back on the next
            // line, so the service buttons end up under that content.
            p.buttonsScroll = scroll.With<ScrollRect>(s => s.content = Example.Build.Ui("ButtonsContent", scroll.transform).GetComponent<RectTransform>());
            var content = p.buttonsScroll.content;
            Example.Build.Button("RestorePurchases", content, p.ButtonRestorePurchases);
            Example.Build.Button("Leaderboards", content, p.OnOpenLeaderBoards);
            Example.Build.Button("Achievements", content, p.OnOpenAchievements);
            Example.Build.Button("RateIt", content, p.RateIt);
            // The slider is not interactable, so the player cannot drag it.
            p.buttonsSlider = Example.Build.Ui("ButtonsSlider", t).With<Slider>(s => s.interactable = false);
            Example.Build.Button("OptionsBack", t, () => GummyPanelManager.Instance.OpenPanel("Main Menu panel", null));
        }

        /// <summary>A two-state toggle (0 off, 1 on) with a label for each state and one for not interactable.</summary>
        static ToggleButton Toggle(string name, Transform parent) {
            // numberOfStates must match the two entries in states, and the disabled label goes to
            // deactivated rather than into states.
            var go = Example.Build.Ui(name, parent);
            return go.With<ToggleButton>(b => {
                b.numberOfStates = 2;
                b.states = new[] { State(name, go.transform, "off"), State(name, go.transform, "on") };
                b.deactivated = State(name, go.transform, "disabled");
            });
        }

        /// <summary>
        /// Each state is a single text under the toggle. All three are named after the toggle plus
        /// State and differ only in their text: off, on or disabled.
        /// </summary>
        static ToggleButton.ToggleButtonState State(string toggle, Transform parent, string state) {
            return new ToggleButton.ToggleButtonState { graphics = new[] { Example.Build.Text(toggle + "State", parent, state).gameObject } };
        }
    }
}
