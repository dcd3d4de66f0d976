using System.Collections.Generic;
using UnityEngine;

namespace Example {
    /// <summary>
    /// The traps of the "moving" section's first levels, on the runners' path (the floor's top is y 0):
    /// moving_001 a spike, a bear trap and a moving gear; moving_002 a wheel and a saw that kills even
    /// with a helmet; moving_003 tar and a mine; moving_004 a pressure plate that pulls a saw up and a
    /// switch that turns a laser on; moving_005 a switch that turns a laser off and one that flips a
    /// laser's arcs; moving_006 a target spring, a spring pad and a falling platform over the gap.
    /// </summary>
    public static class LevelTraps {
        public const float SpikeX = 4f, BearTrapX = 7f, GearFrom = 10f, GearLength = 2f;
        public const float WheelX = 4f, SawX = 10f;
        public const float TarX = 4f, MineX = 9f;
        public const float PlateX = 3f, PulledSawX = 7f, PullUp = 3f, SwitchOnX = 9f, LaserOnX = 12f;
        public const float SwitchOffX = 4f, LaserOffX = 7f, SwitchFlipX = 9f, LaserFlipX = 12f;
        public const float TargetSpringX = 3f, PadX = 10f;
        public static readonly Vector3 PadTarget = new Vector3(13f, 1f, 0f);

        public static void Build(string id) {
            switch (id) {
                case "moving_001": Spike(SpikeX); BearTrap(BearTrapX); Gear(GearFrom); break;
                case "moving_002": Wheel(WheelX); Saw("Saw", SawX, true); break;
                case "moving_003": Tar(TarX); Mine(MineX); break;
                case "moving_004": PressurePlate(PlateX, Saw("Pulled Saw", PulledSawX, false)); Laser(SwitchOnX, LaserOnX, TrapActivator.activate, ActiveArc.bothActive); break;
                case "moving_005": Laser(SwitchOffX, LaserOffX, TrapActivator.deactivate, ActiveArc.bothActive); Laser(SwitchFlipX, LaserFlipX, TrapActivator.flip, ActiveArc.blueActive); break;
                case "moving_006": TargetSpring(TargetSpringX); SpringPad(PadX); FallingPlatform(); break;
            }
        }

        static GameObject Trigger(string name, Transform parent, Vector2 position, Vector2 size) {
            var go = Example.Build.Go(name, parent);
            go.transform.position = position;
            go.With<BoxCollider2D>(b => { b.size = size; b.isTrigger = true; });
            return go;
        }

        static SpriteRenderer Sprite(GameObject go, string sprite) {
            var r = go.With<SpriteRenderer>();
            r.sprite = Example.Build.Sprite(sprite);
            return r;
        }

        static GameObject Round(string name, Transform parent, Vector2 position, float radius) {
            var go = Example.Build.Go(name, parent);
            go.transform.position = position;
            go.With<CircleCollider2D>(c => { c.radius = radius; c.isTrigger = true; });
            Sprite(go, name);
            return go;
        }

        internal static GameObject Spike(float x) {
            var go = Trigger("Spike", null, new Vector2(x, 0.5f), new Vector2(0.6f, 1f));
            var graphic = Example.Build.Go("Spike Graphic", go.transform);
            Sprite(graphic, "spike");
            go.With<SpikeKillOnContact>(s => { s.graphicChild = graphic; s.drawBackSpeed = 2f; });
            return go;
        }

        static void BearTrap(float x) {
            var go = Trigger("Bear Trap", null, new Vector2(x, 0.3f), new Vector2(1f, 0.6f));
            Sprite(go, "bear trap open");
            go.With<BearTrap>(b => b.activatedSprite = Example.Build.Sprite("bear trap shut"));
        }

        /// <summary>A gear that goes back and forth along the path from x to x + GearLength, once the run starts.</summary>
        static void Gear(float x) {
            var pivot = Example.Build.Go("Moving Gear");
            pivot.transform.position = new Vector3(x, 0.8f, 0f);
            var gear = Round("Gear", pivot.transform, pivot.transform.position, 0.7f);
            gear.With<KillOnContact>();
            pivot.With<MovingGearTrap>(m => {
                m.gearTrap = gear;
                m.gearMovingType = MovingGearTrap.MovingType.line;
                m.lineLenght = GearLength;
                m.movingTime = 1f;
            });
        }

        static void Wheel(float x) {
            Round("Wheel", null, new Vector2(x, 1.5f), 1f).With<WheelRotating>(w => w.speed = 5f);
        }

        static GameObject Saw(string name, float x, bool evenWithHelmet) {
            var go = Round(name, null, new Vector2(x, 1f), 0.8f);
            go.With<KillOnContact>(k => k.evenWithHelmet = evenWithHelmet);
            return go;
        }

        static void Tar(float x) {
            var go = Trigger("Black Tar", null, new Vector2(x, 0.25f), new Vector2(1.5f, 0.5f));
            Sprite(go, "tar");
            go.With<BlackTarTrap>();
        }

