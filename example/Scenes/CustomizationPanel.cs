/*
 * Builds the main menu's character customization panel under the given panels transform and wires
 * its buttons to the controller's methods. Build makes the counters, the rotating carousel and
 * four category tabs. Each tab comes from Tab, with a scrolling list from Category; item
 * categories also get a sample card from SampleCard. Modell builds the carousel's character as an
 * asset inside Engine.CreatingAssets. Faces is shared with Databases.Style, so style faces and
 * carousel faces follow one naming scheme.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example {
    /// <summary>
    /// "Character Customization Panel" of the main menu: the category tabs with their card lists, the
    /// carousel of dressed characters, the style pages, and the buy, video, unlock-all, remove-all,
    /// next-character and back buttons.
    /// </summary>
    public static class CustomizationPanel {
        public static CharacterCustomizationPanelController Build(Transform panels) {
            // Inside this class the simple name Build resolves to the Build method, so the helper
            // class must be written as Example.Build.
            var p = Example.Build.Panel<CharacterCustomizationPanelController>("Character Customization Panel", panels);
            var t = p.transform;
            p.totalCandy = Example.Build.Text("Candy", t);
            var diamonds = Example.Build.Ui("DiamondCounter", t).transform;
            p.totalDiamonds = Example.Build.Text("Diamonds", diamonds);
            // The diamond counter's icon is animated with four "diamond" sprites.
            Example.Build.Image("Diamond", diamonds).gameObject.With<MapDiamond>(d => d.diamondSpriteAnimation = Example.Build.Sprites("diamond", 4));
            p.selectedCategoryName = Example.Build.Text("CategoryTitle", t);
            p.cashregister = Engine.Asset<AudioClip>("cashregister");

            var rotation = Example.Build.Ui("CharacterRotationPanel", t);
            // The rotation panel object carries both a RawImage, which the controller holds, and
            // the CharacterRotationPanel component.
            p.characterRotationPanel = rotation.With<RawImage>();
            rotation.With<CharacterRotationPanel>();
            // The carousel rotator is handed the character asset built by Modell.
            Example.Build.Go("Carousel", t).With<SpriteRotator>(r => r.modellPrefab = Modell());

            var tabs = Example.Build.Ui("Tabs", t).transform;
            var lists = Example.Build.Ui("Lists", t).transform;
            // Categories in tab order: headwear, glasses, accessories and styles. Each Tab call
            // returns the tab's badge image, and only the three item categories get sample cards.
            p.categoryDataList = new List<CharacterCustomizationPanelController.CategoryReference> {
                Category(CharacterCustomizationPanelController.CategoryType.headwear, Tab("HeadwearTab", tabs, p.ButtonShowHeadwearsCategory), "Headwear", lists, true),
                Category(CharacterCustomizationPanelController.CategoryType.glass, Tab("GlassesTab", tabs, p.ButtonShowGlassesCategory), "Glasses", lists, true),
                Category(CharacterCustomizationPanelController.CategoryType.accessory, Tab("AccessoriesTab", tabs, p.ButtonShowAccessoriesCategory), "Accessories", lists, true),
                Category(CharacterCustomizationPanelController.CategoryType.characterStyle, Tab("StylesTab", tabs, p.ButtonShowCharacterStylesCategory), "Styles", lists, false),
            };
            // One page a style, in the style list: the locked look and the owned look.
            var styles = p.GetCategoryData(CharacterCustomizationPanelController.CategoryType.characterStyle).scrollRect.content;
            // Two pages, as many as the styles Databases gives the character config. Labels are
            // numbered from 1, e.g. "Style 1 (locked)".
            for (int i = 0; i < 2; i++) {
                var page = Example.Build.Ui("Style " + i, styles).transform;
                p.stylePanels.Add(new CharacterCustomizationPanelController.StylePanel {
                    styleIndex = i,
                    stylePanel = Example.Build.Text("StyleLocked", page, "Style " + (i + 1) + " (locked)").gameObject,
                    stylePanelCompleted = Example.Build.Text("StyleOwned", page, "Style " + (i + 1)).gameObject,
                });
            }
            // The previous and next style buttons sit inside the style list's scroll content,
            // beside the pages.
            Example.Build.Button("PreviousStyle", styles, p.ButtonPreviousStyle);
            Example.Build.Button("NextStyle", styles, p.ButtonNextStyle);

            p.shopButton = Example.Build.Button("BuyItem", t, () => p.BuySelectedItem());
            // The cost text sits in a CostHolder inside the buy button, while the style price text
            // is a direct child of the button.
            p.shopCostText = Example.Build.Text("ItemCost", Example.Build.Ui("CostHolder", p.shopButton.transform).transform);
            p.shopIAPText = Example.Build.Text("StylePrice", p.shopButton.transform);
            p.watchVideoButton = Example.Build.Button("WatchVideo", t, p.BuySelectedItemWithVideo);
            Example.Build.Button("UnlockAll", t, p.BuyCustomizationUnlock);
            Example.Build.Button("RemoveAll", t, p.RemoveAllItems);
            // The next index wraps around: with four characters, index 3 gives (3 + 1) % 4 = 0.
            // The count is read from CharacterConfigDatabase.Instance at click time, so an empty
            // character list would make the modulo throw.
            Example.Build.Button("NextCharacter", t, () => p.ButtonNextCharacter((p.characterIndex + 1) % CharacterConfigDatabase.Instance.characters.Count));
            Example.Build.Button("Back", t, p.BackButton);
            return p;
        }

        /// <summary>A category tab with its new-items badge.</summary>
        static Image Tab(string name, Transform tabs, UnityEngine.Events.UnityAction onClick) {
            // The button is a child of "Tabs". The returned image is its badge child, named e.g.
            // "HeadwearTabNew".
            var tab = Example.Build.Button(name, tabs, onClick);
            return Example.Build.Image(name + "New", tab.transform);
        }

        /// <summary>The category's scrolling list; an item category holds the sample card its cards are copied from.</summary>
        static CharacterCustomizationPanelController.CategoryReference Category(CharacterCustomizationPanelController.CategoryType type, Image badge, string name, Transform lists, bool cards) {
            var list = Example.Build.Ui(name + "List", lists);
            // A horizontal-only list whose content child is the scrolled RectTransform.
            var scroll = list.With<ScrollRect>(s => { s.vertical = false; s.content = Example.Build.Ui(name + "Content", list.transform).GetComponent<RectTransform>(); });
            // The slider is a non-interactable sibling under "Lists" that
            // CustomizationPanelSetSlider ties to the scroll.
            list.With<CustomizationPanelSetSlider>(s => { s.scrRect = scroll; s.slider = Example.Build.Ui(name + "Slider", lists).With<Slider>(b => b.interactable = false); });
            var category = Example.Build.Go(name + "Category", lists).With<Category>(c => {
                c.scrollRect = scroll;
                c.scrollRectSnap = list.With<ScrollRectSnap>(s => s.scroll = scroll);
                // The style tab's badge is still built, but its category gets no notification
                // image.
                c.notificationImage = type == CharacterCustomizationPanelController.CategoryType.characterStyle ? null : badge;
                // Only item categories get a sample card, placed inside the list's content.
                if (cards) c.sampleCharacterCard = SampleCard(scroll.content);
            });
            return new CharacterCustomizationPanelController.CategoryReference { type = type, category = category };
        }

        /// <summary>The card each item of a category gets a copy of; tapping it equips the item.</summary>
        static CharacterCard SampleCard(Transform content) {
            // The card is a button. Its "Look" child groups the background, item and eyes, while
            // the cost, icons, lock, "NEW" text and selection mark are direct children.
            var button = Example.Build.Button("Card", content);
            var go = button.gameObject;
            var card = go.With<CharacterCard>(c => {
                c.rootObject = Example.Build.Ui("Look", go.transform);
                c.backgroundImage = Example.Build.Image("CardBackground", c.rootObject.transform);
                c.itemImage = Example.Build.Image("ItemImage", c.rootObject.transform);
                c.eyes = Example.Build.Image("Eyes", c.rootObject.transform);
                c.candyImage = Example.Build.Image("CandyIcon", go.transform);
                c.costText = Example.Build.Text("Cost", go.transform);
                c.videoImage = Example.Build.Image("VideoIcon", go.transform);
                c.lockImage = Example.Build.Image("Lock", go.transform);
                c.newText = Example.Build.Text("New", go.transform, "NEW");
                c.selectedImage = Example.Build.Image("Selected", go.transform);
            });
            // The click listener is added once the CharacterCard exists, so a copied card carries
            // it too.
            button.onClick.AddListener(card.OnCardClicked);
            return card;
        }

        /// <summary>The carousel's character: body, face and the three item layers, with its idle clips and faces.</summary>
        static ModellCharacterSprite Modell() {
            // Built inside the same Engine.CreatingAssets scope as the pickup effect prefabs.
            using (Engine.CreatingAssets()) {
                var go = Example.Build.Go("Modell Character");
                go.With<Animator>();
                // Each part is a child SpriteRenderer of the character. Only the head gets a
                // sprite here.
                SpriteRenderer Part(string name) { return Example.Build.Go(name, go.transform).With<SpriteRenderer>(); }
                return go.With<ModellCharacterSprite>(m => {
                    // The parts share a material made from the "Custom/Dissolve" shader.
                    m.mat = new Material(Shader.Find("Custom/Dissolve")) { name = "Character Dissolve" };
                    m.body = Part("Body");
                    m.head = Part("Head");
                    m.head.sprite = Example.Build.Sprite("modell head");
                    m.eyes = Part("Eyes");
                    m.mouth = Part("Mouth");
                    m.accessories = Part("Accessory");
                    m.glasses = Part("Glasses");
                    m.headwear = Part("Headwear");
                    // Two idle clip names, three body sprites, a three-frame ear wiggle and the
                    // three "modell" faces.
                    m.idleClipNames = new[] { "Idle 0", "Idle 1" };
                    m.bodySprites = Example.Build.Sprites("modell body", 3);
                    m.earWiggleSpriteSheet = Example.Build.Sprites("ear wiggle", 3);
                    m.faceEntries = Faces("modell");
                    m.animationCurve = Example.Build.Linear();
                    m.animationCurve2 = Example.Build.Linear();
                });
            }
        }

        /// <summary>
        /// Three faces, each pairing sprites named e.g. "gummy eyes 0" and "gummy mouth 0".
        /// </summary>
        public static FaceEntry[] Faces(string name) {
            var faces = new FaceEntry[3];
            for (int i = 0; i < faces.Length; i++)
                faces[i] = new FaceEntry { eyeSprite = Example.Build.Sprite(name + " eyes " + i), mouthSprite = Example.Build.Sprite(name + " mouth " + i) };
            return faces;
        }
    }
}
