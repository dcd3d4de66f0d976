/*
 * Builds every shared prefab in code inside one Engine.CreatingAssets scope, which the using block
 * disposes when Register ends, even if a step throws. Databases is created first and kept in a
 * static field, since the scene builders read it. The fonts, the effect, the tutorial hand and the
 * button clip are then registered by key, before the level, spin and trap prefabs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example {
    /// <summary>The prefabs: the databases that each scene loads, and the assets under Resources.</summary>
    public static class Prefabs {
        public static GameObject Databases;

        public static void Register() {
            using (Engine.CreatingAssets()) {
                Databases = Example.Databases.Create();
                var fonts = Build.Go("Font Manager").With<FontManager>(f => {
                    f.defaultFont = Engine.Asset<Font>("GH");
                    // The en entry reuses defaultFont, which is read after being set earlier in
                    // the same initializer.
                    f.fonts = new[] { new FontManager.FontEntry { languageCode = "en", font = f.defaultFont }, new FontManager.FontEntry { languageCode = "de", font = Engine.Asset<Font>("Arial") } };
                });
                Engine.RegisterAsset("Font Manager", fonts.gameObject);
                var glow = Build.Go("CFX4 Magic Drain (Red)");
                glow.With<ParticleSystem>();
                Engine.RegisterAsset("CFX4 Magic Drain (Red)", glow);
                var hand = Build.Ui("tutorialHand", null);
                hand.With<Image>();
                hand.With<TutorialHand>();
                Engine.RegisterAsset("tutorialHand", hand);
                // The button clip is a mono clip of 4000 samples at 20000 Hz, which makes it 0.2
                // seconds long, registered under the button clip's name.
                Engine.RegisterAsset("GUI Button Audio/" + Build.ButtonClip, AudioClip.Create(Build.ButtonClip, 4000, 1, 20000, false));
                LevelPrefabs.Register();
                SpinPanel.RegisterPrefabs();
                TrapPrefabs.Register();
            }
        }
    }
}