        internal static GameObject Mine(float x) {
            var go = Trigger("Mine", null, new Vector2(x, 0.25f), new Vector2(0.8f, 0.5f));
            Sprite(go, "mine");
            go.With<MineTrap>();
            return go;
        }

        /// <summary>A plate on the path; the leader pressing it pulls the trap up out of the way, its collider off.</summary>
        static void PressurePlate(float x, GameObject trap) {
            var go = Trigger("Pressure Plate", null, new Vector2(x, 0.1f), new Vector2(1f, 0.2f));
            Sprite(go, "plate");
            go.With<ActiveTrap>(a => {
                a.activatorType = TrapActivator.deactivate;
                a.activatorMoveTo = ActivatorMoveDirection.down;
                a.trapMoveTo = TrapMoveDirection.up;
                a.trap = trap;
                a.trapDrawBackSpeed = 2f;
                a.trapDrawBackAmount = PullUp;
            });
        }

        /// <summary>
        /// A laser switch on the path and, under the same parent, the laser hanging above the path
        /// at laserX: its red arc reaches down across the path, its blue arc up, each with its kill
        /// box, its end and its two bolts. The switch is registered in the level's MapContainer.
        /// </summary>
        internal static GameObject Laser(float switchX, float laserX, TrapActivator type, ActiveArc arcs) {
            var parent = Example.Build.Go("Laser " + type);
            var trap = Example.Build.Go("Laser", parent.transform);
            trap.transform.position = new Vector3(laserX, 6f, 0f);
            Sprite(trap, "laser");
            trap.With<LaserTrapSound>();
            foreach (var (colour, endY) in new[] { ("Red", -6f), ("Blue", 6f) }) {
                var arc = Example.Build.Go("electricArc" + colour, trap.transform);
                var killBox = Example.Build.Go(colour + "KillBox", arc.transform);
                killBox.With<BoxCollider2D>(b => b.isTrigger = true);
                killBox.With<ArcKillCollider>(k => k.killParticle = TrapPrefabs.LaserKillParticle);
                Example.Build.Go(colour + "LightningEnd", arc.transform).transform.localPosition = new Vector3(0f, endY, 0f);
                foreach (var side in new[] { "Left", "Right" }) {
                    var bolt = Example.Build.Go("SimpleLightningBoltPrefab" + side, arc.transform);
                    bolt.With<LineRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = "Lightning" };
                    bolt.With<DigitalRuby.LightningBolt.LightningBoltScript>(l => l.EndPosition = new Vector3(0f, endY, 0f));
                }
            }
            var sw = Trigger("switch", parent.transform, new Vector2(switchX, 1f), new Vector2(0.6f, 2f));
            Sprite(sw, "switch on");
            sw.With<EventBasedPlayer>(e => e.soundEntries = new[] { new CustomClip { audioClip = Engine.Asset<AudioClip>("switch") } });
            sw.With<LaserTrap>(l => {
                l.activatorType = type;
                l.activeArc = arcs;
                l.switchOn = Example.Build.Sprite("switch on");
                l.switchCenter = Example.Build.Sprite("switch center");
                l.switchOff = Example.Build.Sprite("switch off");
                l.electricSpark = new List<Sprite>(Example.Build.Sprites("spark", 3));
            });
            Object.FindObjectOfType<MapContainer>().laserTraps.Add(sw.GetComponent<LaserTrap>());
            return parent;
        }

        /// <summary>The leader running into it marks where each runner is thrown 5 units on (a second of running) along an arc.</summary>
        static void TargetSpring(float x) {
            var go = Trigger("Target Spring", null, new Vector2(x, 1.5f), new Vector2(1f, 3f));
            Sprite(go, "spring");
            var target = Example.Build.Go("Spring Target");
            target.transform.position = new Vector3(x + 5f, 1f, 0f);
            go.With<TargetSpring>(t => t.target = target);
        }

        /// <summary>A pad that holds the runners until all are on it, then throws them (two at least) to its target.</summary>
        static void SpringPad(float x) {
            var go = Trigger("Spring Pad", null, new Vector2(x, 1f), new Vector2(4f, 2f));
            Sprite(go, "spring pad");
            var target = Example.Build.Go("Pad Target");
            target.transform.position = PadTarget;
            var count = Example.Build.Text("PadCount", go.transform);
            go.With<Spring>(s => { s.numberText = count; s.requiredNumberToJump = 2; s.target = target; });
        }

        /// <summary>A platform that bridges the gap and falls once a runner touches it.</summary>
        static void FallingPlatform() {
            var go = Example.Build.Go("Falling Platform");
            go.tag = "Ground";
            go.transform.position = new Vector3((LevelScene.GapFrom + LevelScene.GapTo) / 2f, -0.25f, 0f);
            Sprite(go, "platform");
            go.With<BoxCollider2D>(b => b.size = new Vector2(LevelScene.GapTo - LevelScene.GapFrom, 0.5f));
            go.With<Rigidbody2D>(r => r.isKinematic = true);
            go.With<FallingPlatform>();
        }
    }
}
