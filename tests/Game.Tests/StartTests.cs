/*
 * Drives the booted game through its start flow and checks the active scene name, the panel stack
 * and the map's section data. The star test uses ReopenMap, which backs out to the main menu and
 * presses Play again, so that a freshly opened map judges each star count it sets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    public class StartTests : Boot {
        [Fact]
        public void BootsToTheMapWithTheMainMenuUnderItAndBackReturnsToIt() {
            // Before any input, the map panel is current and the main menu panel sits under it,
            // and Back must return to that panel.
            Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal("New Map Panel", Panels.GetCurrentlyOpenPanelID());
            Assert.Equal("Main Menu panel", Panels.GetPreviousPanelID());
            Host.Back();
            Host.Wait(2f);
            Assert.Equal("Main Menu panel", Panels.GetCurrentlyOpenPanelID());
        }

        [Fact]
        public void ASectionOpensWhenTheSavedStarsReachItsRequirementAndNotBefore() {
            var antigravity = SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(SectionID.antigravity);
            // One star short of the requirement (for instance 9 of 10) must leave the section shut
            // and raise no popup.
            Player.totalStars = antigravity.starsRequiredToOpen - 1;
            ReopenMap();
            Assert.False(antigravity.isOpened);
            Assert.Null(Panels.GetTopPopup());

            // Reaching the requirement exactly opens the section, so the check is inclusive.
            Player.totalStars = antigravity.starsRequiredToOpen;
            ReopenMap();
            Assert.True(antigravity.isOpened);
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.Equal("Gravity 101", NewMapPanelController.Instance.sectionText.text);
        }

        [Fact]
        public void APopupOpenedAgainWhileItClosesStaysOpen() {
            Panels.OpenMessagePopup("first", MessagePopupController.CharacterImageType.Neutral);
            Host.Wait(0.2f);
            Panels.CloseTopPopup();
            // This open follows the close at once, before the close has finished, and must outlast
            // it.
            Panels.OpenMessagePopup("second", MessagePopupController.CharacterImageType.Neutral);
            Host.Wait(0.5f);
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.True(GameObject.Find("Message Popup").activeInHierarchy);
        }

        void ReopenMap() {
            Host.Back();
            Host.Wait(2f);
            Host.Click("Play");
            Host.Wait(2f);
        }

        [Fact]
        public void ALevelButtonLoadsItsLevelThroughTheLoadingScene() {
            Host.Click("simple - 1. Level Button");
            // This is checked with no wait, so the loading scene is active straight after the
            // click.
            Assert.Equal("loadingScene", SceneManager.GetActiveScene().name);
            Host.Wait(1f);
            Host.Tap();
            Host.Wait(0.5f);
            Assert.Equal("simple_001", SceneManager.GetActiveScene().name);
        }
    }
}
