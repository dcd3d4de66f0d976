/*
 * Plays each level of the "moving" section from the map with a crowd of three runners and checks
 * one trap or pair of traps per test. Each test waits until the whole crowd has passed one of the
 * x marks in LevelTraps and then asserts how many runners are left and what state the traps are
 * in. Player.introducedBoosts is set in the constructor, so it is already true before any Play
 * call.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    /// <summary>The traps of the "moving" section's levels of example/ (see LevelTraps), played from the map.</summary>
    public class TrapTests : Boot {
        public TrapTests() { Player.introducedBoosts = true; }

        /// <summary>
        /// Linq's All is true for an empty crowd, so once everyone is dead this counts as passed
        /// for any x.
        /// </summary>
        static bool AllPast(float x) { return Crowd.characters.All(c => c.transform.position.x > x); }

        [Fact]
        public void TheSpikeAndTheBearTrapEachKillOneRunnerOnceAndTheMovingGearKillsTheLast() {
            Play("moving_001");
            var spike = Find<Collider2D>("Spike");
            var bearTrap = Find<BoxCollider2D>("Bear Trap");
            var gear = GameObject.Find("Gear").transform;
            Host.Tap();
            // The spike turns itself off once it has killed, which is why the count can be checked
            // right after.
            WaitUntil(() => !spike.enabled);
            Assert.Equal(2, Crowd.characters.Count);
            WaitUntil(() => AllPast(LevelTraps.SpikeX + 1f));
            // Still two after everyone has cleared the spike, so it took exactly one runner.
            Assert.Equal(2, Crowd.characters.Count);

            WaitUntil(() => !bearTrap.enabled);
            Assert.Single(Crowd.characters);
            // A killing bear trap also swaps its sprite to the shut one.
            Assert.Equal("bear trap shut", bearTrap.GetComponent<SpriteRenderer>().sprite.name);
            WaitUntil(() => AllPast(LevelTraps.BearTrapX + 1f));
            Assert.Single(Crowd.characters);

            // The gear has left its start position, which shows it is moving before it reaches the
            // last runner.
            Assert.NotEqual(LevelTraps.GearFrom, gear.position.x);
            WaitUntil(() => Crowd.characters.Count == 0, 3f);
            Assert.False(won);
        }

        [Fact]
        public void AHelmetSavesFromTheWheelButNotFromASawThatKillsEvenWithHelmets() {
            // Gives one helmet so that the Helmet button can be clicked before the first tap
            // starts the run.
            Player.helmetIAP = 1;
            Play("moving_002");
            Host.Click("Helmet");
            Host.Tap();
            Assert.All(Crowd.characters, c => Assert.True(c.wearingHelmet));
            WaitUntil(() => AllPast(LevelTraps.WheelX + 2f));
            Assert.Equal(3, Crowd.characters.Count);
            // All three survive the wheel, but each loses their helmet doing so.
            Assert.All(Crowd.characters, c => Assert.False(c.wearingHelmet));

            // The remaining three must all die within 2 seconds after the wheel.
            WaitUntil(() => Crowd.characters.Count == 0, 2f);
            Assert.False(won);
        }

        [Fact]
        public void TarWeakensTheJumpsOfTheRunnersNearItAndTheMineKillsThemAllAndShakesTheCamera() {
            Play("moving_003");
            var tar = Find<SpriteRenderer>("Black Tar");
            Host.Tap();
            WaitUntil(() => !tar.enabled);
            var leader = Crowd.leadingPlayer;
            float ground = leader.transform.position.y;
            Host.Tap();
            float top = ground;
            // The game is stepped one frame at a time so the peak of the jump is recorded rather
            // than skipped over.
            for (int i = 0; i < 10; i++) {
                Engine.Step(Host.Frame);
                top = Mathf.Max(top, leader.transform.position.y);
            }
            // A tap jump on the floor rises 0.8 at least (LevelTests); in tar it starts at a fifth of the speed.
            Assert.InRange(top - ground, 0.01f, 0.3f);

            // This waits only for the first death, so an empty crowd right after it means the
            // whole crowd died in the same step.
            WaitUntil(() => Crowd.characters.Count < 3);
            // The three runners are within the mine's radius and all die together.
            Assert.Empty(Crowd.characters);
            Assert.False(won);
            // Nobody is left to follow, yet the camera still moves: it shakes.
            var cam = Camera.main.transform;
            var at = cam.position;
            Host.Wait(0.2f);
            Assert.NotEqual(at, cam.position);
        }

        [Fact]
        public void ThePlatePullsItsSawUpAndTheSwitchTurnsOnALaserThatKillsTheLeaderThenOverheats() {
            Play("moving_004");
            var saw = GameObject.Find("Pulled Saw");
            var laser = GameObject.Find("Laser activate");
            var arc = laser.transform.Find("Laser/electricArcRed").gameObject;
            var killBox = arc.transform.Find("RedKillBox").GetComponent<BoxCollider2D>();
            Assert.False(arc.activeSelf);
            Host.Tap();
            WaitUntil(() => AllPast(LevelTraps.PulledSawX + 1f));
            Assert.Equal(3, Crowd.characters.Count);
            // The saw's height must equal 1 plus PullUp to 2 decimals, and its collider must be
            // off, so it was raised out of the way rather than dodged.
            Assert.Equal(1f + LevelTraps.PullUp, saw.transform.position.y, 2);
            Assert.False(saw.GetComponent<Collider2D>().enabled);

            WaitUntil(() => Crowd.leadingPlayer.transform.position.x > LevelTraps.SwitchOnX);
            // The arc comes on once the leader crosses SwitchOnX, not before.
            Assert.True(arc.activeSelf);
            WaitUntil(() => Crowd.characters.Count < 3);
            Assert.Equal(2, Crowd.characters.Count);
            // Straight after the kill the kill box is off, so the two followers can cross LaserOnX
            // unharmed.
            Assert.False(killBox.enabled);
            WaitUntil(() => AllPast(LevelTraps.LaserOnX + 1f));
            Assert.Equal(2, Crowd.characters.Count);
            // The kill box must turn back on within the configured overheating time.
            WaitUntil(() => killBox.enabled, ConfigDatabase.Instance.laserOverheatingTime);
        }

        [Fact]
        public void ASwitchTurnsItsLaserOffAndAFlipSwitchSwapsTheArcThatCrossesThePath() {
            Play("moving_005");
            var off = GameObject.Find("Laser deactivate").transform.Find("Laser");
            var flip = GameObject.Find("Laser flip").transform.Find("Laser");
            Assert.True(off.Find("electricArcRed").gameObject.activeSelf);
            Assert.True(flip.Find("electricArcRed").gameObject.activeSelf);
            Assert.False(flip.Find("electricArcBlue").gameObject.activeSelf);
            Host.Tap();
            WaitUntil(() => AllPast(LevelTraps.LaserFlipX + 1f));
            Assert.Equal(3, Crowd.characters.Count);
            // Passing the switch turns off both arcs of the first laser.
            Assert.False(off.Find("electricArcRed").gameObject.activeSelf);
            Assert.False(off.Find("electricArcBlue").gameObject.activeSelf);
            // On the flip laser, red is swapped for blue.
            Assert.False(flip.Find("electricArcRed").gameObject.activeSelf);
            Assert.True(flip.Find("electricArcBlue").gameObject.activeSelf);
        }

        [Fact]
        public void SpringsThrowTheRunnersToTheirTargetAndThePlatformOverTheGapFallsWhenTouched() {
            Play("moving_006");
            var platform = Find<Rigidbody2D>("Falling Platform");
            Host.Tap();
            var leader = Crowd.leadingPlayer;
            WaitUntil(() => leader.springing);
            // The peak starts at 0, not at the leader's height, and the loop runs until springing
            // clears.
            float from = leader.transform.position.x, top = 0f;
            while (leader.springing) {
                Engine.Step(Host.Frame);
                top = Mathf.Max(top, leader.transform.position.y);
            }
            // Thrown a second of running (5 units) along an arc, onto the floor.
            Assert.InRange(leader.transform.position.x - from, 4.5f, 5.5f);
            Assert.True(top > 3f);
            // The leader must land at a height of 0.5 to one decimal place.
            Assert.Equal(0.5f, leader.transform.position.y, 1);

            // The pad holds the runners until all three are on it, then throws them to its target.
            WaitUntil(() => Crowd.characters.All(c => c.currentState == CharacterStates.NotMoving));
            // The pad's counter text is read while all runners are held still.
            Assert.Equal("2/2", GameObject.Find("PadCount").GetComponent<UnityEngine.UI.Text>().text);
            WaitUntil(() => Crowd.characters.All(c => c.currentState != CharacterStates.NotMoving), 2f);
            Assert.Equal(3, Crowd.characters.Count);
            // After release, every runner must land within 1.5 units of the pad's target.
            Assert.All(Crowd.characters, c => Assert.InRange(Vector2.Distance(c.transform.position, LevelTraps.PadTarget), 0f, 1.5f));

            Assert.True(platform.isKinematic);
            // The platform stays kinematic until it is touched, and it then starts to drop within
            // 0.2 seconds.
            WaitUntil(() => !platform.isKinematic, 2f);
            float y = platform.position.y;
            Host.Wait(0.2f);
            Assert.True(platform.position.y < y);
        }
    }
}
