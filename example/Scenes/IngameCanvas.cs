/*
 * Builds a level's UI canvas at 1920 by 1080, centred at (960, 540), so positions can be given in
 * screen pixels and turned into offsets with Screen. The boost panel and indicators are built
 * first under the canvas, then the "Panels" and "Popups" containers with the in-game, pause,
 * results, message and shop panels. IngamePanel also puts UIHandler on the canvas itself. The
 * panel manager is added last.
 */
using ALLETOR.GuiManager;
using UnityEngine;
using UnityEngine.UI;

namespace Example {
    /// <summary>
    /// A level's canvas: the HUD (UIHandler), the in-game panel manager with "Ingame Panel" (open from
    /// the start), "Pause Panel", "Results Panel", the message and blocker popups, and the boost panel
    /// shown before the start. Its rect covers the screen, so its children's world corners are screen pixels.
    /// </summary>
    public static class IngameCanvas {
        /// <summary>
        /// In screen pixels from the bottom-left; Screen turns it into the offset (-860, 440).
        /// </summary>
        public static readonly Vector2 PauseButtonPosition = new Vector2(100f, 980f);

        public static void Build() {
            var canvas = Example.Build.Ui("Canvas", null);
            canvas.tag = "MainCanvas";
            canvas.With<Canvas>();
            var rect = canvas.GetComponent<RectTransform>();
            // The canvas covers the full 1920 by 1080 screen, and its centre is placed at the
            // screen's centre.
            rect.sizeDelta = new Vector2(1920, 1080);
            rect.localPosition = new Vector3(960, 540, 0);

            // Built first, so the boost panel and indicators are earlier siblings. Unity UI draws
            // later siblings on top, so the panels and then the popups cover them.
            BoostPanel(canvas.transform);
            BoostIndicators(canvas.transform);
            var panels = Example.Build.Ui("Panels", canvas.transform).transform;
            var popups = Example.Build.Ui("Popups", canvas.transform).transform;
            // The canvas is passed in so the HUD component can go on the canvas rather than the
            // panel.
            var ingame = IngamePanel(panels, canvas);
            PausePanel(panels);
            ResultsPanel.Build(panels, popups);
            MainMenuScene.MessagePopup(popups);
            ShopPanel.Build(panels, popups);
            // After the panels, as in the level scenes: the open panel has started before the manager opens it.
            canvas.With<GummyIngamePanelManager>(m => m.initiallyOpen = ingame);
        }

        /// <summary>
        /// Subtracts the screen centre. For example, (1820, 980) becomes (860, 440), an offset from
        /// the canvas centre.
        /// </summary>
        static Vector2 Screen(float x, float y) { return new Vector2(x - 960, y - 540); }

        static IngamePanelController IngamePanel(Transform panels, GameObject canvas) {
            var p = Example.Build.Panel<IngamePanelController>("Ingame Panel", panels);
            // The only panel switched on here, matching the manager's initiallyOpen.
            p.gameObject.SetActive(true);
            var t = p.transform;
            p.startButton = Example.Build.Image("StartSign", t).gameObject;
            p.shopButton = Example.Build.Image("ShopSign", t).gameObject;
            p.pauseButton = Example.Build.Button("PauseButton", t, p.PauseButtonPush);
            p.pauseButton.GetComponent<RectTransform>().anchoredPosition = Screen(PauseButtonPosition.x, PauseButtonPosition.y);
            p.continueBoostButton = Example.Build.Image("ContinueBoost", t).gameObject;
            // The continue-boost button and the clover start hidden.
            p.continueBoostButton.SetActive(false);
            p.ingameClover = Example.Build.Image("IngameClover", t).gameObject;
            p.ingameClover.SetActive(false);
            var invincible = Example.Build.Button("Invincible", t, p.Invincible);
            // Sits top-right, mirroring the pause button's top-left place.
            invincible.GetComponent<RectTransform>().anchoredPosition = Screen(1820f, 980f);
            p.invincibleCheat = Example.Build.Text("InvincibleText", invincible.transform);

            // The HUD texts live under the in-game panel, and the component goes on the canvas.
            // headIcon and helmetIcon are placed under the population panel through
            // actualPopulation's parent, so actualPopulation must be set first.
            canvas.With<UIHandler>(u => {
                u.tapToStart = Example.Build.Text("TapToStart", t, "Tap to start!");
                u.actualPopulation = Example.Build.Text("Population", Example.Build.Image("PopulationPanel", t).transform);
                u.actualCandies = Example.Build.Text("Candies", Example.Build.Image("CandyPanel", t).transform);
                u.levelText = Example.Build.Text("LevelText", t);
                u.headIcon = Example.Build.Image("HeadIcon", u.actualPopulation.transform.parent).gameObject;
                u.helmetIcon = Example.Build.Image("HelmetIcon", u.actualPopulation.transform.parent).gameObject;
                u.helmetImage = u.helmetIcon.GetComponent<Image>();
                // The greyscale material is built from the "UI/Greyscale" shader.
                u.material = new Material(Shader.Find("UI/Greyscale")) { name = "Greyscale" };
            });
            return p;
        }

