using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example {
    /// <summary>
    /// "endless": the level scene's databases, canvas, controllers and cameras, the start area, the
    /// wall that chases the runners, and the EndlessController with its tiles. Each tile starts at
    /// its own origin on a floor whose top is at y 0 and runs to the right; a tile with a trap needs
    /// a jump, and none needs more, so invincible runners cross every tile.
    /// </summary>
    public static class EndlessScene {
        public const string Id = "endless";
        /// <summary>The top of the start area's floor; the camera starts 4 above it, where a restart puts it.</summary>
        public const float GroundY = -10f;

        public static void Build() {
            LevelScene.Controllers(new Vector3(0f, GroundY + 0.5f, 0f));

            LevelScene.Cameras();
            Object.FindObjectOfType<CameraFollowTarget>().transform.position = new Vector3(0f, GroundY + 4f, -100f);
            var startArea = StartArea();
            Wall();
            var starting = Example.Build.Go("StartingPoint");
            starting.transform.position = new Vector3(0f, GroundY, 0f);
            var endless = Example.Build.Go("Endless");
            endless.With<EndlessController>(e => { e.startingPoint = starting.transform; e.environmentContainer = startArea; });
            Tiles(endless.transform);
            Example.Build.Go("Background").With<BackGroundManager>();
        }

        /// <summary>The floor behind the first tile and the start gate; hidden once the leader is 40 away, shown again on a restart.</summary>
        static GameObject StartArea() {
            var area = Example.Build.Go("Start Area");
            area.transform.position = new Vector3(-15f, GroundY, 0f);
            Floor("Ground", area.transform, -15f, 15f, 0f);
            var gate = Example.Build.Go("Start Gate", area.transform);
            gate.transform.localPosition = new Vector3(15f, 1.5f, 1f);
            gate.With<SpriteRenderer>();
            gate.With<GateClosingOnGameStart>(g => g.closingCurve = Example.Build.Linear());
            return area;
        }

        /// <summary>The event horizon: a tall trigger 12 behind the spawn.</summary>
        static void Wall() {
            var wall = Example.Build.Go("Event Horizon");
            wall.transform.position = new Vector3(-12f, GroundY, 0f);
            wall.With<SpriteRenderer>().sprite = Example.Build.Sprite("event horizon");
            wall.With<BoxCollider2D>(b => { b.size = new Vector2(1f, 60f); b.isTrigger = true; });
            wall.With<EventHorizon>();
        }

        /// <summary>
        /// Four tiles in each pool, so that one is always free of the three shown. Easy: spikes, and
        /// the antigravity start, whose activator at x 10 turns gravity over under a ceiling 10 up.
        /// Medium: spikes, a mine and helmets, the temp tile with that ceiling, and the end tile,
        /// whose deactivator at x 10 drops the runners to a floor 10 down. Hard and very hard: rows
        /// of spikes, mines, and lasers whose switch on the path turns them off.
        /// </summary>
        static void Tiles(Transform parent) {
            var easy = EndlessPrefab.Difficulty.easy;
            var medium = EndlessPrefab.Difficulty.medium;
            var hard = EndlessPrefab.Difficulty.hard;
            var veryhard = EndlessPrefab.Difficulty.veryhard;

            Spikes(Flat(parent, "Spike", easy, 40f), 20f);
            Spikes(Down(parent, "Spike Down", easy, 40f, 8f), 30f);
            Spikes(Flat(parent, "Two Spikes", easy, 50f), 15f, 35f);
            Spikes(Down(parent, "Step Spike", easy, 40f, 10f), 10f);
            var start = Flat(parent, "Antigravity Start", easy, 40f, EndlessPrefab.pickupType.antigravityStart);
            Floor("Ceiling", start.transform, 5f, 40f, 10f, true);
            Modifier(start.transform, GamePlayModifierPickUp.ModifierFunctionality.Activator, 10f);

            Helmet(Spikes(Flat(parent, "Spikes Helmet", medium, 40f), 15f, 30f), 22f);
            Spikes(Down(parent, "Down Spikes", medium, 50f, 8f), 12f, 38f);
            Mines(Flat(parent, "Mine", medium, 40f), 20f);
            Helmet(Spikes(Down(parent, "Helmet Drop", medium, 40f, 10f), 10f, 30f), 15f);
            var temp = Tile(parent, "Antigravity Temp", medium, 40f, EndlessPrefab.tileType.antigravityTemp, height: 10f);
            Floor("Ground", temp.transform, 0f, 40f, 0f);
            Floor("Ceiling", temp.transform, 0f, 40f, 10f, true);
            var end = Tile(parent, "Antigravity End", medium, 40f, EndlessPrefab.tileType.antigravityFlat, EndlessPrefab.pickupType.antigravityEnd, 10f);
            Floor("Ceiling", end.transform, 0f, 20f, 0f, true);
            Floor("Ground", end.transform, 0f, 40f, -10f);
            Modifier(end.transform, GamePlayModifierPickUp.ModifierFunctionality.Deactivator, 10f);

            Spikes(Flat(parent, "Spike Row", hard, 40f), 15f, 16.5f, 18f);
            Mines(Down(parent, "Mined Drop", hard, 40f, 8f), 10f, 30f);
            Laser(Flat(parent, "Laser", hard, 40f), 12f, 20f);
            Spikes(Down(parent, "Spiked Landing", hard, 40f, 10f), 8f, 22f, 23.5f);
            Spikes(Flat(parent, "Spike Field", veryhard, 50f), 10f, 11.5f, 13f, 30f, 31.5f, 33f);
            Mines(Laser(Flat(parent, "Laser Mines", veryhard, 50f), 10f, 18f), 30f, 40f);
            Spikes(Flat(parent, "Spike Gauntlet", veryhard, 40f), 8f, 9.5f, 18f, 19.5f, 21f, 30f, 31.5f);
            Mines(Spikes(Down(parent, "Spiked Cliff", veryhard, 50f, 14f), 10f, 11.5f, 13f), 36f);
        }

        static EndlessPrefab.width Width(float width) { return (EndlessPrefab.width)System.Array.IndexOf(new[] { 40f, 50f, 60f, 70f, 100f, 150f, 200f }, width); }
        static EndlessPrefab.height Height(float height) { return (EndlessPrefab.height)System.Array.IndexOf(new[] { 8f, 10f, 14f, 16f, 18f, 20f, 24f, 26f, 30f }, height); }

        /// <summary>A tile with its end point (placed by the tile itself) and a waypoint 4 above each end of its path.</summary>
        static EndlessPrefab Tile(Transform parent, string name, EndlessPrefab.Difficulty difficulty, float width, EndlessPrefab.tileType type,
                EndlessPrefab.pickupType pickup = EndlessPrefab.pickupType.none, float height = 8f) {
            var go = Example.Build.Go(name, parent);
            var tile = go.With<EndlessPrefab>(t => {
                t.endPoint = Example.Build.Go("EndPoint", go.transform).transform;
                t.areaWidth = Width(width);
                t.areaHight = Height(height);
                t.type = type;
                t.pickupTile = pickup;
                t.difficulty = difficulty;
            });
            float endY = type == EndlessPrefab.tileType.simpleDown ? -height : 0f;
            Example.Build.Go("WayPoint", go.transform).With<WayPoint>().transform.localPosition = new Vector3(0f, 4f, 0f);
            Example.Build.Go("WayPoint", go.transform).With<WayPoint>().transform.localPosition = new Vector3(width, endY + 4f, 0f);
            return tile;
        }

        static EndlessPrefab Flat(Transform parent, string name, EndlessPrefab.Difficulty difficulty, float width, EndlessPrefab.pickupType pickup = EndlessPrefab.pickupType.none) {
            var tile = Tile(parent, name, difficulty, width, EndlessPrefab.tileType.simpleFlat, pickup);
            Floor("Ground", tile.transform, 0f, width, 0f);
            return tile;
        }

        /// <summary>A floor for the first half and one height lower for the second.</summary>
        static EndlessPrefab Down(Transform parent, string name, EndlessPrefab.Difficulty difficulty, float width, float height) {
            var tile = Tile(parent, name, difficulty, width, EndlessPrefab.tileType.simpleDown, height: height);
            Floor("Ground", tile.transform, 0f, width / 2f, 0f);
            Floor("Ground", tile.transform, width / 2f, width, -height);
            return tile;
        }

        /// <summary>A solid tagged Ground from x to x at height y: a floor under y, or a ceiling over it.</summary>
        static void Floor(string name, Transform parent, float from, float to, float y, bool ceiling = false) {
            var floor = Example.Build.Go(name, parent);
            floor.tag = "Ground";
            floor.transform.localPosition = new Vector3((from + to) / 2f, ceiling ? y + 1f : y - 1f, 0f);
            floor.With<SpriteRenderer>();
            floor.With<BoxCollider2D>(b => b.size = new Vector2(to - from, 2f));
            floor.With<EnvironmentObject>();
        }

        static GameObject Trigger(string name, Transform parent, float x, float y, Vector2 size) {
            var go = Example.Build.Go(name, parent);
            go.transform.localPosition = new Vector3(x, y, 0f);
            go.With<BoxCollider2D>(b => { b.size = size; b.isTrigger = true; });
            return go;
        }

        /// <summary>
        /// Puts a trap or pickup that the level files build on a floor whose top is y 0 into the tile
        /// (which stands at the origin), on the lower floor from the middle of a down tile.
        /// </summary>
        static EndlessPrefab Place(EndlessPrefab tile, GameObject go, float x) {
            go.transform.SetParent(tile.transform, true);
            if (tile.type == EndlessPrefab.tileType.simpleDown && x >= tile.actualWidth / 2f)
                go.transform.localPosition += new Vector3(0f, -tile.actualHeight, 0f);
            return tile;
        }

        static EndlessPrefab Spikes(EndlessPrefab tile, params float[] xs) {
            foreach (var x in xs) Place(tile, LevelTraps.Spike(x), x);
            return tile;
        }

        static EndlessPrefab Mines(EndlessPrefab tile, params float[] xs) {
            foreach (var x in xs) Place(tile, LevelTraps.Mine(x), x);
            return tile;
        }

        /// <summary>A laser over the path at laserX that the switch at switchX turns off.</summary>
        static EndlessPrefab Laser(EndlessPrefab tile, float switchX, float laserX) {
            return Place(tile, LevelTraps.Laser(switchX, laserX, TrapActivator.deactivate, ActiveArc.bothActive), 0f);
        }

        /// <summary>The tile's helmet, shown now and then from medium difficulty on.</summary>
        static void Helmet(EndlessPrefab tile, float x) {
            var go = LevelPickups.Helmet(x);
            Place(tile, go, x);
            tile.helmet = go;
        }

        /// <summary>
        /// The antigravity activator or deactivator at x, tall enough for the floor and the ceiling,
        /// its sign its first child. The deactivator's group is tagged as activated, since its
        /// activator is on another tile.
        /// </summary>
        static void Modifier(Transform tile, GamePlayModifierPickUp.ModifierFunctionality functionality, float x) {
            var group = Example.Build.Go("Antigravity Modifier", tile);
            if (functionality == GamePlayModifierPickUp.ModifierFunctionality.Deactivator) group.tag = "ActivatedPickUp";
            var go = Trigger(functionality.ToString(), group.transform, x, functionality == GamePlayModifierPickUp.ModifierFunctionality.Activator ? 5f : -5f, new Vector2(1f, 12f));
            Example.Build.Go(functionality + " Sign", go.transform).With<SpriteRenderer>().sprite = Example.Build.Sprite(functionality + " Sign");
            go.With<GamePlayModifierPickUp>(p => { p.pickUpType = GamePlayModifierPickUp.GamePlayModifierPickUpTypes.AntiGravity; p.functionality = functionality; });
        }
    }
}
