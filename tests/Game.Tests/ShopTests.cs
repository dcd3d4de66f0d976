/*
 * Tests for the main menu's shop, the timed random gift, the lucky spin wheel and the clover
 * hidden on the map. Each test enters from the main menu through FromMenu or Host.Back and works
 * on the Player and PluginManager state shared through Boot. BillingService is set to answer
 * purchases as unpaid in the constructor and again in Dispose, so a test that switches to paid
 * answers cannot affect the next. Dispose also resets the two clover flags before the base
 * teardown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
    /// <summary>The shop, the random gift, the lucky spin and the clover map, reached from the main menu.</summary>
    public class ShopTests : Boot, IDisposable {
        /// <summary>
        /// Every test starts with purchases answered as unpaid; tests that need a paid answer
        /// switch it themselves.
        /// </summary>
        public ShopTests() { BillingService.AnswerPaidForTests(false); }

        public new void Dispose() {
            BillingService.AnswerPaidForTests(false);
            // A spin stopped half way would leave the Back key dead for the next tests.
            PluginManager.canWatchForClover = true;
            PluginManager.atClover = false;
            base.Dispose();
        }

        static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

        /// <summary>
        /// Back returns to the main menu, and the waits let the menu and then the chosen panel
        /// finish opening.
        /// </summary>
        void FromMenu(string button) {
            Host.Back();
            Host.Wait(2f);
            Host.Click(button);
            Host.Wait(1f);
        }

        [Fact]
        public void TheShopShowsPricesAndABuyFailsUnpaidWhileAPaidOneAddsTheStockAndSavesIt() {
            int candy = Player.totalCandies;
            FromMenu("Shop");
            Assert.Equal("Shop Panel", Panels.GetCurrentlyOpenPanelID());
            Assert.Equal("6.99USD", Text("Price candyPackLarge"));
            Host.Click("Buy candyPackLarge");
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.Contains("Purchase failed.", Text("Message"));
            Assert.Equal(candy, Player.totalCandies);
            Host.Click("Yes");
            Host.Wait(0.5f);

            BillingService.AnswerPaidForTests(true);
            Host.Click("Buy helmet");
            Host.Wait(0.5f);
            Host.Click("BuyAnyway");
            Assert.Equal(5, Player.helmetIAP);
            Restart();
            Assert.Equal(5, Player.helmetIAP);
        }

        [Fact]
        public void TheFreeCandyVideoPaysBeforeThePauseResumesAndTheOfferwallCreditsAddCandy() {
            Player.totalCandies = 100;
            int candyAtResume = -1;
            // Records the candy total when the reward event fires, which shows the reward was
            // added before anything resumed.
            PluginManager.Instance.freeCandyReward += () => candyAtResume = Player.totalCandies;
            FromMenu("Customization");
            Host.Click("hat_crown");
            Host.Click("BuyItem");
            Host.Click("FreeCandy");
            // 130 is the starting 100 plus the video's 30, the same amount the popup shows as "x
            // 30".
            Assert.Equal(130, candyAtResume);
            Assert.Equal("x 30", Text("IconText"));
            Host.Click("Yes");
            Host.Click("Shop");
            Host.Wait(1f);

            IronSourceStandIn.AddOfferwallCredits(40);
            Host.Click("Offerwall");
            // The offerwall adds the 40 credits on top of the 130 from the video, giving 170.
            Assert.Equal(170, Player.totalCandies);
            Assert.Equal("You got 40 candy!", Text("Message"));
        }

        [Fact]
        public void TheGiftCountsDownAndOnceDueItsVideoGivesACloverAndAnHourOfWait() {
            Player.giftTimer = DateTime.Now.AddMinutes(30);
            Host.Back();
            Host.Wait(2f);
            Assert.StartsWith("Next spin in 00:29:", Text("RandomGiftTimer"));
            Assert.False(GameObject.Find("RandomGift").GetComponent<Button>().interactable);

            int candy = Player.totalCandies;
            Player.giftTimer = DateTime.Now.AddSeconds(-1);
            Host.Wait(0.5f);
            Host.Click("RandomGift");
            Assert.Equal(1, Player.totalClover);
            Assert.Equal(candy, Player.totalCandies);
            Assert.EndsWith("You got a clover!", Text("MessageWithIcon"));
            Host.Wait(1f);
            Assert.Equal("SpinPanel", Panels.GetCurrentlyOpenPanelID());
            Restart();
            Assert.Equal(1, Player.totalClover);
            Assert.InRange(Player.giftTimer, DateTime.Now.AddMinutes(59), DateTime.Now.AddMinutes(60));
        }

        /// <summary>
        /// One fixed order of the stocks a spin can change, so two readings can be compared entry
        /// by entry.
        /// </summary>
        static int[] Stock() {
            var p = Player;
            return new[] { p.totalClover, p.twinsIAP, p.totalCandies, p.tripleJumpsIAP, p.candyMagnetsIAP, p.helmetIAP };
        }

        [Fact]
        public void ASpinTakesACloverTurnsTheWheelAndGrantsAndSavesAGift() {
            Player.totalClover = 2;
            FromMenu("LuckySpin");
            Assert.Equal("SpinPanel", Panels.GetCurrentlyOpenPanelID());
            Assert.Equal("2", Text("Clovers"));
            Host.Click("SpinLeft");
            Assert.Equal(1, Player.totalClover);
            Assert.Equal(1, Player.totalCloverUsed);
            // Read after the clover was spent, so a clover won on this spin still shows as a rise.
            var spent = Stock();
            Host.Wait(3f);
            Assert.Null(Panels.GetTopPopup());
            Host.Wait(5f);
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            var granted = Stock();
            // Exactly one stock must have risen; the popup arrives only after the wheel has turned
            // for more than 3 seconds.
            Assert.Equal(1, Enumerable.Range(0, granted.Length).Count(i => granted[i] > spent[i]));
            Restart();
            // After Restart, every stock and the count of clovers used must match what the spin
            // left.
            Assert.Equal(granted, Stock());
            Assert.Equal(1, Player.totalCloverUsed);
        }

        [Fact]
        public void WithoutACloverTheSpinOffersTheShopWhichOpensAtTheCloverPack() {
            FromMenu("LuckySpin");
            Host.Click("SpinLeft");
            Assert.Equal("You have no clover.", Text("Message"));
            Host.Click("ShopMiddle");
            Host.Wait(1f);
            Assert.Equal("Shop Panel", Panels.GetCurrentlyOpenPanelID());
            Assert.Equal(0.7f, UnityEngine.Object.FindObjectOfType<ShopPanelController>().storeScroll.horizontalNormalizedPosition);
        }

        [Fact]
        public void TheGiftPickFollowsTheWeightsBoundaries() {
            FromMenu("LuckySpin");
            // Reads the private randomRange table by reflection; a draw is an index into it, and
            // the value found there is the gift.
            var pick = (List<int>)typeof(SpinPanelController).GetField("randomRange", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(UnityEngine.Object.FindObjectOfType<SpinPanelController>());
            Assert.Equal(10000, pick.Count);
            // Each gift's first and last draw: clover 7.25 %, twins 7.5 %, 50 candy 10.5 %, triple jump 9.5 %,
            // 150 candy 5 %, magnet 30 %, jackpot 0.3 %, helmet 29.95 %.
            int[] firsts = { 0, 725, 1475, 2525, 3475, 3975, 6975, 7005, 10000 };
            // Gift i fills entries firsts[i] through firsts[i+1]-1, so clover fills 0 to 724 (725
            // entries, 7.25%) and helmet fills 7005 to 9999 (2995 entries, 29.95%). Checking the
            // first and last entry of each gift pins every boundary.
            for (int gift = 0; gift < 8; gift++) {
                Assert.Equal(gift, pick[firsts[gift]]);
                Assert.Equal(gift, pick[firsts[gift + 1] - 1]);
            }
        }

        [Fact]
        public void TheCloverGoesToAStarredLevelOnlyOnceMoreThanFiveLevelsHaveStars() {
            Player.tutorialCompleted = true;
            var levels = SaveManager.Instance.GetMapData().sectionDataList[0].levelDataList;
            // Stars on the first five levels only: five is not enough, so the menu must not set up
            // a clover.
            for (int i = 0; i < 5; i++) levels[i].achievedStars = 1;
            Host.Back();
            Host.Wait(2f);
            Assert.False(Player.canFindClover);

            Host.Click("Play");
            Host.Wait(2f);
            // A sixth starred level makes more than five; on the menu's next showing, the clover
            // is placed on one of those six and given a timer ending up to
            // PluginManager.cloverTime seconds from now.
            levels[5].achievedStars = 2;
            Host.Back();
            Host.Wait(2f);
            Assert.True(Player.canFindClover);
            Assert.Contains(Player.cloverMapId, levels.Take(6).Select(l => l.id));
            Assert.InRange(Player.cloverTimer, DateTime.Now.AddSeconds(PluginManager.cloverTime - 60), DateTime.Now.AddSeconds(PluginManager.cloverTime));

            Host.Click("Play");
            Host.Wait(2f);
            // The map then shows the clover image.
            Assert.NotNull(GameObject.Find("CloverMapImage(Clone)"));
        }
    }
}
