/*
 * Builds a level's results panel from code as one ResultsPanelController whose fields point at
 * every child it uses. Nearly every section is created hidden through Hidden, including the three
 * result buttons parked in fixed bottom-row slots, so they stay hidden until something activates
 * them. Each section hangs directly under the panel's transform, and the buttons call the
 * controller's own handlers. The cash-register sound is fetched with Engine.Asset, so that asset
 * must be available when Build runs.
 */
using System.Collections.Generic;
using ALLETOR.GuiManager;
using UnityEngine;
using UnityEngine.UI;

namespace Example {
    /// <summary>
    /// A level's "Results Panel": the circle behind it, the win panel (level, three stars, survivors,
    /// candies, the secret's diamond), the loss's crying panel, the continue panel (free, for candy, by
    /// video, by the store), the hardcore win panel, the endless panel, the three buttons (next, restart,
    /// map) and the store's "Blocker Popup".
    /// </summary>
    public static class ResultsPanel {
        public static void Build(Transform panels, Transform popups) {
            var p = Example.Build.Panel<ResultsPanelController>("Results Panel", panels);
            var t = p.transform;
            p.backgroundCircle = Example.Build.Image("BackgroundCircle", t);
            p.cashregister = Engine.Asset<AudioClip>("cashregister");

            // The slots are on the row at y -300: Next at x 300, Restart at 0 and Back to Map at
            // -300, which puts Next on the right and the map button on the left.
            p.nextButton = Slot(Example.Build.Button("NextLevel", t, p.ButtonNextLevel), 300f);
            p.restartButton = Slot(Example.Build.Button("RestartLevel", t, p.ButtonRestart), 0f);
            p.mainMenuButton = Slot(Example.Build.Button("BackToMap", t, p.ButtonMainMenu), -300f);

            WinPanel(p, t);
            p.cryingPanel = Hidden(Example.Build.Image("CryingPanel", t).gameObject);
            ContinuePanel(p, t);

            p.hardcoreWinPanel = Hidden(Example.Build.Ui("HardcoreWinPanel", t));
            p.hardcoreWinText = Example.Build.Text("HardcoreWinText", p.hardcoreWinPanel.transform);
            p.hardcoreLevelText = Example.Build.Text("HardcoreLevel", p.hardcoreWinPanel.transform);
            p.hardcoreWinOk = Example.Build.Button("HardcoreOk", p.hardcoreWinPanel.transform, p.ButtonMainMenu).gameObject;

            p.endlessPanel = Hidden(Example.Build.Ui("EndlessPanel", t));
            p.endlessText = Example.Build.Text("EndlessDistance", p.endlessPanel.transform);
            p.bestDistanceText = Example.Build.Text("BestDistance", p.endlessPanel.transform);

            // The candy total has no controller field of its own; the controller reaches it only
            // through its text and its shop button.
            var totalCandy = Hidden(Example.Build.Ui("TotalCandy", t));
            p.totalCandyText = Example.Build.Text("TotalCandyText", Example.Build.Image("TotalCandyIcon", totalCandy.transform).transform);
            // The shop button opens the shop panel by name and is stored as its GuiButton.
            p.shopButton = Example.Build.Button("ResultsShop", totalCandy.transform, () => GummyPanelManager.Instance.OpenPanel("Shop Panel", null)).GetComponent<GuiButton>();

            p.candyDoubler = Hidden(Example.Build.Ui("CandyDoubler", t));
            Example.Build.Button("CandyDoublerVideo", p.candyDoubler.transform, p.CandyDoublerVideo);
            Example.Build.Button("BuyCandyDoubler", p.candyDoubler.transform, p.BuyCandyDoublerIAP);

            // Three fireworks sit under one hidden parent and are listed in order, Firework 1 to
            // Firework 3.
            p.fireworkMainObject = Hidden(Example.Build.Go("Fireworks", t));
            p.fireworkThreeStars = new List<GameObject>();
            for (int i = 0; i < 3; i++) {
                var firework = Example.Build.Go("Firework " + (i + 1), p.fireworkMainObject.transform);
                firework.With<ParticleSystem>();
                p.fireworkThreeStars.Add(firework);
            }

            Example.Build.Panel<GummyGuiPopup>("Blocker Popup", popups);
        }

        /// <summary>
        /// Deactivates and returns the same object, so an object can be created and hidden in one
        /// expression.
        /// </summary>
        static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }

        /// <summary>A result button in its slot on the bottom row; SetButtonOrder shows it.</summary>
        static GameObject Slot(Button button, float x) {
            // Only the anchored position is set; the size and anchors are whatever the button was
            // built with.
            button.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, -300f);
            return Hidden(button.gameObject);
        }

        /// <summary>The level, the stars left to right (each a toggle over its fill image and the fill's particles), the counts and the diamond.</summary>
        static void WinPanel(ResultsPanelController p, Transform t) {
            p.winPanel = Hidden(Example.Build.Ui("WinPanel", t));
            var w = p.winPanel.transform;
            p.levelText = Example.Build.Text("ResultLevel", w);
            // The stars go at y 200 and at x -150, 0 and 150 for i equal to 0, 1 and 2, and each
            // toggle is non-interactable, so it shows a state rather than taking clicks.
            for (int i = 0; i < 3; i++) {
                var star = Example.Build.Ui("Star " + (i + 1), w).With<Toggle>(s => s.interactable = false);
                star.transform.localPosition = new Vector3(-150f + 150f * i, 200f, 0f);
                // The fill is nested in the star's background, and the particles are nested in the
                // fill.
                var fill = Example.Build.Image("Star Fill", Example.Build.Image("Star Background", star.transform).transform);
                Example.Build.Go("Star Particles", fill.transform).With<ParticleSystem>();
            }
            p.survivorsText = Example.Build.Text("Survivors", w);
            p.candyText = Example.Build.Text("CandiesCollected", w);
            p.neccessaryCharacterForPerfectionText = Example.Build.Text("PerfectionHint", w);
            p.moreText = Example.Build.Text("More", w);

            // The diamond character and its glow both start hidden, and since the glow is a child
            // of the character, hiding the character also hides the glow.
            p.charachter = Hidden(Example.Build.Ui("DiamondCharacter", w));
            p.diamondImg = Example.Build.Image("Diamond", p.charachter.transform);
            // These are built with the same key and count as the map's diamond sprites.
            p.diamondSpriteAnimation = Example.Build.Sprites("diamond", 4);
            p.glow = Hidden(Example.Build.Image("DiamondGlow", p.charachter.transform).gameObject);
        }

        static void ContinuePanel(ResultsPanelController p, Transform t) {
            p.continuePanel = Hidden(Example.Build.Ui("ContinuePanel", t));
            var c = p.continuePanel.transform;
            // The free continue calls ContinueFromCheckpoint through a lambda, while the candy,
            // video and store options bind their handlers directly.
            p.continueFree = Example.Build.Button("ContinueFree", c, () => p.ContinueFromCheckpoint()).gameObject;
            p.continueCandy = Example.Build.Button("ContinueCandy", c, p.ButtonContinueFromCheckPoint).gameObject;
            // The cost and price texts are children of their buttons.
            p.checkpointCostText = Example.Build.Text("CheckpointCost", p.continueCandy.transform);
            p.continueVideo = Example.Build.Button("ContinueVideo", c, p.ButtonContinueFromCheckPointVideo).gameObject;
            p.continueIAP = Example.Build.Button("ContinueStore", c, p.BuyCheckpoint).gameObject;
            p.textIAP = Example.Build.Text("StorePrice", p.continueIAP.transform);
        }
    }
}
