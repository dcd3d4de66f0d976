using System.Collections.Generic;
using ALLETOR.GuiManager;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example {
    /// <summary>
    /// A level scene, named by its level id: the databases, the level's controllers, the cameras, a
    /// floor to run on from the start gate to the FinalPoint (every level but the first has a gap to
    /// jump), the background and the in-game canvas.
    /// </summary>
    public static class LevelScene {
        public const float SpawnX = 0f;
        public const float GapFrom = 14f, GapTo = 16f;
        /// <summary>Far enough that the first level's three jump hints (TutorialController) come before the camera stops for the finish.</summary>
        public const float FinalX = 40f;

        public static void Build() {
            string id = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            Controllers(new Vector3(SpawnX, 0.5f, 0f));

            Cameras();
            LevelTraps.Build(id);
            Ground(id);
            LevelPickups.Build(id);
            LevelModes.Build(id);
            Example.Build.Go("Background").With<BackGroundManager>();
        }

        /// <summary>The databases, the in-game canvas and "gameController" with the level's controllers; the crowd starts at spawnPosition.</summary>
        internal static void Controllers(Vector3 spawnPosition) {
            var root = Example.Build.Go("Root").With<GameObjectRoot>();
            Example.Build.Go("LoadDatabases").With<LoadDatabases>(l => {
                l.prefabsRootTransform = root.transform;
                l.loadPrefabs = new List<GameObject> { Prefabs.Databases };
            });
            Example.Build.Go("EventSystem").With<EventSystem>();
            Example.Build.Go("ButtonAudioClipsManager").With<ButtonAudioClipsManager>();
            // Before the level's controllers, so that leaving the level switches the canvas off while they are still there.
            IngameCanvas.Build();

            var controller = Example.Build.Go("gameController");
            controller.With<GameStateController>(g => g.lineRouteMaterial = LevelPrefabs.RouteLine);
            controller.With<InputManager>();
            controller.With<MapContainer>();
            controller.With<SplatterHandler>();
            controller.With<SetBackgroundMusic>();
            var spawn = Example.Build.Go("SpawnPosition");
            spawn.transform.position = spawnPosition;
            controller.With<CharacterHandler>(c => {
                c.character = LevelPrefabs.Character;
                c.spawnPosition = spawn;
                c.starGateEffect = LevelPrefabs.StarGate;
                c.numberOfCharacters = 3;
                c.amountOfCharacterToPool = 10;
            });
        }

        /// <summary>The main camera that follows the runners, its walkthrough and background cameras, and the GUI camera.</summary>
        public static void Cameras() {
            var cam = Example.Build.Camera("Main Camera", true);
            cam.transform.position = new Vector3(SpawnX + 8f, 4f, -100f);
            cam.gameObject.With<CameraFollowTarget>(f => { f.vertDamp = 2f; f.horDamp = 5f; f.jumpBeforeGate = 3f; f.stoppingDistance = 12f; });
            cam.gameObject.With<CameraEffects>();

            var tutorial = Example.Build.Go("TutorialCamera", cam.transform);
            tutorial.With<TutorialCamera>();
            var quad = Example.Build.Go("Screen Quad", tutorial.transform);
            quad.With<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Tutorial/Darken")) { name = "Screen Quad" };
            quad.SetActive(false);

            var bgCam = Example.Build.Camera("Background Camera", false);
            bgCam.transform.SetParent(cam.transform, false);
            var columns = bgCam.gameObject.With<ColumnSpawner>(c => {
                c.bgCam = bgCam;
                c.column = Example.Build.Go("Column", bgCam.transform);
                c.column2 = Example.Build.Go("Column 2", bgCam.transform);
            });
            columns.column.With<SpriteRenderer>();
            columns.column2.With<SpriteRenderer>();

            Example.Build.Camera("GUI Camera", false).gameObject.With<GuiCamera>();
        }

        /// <summary>The floor tagged Ground, the start gate, the FinalPoint and the camera's waypoints.</summary>
        static void Ground(string id) {
            if (id == "simple_001") {
                Floor("Ground", -10f, 60f);
            } else {
                Floor("Ground", -10f, GapFrom);
                Floor("Ground 2", GapTo, 60f);
            }
            var gate = Example.Build.Go("Start Gate");
            gate.transform.position = new Vector3(SpawnX, 1.5f, 1f);
            gate.With<SpriteRenderer>();
            gate.With<GateClosingOnGameStart>(g => g.closingCurve = Example.Build.Linear());

            var final = Example.Build.Go("FinalPoint");
            final.tag = "FinalPoint";
            final.transform.position = new Vector3(FinalX + 2f, 5f, 0f);
            final.With<BoxCollider2D>(b => { b.size = new Vector2(4f, 10f); b.isTrigger = true; });
            final.With<FinalPoint>(f => f.stargateEffect = LevelPrefabs.StarGate);

            foreach (var x in new[] { -10f, 60f })
                Example.Build.Go("WayPoint").With<WayPoint>().transform.position = new Vector3(x, 4f, 0f);
        }

        static void Floor(string name, float from, float to) {
            var floor = Example.Build.Go(name);
            floor.tag = "Ground";
            floor.transform.position = new Vector3((from + to) / 2f, -1f, 0f);
            floor.With<SpriteRenderer>();
            floor.With<BoxCollider2D>(b => b.size = new Vector2(to - from, 2f));
            floor.With<EnvironmentObject>();
        }
    }
}
