/*
 * Plays story levels through their scenes and checks runners, jumps, boosts, pause, restart and
 * the camera against the crowd, level and player state. Play loads a level, the first tap spawns
 * the crowd, and Host.Wait or Engine.Step advances frames. HighestWithin steps frame by frame to
 * measure a jump's peak. PlayWithBoosts sets candy, the boost introduction and one owned helmet
 * before loading antigravity_001, so the boost tests share one start.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    /// <summary>Levels started from the map of example/, played through its level scene.</summary>
    public class LevelTests : Boot {
        /// <summary>
        /// Starts from the runner's current y and keeps the highest y seen over the frames, so a
        /// later fall never lowers the result.
        /// </summary>
        static float HighestWithin(CharacterMover runner, float seconds) {
            float top = runner.transform.position.y;
            for (float t = 0; t < seconds; t += Host.Frame) {
                Engine.Step(Host.Frame);
                top = Mathf.Max(top, runner.transform.position.y);
            }
            return top;
        }

        [Fact]
        public void TheFirstTapSpawnsTheRunnersWhoRunAndCountsATry() {
            Play("simple_001");
            Assert.Empty(Crowd.characters);
            Host.Tap();
            // One tap spawns three runners and counts one try.
            Assert.Equal(3, Crowd.characters.Count);
            Assert.Equal(1, Level.tries);
            float x = Crowd.leadingPlayer.transform.position.x;
            Host.Wait(1f);
            // In one second the leader moves 4 to 6 units to the right.
            Assert.InRange(Crowd.leadingPlayer.transform.position.x - x, 4f, 6f);
            Assert.All(Crowd.characters, c => Assert.True(c.isGrounded));
        }

        [Fact]
        public void EveryRunnerReachingTheFinalPointIsSavedAndTheLastEndsTheLevelAsAWin() {
            Play("simple_001");
            Host.Tap();
            // Ten seconds is enough for all three runners to reach the final point of simple_001.
            Host.Wait(10f);
            Assert.Equal(3, GameStateController.savedPeople);
            Assert.True(won);
            Assert.Equal("Results Panel", Panels.GetCurrentlyOpenPanelID());
        }

        [Fact]
        public void TheFollowersJumpWhereTheLeaderJumpedAndTheCrowdCrossesTheGap() {
            Play("simple_002");
            Host.Tap();
            var leader = Crowd.leadingPlayer;
            // The press starts 1.5 units before the gap and is held; the single jump point the
            // last runner stores is the one the followers copy.
            WaitUntil(() => leader.physicalCollider.bounds.center.x >= LevelScene.GapFrom - 1.5f);
            Host.Command("down");
            float point = Crowd.lastPlayer.jumpingPoints.Single().pointPosition;
            var jumpedAt = new Dictionary<CharacterMover, float>();
            for (float t = 0; t < 2f; t += Host.Frame) {
                // The touch is released once, in the first frame at or after 0.2 seconds.
                if (t >= 0.2f && t < 0.2f + Host.Frame) Engine.TouchUp();
                Engine.Step(Host.Frame);
                // Each runner's x is taken in the first frame it is seen as jumped.
                foreach (var c in Crowd.characters.Where(c => c.jumped && !jumpedAt.ContainsKey(c))) jumpedAt[c] = c.physicalCollider.bounds.center.x;
            }
            Assert.Equal(3, jumpedAt.Count);
            // Each runner jumps in the frame it passes the point: within one frame (two physics steps) of running at up to 1.5 times the speed.
            Assert.All(jumpedAt.Values, x => Assert.InRange(x - point, 0f, 0.31f));
            Host.Wait(8f);
            Assert.Equal(3, GameStateController.savedPeople);
            Assert.True(won);
        }

        [Fact]
        public void HoldingTheTouchLongerJumpsHigher() {
            Play("simple_001");
            Host.Tap();
            Host.Wait(0.5f);
            var leader = Crowd.leadingPlayer;
            float ground = leader.transform.position.y;
            Host.Tap();
            // A quick tap must rise 0.8 to 2.5 units, and a 0.3 second hold more than 2 units
            // higher than that.
            float tapTop = HighestWithin(leader, 1.5f) - ground;
            Host.Command("down");
            Host.Wait(0.3f);
            Host.Command("up");
            float holdTop = HighestWithin(leader, 1.5f) - ground;
            Assert.InRange(tapTop, 0.8f, 2.5f);
            Assert.True(holdTop > tapTop + 2f);
        }

        [Fact]
        public void ARunnerLevelWithTheLeaderLeavesTheLeadAsItWas() {
            Play("simple_001");
            Host.Tap();
            Host.Wait(0.5f);
            // Pausing keeps the runners in place while the second is moved level with the leader;
            // for two frames the lead must stay with the same object.
            Host.Click("PauseButton");
            var leader = Crowd.leadingPlayer;
            var second = Crowd.characters[1];
            second.transform.position = new Vector3(leader.transform.position.x, second.transform.position.y, second.transform.position.z);
            for (int i = 0; i < 2; i++) {
                Engine.Step(Host.Frame);
                Assert.Same(leader, Crowd.leadingPlayer);
            }
        }

        [Fact]
        public void ASecondTapInTheAirJumpsAgainAndAThirdIsRefusedWithoutTheTripleJumpBoost() {
            Play("simple_001");
            Host.Tap();
            Host.Wait(0.5f);
            var leader = Crowd.leadingPlayer;
            // The first tap jumps from the ground, and a second tap 0.15 seconds later jumps again
            // in the air.
            Host.Tap();
            Host.Wait(0.15f);
            Host.Tap();
            Host.Wait(0.1f);
            Assert.True(leader.doubleJumped);
            float rising = leader.GetComponent<Rigidbody2D>().velocity.y;
            // Without the boost the third tap is counted in failedTripleJumps and gives no lift:
            // vertical speed only falls.
            Host.Tap();
            Host.Wait(0.1f);
            Assert.False(leader.tripleJumped);
            Assert.Equal(1, Level.failedTripleJumps);
            Assert.True(leader.GetComponent<Rigidbody2D>().velocity.y < rising);
        }

        void PlayWithBoosts(int candies) {
            Player.introducedBoosts = true;
            Player.totalCandies = candies;
            // One owned helmet lets the boost tests check that a stocked boost costs no candy.
            Player.helmetIAP = 1;
            Play("antigravity_001");
        }

        [Fact]
        public void TheChosenBoostsAreChargedInCandyOrOwnedStockAtTheStartAndSaved() {
            PlayWithBoosts(200);
            var total = GameObject.Find("TotalCost").GetComponent<UnityEngine.UI.Text>();
            // The owned helmet adds 0. Magnet and triple jump make 150, and deselecting triple
            // jump leaves 75 for the magnet alone.
            Host.Click("Helmet");
            Assert.Equal("0", total.text);
            Host.Click("CandyMagnet");
            Host.Click("TripleJump");
            Assert.Equal("150", total.text);
            Host.Click("TripleJump");
            Assert.Equal("75", total.text);
            Host.Tap();
            // The tap charges the 75, so 200 - 75 = 125, and the owned helmet is used up.
            Assert.Equal(125, Player.totalCandies);
            Assert.Equal(0, Player.helmetIAP);
            Assert.All(Crowd.characters, c => Assert.True(c.wearingHelmet && !c.canTripleJump));

            Host.Click("PauseButton");
            // Leaving for the map writes save.json, which must hold the lowered candy and helmet
            // stock.
            Host.Click("Map");
            string save = File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json"));
            Assert.Contains("\"totalCandies\": 125", save);
            Assert.Contains("\"helmetIAP\": 0", save);
        }

        [Fact]
        public void ABoostTheCandyCannotCoverOpensThePopupAndStaysOff() {
            PlayWithBoosts(60);
            // 60 candy cannot cover the magnet's 75, so choosing it opens the popup and leaves the
            // magnet off. The two taps after closing start and play the run with nothing charged.
            Host.Click("CandyMagnet");
            Assert.Equal("Message Popup", Panels.GetTopPopup());
            Assert.False(Crowd.boostData.magnetActiavetd);
            Host.Click("Close");
            Host.Tap();
            Host.Tap();
            Assert.Equal(60, Player.totalCandies);
        }

        [Fact]
        public void TheBoostPanelChargesTheChosenBoostsOnceAndTheHelmetTakesTheSpike() {
            Player.introducedBoosts = true;
            Player.totalCandies = 500;
            Play("moving_001");
            Host.Click("Helmet");
            Host.Click("CandyMagnet");
            // With no helmet in stock, the total is 125: the magnet's 75 plus 50 for the helmet.
            Assert.Equal("125", Find<UnityEngine.UI.Text>("TotalCost").text);
            Host.Tap();
            // 500 - 125 = 375, charged once at the tap.
            Assert.Equal(375, Player.totalCandies);
            var leader = Crowd.leadingPlayer;
            Assert.True(leader.wearingHelmet && Crowd.boostData.magnetActiavetd);
            // Past the spike the leader's helmet is gone and all three runners are alive, so the
            // helmet took the hit.
            WaitUntil(() => leader.transform.position.x > LevelTraps.SpikeX + 1f);
            Assert.False(leader.wearingHelmet);
            Assert.Equal(3, Crowd.characters.Count);

            Host.Click("PauseButton");
            Host.Click("Map");
            Assert.Contains("\"totalCandies\": 375", File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));
        }

        [Fact]
        public void TheTripleJumpBoostAllowsAThirdJumpInTheAir() {
            PlayWithBoosts(200);
            Host.Click("TripleJump");
            Host.Tap();
            Host.Wait(0.5f);
            var leader = Crowd.leadingPlayer;
            // These three taps jump, double-jump and then triple-jump, the last allowed only by
            // the chosen boost.
            foreach (var pause in new[] { 0.15f, 0.15f, 0.1f }) {
                Host.Tap();
                Host.Wait(pause);
            }
            Assert.True(leader.tripleJumped);
        }

        [Fact]
        public void RunnersFallingBehindTheCameraDieAndTheLastOneEndsTheLevelAsALoss() {
            Play("simple_002");
            Host.Tap();
            // With no input on simple_002 the runners are all alive after 3 seconds and none after
            // 7, ending in a loss.
            Host.Wait(3f);
            Assert.Equal(3, Crowd.characters.Count);
            Host.Wait(4f);
            Assert.Empty(Crowd.characters);
            Assert.False(won);
            Assert.Equal("Results Panel", Panels.GetCurrentlyOpenPanelID());
        }

        [Fact]
        public void ThePauseButtonStopsTimeUntilResumeAndBackPausesAndResumes() {
            Play("simple_001");
            Host.Tap();
            Host.Wait(0.5f);
            var leader = Crowd.leadingPlayer;
            // The pause button is pressed as a raw touch, one frame down and one up, so the check
            // that the leader did not jump covers this exact input.
            Engine.TouchDown(IngameCanvas.PauseButtonPosition); Engine.Step(Host.Frame);
            Engine.TouchUp(); Engine.Step(Host.Frame);
            Assert.Equal("Pause Panel", Panels.GetCurrentlyOpenPanelID());
            Assert.Equal(0f, Time.timeScale);
            Assert.False(leader.jumped);
            float x = leader.transform.position.x;
            Host.Wait(1f);
            // With timeScale at 0 the leader's x stays exactly the same over a second.
            Assert.Equal(x, leader.transform.position.x);

            Host.Click("Resume");
            Assert.Equal(1f, Time.timeScale);
            Host.Wait(0.5f);
            Assert.True(leader.transform.position.x > x + 2f);
            Assert.Equal("Ingame Panel", Panels.GetCurrentlyOpenPanelID());

            // Back toggles pause on and off again, leaving timeScale at 1.
            Host.Back();
            Assert.Equal("Pause Panel", Panels.GetCurrentlyOpenPanelID());
            Host.Back();
            Assert.Equal("Ingame Panel", Panels.GetCurrentlyOpenPanelID());
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void ATapWhereTheHiddenInvincibleButtonSitsJumpsAndLeavesInvincibilityOff() {
            Play("simple_001");
            Host.Tap();
            Host.Wait(0.5f);
            // A raw touch at this position must act as a plain jump tap and leave the invincible
            // flag off.
            Engine.TouchDown(new Vector2(1820f, 980f)); Engine.Step(Host.Frame);
            Engine.TouchUp(); Engine.Step(Host.Frame);
            Assert.False(PluginManager.invincible);
            Assert.True(Crowd.leadingPlayer.jumped);
        }

        [Fact]
        public void RestartPlaysTheSameLevelAgainAndMapReturnsToTheMainMenusMap() {
            Play("simple_001");
            Host.Tap();
            Host.Click("PauseButton");
            Host.Click("Restart");
            Host.Wait(1f);
            Host.Tap();
            Host.Wait(1f);
            Assert.Equal("simple_001", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
            Host.Tap();
            // Tries count runs started, so the restarted run makes 2; the later tap is a jump and
            // adds nothing.
            Assert.Equal(2, Level.tries);

            Host.Click("PauseButton");
            Host.Click("Map");
            // Map returns to the mainMenu scene with the map panel open and time running.
            Host.Wait(3f);
            Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal("New Map Panel", Panels.GetCurrentlyOpenPanelID());
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheCameraTakesItsHeightFromTheTwoWaypointsNearestTheLeader() {
            Play("simple_001");
            var high = new GameObject("WayPoint").AddComponent<WayPoint>();
            high.transform.position = new Vector3(10f, 8f, 0f);
            // The one added waypoint at (10, 8) is nearest to (9, 0). The second nearest returned
            // sits at (-10, 4), so the search also includes a waypoint outside the list passed in.
            CameraFollowTarget.Instance.SetWaypoints(new List<WayPoint> { high }, 0);
            var two = CameraFollowTarget.Instance.FindTwoClosestWaypoint(new Vector3(9f, 0f, 0f));
            Assert.Same(high, two.closestWayPoint);
            Assert.Equal(new Vector3(-10f, 4f, 0f), two.secondClosestWayPoint.transform.position);
        }

        [Fact]
        public void AnEvenCrowdStartingTurnedRoundTurnsTheBackgroundOnce() {
            Play("simple_001");
            // With two runners starting reversed, each runs with direction -1 and the scroller
            // turns only once to -1; a turn per runner would flip it back to 1.
            Crowd.numberOfCharacters = 2;
            Crowd.startWithInversedDirection = true;
            Host.Tap();
            Assert.All(Crowd.characters, c => Assert.Equal(-1, c.runningDirection));
            Assert.Equal(-1, Object.FindObjectOfType<OffsetScroller>().direction);
        }
    }
}
