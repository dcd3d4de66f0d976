/*
 * Places a level's pickups, traps and captives as scene objects, chosen by level id. An id with no
 * case gets only the effect prefabs. Those prefabs are made once, kept in static fields and handed
 * to candies, captives and checkpoints. Trigger makes a positioned trigger box and Sprite makes a
 * child renderer whose sprite shares its name. Captives needs the level's MapContainer to exist
 * already, and Candy finds or creates the CandyContainer.
 */
using UnityEngine;

namespace Example {
    /// <summary>
    /// What a level holds to pick up and to free, all before the gap (x &lt; 14) on the runners' path:
    /// antigravity_003 candies (one high up, for the magnet) and the secret diamond; simple_004 a
    /// candy, captives at x 3, 6 and 10, a laser switch at x 5 and a checkpoint at x 7.5; simple_005
    /// a helmet and a spike; simple_006 three clovers; antigravity_002, speed_002 and jetpack_002 a
    /// modifier from x 4 to x 11; mirror_002 a mirror.
    /// </summary>
    public static class LevelPickups {
        /// <summary>
        /// The checkpoint's respawn point is placed 4 units before it, at x 3.5.
        /// </summary>
        public const float CheckPointX = 7.5f;
        /// <summary>
        /// The order sets the captives' indices in MapContainer: x 3 is 0, x 6 is 1 and x 10 is 2.
        /// </summary>
        public static readonly float[] CaptiveXs = { 3f, 6f, 10f };
        public const float MagnetCandyY = 12f;
        /// <summary>
        /// The notifier sits at 11 - 3 = 8.
        /// </summary>
        public const float ModifierFrom = 4f, ModifierTo = 11f;
        /// <summary>
        /// The simple_004 laser spans from x 5 to x 6.
        /// </summary>
        public const float LaserSwitchX = 5f;

        /// <summary>
        /// Static, so the effects persist across Build calls. If a scene change destroys them,
        /// Unity's null check on pickUpEffect reports null and they are made again.
        /// </summary>
        static GameObject pickUpEffect, floatingText, checkPointEffect, releaseEffect;

        public static void Build(string id) {
            // Must come first, since Candy, Captives and CheckPoints read these fields.
            Prefabs();
            switch (id) {
                case "antigravity_003": Candies(); Diamond(7f); break;
                case "simple_004": Candy(CandyType.Normal, 5f, 1f); Captives(); LevelTraps.Laser(LaserSwitchX, LaserSwitchX + 1f, TrapActivator.deactivate, ActiveArc.bothActive); CheckPoints(); break;
                case "simple_005": Helmet(4f); Spike(9f); break;
                case "simple_006": Clovers(); break;
                // The modifier levels add a ceiling, at y 8 for antigravity and y 10 for jetpack.
                case "antigravity_002": Modifier(GamePlayModifierPickUp.GamePlayModifierPickUpTypes.AntiGravity); Floor("Ceiling", 8f); break;
                case "speed_002": Modifier(GamePlayModifierPickUp.GamePlayModifierPickUpTypes.LightSpeed); break;
                case "jetpack_002": Modifier(GamePlayModifierPickUp.GamePlayModifierPickUpTypes.JetPack); Floor("Ceiling", 10f); break;
                case "mirror_002": Mirror(8f); break;
            }
        }

        /// <summary>The effects the pickups spawn, made once as prefabs.</summary>
        static void Prefabs() {
            // pickUpEffect alone stands for all four, because Create sets them together.
            if (pickUpEffect == null) Create();
        }

        static void Create() {
            using (Engine.CreatingAssets()) {
                pickUpEffect = Example.Build.Go("Candy PickUp Effect");
                pickUpEffect.With<ParticleSystem>();
                floatingText = Example.Build.Go("Floating Candy Text");
                Example.Build.Text("Text", Example.Build.Ui("Canvas", floatingText.transform).transform);
                checkPointEffect = Example.Build.Go("CheckPoint Effect");
                checkPointEffect.With<ParticleSystem>();
                releaseEffect = Example.Build.Go("Release Effect");
                releaseEffect.With<ParticleSystem>();
                // Adds the release splatter material, made from the "Particles/Additive" shader,
                // to the release effect's renderer.
                releaseEffect.With<ParticleSystemRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = "Release Splatter" };
            }
        }

