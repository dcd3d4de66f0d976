/*
 * Builds the main menu scene from code. It creates a main camera with a transition effect, a GUI
 * camera, a MainMenuController that loads the databases prefab under a root object, the music and
 * button-audio services, and one canvas tagged MainCanvas. The canvas holds a GummyPanelManager,
 * with panels built under a Panels child and popups under a Popups child; the main menu, the map
 * and the message popup are built here, and the other panels come from their own builders. Buttons
 * navigate by passing a panel's name to OpenPanel through Open, so those names tie buttons to
 * panels. Prefabs.Register must have run first, since Prefabs.Databases is read here.
 */
using System;
using System.Collections.Generic;
using ALLETOR.GuiManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example {
    /// <summary>
    /// "mainMenu": the cameras, the databases, and the canvas whose panel manager holds the main menu,
    /// the level map and the popups.
    /// </summary>
    public static class MainMenuScene {
        /// <summary>
        /// As in the other scene builders, Example.Build is spelled out because the method's own
        /// name hides the class.
        /// </summary>
        public static void Build() {
            var cam = Example.Build.Camera("Main Camera", true);
            cam.gameObject.With<CameraTransitioner>(t => t.transitionMaterial = new Material((Shader)null) { name = "Transition" });
            Example.Build.Camera("GUI Camera", false).gameObject.With<GuiCamera>();
            var root = Example.Build.Go("Root").With<GameObjectRoot>();
            Example.Build.Go("MainMenuController").With<MainMenuController>(m => {
                m.prefabsRootTransform = root.transform;
                m.loadPrefabs = new List<GameObject> { Prefabs.Databases };
            });
            Example.Build.Go("MenuMusicManager").With<MenuMusicManager>();
            Example.Build.Go("EventSystem").With<EventSystem>();
            Example.Build.Go("ButtonAudioClipsManager").With<ButtonAudioClipsManager>();

            var canvas = Example.Build.Ui("Canvas", null);
            canvas.tag = "MainCanvas";
            canvas.With<Canvas>();
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            // The panel manager lives on the canvas itself, and only the main menu panel is set as
            // initially open.
            var manager = canvas.With<GummyPanelManager>();
            // The background image is added before Panels and Popups, so as the earlier sibling it
            // draws beneath them, and Popups, added last, draws above the panels.
            Example.Build.Image("Background", canvas.transform);
            var panels = Example.Build.Ui("Panels", canvas.transform).transform;
            var popups = Example.Build.Ui("Popups", canvas.transform).transform;

            // The order of the calls below sets the sibling order under Panels and Popups; the
            // Blocker Popup is added after the shop's popups and before the review popup.
            manager.initiallyOpen = MainMenuPanel(panels);
            MapPanel(panels);
            CustomizationPanel.Build(panels);
            OptionsPanel.Build(panels);
            ShareLooksPanel.Build(panels);
            SpinPanel.Build(panels);
            MessagePopup(popups);
            ShopPanel.Build(panels, popups);
            Example.Build.Panel<GummyGuiPopup>("Blocker Popup", popups);
            ReviewPopup.Build(popups);
        }

        /// <summary>
        /// Opens a panel by the name it was built under, through the manager's singleton, so each
        /// string passed here must match a name given to Build.Panel in this or another panel
        /// builder.
        /// </summary>
        static void Open(string panel) { GummyPanelManager.Instance.OpenPanel(panel, null); }

        static MainMenuPanelController MainMenuPanel(Transform panels) {
            var p = Example.Build.Panel<MainMenuPanelController>("Main Menu panel", panels);
            var t = p.transform;
            // The show-UI and show-debug texts are children of their buttons, so each label sits
            // on the button whose handler it belongs to.
            p.showUITExt = Example.Build.Text("ShowUIText", Example.Build.Button("ShowUI", t, p.SetUI).transform);
            p.showDebugTExt = Example.Build.Text("ShowDebugText", Example.Build.Button("ShowDebug", t, p.SetDebug).transform);
            p.endlessBestText = Example.Build.Text("EndlessBest", t);
            // The indicator's Image is taken from the indicator's own GameObject inside the
            // initializer.
            p.cloudSaveIndicator = Example.Build.Ui("CloudSaveIndicator", t).With<CloudSaveIndicator>(c => c.image = c.gameObject.With<Image>());
            Example.Build.Button("Play", t, () => Open("New Map Panel"));
            Example.Build.Button("PlayEndless", t, p.PlayEndless);
            Example.Build.Button("Customization", t, () => Open("Character Customization Panel"));
            Example.Build.Button("MoreGames", t, p.OnMoreGames);
            Example.Build.Button("Options", t, () => Open("Options Panel"));
            Example.Build.Button("ShareLooks", t, () => Open("Share Looks Panel"));
            Example.Build.Button("Shop", t, () => Open("Shop Panel"));
            // SpinPanel adds its own menu buttons to this panel.
            SpinPanel.MenuButtons(t);
            return p;
        }

        static void MapPanel(Transform panels) {
            var p = Example.Build.Panel<NewMapPanelController>("New Map Panel", panels);
            var t = p.transform;
            // The map scroll holds the map content, the map background and one locked overlay per
            // section; the content and background rects are handed to ScrollableMapPanel.
            var scroll = Example.Build.Ui("Map", t);
            scroll.With<ScrollRect>();
            scroll.With<ScrollableMapPanel>(s => {
                s.panelRect = Example.Build.Ui("MapContent", scroll.transform).GetComponent<RectTransform>();
                s.backgrPanelRect = Example.Build.Ui("MapBackground", scroll.transform).GetComponent<RectTransform>();
                // bgs starts with a single background element, a child of the background rect.
                s.bgs = new[] { Example.Build.Ui("MapBackgroundImage", s.backgrPanelRect).With<LayoutElement>() };
            });
            var chain = Example.Build.Ui("Chain", t);
            // The chain's last link is a child with a Rigidbody2D, given to PhysicsDrivenChain as
            // its lastPart.
            chain.With<PhysicsDrivenChain>(c => c.lastPart = Example.Build.Ui("ChainEnd", chain.transform).With<Rigidbody2D>());
            // One locked overlay is made for each entry in Databases.Sections except simple and
            // continued. Each overlay is named Locked followed by the id, has its type set to that
            // id, and gets an Animator.
            foreach (var (id, stars) in Databases.Sections)
                if (id != SectionID.simple && id != SectionID.continued)
                    Example.Build.Ui("Locked " + id, scroll.transform).With<MapLockedPanel>(l => { l.type = id; l.gameObject.With<Animator>(); });

            p.levelButtonsPanel = Example.Build.Ui("LevelButtons", t);
            // The sample button is built under the level buttons panel and starts inactive; see
            // SampleLevelButton.
            p.sampleLevelButton = SampleLevelButton(p.levelButtonsPanel.transform);
            p.leftArrow = Example.Build.Button("PreviousSection", t, p.PreviousSection).GetComponent<GuiButton>();
            p.rightArrow = Example.Build.Button("NextSection", t, p.NextSection).GetComponent<GuiButton>();
            p.totalCandyText = Example.Build.Text("TotalCandy", t);
            p.totalStarsText = Example.Build.Text("TotalStars", t);
            p.totalSurvivorsText = Example.Build.Text("TotalSurvivors", t);
            p.totalDiamondText = Example.Build.Text("TotalDiamonds", t);
            p.diamond = Diamond("MapDiamond", t);
            p.sectionText = Example.Build.Text("SectionTitle", t);
            p.sectionText.gameObject.With<LocalizedFont>();
            p.unlockImage = Example.Build.Ui("Locked", t);
            p.moreStarsText = Example.Build.Text("MoreStarsNeeded", p.unlockImage.transform);
            // EarlyUnlock sits on the button's own GameObject, and the click listener is added
            // only afterwards because it needs the EarlyUnlock instance.
            var early = Example.Build.Button("EarlyUnlock", t);
            var earlyUnlock = early.gameObject.With<EarlyUnlock>(e => e.text = Example.Build.Text("EarlyUnlockPrice", early.transform));
            early.onClick.AddListener(earlyUnlock.BuyEarlyUnlock);
            p.earlyAccessButton = early.gameObject;
            p.toBeContinued = Example.Build.Text("ToBeContinued", t, "To be continued...").gameObject;
            p.hardCoreMaterial = new Material((Shader)null) { name = "Hardcore" };
            p.sectionImageAnimator = Example.Build.Ui("SectionImage", t).With<Animator>();
            p.buttonAnimationCurve = Example.Build.Linear();
            p.buttonAnimationCurve2 = Example.Build.Linear();
            // Map modes are passed as numbers: Classic gives 0 and Hardcore gives 1.
            Example.Build.Button("Classic", t, () => p.ChangeMapModeTo(0));
            Example.Build.Button("Hardcore", t, () => p.ChangeMapModeTo(1));
            // The debug buttons are handed to the controller as one array of their GameObjects.
            p.debugFunctions = new[] {
                Example.Build.Button("ResetAllProgress", t, p.ResetAllProgress).gameObject,
                Example.Build.Button("GiveCandyDebug", t, p.GiveCandyDebug).gameObject,
                Example.Build.Button("GiveDiamondDebug", t, p.GiveDiamondDebug).gameObject,
                Example.Build.Button("UnlockAllLevels", t, p.UnlockAllLevels).gameObject,
                Example.Build.Button("AllLevelThreeStars", t, p.AllLevelThreeStars).gameObject,
            };
        }

        /// <summary>The level button that the map copies nine times per section.</summary>
        static LevelButton SampleLevelButton(Transform parent) {
            var button = Example.Build.Button("Level Button", parent);
            var go = button.gameObject;
            go.With<Animator>();
            // The crown's SpriteAnimator gets four sprites from Build.Sprites under the crown key,
            // and the crown starts hidden.
            var level = go.With<LevelButton>(l => {
                l.levelNumber = Example.Build.Text("LevelNumber", go.transform);
                l.greyScaleMaterial = new Material((Shader)null) { name = "Greyscale" };
                l.crown = Example.Build.Image("Crown", go.transform);
                l.crown.gameObject.With<SpriteAnimator>(s => s.sprites = new List<Sprite>(Example.Build.Sprites("crown", 4)));
                l.crown.gameObject.SetActive(false);
            });
            // The click goes to this button's own LevelButton.
            button.onClick.AddListener(level.SelectLevel);
            var stars = Example.Build.Ui("Stars", go.transform).transform;
            // This makes three star toggles named Star 1 to Star 3 at y 40, placed at x -40, 0 and
            // 40 for i equal to 0, 1 and 2.
            for (int i = 0; i < 3; i++)
                Example.Build.Ui("Star " + (i + 1), stars).With<Toggle>().transform.localPosition = new Vector3(-40 + 40 * i, 40, 0);
            // The button also carries a diamond child, built the same way as the map's diamond.
            Diamond("Diamond", go.transform);
            // The sample is left inactive, so the sample itself does not show.
            go.SetActive(false);
            return level;
        }

        /// <summary>
        /// Both the map and each level button use this: an image whose MapDiamond gets four sprites
        /// from Build.Sprites under the diamond key.
        /// </summary>
        static MapDiamond Diamond(string name, Transform parent) {
            return Example.Build.Image(name, parent).gameObject.With<MapDiamond>(d => d.diamondSpriteAnimation = Example.Build.Sprites("diamond", 4));
        }

        /// <summary>"Message Popup": one character image, button and icon for each of its types.</summary>
        internal static void MessagePopup(Transform popups) {
            // The characterImages, buttonObjects and iconObjects lists are only added to here, so
            // they must already exist on the controller.
            var p = Example.Build.Panel<MessagePopupController>("Message Popup", popups);
            var t = p.transform;
            p.messageBox = Example.Build.Text("Message", t);
            p.messageBoxWithIcon = Example.Build.Text("MessageWithIcon", t);
            // One character image is made for each CharacterImageType value, each named Character
            // followed by the value.
            foreach (MessagePopupController.CharacterImageType type in Enum.GetValues(typeof(MessagePopupController.CharacterImageType)))
                p.characterImages.Add(new MessagePopupController.CharacterImage { type = type, characterObject = Example.Build.Image("Character " + type, t).gameObject });
            // One button is made for each ButtonType value, named after the value, with its click
            // handler taken from PopupAction.
            foreach (MessagePopupController.ButtonType type in Enum.GetValues(typeof(MessagePopupController.ButtonType)))
                p.buttonObjects.Add(new MessagePopupController.ButtonObject { type = type, button = Example.Build.Button(type.ToString(), t, PopupAction(p, type)) });
            // Every IconType except None gets an icon with a child text, so None has no entry in
            // iconObjects.
            foreach (MessagePopupController.IconType type in Enum.GetValues(typeof(MessagePopupController.IconType)))
                if (type != MessagePopupController.IconType.None) {
                    var icon = Example.Build.Image("Icon " + type, t).gameObject;
                    Example.Build.Text("IconText", icon.transform);
                    p.iconObjects.Add(new MessagePopupController.IconObject { type = type, iconObject = icon });
                }
        }

        /// <summary>What each popup button calls; the buttons that leave the popup close it first.</summary>
        static UnityEngine.Events.UnityAction PopupAction(MessagePopupController p, MessagePopupController.ButtonType type) {
            // MenuCustomization closes the top popup and then opens customization with no changes,
            // Customization and Exit go straight to the controller, and every other value just
            // closes the top popup.
            switch (type) {
                case MessagePopupController.ButtonType.MenuCustomization: return () => { GummyPanelManager.Instance.CloseTopPopup(); p.OpenCustomizationScreenWithoutAnyModifications(); };
                case MessagePopupController.ButtonType.Customization: return p.OpenCustomizationScreen;
                case MessagePopupController.ButtonType.Exit: return p.ExitGame;
                default: return () => GummyPanelManager.Instance.CloseTopPopup();
            }
        }
    }
}
