/*
 * Builds the level prefabs in code and passes most of them to Engine.RegisterAsset under a string
 * key. The runner, the star gate and the route material are instead kept in static fields for
 * callers to read, and those fields stay null until Register has run. Register fills StarGate,
 * RouteLine and Character first, then registers the splatter, the two backgrounds and the two
 * tutorial texts. Runner assembles the runner: it wires the children under its pivot into
 * CharacterParts, and passes the hidden helmet and jetpack, three effects, the death image and the
 * trail droplet into CharacterMover.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example {
    /// <summary>
    /// The prefabs a level uses: the runner, its effects, the splats, the start and finish gate effect,
    /// the background (under Resources) and the boost walkthrough's texts (under Resources).
    /// </summary>
    public static class LevelPrefabs {
        public static GameObject Character;
        public static GameObject StarGate;
        public static Material RouteLine;

        /// <summary>
        /// These paths are the keys under which BackgroundPrefab registers each background, while
        /// the GameObject itself takes only the last path segment, for example HalloweenBackground.
        /// </summary>
        public const string Background = "backgrounds/HalloweenBackground";
        public const string HardcoreBackground = "backgrounds/HardcoreBackground";

        public static void Register() {
            StarGate = Effect("StarGate");
            RouteLine = new Material(Shader.Find("Route")) { name = "Route Line" };
            Character = Runner();

            var splatter = Build.Go("splatter");
            // The SplatterObject's SpriteRenderer is taken from the same GameObject inside its
            // initializer, so the reference and the renderer belong to one object.
            splatter.With<SplatterObject>(s => s.spriteRenderer = splatter.With<SpriteRenderer>());
            Engine.RegisterAsset("splatter", splatter);

            BackgroundPrefab(Background);
            BackgroundPrefab(HardcoreBackground);

            // Both tutorial text prefabs share one shape, an Animator with a child named Text, and
            // differ only in the key they are registered under.
            foreach (var name in new[] { "simpleTutorialTextSmall", "simpleTutorialTextLarge" }) {
                var text = Build.Go(name);
                text.With<Animator>();
                Build.Text("Text", text.transform);
                Engine.RegisterAsset(name, text);
            }
        }

        /// <summary>A background under Resources: its image effect for the camera and a scrolling sky.</summary>
        static void BackgroundPrefab(string path) {
            var background = Build.Go(System.IO.Path.GetFileName(path));
            // Each background gets its own Transition material instance, so changing one
            // background's effect material leaves the other's untouched.
            background.With<ApplyImgEffectToCam>(a => a.mat = new Material(Shader.Find("Transition")) { name = "Background Effect" });
            // The sky is a child of the background, so it is registered together with it as one
            // asset; it uses its own unlit texture material and carries an OffsetScroller.
            var sky = Build.Go("Sky", background.transform);
            sky.With<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { name = "Sky" };
            sky.With<OffsetScroller>();
            Engine.RegisterAsset(path, background);
        }

        /// <summary>
        /// Every effect is a GameObject with a ParticleSystem. With withChild true it also gets a
        /// child named after it plus " Drops" with a second ParticleSystem, which here only
        /// DieEffect asks for.
        /// </summary>
        static GameObject Effect(string name, bool withChild = false) {
            var go = Build.Go(name);
            go.With<ParticleSystem>();
            if (withChild) Build.Go(name + " Drops", go.transform).With<ParticleSystem>();
            return go;
        }

        /// <summary>The runner: its body, colliders and physics, its parts under the pivot, helmet and jetpack.</summary>
        static GameObject Runner() {
            var root = Build.Go("Character");
            root.tag = "Player";
            // The root's SpriteRenderer is the body, and CharacterParts and
            // CharacterAnimationController below are both given this same renderer.
            var body = root.With<SpriteRenderer>();
            root.With<Rigidbody2D>(r => { r.gravityScale = 5f; r.freezeRotation = true; });
            // The circle is kept in a variable so CharacterMover can receive it as its physical
            // collider.
            var circle = root.With<CircleCollider2D>(c => c.radius = 0.5f);
            root.With<AudioSource>(a => a.playOnAwake = false);

            var pivot = Build.Go("Pivot", root.transform);
            // This local helper makes every part a child of the pivot with its own SpriteRenderer,
            // so any transform applied to the pivot carries all the parts with it.
            SpriteRenderer Part(string name) { return Build.Go(name, pivot.transform).With<SpriteRenderer>(); }
            var parts = root.With<CharacterParts>(p => {
                p.body = body;
                p.head = Part("Head");
                p.eyes = Part("Eyes");
                p.mouth = Part("Mouth");
                p.accessories = Part("Accessory");
                p.glasses = Part("Glasses");
                p.headwear = Part("Headwear");
                p.pivotChangerObj = pivot;
            });
            root.With<CharacterAnimationController>(a => a.body = body);

            // The helmet, the jetpack with its Flame and Smoke children, and the jetpack particles
            // all sit under the pivot and start inactive; CharacterMover receives them as
            // references below.
            var helmet = Build.Go("Helmet", pivot.transform);
            helmet.With<SpriteRenderer>();
            helmet.With<Rigidbody2D>(r => r.isKinematic = true);
            helmet.SetActive(false);
            var jetPack = Build.Go("JetPack", pivot.transform);
            jetPack.With<SpriteRenderer>();
            jetPack.With<Rigidbody2D>(r => r.isKinematic = true);
            Build.Go("Flame", jetPack.transform).With<ParticleSystem>();
            Build.Go("Smoke", jetPack.transform).With<ParticleSystem>();
            jetPack.SetActive(false);
            var jetPackParticles = Build.Go("JetPackParticles", pivot.transform);
            jetPackParticles.With<ParticleSystem>();
            jetPackParticles.SetActive(false);

            // The death image and the trail droplet are made without a parent here and are tied to
            // the runner only through CharacterMover's fields.
            var deathImage = Build.Ui("DeathImage", null);
            deathImage.With<Image>();
            var droplet = Build.Go("SplashDroplet");
            droplet.With<SplashDroplet>(d => d.spriteRenderer = droplet.With<SpriteRenderer>());

            root.With<CharacterMover>(m => {
                m.speed = 5f;
                m.minJump = 12f;
                m.jumpAccSpeed = 10f;
                m.maxJumpHeight = 3f;
                m.minDistance = 0.4f;
                m.closeUpDistance = 0.6f;
                m.physicalCollider = circle;
                m.helmet = helmet;
                m.jetPackObject = jetPack;
                m.jetPackParticleObject = jetPackParticles;
                // DieEffect is the only effect built with the Drops child; like the death image,
                // these effects are not parented to the runner by this code.
                m.dieEffect = Effect("DieEffect", true);
                m.doubleJumpEffect = Effect("DoubleJumpEffect");
                m.tripleJumpEffect = Effect("TripleJumpEffect");
                m.deathImage = deathImage;
                m.splatterTrailObject = droplet;
                m.splatterTrailLMask = 1;
                m.groupAlignCurve = Build.Linear();
            });
            return root;
        }
    }
}