        /// <summary>
        /// Sets the world position and a trigger box of the given size. A null parent leaves the
        /// object at the scene root.
        /// </summary>
        static GameObject Trigger(string name, Transform parent, float x, float y, Vector2 size) {
            var go = Example.Build.Go(name, parent);
            go.transform.position = new Vector3(x, y, 0f);
            go.With<BoxCollider2D>(b => { b.size = size; b.isTrigger = true; });
            return go;
        }

        /// <summary>
        /// The name serves both as the object name and as the sprite to look up.
        /// </summary>
        static SpriteRenderer Sprite(string name, Transform parent) {
            var r = Example.Build.Go(name, parent).With<SpriteRenderer>();
            r.sprite = Example.Build.Sprite(name);
            return r;
        }

        /// <summary>A small, a normal and a big candy on the path, and a small one 12 units up that only the magnet reaches.</summary>
        static void Candies() {
            Candy(CandyType.Small, 4f, 1f);
            Candy(CandyType.Normal, 9f, 1f);
            Candy(CandyType.Big, 12f, 1f);
            Candy(CandyType.Small, 10f, MagnetCandyY);
        }

        /// <summary>A candy under the level's one CandyContainer.</summary>
        static void Candy(CandyType type, float x, float y) {
            // FindObjectOfType yields null when none exists, so the first candy creates "Candies"
            // and later ones reuse it.
            var container = Object.FindObjectOfType<CandyContainer>() ?? Example.Build.Go("Candies").With<CandyContainer>();
            var go = Example.Build.Go(type + " Candy", container.transform);
            go.tag = "Candy";
            go.transform.position = new Vector3(x, y, 0f);
            // Names follow the enum, e.g. "Small Candy" with the sprite "candy Small".
            go.With<SpriteRenderer>().sprite = Example.Build.Sprite("candy " + type);
            go.With<Candy>(c => { c.type = type; c.effect = pickUpEffect; c.effect2 = floatingText; });
        }

        static void Diamond(float x) {
            // The diamond is a 1 by 2 trigger at y 1. Its glow child is handed over as the thing
            // to disable.
            var go = Trigger("Diamond", null, x, 1f, new Vector2(1f, 2f));
            Sprite("Diamond Sprite", go.transform);
            var glow = Sprite("Diamond Glow", go.transform);
            go.With<DiamondPickUp>(d => {
                d.inactiveSprite = Example.Build.Sprite("diamond inactive");
                d.thingsToDisable = new[] { glow.gameObject };
            });
        }

        /// <summary>The captives, registered in the level's MapContainer in the order a checkpoint names them by.</summary>
        internal static void Captives() {
            // The MapContainer must already be in the scene, otherwise the Add below throws.
            var map = Object.FindObjectOfType<MapContainer>();
            foreach (var x in CaptiveXs) {
                var go = Trigger("Captive", null, x, 1f, new Vector2(1f, 2f));
                go.With<ReleasableChar>(r => {
                    r.head = Sprite("Head", go.transform);
                    r.prisonerHead = Sprite("Prisoner Head", go.transform);
                    r.eyes = Sprite("Eyes", go.transform);
                    r.mouth = Sprite("Mouth", go.transform);
                    r.faceHappy = Example.Build.Sprite("face happy");
                    r.rope = Sprite("Rope", go.transform).gameObject;
                    // Each captive gets its own copy of the release effect. The rename drops the
                    // "(Clone)" suffix that Instantiate adds.
                    r.effect = Object.Instantiate(releaseEffect, go.transform);
                    r.effect.name = "Release Effect";
                });
                // An empty child at the captive's origin.
                Example.Build.Go("MinePosition", go.transform);
                map.releasableCharacters.Add(go.GetComponent<ReleasableChar>());
            }
        }

