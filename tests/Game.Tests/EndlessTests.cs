/*
 * Plays endless mode from the main menu and watches its tiles frame by frame. PlayEndless marks
 * the save so the mode can start and enters the endless scene; StartInvincible sets the invincible
 * flag, gives the first tap and records the single shown tile. RunUntil then steps one frame at a
 * time. It records in laid each tile that appears or moves, with the leader's x and the clock, and
 * in spikedWhenHidden whether the tile's spikes had fired when it disappeared. Dispose clears the
 * invincible flag so later tests can die.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
    /// <summary>Endless mode from "Play endless" on the main menu of example/, played in its "endless" scene.</summary>
    public class EndlessTests : Boot, IDisposable {
        /// <summary>Each tile as it was laid (shown or moved): where it starts and ends, where the leader was, and the seconds since the first tap.</summary>
        readonly List<(EndlessPrefab tile, float x, float endX, float leaderX, float time)> laid = new List<(EndlessPrefab, float, float, float, float)>();
        /// <summary>Whether a spike of the tile had gone off when the tile was last hidden.</summary>
        readonly Dictionary<EndlessPrefab, bool> spikedWhenHidden = new Dictionary<EndlessPrefab, bool>();
        /// <summary>
        /// Advanced only inside RunUntil, one frame per step, so Host.Wait calls do not add to it.
        /// </summary>
        float clock;

        static List<EndlessPrefab> Tiles { get { return EndlessController.instance.tiles; } }

        /// <summary>Frees characters on antigravity_001, clicks "Play endless" and taps through the loading screen.</summary>
        void PlayEndless() {
            Player.tutorialCompleted = true;
            Player.introducedBoosts = true;
            SaveManager.Instance.GetLevelData("antigravity_001").releasedCharacters = 3;
            Host.Back();
            Host.Wait(2f);
            Host.Click("PlayEndless");
            Host.Wait(1f);
            // The tap after the click moves past the loading screen; the closing assert fails
            // early if the endless scene did not load.
            Host.Tap();
            Host.Wait(2f);
            Assert.Equal("endless", SceneManager.GetActiveScene().name);
        }

        /// <summary>The first tap, with the debug cheat on so that traps don't end the run.</summary>
        void StartInvincible() {
            // Set before the tap, so the run is invincible from its first frame. Single fails
            // unless exactly one tile is shown at that moment.
            PluginManager.invincible = true;
            Host.Tap();
            Lay(Tiles.Single(t => t.gameObject.activeSelf));
        }

        void Lay(EndlessPrefab tile) {
            // Before any runner exists the leader is null, and its x is then recorded as 0.
            var leader = Crowd.leadingPlayer;
            laid.Add((tile, tile.transform.position.x, tile.endPoint.position.x, leader == null ? 0f : leader.transform.position.x, clock));
        }

        static bool Spiked(EndlessPrefab tile) {
            // A spike counts as fired once its collider is disabled; one such spike marks the
            // whole tile.
            return tile.GetComponentsInChildren<SpikeKillOnContact>().Any(s => !s.GetComponent<Collider2D>().enabled);
        }

        /// <summary>Runs frames until the condition holds, at most the given time, noting each tile laid; never more than three are shown.</summary>
        void RunUntil(Func<bool> condition, float seconds) {
            // Stops when the condition holds or the time runs out; the final assert fails if time
            // ran out first.
            for (float t = 0; t < seconds && !condition(); t += Host.Frame) {
                // Positions and spike states of shown tiles are taken before the step. Afterwards
                // a tile is recorded as laid if it became shown or moved, and a tile hidden by
                // this step keeps its pre-step spike state.
                var shown = Tiles.Where(x => x.gameObject.activeSelf).ToDictionary(x => x, x => (x.transform.position, Spiked(x)));
                Engine.Step(Host.Frame);
                clock += Host.Frame;
                foreach (var tile in Tiles) {
                    if (tile.gameObject.activeSelf && (!shown.ContainsKey(tile) || shown[tile].position != tile.transform.position)) Lay(tile);
                    else if (!tile.gameObject.activeSelf && shown.ContainsKey(tile)) spikedWhenHidden[tile] = shown[tile].Item2;
                }
                // After every frame at most three tiles may be active.
                Assert.True(Tiles.Count(x => x.gameObject.activeSelf) <= 3);
            }
            Assert.True(condition());
        }

        public new void Dispose() {
            // Without this reset the static flag would stay set, and later tests would start
            // invincible.
            PluginManager.invincible = false;
            base.Dispose();
        }

        [Fact]
        public void TilesAreLaidEndToEndAheadOfTheLeaderAndAReusedTileHasItsSpikesBack() {
            PlayEndless();
            StartInvincible();
            // Runs until some tile is laid a second time and that tile holds spikes, or until 90
            // seconds pass.
            RunUntil(() => laid.Count > 1 && laid.Take(laid.Count - 1).Any(l => l.tile == laid.Last().tile) && laid.Last().tile.GetComponentInChildren<SpikeKillOnContact>() != null, 90f);
            for (int i = 1; i < laid.Count; i++) {
                // Each tile starts where the previous one ended, to three decimals, and ahead of
                // the leader at the moment it was laid.
                Assert.Equal(laid[i - 1].endX, laid[i].x, 3);
                Assert.True(laid[i].x > laid[i].leaderX);
            }
            var reused = laid.Last().tile;
            // The reused tile's spikes had fired before it was hidden and are armed again once it
            // is laid.
            Assert.True(spikedWhenHidden[reused]);
            Assert.False(Spiked(reused));
        }

        [Fact]
        public void AReusedAntigravityEndWarnsOfTheEndAgain() {
            PlayEndless();
            StartInvincible();
            var end = Tiles.Single(t => t.pickupTile == EndlessPrefab.pickupType.antigravityEnd);
            // GetComponentInChildren(true) also finds the pickup while it is inactive; a Notifier
            // trigger is then added as its child.
            var deactivator = end.GetComponentInChildren<GamePlayModifierPickUp>(true).gameObject;
            var notifier = new GameObject("Notifier");
            notifier.transform.SetParent(deactivator.transform);
            notifier.AddComponent<BoxCollider2D>().isTrigger = true;
            notifier.AddComponent<GamePlayModifierPickUp>().functionality = GamePlayModifierPickUp.ModifierFunctionality.Notifier;
            // The tile is moved off the run's path and activated by hand, and the leader's
            // collider is sent straight into the triggers.
            end.transform.position = new Vector3(-500f, -500f, 0f);
            end.gameObject.SetActive(true);
            var leader = Crowd.leadingPlayer.GetComponent<Collider2D>();
            // The second round checks that ResetGamePlayModifier enables the notifier again after
            // a use, so the warning raises _CharacterBrightness before the end pickup brings it
            // back to 0.
            for (int use = 0; use < 2; use++) {
                end.ResetGamePlayModifier();
                Assert.True(notifier != null && notifier.GetComponent<BoxCollider2D>().enabled);
                notifier.SendMessage("OnTriggerEnter2D", leader);
                Host.Wait(0.2f);
                Assert.True(Shader.GetGlobalFloat("_CharacterBrightness") > 0f);
                deactivator.SendMessage("OnTriggerEnter2D", leader);
                Host.Wait(0.5f);
                Assert.Equal(0f, Shader.GetGlobalFloat("_CharacterBrightness"));
            }
        }

        /// <summary>A tile the weights picked from a pool above easy, not a forced antigravity temp or end tile.</summary>
        static bool Harder((EndlessPrefab tile, float x, float endX, float leaderX, float time) l) {
            return l.tile.difficulty != EndlessPrefab.Difficulty.easy && l.tile.type != EndlessPrefab.tileType.antigravityTemp && l.tile.pickupTile != EndlessPrefab.pickupType.antigravityEnd;
        }

        [Fact]
        public void TheHudShowsTheDistanceTheSpeedRisesEveryFiveSecondsAndHarderTilesComeAfterTwenty() {
            PlayEndless();
            StartInvincible();
            // At 10.1 seconds two five-second rises have passed, and the multiplier must read 1.3.
            RunUntil(() => clock >= 10.1f, 11f);
            float distance = EndlessController.instance.traveledDistance;
            // The HUD shows the distance truncated to an int, and the distance stays within one
            // unit of the leader's x.
            Assert.Equal("Distance: " + (int)distance, Find<Text>("LevelText").text);
            Assert.InRange(distance, Crowd.leadingPlayer.transform.position.x - 1f, Crowd.leadingPlayer.transform.position.x + 1f);
            Assert.Equal(1.3f, GameStateController.Instance.characterSpeedMultiplier, 3);

            // The first tile from a pool above easy must be laid no earlier than 20 seconds after
            // the first tap.
            RunUntil(() => laid.Any(Harder), 90f);
            Assert.InRange(laid.First(Harder).time, 20f, 90f);
        }

        [Fact]
        public void NoShownTileIsLaidAgain() {
            PlayEndless();
            StartInvincible();
            RunUntil(() => laid.Count >= 10, 90f);
            // Compares each tile with up to three laid before it; for example i = 5 checks laid[2]
            // to laid[4], and i = 1 checks only laid[0]. With at most three shown, a tile still on
            // screen is never laid again.
            for (int i = 1; i < laid.Count; i++)
                Assert.DoesNotContain(laid[i].tile, laid.Skip(Math.Max(0, i - 3)).Take(Math.Min(i, 3)).Select(l => l.tile));
        }

        [Fact]
        public void AnAntigravityStartIsFollowedByTheTempTileWhateverTheWeightsPick() {
            PlayEndless();
            // Light speed is off, so the other easy tiles, marked for a while as its end, are refused.
            var others = Tiles.Where(t => t.difficulty == EndlessPrefab.Difficulty.easy && t.pickupTile == EndlessPrefab.pickupType.none).ToList();
            // These marks are undone after the second tile, before the tile that must follow the
            // antigravity start.
            others.ForEach(t => t.pickupTile = EndlessPrefab.pickupType.speedEnd);
            StartInvincible();
            RunUntil(() => laid.Count == 2, 5f);
            Assert.Equal(EndlessPrefab.pickupType.antigravityStart, laid[1].tile.pickupTile);
            // With the marks removed the weights could pick any easy tile, so the temp tile that
            // follows must come from the start tile's rule.
            others.ForEach(t => t.pickupTile = EndlessPrefab.pickupType.none);
            RunUntil(() => laid.Count == 3, 10f);
            Assert.Equal(EndlessPrefab.tileType.antigravityTemp, laid[2].tile.type);
        }
    
        [Fact]
        public void TheLastDeathShowsTheDistanceAsANewBestWhichIsSavedAndRestartRunsAgainInPlace() {
            PlayEndless();
            var controller = EndlessController.instance;
            // The wall's start position is kept to check that the in-place restart puts it back.
            var wall = UnityEngine.Object.FindObjectOfType<EventHorizon>().transform;
            var wallStart = wall.position;
            // There is no invincibility here, so the run lasts until every runner dies.
            Host.Tap();
            WaitUntil(() => Crowd.characters.Count == 0, 90f);
            // Read as the last runner dies. This same int must appear as the new best, in the best
            // line and as endlessBestDistance in save.json.
            int distance = (int)controller.traveledDistance;
            Host.Wait(1.5f);
            Assert.Equal("Results Panel", Panels.GetCurrentlyOpenPanelID());
            Assert.Equal("New best!\n" + distance, Find<Text>("EndlessDistance").text);
            Assert.Equal("Best: " + distance, Find<Text>("BestDistance").text);
            Assert.Contains("\"endlessBestDistance\": " + distance + ",", File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));

            Host.Click("RestartLevel");
            Host.Wait(1f);
            // Restart keeps the same controller rather than reloading the scene, and puts back the
            // wall and the single first tile at the starting point.
            Assert.Same(controller, EndlessController.instance);
            Assert.Equal("Ingame Panel", Panels.GetCurrentlyOpenPanelID());
            Assert.Equal("Endless\nBest distance:\n" + distance, Find<Text>("LevelText").text);
            Assert.Equal(wallStart, wall.position);
            Assert.Equal(controller.startingPoint.position, Tiles.Single(t => t.gameObject.activeSelf).transform.position);
            Host.Tap();
            Host.Wait(1f);
            Assert.Equal(3, Crowd.characters.Count);
            // A second after the new first tap, three runners run and the distance starts fresh
            // between 2 and 10.
            Assert.InRange(controller.traveledDistance, 2f, 10f);
        }

        [Fact]
        public void ANewBestAfterAnInPlaceRestartIsSavedForTheNextStart() {
            PlayEndless();
            Host.Tap();
            WaitUntil(() => Crowd.characters.Count == 0, 90f);
            Host.Wait(1.5f);
            Host.Click("RestartLevel");
            Host.Wait(1f);
            // The second run is invincible for 20 seconds so its distance beats the first; the
            // flag is then cleared so the run can end.
            StartInvincible();
            Host.Wait(20f);
            PluginManager.invincible = false;
            WaitUntil(() => Crowd.characters.Count == 0, 90f);
            int best = (int)EndlessController.instance.traveledDistance;
            Host.Wait(1.5f);
            Assert.Equal("New best!\n" + best, Find<Text>("EndlessDistance").text);

            // After Restart the menu's best must show the second run's distance, so a best set
            // after an in-place restart was saved.
            Restart();
            Host.Back();
            Host.Wait(2f);
            Assert.Equal("Best:\n" + best, Find<Text>("EndlessBest").text);
        }

        [Fact]
        public void RestartFromThePauseEndsTheRunWithoutResultsAndLaysTheFirstTileAgain() {
            PlayEndless();
            Host.Tap();
            Host.Wait(1f);
            Host.Click("PauseButton");
            Host.Click("Restart");
            Host.Wait(1f);
            // Restarting from pause removes all runners without opening results; only the first
            // tile shows, at the starting point, until the next tap spawns three runners.
            Assert.Empty(Crowd.characters);
            Assert.Equal("Ingame Panel", Panels.GetCurrentlyOpenPanelID());
            Assert.Equal(EndlessController.instance.startingPoint.position, Tiles.Single(t => t.gameObject.activeSelf).transform.position);
            Host.Tap();
            Assert.Equal(3, Crowd.characters.Count);
        }
    }
}
