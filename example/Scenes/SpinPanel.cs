using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example {
    /// <summary>
    /// "SpinPanel" of the main menu, the lucky wheel: the wheel, the spin buttons with the clover count,
    /// the candy total, the odds and the fireworks. The main menu holds the lucky spin button that opens
    /// it and the random gift button, and the level map marks the clover's level with "CloverMapImage".
    /// </summary>
    public static class SpinPanel {
        public static SpinPanelController Build(Transform panels) {
            var p = Example.Build.Panel<SpinPanelController>("SpinPanel", panels);
            var t = p.transform;
            p.background = Example.Build.Image("SpinBackdrop", t).gameObject;
            p.totalCandy = Example.Build.Text("SpinCandy", t);
            p.spinWheelImage = Example.Build.Image("Wheel", t);
            p.spinWheel = p.spinWheelImage.gameObject;
            // The wheel slows to a stop.
            p.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 2f), new Keyframe(1f, 1f, 0f, 0f));
            p.material = new Material((Shader)null) { name = "Greyscale" };

            var spin = Example.Build.Button("SpinLeft", t, () => p.ButtonSpinWheelWithDirection(true));
            p.spinButtonImage = spin.GetComponent<Image>();
            p.spinButtonText = Example.Build.Text("Clovers", spin.transform);
            p.cloverImage = Example.Build.Image("SpinClover", spin.transform);
            p.cloverImage.gameObject.With<PulsingAnimation>();
            Example.Build.Button("SpinRight", t, () => p.ButtonSpinWheelWithDirection(false));
            Example.Build.Button("Odds", t, p.InfoButton);

            p.fireworks = Firework("Fireworks", t);
            p.fireworkJackpot = new List<GameObject>();
            for (int i = 0; i < 3; i++) p.fireworkJackpot.Add(Firework("JackpotFireworks " + i, t));

            panels.GetComponentInChildren<RandomGiftController>(true).spinController = p;
            return p;
        }

        static GameObject Firework(string name, Transform parent) {
            var go = Example.Build.Go(name, parent);
            go.With<ParticleSystem>();
            return go;
        }

        /// <summary>The main menu's lucky spin button, which opens the wheel, and its random gift button.</summary>
        public static void MenuButtons(Transform menu) {
            var lucky = Example.Build.Button("LuckySpin", menu);
            var controller = lucky.gameObject.With<LuckySpinButtonController>(l => {
                l.cloverImage = Example.Build.Image("LuckySpinClover", lucky.transform).gameObject;
                l.normalText = Example.Build.Text("LuckySpinText", lucky.transform);
                l.totalClover = Example.Build.Text("LuckySpinClovers", lucky.transform);
            });
            lucky.onClick.AddListener(controller.OpenLuckySpinPanel);

            var gift = Example.Build.Button("RandomGift", menu);
            var random = gift.gameObject.With<RandomGiftController>(r => {
                r.randomGift = gift.gameObject;
                r.randomGiftBackground = gift.GetComponent<Image>();
                r.randomGiftShine = Example.Build.Image("RandomGiftShine", gift.transform).gameObject;
                r.randomBox = Example.Build.Image("RandomGiftBox", gift.transform).gameObject;
                r.normalText = Example.Build.Text("RandomGiftText", gift.transform);
                r.timer = Example.Build.Text("RandomGiftTimer", gift.transform);
            });
            gift.onClick.AddListener(random.ButtonRandomGift);
        }

        /// <summary>The clover mark that a level button of the map shows on the clover's level.</summary>
        public static void RegisterPrefabs() {
            var mark = Example.Build.Ui("CloverMapImage", null);
            mark.With<Image>();
            Engine.RegisterAsset("CloverMapImage", mark);
        }
    }
}
