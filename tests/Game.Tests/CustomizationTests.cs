/*
 * Drives the character customization panel through clicks and waits, then checks the panel, its
 * model preview, the save manager and the player's totals. The constructor makes billing answer
 * unpaid and installs a debug hook that copies any line starting with Error or Exception into
 * errors, which several tests assert empty at the end; Dispose puts both back. Each test opens the
 * panel from the main menu with OpenPanel, then changes items, styles or characters. It reads back
 * what is worn through SaveManager, sometimes after Restart to prove the change reached the save.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using CategoryType = CharacterCustomizationPanelController.CategoryType;

namespace Game.Tests {
    /// <summary>The character customization panel, reached from the main menu's Customization button.</summary>
    public class CustomizationTests : Boot, System.IDisposable {
        /// <summary>
        /// Filled only by the hook set in the constructor, so it holds only lines logged after this
        /// test object was built.
        /// </summary>
        readonly List<string> errors = new List<string>();

        /// <summary>
        /// Billing is reset to unpaid for every test, so a test that turns payment on cannot leave
        /// it on for the next one.
        /// </summary>
        public CustomizationTests() {
            BillingService.AnswerPaidForTests(false);
            Debug.Output = line => { if (line.StartsWith("Error") || line.StartsWith("Exception")) errors.Add(line); };
        }

        /// <summary>
        /// Declared with new, but since the class lists System.IDisposable itself, an interface
        /// Dispose call reaches this method. It resets billing and routes debug output back to
        /// standard error before the base cleanup runs.
        /// </summary>
        public new void Dispose() {
            BillingService.AnswerPaidForTests(false);
            Debug.Output = line => System.Console.Error.WriteLine(line);
            base.Dispose();
        }

        static CharacterCustomizationPanelController Panel { get { return CharacterCustomizationPanelController.Instance; } }
        /// <summary>
        /// Tests set fields such as isNewItem, cost or itemBought on the returned object before
        /// opening the panel. They read those fields back afterwards, relying on the panel seeing
        /// that same object.
        /// </summary>
        static CharacterGraphicsData Item(string id) { return SaveManager.Instance.GetSavedCharacterGraphicsDataWithID(id); }
        /// <summary>
        /// An empty id here is what the take-off and remove-all tests expect once nothing is worn
        /// in that slot.
        /// </summary>
        static string Worn(int character, CategoryType cat) { return SaveManager.Instance.GetCharacterGraphicsData(character, cat).id; }
        static GameObject Find(string name) { return GameObject.Find(name); }

        /// <summary>
        /// The closing assert makes every later check fail early with a clear cause if the panel
        /// never opened.
        /// </summary>
        void OpenPanel() {
            Host.Back();
            Host.Wait(2f);
            Host.Click("Customization");
            Host.Wait(1f);
            Assert.Equal("Character Customization Panel", Panels.GetCurrentlyOpenPanelID());
        }

        [Fact]
        public void OpensWithACardPerItemTheSavedLookAndTheCandyAndBackReturnsToTheMenu() {
            // Candy and the worn glasses are set before opening, so the panel must load them on
            // open: the counter reads 120, glasses show and the headwear slot stays hidden.
            Player.totalCandies = 120;
            SaveManager.Instance.SetCharacterItem(0, Item("glass_round"), CategoryType.glass);
            OpenPanel();
            // Four headwear, two glasses and two accessory cards, one per saved item in each
            // category.
            Assert.Equal(4, Panel.GetCategoryData(CategoryType.headwear).initializedCards.Count);
            Assert.Equal(2, Panel.GetCategoryData(CategoryType.glass).initializedCards.Count);
            Assert.Equal(2, Panel.GetCategoryData(CategoryType.accessory).initializedCards.Count);
            Assert.Equal("glass_round", Panel.model.glasses.sprite.name);
            Assert.True(Panel.model.glasses.gameObject.activeSelf);
            Assert.False(Panel.model.headwear.gameObject.activeSelf);
            Assert.Equal("120", Panel.totalCandy.text);
            Host.Click("Back");
            Host.Wait(1f);
            Assert.Equal("Main Menu panel", Panels.GetCurrentlyOpenPanelID());
            Assert.Empty(errors);
        }

        [Fact]
        public void OpenedByAMessageThatAsksForTheMapBackGoesToTheMapAndThenToTheMenu() {
            // 35 diamonds give the second style when the map opens, and the popup's button goes to
            // customization through the loading scene, asking for the map on the way back.
            Player.totalDiamondPickedUp = 35;
            // Saving before Restart lets the 35 diamonds take effect at start, which raises the
            // message popup whose MenuCustomization button is clicked next.
            SaveManager.Instance.Save();
            Restart();
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Host.Click("MenuCustomization");
            // Three seconds covers the trip through the loading scene.
            Host.Wait(3f);
            Assert.Equal("Character Customization Panel", Panels.GetCurrentlyOpenPanelID());
            Host.Click("Back");
            Host.Wait(2f);
            // Back goes to the map the popup asked for rather than straight to the menu; a second
            // Back then reaches the menu.
            Assert.Equal("New Map Panel", Panels.GetCurrentlyOpenPanelID());
            Host.Back();
            Host.Wait(2f);
            Assert.Equal("Main Menu panel", Panels.GetCurrentlyOpenPanelID());
        }

        [Fact]
        public void ATabShowsItsListAndTitleAndMarksItsNewItemsSeen() {
            var star = Item("glass_star");
            star.isNewItem = true;
            OpenPanel();
            // Opening the panel shows the glasses tab's new badge but does not yet clear the
            // item's flag.
            Assert.True(Find("GlassesTabNew").activeSelf);
            Assert.True(star.isNewItem);
            Host.Click("GlassesTab");
            Host.Wait(0.5f);
            Assert.Equal("Glasses", Panel.selectedCategoryName.text);
            Assert.True(Panel.GetCategoryData(CategoryType.glass).scrollRect.gameObject.activeSelf);
            Assert.False(Panel.GetCategoryData(CategoryType.headwear).scrollRect.gameObject.activeSelf);
            // Selecting the tab clears the flag on the item and removes the badge, so
            // GameObject.Find no longer finds it.
            Assert.False(star.isNewItem);
            Assert.Null(Find("GlassesTabNew"));
        }

        [Fact]
        public void ACardTapPutsOnSwapsAndTakesOffAndAPreviewIsDroppedOnClose() {
            OpenPanel();
            // hat_cap is owned, so one tap wears it at full alpha and saves it to character 0.
            Host.Click("hat_cap");
            Assert.Equal("hat_cap", Panel.model.headwear.sprite.name);
            Assert.Equal(1f, Panel.model.headwear.color.a);
            Assert.Equal("hat_cap", Worn(0, CategoryType.headwear));

            // hat_crown is not bought, so the tap only previews it at 0.6 alpha and shows the shop
            // button with its 300 cost. The saved headwear stays hat_cap.
            Host.Click("hat_crown");
            Assert.Equal("hat_crown", Panel.model.headwear.sprite.name);
            Assert.Equal(0.6f, Panel.model.headwear.color.a);
            Assert.True(Panel.shopButton.gameObject.activeSelf);
            Assert.Equal("300", Panel.shopCostText.text);
            Assert.Equal("hat_cap", Worn(0, CategoryType.headwear));

            // Tapping the item already shown takes it off the model.
            Host.Click("hat_crown");
            Assert.False(Panel.model.headwear.gameObject.activeSelf);

            // The crown is previewed again and the panel closed; closing drops the preview, and
            // the model shows the saved hat_cap.
            Host.Click("hat_crown");
            Host.Click("Back");
            Host.Wait(1f);
            Assert.Equal("hat_cap", Panel.model.headwear.sprite.name);
            Assert.Empty(errors);
        }

        [Fact]
        public void ItemsOfEqualCostAreListedByName() {
            // Making glass_round unbought at glass_star's cost leaves the name as the only
            // difference, and glass_round sorts before glass_star.
            Item("glass_round").itemBought = false;
            Item("glass_round").cost = Item("glass_star").cost;
            OpenPanel();
            Assert.Equal("glass_round", Panel.GetCategoryData(CategoryType.glass).initializedCards[0].graphicsData.id);
        }

        [Fact]
        public void ALockedItemCannotBeWorn() {
            OpenPanel();
            // hat_wizard is locked, so the tap neither previews it nor offers the shop button.
            Host.Click("hat_wizard");
            Assert.False(Panel.model.headwear.gameObject.activeSelf);
            Assert.False(Panel.shopButton.gameObject.activeSelf);
        }

        [Fact]
        public void EnoughCandyBuysTheItemAndTheSaveKeepsItWithTheLowerCandy() {
            // 500 candy minus the crown's 300 leaves the 200 asserted after buying.
            Player.totalCandies = 500;
            OpenPanel();
            Host.Click("hat_crown");
            Host.Click("BuyItem");
            Assert.Equal(200, Player.totalCandies);
            Assert.Equal(1f, Panel.model.headwear.color.a);
            Assert.False(Panel.shopButton.gameObject.activeSelf);

            // Restart must bring back the lowered candy, the bought flag and the worn crown, so
            // all three were saved.
            Restart();
            Assert.Equal(200, Player.totalCandies);
            Assert.True(Item("hat_crown").itemBought);
            Assert.Equal("hat_crown", Worn(0, CategoryType.headwear));
        }

        [Fact]
        public void TooLittleCandyOpensTheCantAffordPopupAndChangesNothing() {
            // 100 is below the crown's 300, so buying opens the popup and nothing is charged,
            // bought or worn. The headwear slot stays empty.
            Player.totalCandies = 100;
            OpenPanel();
            Host.Click("hat_crown");
            Host.Click("BuyItem");
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.Contains("You don't have enough candy.", Find("Message").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(100, Player.totalCandies);
            Assert.False(Item("hat_crown").itemBought);
            Assert.Equal("", Worn(0, CategoryType.headwear));
        }

        [Fact]
        public void AWatchedVideoGivesTheVideoItemFree() {
            Player.totalCandies = 50;
            OpenPanel();
            // hat_pirate offers no shop button; it comes only through the watch-video button.
            Host.Click("hat_pirate");
            Assert.False(Panel.shopButton.gameObject.activeSelf);
            // The reward buys and wears the item without touching the 50 candy, then shows a popup
            // and hides the watch button.
            Host.Click("WatchVideo");
            Assert.True(Item("hat_pirate").itemBought);
            Assert.Equal("hat_pirate", Worn(0, CategoryType.headwear));
            Assert.Equal(50, Player.totalCandies);
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.False(Panel.watchVideoButton.gameObject.activeSelf);
        }

        [Fact]
        public void AStyleOnSaleGoesToTheStoreWhichAnswersUnpaid() {
            OpenPanel();
            Host.Click("StylesTab");
            // NextStyle moves only the temporary selection to index 1; the style stays unowned.
            Host.Click("NextStyle");
            Assert.Equal(1, Panel.tempSelectedIndex);
            Assert.Equal("1.99 USD", Panel.shopIAPText.text);
            // Billing answers unpaid, so the purchase message reports failure and style 1 stays
            // unacquired. PreviousStyle then returns the selection to 0.
            Host.Click("BuyItem");
            Assert.Contains("Purchase failed.", Find("Message").GetComponent<UnityEngine.UI.Text>().text);
            Assert.False(SaveManager.Instance.GetGraphicsCollection().characterStyles[1].styleAcquired);
            Host.Click("PreviousStyle");
            Assert.Equal(0, Panel.tempSelectedIndex);
        }

        [Fact]
        public void LeavingTheStylesDuringAChangeShowsTheSavedStyleWholeAtOnce() {
            OpenPanel();
            Host.Click("StylesTab");
            // The headwear tab is clicked 0.3 seconds into the style change. Half a second later
            // _CutoffDistance must read 4, the value expected when the saved style shows whole
            // rather than stopped partway.
            Host.Click("NextStyle");
            Host.Wait(0.3f);
            Host.Click("HeadwearTab");
            Host.Wait(0.5f);
            Assert.Equal(4f, Panel.model.mat.GetFloat("_CutoffDistance"));
        }

        [Fact]
        public void AStoreThatTakesPaymentUnlocksTheStyleAndTheSaveKeepsIt() {
            // Payment is switched on before the panel opens, so the store answers paid for this
            // test's purchase.
            BillingService.AnswerPaidForTests(true);
            OpenPanel();
            Host.Click("StylesTab");
            // PreviousStyle from the first style lands on style 1, the index the asserts after the
            // purchase read.
            Host.Click("PreviousStyle");
            Host.Click("BuyItem");
            Assert.True(SaveManager.Instance.GetGraphicsCollection().characterStyles[1].styleAcquired);
            Assert.False(Panel.shopButton.gameObject.activeSelf);
            Host.Click("Back");
            Host.Wait(1f);
            // Closing the panel after the purchase makes the bought style the player's selected
            // one.
            Assert.Equal(1, Player.selectedCharacterStyleIndex);

            // Restart must bring back the acquired flag, so the purchase reached the save.
            Restart();
            Assert.True(SaveManager.Instance.GetGraphicsCollection().characterStyles[1].styleAcquired);
        }

        [Fact]
        public void UnlockAllIsRefusedUnpaidAndWhenPaidUnlocksEveryItemCountingEachOnce() {
            OpenPanel();
            // Unpaid, Unlock All only raises a popup and leaves hat_crown unbought.
            Host.Click("UnlockAll");
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.False(Item("hat_crown").itemBought);

            BillingService.AnswerPaidForTests(true);
            // Once paid, the same button buys and unlocks every listed item.
            Host.Click("UnlockAll");
            foreach (var id in new[] { "hat_crown", "hat_pirate", "hat_wizard", "glass_star", "acc_scarf" }) {
                Assert.True(Item(id).itemBought);
                Assert.True(Item(id).itemUnlocked);
            }
            Assert.True(Player.unlockedAllCustomizationItems);
            // 8 matches the 4 headwear, 2 glasses and 2 accessory cards, so items owned before the
            // purchase are not counted a second time.
            Assert.Equal(8, Player.totalCustomizationItemsUnlocked);
            // A bought card hides its cost text.
            Assert.False(Panel.cards["hat_crown"].costText.gameObject.activeSelf);
            Assert.Empty(errors);
        }

        [Fact]
        public void RemoveAllTakesEveryItemOffAndSavesTheEmptySlots() {
            // Two items are worn before opening, so Remove All has more than one slot to clear.
            SaveManager.Instance.SetCharacterItem(0, Item("hat_cap"), CategoryType.headwear);
            SaveManager.Instance.SetCharacterItem(0, Item("acc_bow"), CategoryType.accessory);
            OpenPanel();
            Assert.True(Panel.model.headwear.gameObject.activeSelf);
            Host.Click("RemoveAll");
            Assert.False(Panel.model.headwear.gameObject.activeSelf);
            Assert.False(Panel.model.accessories.gameObject.activeSelf);
            // Empty ids show the cleared slots were saved, not only hidden on the model.
            Assert.Equal("", Worn(0, CategoryType.headwear));
            Assert.Equal("", Worn(0, CategoryType.accessory));
        }

        [Fact]
        public void AModelReloadedWithEmptySlotsHidesThem() {
            OpenPanel();
            // The second carousel model is reloaded directly. Null headwear and accessory slots
            // must be hidden, and only the slot given glass_round shows.
            var second = SpriteRotator.Instance.GetModellByIndex(1);
            second.ReInitalizeFromSave(null, null, Item("glass_round"));
            Assert.False(second.headwear.gameObject.activeSelf);
            Assert.False(second.accessories.gameObject.activeSelf);
            Assert.True(second.glasses.gameObject.activeSelf);
        }

        [Fact]
        public void TwinImagesSharingAMaterialEachAnimateTheirOwn() {
            // Both images are built without any panel, each with its own animation component and
            // speed.
            var slow = new GameObject("slow", typeof(UnityEngine.UI.Image)).AddComponent<CharacterDoubleAnimation>();
            var fast = new GameObject("fast", typeof(UnityEngine.UI.Image)).AddComponent<CharacterDoubleAnimation>();
            slow.speed = 1f;
            fast.speed = 2f;
            Host.Wait(0.5f);
            // After 0.5 seconds, speed 1 puts _State near 0.5 and speed 2 near 1.0, so each image
            // advances at its own rate rather than sharing one value.
            Assert.InRange(slow.GetComponent<UnityEngine.UI.Image>().material.GetFloat("_State"), 0.4f, 0.6f);
            Assert.InRange(fast.GetComponent<UnityEngine.UI.Image>().material.GetFloat("_State"), 0.9f, 1.1f);
        }

        [Fact]
        public void NextCharacterDressesTheNextOneAndTheCarouselTurnsItToTheFront() {
            OpenPanel();
            // Character 0 is dressed first, so the switch can be checked not to carry the cap
            // over.
            Host.Click("hat_cap");
            Host.Click("NextCharacter");
            Assert.Equal(1, Panel.characterIndex);
            Assert.Same(SpriteRotator.Instance.GetModellByIndex(1), Panel.model);
            // The newly selected model starts with no headwear sprite.
            Assert.Null(Panel.model.headwear.sprite);
            Host.Click("hat_cap");
            // The cap is saved for character 1 while character 0 keeps its own.
            Assert.Equal("hat_cap", Worn(1, CategoryType.headwear));
            Assert.Equal("hat_cap", Worn(0, CategoryType.headwear));
            // After a second the carousel has moved the new model to local x 0, checked to two
            // decimals.
            Host.Wait(1f);
            Assert.Equal(0f, Panel.model.transform.localPosition.x, 2);
        }

        [Fact]
        public void DraggingTheCarouselTurnsItAndTheCharacterInFrontIsTheOneDressed() {
            OpenPanel();
            var first = SpriteRotator.Instance.GetModellByIndex(0);
            // A leftward drag of 300 on the rotation panel turns the carousel; two seconds lets it
            // settle on a character other than index 0.
            Host.Drag("CharacterRotationPanel", -300f);
            Host.Wait(2f);
            Assert.NotEqual(0, Panel.characterIndex);
            // The panel's index, the rotator's selected index and the panel's model must agree.
            // That model sits at x 0, and the first model has moved off it.
            Assert.Equal(Panel.characterIndex, SpriteRotator.Instance.currentlySelectedCharIndex);
            Assert.Same(SpriteRotator.Instance.GetModellByIndex(Panel.characterIndex), Panel.model);
            Assert.Equal(0f, Panel.model.transform.localPosition.x, 2);
            Assert.NotEqual(0f, first.transform.localPosition.x, 2);
            Assert.Empty(errors);
        }
    }
}