        static void CheckPoints() {
            // A new container object is created on every call.
            Example.Build.Go("CheckPoints").With<CheckPointContainer>();
            var go = Trigger("CheckPoint", null, CheckPointX, 2f, new Vector2(1f, 4f));
            var circle = Sprite("Circle", go.transform);
            var spawn = Example.Build.Go("SpawnPoint", go.transform);
            // Set in world space to x 3.5, y 0.5, which lies just past the first captive at x 3.
            spawn.transform.position = new Vector3(CheckPointX - 4f, 0.5f, 0f);
            go.With<EventBasedPlayer>(e => e.soundEntries = new[] { new CustomClip { audioClip = Engine.Asset<AudioClip>("checkpoint") } });
            go.With<CheckPoint>(c => { c.circleObj = circle.gameObject; c.spawnPoint = spawn; c.checkpointEffect = checkPointEffect; });
        }

        internal static GameObject Helmet(float x) {
            // Returned so callers can place or change the helmet.
            var go = Trigger("Helmet PickUp", null, x, 1f, new Vector2(1f, 2f));
            Sprite("Helmet Sprite", go.transform);
            go.With<HelmetPickup>();
            return go;
        }

        static void Spike(float x) {
            // A smaller 0.6 by 1 trigger sitting on the ground at y 0.5.
            var go = Trigger("Spike", null, x, 0.5f, new Vector2(0.6f, 1f));
            var graphic = Sprite("Spike Sprite", go.transform);
            go.With<SpikeKillOnContact>(s => s.graphicChild = graphic.gameObject);
        }

        static void Clovers() {
            var container = Example.Build.Go("Clovers").With<CloverContainer>();
            // The three clovers are evenly spaced across the path.
            foreach (var x in new[] { 4f, 8f, 12f }) {
                var go = Trigger("Clover", container.transform, x, 1f, new Vector2(1f, 2f));
                Sprite("Clover Sprite", go.transform);
                go.With<CloverPickup>();
            }
        }

        /// <summary>
        /// A modifier as the level holds it: the activator at x 4, and at x 11 the deactivator whose
        /// first child is its sign and whose second is the notifier that warns of the end from x 8.
        /// </summary>
        static void Modifier(GamePlayModifierPickUp.GamePlayModifierPickUpTypes type) {
            var parent = Example.Build.Go(type + " Modifier");
            void Part(GameObject go, GamePlayModifierPickUp.ModifierFunctionality f) {
                go.With<GamePlayModifierPickUp>(p => { p.pickUpType = type; p.functionality = f; });
            }
            // The activator's box spans y -3 to 9, and the deactivator's spans -7 to 13.
            var activator = Trigger("Activator", parent.transform, ModifierFrom, 3f, new Vector2(1f, 12f));
            Sprite("Activator Sign", activator.transform);
            Part(activator, GamePlayModifierPickUp.ModifierFunctionality.Activator);
            var deactivator = Trigger("Deactivator", parent.transform, ModifierTo, 3f, new Vector2(1f, 20f));
            Sprite("Deactivator Sign", deactivator.transform);
            Part(deactivator, GamePlayModifierPickUp.ModifierFunctionality.Deactivator);
            // Created after the deactivator's sign, so it becomes the second child, as the
            // notifier's order requires. It is placed at world x 8.
            var notifier = Trigger("Notifier", deactivator.transform, ModifierTo - 3f, 3f, new Vector2(1f, 20f));
            Part(notifier, GamePlayModifierPickUp.ModifierFunctionality.Notifier);
        }

        static void Mirror(float x) {
            // A 1 by 6 trigger centred at y 2, whose own renderer shows the mirror sprite.
            var go = Trigger("Mirror", null, x, 2f, new Vector2(1f, 6f));
            go.With<SpriteRenderer>().sprite = Example.Build.Sprite("mirror");
            go.With<Mirror>();
        }

        static void Floor(string name, float y) {
            var floor = Example.Build.Go(name);
            floor.tag = "Ground";
            // Centred at x 8 and 12 wide, so it spans x 2 to 14 at height y. It is tagged
            // "Ground".
            floor.transform.position = new Vector3(8f, y, 0f);
            floor.With<SpriteRenderer>();
            floor.With<BoxCollider2D>(b => b.size = new Vector2(12f, 1f));
            floor.With<EnvironmentObject>();
        }
    }
}
