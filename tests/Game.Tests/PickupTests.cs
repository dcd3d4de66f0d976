/*
 * Plays single levels through the Boot base. A tap starts the run, and timed waits or WaitUntil
 * let it progress. The tests then check the crowd, the level and player records, and the saved
 * JSON. Numbers such as candy values, runner counts, ids and heights follow from the layouts of
 * these levels. WaitUntil is used where the test needs a runner state, not a fixed time, such as
 * gravity flipping or a checkpoint being reached.
 */
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    /// <summary>Pickups, captives and checkpoints in the levels of example/ that hold them (see LevelPickups).</summary>
    public class PickupTests : Boot {
        /// <summary>
        /// Runs before every test, so each level starts with the boosts marked as introduced.
        /// </summary>
        public PickupTests() { Player.introducedBoosts = true; }

        /// <summary>
        /// Reads the whole save as text. Tests match exact JSON fragments, so the space after each
        /// colon matters.
        /// </summary>
        static string Save() { return File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")); }

        [Fact]
        public void TouchedCandiesAddTheirValueToTheCoinsAndHudAndAreRecordedAndSaved() {
            Player.totalCandies = 10;
            Play("antigravity_003");
            Host.Tap();
            Host.Wait(3f);
            // Starting from 10, the run touches candies worth 1, 5 and 25, giving 41, which the
            // HUD Candies text also shows.
            Assert.Equal(10 + 1 + 5 + 25, Crowd.Coins);
            Assert.Equal("41", GameObject.Find("Candies").GetComponent<UnityEngine.UI.Text>().text);
            // One normal and one big candy are recorded with id 0. The small candy is still in the
            // scene, out of the runner's reach.
            Assert.Equal(new[] { 0 }, Level.normalCandiesPickedUpIDs);
            Assert.Equal(new[] { 0 }, Level.bigCandiesPickedUpIDs);
            Assert.NotNull(GameObject.Find("Small Candy"));

            Host.Click("PauseButton");
            // The save is checked only after pausing and leaving for the map.
            Host.Click("Map");
            Assert.Contains("\"totalCandies\": 41", Save());
        }

        [Fact]
        public void TheMagnetBoostPullsInACandyOutOfTheRunnersReach() {
            Player.totalCandies = 100;
            Play("antigravity_003");
            // The magnet costs 75 of the 100 candies and pulls in the small candy too: 100 - 75 +
            // 1 + 1 + 5 + 25 = 57.
            Host.Click("CandyMagnet");
            Host.Tap();
            Host.Wait(3f);
            Assert.Null(GameObject.Find("Small Candy"));
            Assert.Equal(100 - 75 + 1 + 1 + 5 + 25, Crowd.Coins);
        }

        [Fact]
        public void TheDiamondMarksTheSecretFoundCountsItAndStaysFoundAfterARestart() {
            Play("antigravity_003");
            Host.Tap();
            Host.Wait(2f);
            // Picking up the diamond sets foundSecret and adds one to the player's diamond total.
            Assert.True(Level.foundSecret);
            Assert.Equal(1, Player.totalDiamondPickedUp);
            Host.Click("PauseButton");
            // After the restart the diamond is still there, but its collider is off and its glow
            // is gone. Running past it again leaves the count at 1.
            Host.Click("Restart");
            Host.Wait(1f);
            Host.Tap();
            Host.Wait(1f);
            Assert.Contains("\"foundSecret\": true", Save());
            var diamond = GameObject.Find("Diamond");
            Assert.False(diamond.GetComponent<BoxCollider2D>().enabled);
            Assert.Null(GameObject.Find("Diamond Glow"));
            Host.Tap();
            Host.Wait(2f);
            Assert.Equal(1, Player.totalDiamondPickedUp);
        }

        [Fact]
        public void OnTheCloverMapOneCloverIsLeftAndPickingItAddsAClover() {
            // Both fields are set so simple_006 is the clover map with a clover still to find.
            // Picking it adds one and clears canFindClover.
            Player.canFindClover = true;
            Player.cloverMapId = "simple_006";
            Play("simple_006");
            Assert.Single(Object.FindObjectsOfType<CloverPickup>());
            Host.Tap();
            Host.Wait(3f);
            Assert.Equal(1, Player.totalClover);
            Assert.False(Player.canFindClover);
            Assert.Empty(Object.FindObjectsOfType<CloverPickup>());
        }

        [Fact]
        public void TheHelmetIsWornAndTakesTheSpikesHitInsteadOfTheRunner() {
            Play("simple_005");
            Host.Tap();
            // The leader is captured right after the tap, so the same runner is checked wearing
            // the helmet and, after the spikes, without it.
            var leader = Crowd.leadingPlayer;
            Host.Wait(1f);
            Assert.True(leader.wearingHelmet);
            Assert.Null(GameObject.Find("Helmet PickUp"));
            Host.Wait(1.5f);
            Assert.False(leader.wearingHelmet);
            // All 3 runners remain, because the helmet was lost in place of a runner.
            Assert.Equal(3, Crowd.characters.Count);
        }

        [Fact]
        public void AntigravityFlipsTheGravityAtItsPointsAndBack() {
            Play("antigravity_002");
            Host.Tap();
            var leader = Crowd.leadingPlayer;
            // The flip comes within 2 seconds, and 0.8 seconds later the leader is above y 5.
            // Gravity then turns back within another 2 seconds.
            WaitUntil(() => leader.gravityInversed, 2f);
            Host.Wait(0.8f);
            Assert.True(leader.transform.position.y > 5f);
            WaitUntil(() => !leader.gravityInversed, 2f);
        }

        [Fact]
        public void LightSpeedRaisesTheSpeedMultiplierUntilItsEnd() {
            Play("speed_002");
            Host.Tap();
            float top = 1f;
            // Steps one frame at a time for 4 seconds to catch the highest multiplier. A single
            // wait would show only the value at the end.
            for (float t = 0; t < 4f; t += Host.Frame) {
                Engine.Step(Host.Frame);
                top = Mathf.Max(top, GameStateController.Instance.characterSpeedMultiplier);
            }
            // A peak above 1.5 shows the speed-up happened, and exactly 1 afterwards shows it
            // ended.
            Assert.True(top > 1.5f);
            Assert.Equal(1f, GameStateController.Instance.characterSpeedMultiplier);
        }

        [Fact]
        public void TheJetpackLiftsTheRunnersWhileTheTouchIsHeld() {
            Play("jetpack_002");
            Host.Tap();
            var leader = Crowd.leadingPlayer;
            WaitUntil(() => leader.wearingJetpack, 2f);
            float ground = leader.transform.position.y;
            // down and up press and release the touch. Holding for 0.6 seconds lifts the leader
            // more than 2 units above the captured ground height.
            Host.Command("down");
            Host.Wait(0.6f);
            Assert.True(leader.usingJetpack);
            Assert.True(leader.transform.position.y > ground + 2f);
            Host.Command("up");
            Host.Wait(0.2f);
            Assert.False(leader.usingJetpack);
        }

        [Fact]
        public void TheMirrorTurnsTheRunningDirection() {
            Play("mirror_002");
            Host.Tap();
            Host.Wait(3f);
            Assert.Equal(3, Crowd.characters.Count);
            // After the mirror, every one of the 3 runners has a running direction of -1.
            Assert.All(Crowd.characters, c => Assert.Equal(-1, c.runningDirection));
        }

        [Fact]
        public void TouchedCaptivesJoinAsFollowersAndTheStarsFollowTheShareSaved() {
            Play("simple_004");
            Host.Tap();
            // The wait ends 1.5 units before the gap. By then three captives with ids 0 to 2 have
            // joined, making 6.
            WaitUntil(() => Crowd.leadingPlayer.physicalCollider.bounds.center.x >= LevelScene.GapFrom - 1.5f);
            Assert.Equal(6, Crowd.characters.Count);
            Assert.Equal(new[] { 0, 1, 2 }, GameStateController.Instance.alreadyReleasedCharIDs);
            // A short press and release, then 8 seconds, ends in a win with all 6 saved.
            // SaveLevelData is what fills in the 3 stars that are read.
            Host.Command("down");
            Host.Wait(0.2f);
            Host.Command("up");
            Host.Wait(8f);
            Assert.True(won);
            Assert.Equal(6, GameStateController.savedPeople);
            GameStateController.Instance.SaveLevelData();
            Assert.Equal(3, Level.achievedStars);
        }

        [Fact]
        public void ContinuingFromTheCheckpointReloadsTheLevelThereWithWhatItRecorded() {
            // The checkpoint records 155 candies, and after continuing the player holds 55, which
            // is 100 below that.
            Player.totalCandies = 150;
            Play("simple_004");
            Assert.NotNull(GameObject.Find("electricArcRed"));
            Host.Tap();
            var cp = GameStateController.Instance.cpData;
            // cpData is filled at the first checkpoint with 5 runners, 155 candies, captives 0 and
            // 1, and laser trap 0 switched.
            WaitUntil(() => cp.alreadyActivatedCheckPointIDs.Count == 1);
            Assert.Equal(5, cp.numberOfCharacters);
            Assert.Equal(155, cp.numberOfCandies);
            Assert.Equal(new[] { 0, 1 }, cp.alreadyReleasedCharacterIDs);
            Assert.Equal(new[] { 0 }, cp.switchedLaserTraps);
            Host.Wait(8f);
            // The run must end without a win, so the test can continue from the checkpoint.
            Assert.False(won);

            // What the results panel does: it saves the level when it opens, then continues.
            GameStateController.Instance.SaveLevelData();
            // The results controller is added to a new object so ContinueFromCheckpoint can be
            // called directly.
            new GameObject("Results").AddComponent<ResultsPanelController>().ContinueFromCheckpoint();
            Host.Wait(1f);
            Host.Tap();
            Host.Wait(2f);
            Assert.Equal("simple_004", SceneManager.GetActiveScene().name);
            Assert.True(GameStateController.Instance.startedFromCheckPoint);
            Assert.Equal(55, Player.totalCandies);
            Assert.Equal(55, Crowd.Coins);
            // The reloaded level leaves out the candy and the red arc handled before the
            // checkpoint, and lists trap 0 to switch again.
            Assert.Null(GameObject.Find("Normal Candy"));
            Assert.Null(GameObject.Find("electricArcRed"));
            Assert.Equal(new[] { 0 }, GameStateController.Instance.laserTrapsNeedsToSwitched);
            Assert.Equal(new[] { 0, 1 }, GameStateController.Instance.alreadyReleasedCharIDs);
            Host.Tap();
            Assert.Equal(5, Crowd.characters.Count);
            // After the tap, all 5 runners stand between 5 units behind and 1 unit ahead of the
            // checkpoint's x.
            Assert.All(Crowd.characters, c => Assert.InRange(c.transform.position.x, LevelPickups.CheckPointX - 5f, LevelPickups.CheckPointX + 1f));
            Host.Wait(1f);
            // A second later the third captive joins, making 6 runners with ids 0 to 2.
            Assert.Equal(6, Crowd.characters.Count);
            Assert.Equal(new[] { 0, 1, 2 }, GameStateController.Instance.alreadyReleasedCharIDs);
        }
    }
}