        static void PausePanel(Transform panels) {
            var p = Example.Build.Panel<PausePanelController>("Pause Panel", panels);
            // The resume, restart and map buttons call the pause controller's handlers.
            Example.Build.Button("Resume", p.transform, p.ResumeButton);
            Example.Build.Button("Restart", p.transform, p.RestartButton);
            Example.Build.Button("Map", p.transform, p.MapButton);
        }

        /// <summary>One boost button with its name, cost and owned-stock texts; it becomes clickable after the panel's delay.</summary>
        static Button Boost(string name, Transform parent, UnityEngine.Events.UnityAction onClick, out Text title, out Text cost, out Text owned) {
            // Starts non-interactable. The three texts are children named from the boost, e.g.
            // "HelmetTitle" (showing "Helmet"), "HelmetCost" and "HelmetOwned".
            var b = Example.Build.Button(name, parent, onClick);
            b.interactable = false;
            title = Example.Build.Text(name + "Title", b.transform, name);
            cost = Example.Build.Text(name + "Cost", b.transform);
            owned = Example.Build.Text(name + "Owned", b.transform);
            return b;
        }

        static void BoostPanel(Transform canvas) {
            var go = Example.Build.Ui("Boost Panel", canvas);
            go.With<BoostPanelController>(p => {
                p.boostPanel = Example.Build.Ui("Boosts", go.transform);
                p.boostPanel.With<Animator>();
                var t = p.boostPanel.transform;
                // The out arguments write straight into the controller's fields. The third text,
                // the owned-stock text, goes to each boost's IAPText field.
                p.helmetButton = Boost("Helmet", t, p.HelmetButton, out p.helmetText, out p.helmetCostText, out p.helmetIAPText);
                p.candyMagnetButton = Boost("CandyMagnet", t, p.CandyMagnetButton, out p.candyMagnetText, out p.candyMagnetCostText, out p.magnetIAPText);
                p.trebleJumpButton = Boost("TripleJump", t, p.TrebleJumpButton, out p.tripleJumpText, out p.tripleJumpCostText, out p.tripleIAPText);
                p.doublingOfCharacterButton = Boost("DoubleChars", t, p.DoublingOfCharacterButton, out p.charDoubleText, out p.charDoubleCostText, out p.doubleIAPText);
                // The locked overlays for doubling and magnet start hidden.
                p.lockedDoubling = Example.Build.Image("LockedDoubling", t).gameObject;
                p.lockedDoubling.SetActive(false);
                p.lockedMagnet = Example.Build.Image("LockedMagnet", t).gameObject;
                p.lockedMagnet.SetActive(false);
                p.charDoublerFreeText = Example.Build.Text("DoublerFree", t, "FREE").gameObject;
                // The locked cover and the tutorial mask are children of the panel root, not of
                // the "Boosts" object.
                p.lockedPanel = Example.Build.Image("LockedBoosts", go.transform).gameObject;
                p.lockedPanel.With<CanvasGroup>();
                p.tutorialMask = Example.Build.Image("TutorialMask", go.transform).gameObject;
                p.tutorialMask.With<Animator>();
                p.tutorialMask.SetActive(false);
                // The total cost starts at "0".
                p.totalCostBoostText = Example.Build.Text("TotalCost", Example.Build.Image("TotalCostPanel", go.transform).transform, "0");
                // The panel uses four "boost panel" sprites and four state colours.
                p.panels = Example.Build.Sprites("boost panel", 4);
                p.greyColor = Color.grey; p.whiteColor = Color.white; p.greenColor = Color.green; p.goldColor = Color.yellow;
            });
        }

        static void BoostIndicators(Transform canvas) {
            var go = Example.Build.Ui("Boost Indicators", canvas);
            // Each indicator is an animated image child of "Boost Indicators".
            GameObject Indicator(string name) { var i = Example.Build.Image(name, go.transform).gameObject; i.With<Animator>(); return i; }
            go.With<BoostIndicatorPanel>(b => {
                b.antiGravityPanel = Indicator("AntiGravityIndicator");
                b.jetPackPAnel = Indicator("JetPackIndicator");
                b.speedPanel = Indicator("SpeedIndicator");
            });
        }
    }
}
