// Stand-in for the Unity engine (UnityEngine): the frame loop that Unity runs for a game. `Engine` is
// this stand-in's own host API (not Unity's): the host registers scenes and assets, feeds input and
// steps frames; the rest of the file is the engine's time, input, application, logging and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {

    public static class Engine {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static int creatingAssets;
        static int loading;
        internal static string pendingScene;
        internal static AsyncOperation pendingAsync;
        public static bool QuitRequested { get; internal set; }
        /// <summary>What Application.internetReachability reports; the host may set it.</summary>
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Registers a scene under its name; its build index is the order of registration.</summary>
        public static void AddScene(string name, Action build) { scenes.Add((name, build)); }
        /// <summary>Registers an asset for Resources.Load.</summary>
        public static void RegisterAsset(string path, Object asset) { assets[path] = asset; }
        /// <summary>A new asset (sprite, clip, mixer…) of the kind the editor makes, named.</summary>
        public static T Asset<T>(string name) where T : Object {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }
        /// <summary>Objects created inside the scope are assets (prefabs): no lifecycle, not in any scene.</summary>
        public static IDisposable CreatingAssets() { creatingAssets++; return new Scope(() => creatingAssets--); }
        sealed class Scope : IDisposable { readonly Action end; public Scope(Action e) { end = e; } public void Dispose() { end(); } }

        /// <summary>Forgets every object, scene, asset and the clock, for a fresh start.</summary>
        public static void Reset() {
            foreach (var go in objects.Where(o => o.transform.parentRef == null).ToList()) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); deferred.Clear(); destroyQueue.Clear(); coroutines.Clear();
            scenes.Clear(); assets.Clear(); pendingScene = null; pendingAsync = null; QuitRequested = false;
            Time.ResetClock(); Input.ResetInput();
            SceneManager.ResetScenes();
        }

        /// <summary>Runs frames of the given length until the given time has passed.</summary>
        public static void Run(float seconds, float frame = 1f / 30f) {
            for (float t = 0; t < seconds - 1e-4f; t += frame) Step(frame);
        }

        /// <summary>Runs one frame: scene load, Start, FixedUpdate and physics, Update, coroutines, LateUpdate, destroys.</summary>
        public static void Step(float dt) {
            Time.Advance(dt);
            Input.BeginFrame();
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadNow(s); }
            foreach (var mb in behaviours.ToList())
                if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Messages.Call(mb, "Start", null, false); }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f && Time.timeScale > 0) {
                Time.FixedStep();
                CallAll("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                RunCoroutines(Coroutine.Phase.Fixed);
            }
            CallAll("Update");
            RunCoroutines(Coroutine.Phase.Frame);
            if (pendingAsync != null) pendingAsync.Tick();
            CallAll("LateUpdate");
            Renderer.UpdateVisibility();
            RunCoroutines(Coroutine.Phase.EndOfFrame);
            foreach (var d in destroyQueue.ToList())
                if (d.at <= Time.time) { destroyQueue.Remove(d); if (!d.obj.destroyed) DestroyNow(d.obj); }
            Input.EndFrame();
        }

        static void CallAll(string message) {
            foreach (var mb in behaviours.ToList())
                if (mb.started && mb.isActiveAndEnabled) Messages.Call(mb, message, null, false);
        }

        static void RunCoroutines(Coroutine.Phase phase) {
            foreach (var co in coroutines.ToList())
                if (!co.done && co.Ready(phase)) co.Resume();
        }

        internal static void LoadNow(string name) {
            int index = scenes.FindIndex(s => s.name == name);
            if (index < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            foreach (var go in objects.Where(o => o.transform.parentRef == null && !o.dontDestroy).ToList()) DestroyNow(go);
            SceneManager.SetActive(new Scene(name, index));
            loading++;
            try { scenes[index].build(); } finally { loading--; }
            var list = deferred.ToList();
            deferred.Clear();
            foreach (var mb in list) if (!mb.destroyed && mb.gameObject.activeInHierarchy) Activate(mb);
            Time.LevelLoaded();
            SceneManager.RaiseLoaded();
        }

        internal static void Register(GameObject go) { objects.Add(go); go.registered = true; }
        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(o => !o.destroyed).ToList(); }

        internal static IEnumerable<Object> FindObjects(Type type) {
            foreach (var go in LiveObjects()) {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToList()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        internal static void ComponentAdded(Component c) {
            if (!(c is MonoBehaviour mb) || c.gameObject.isAsset) return;
            if (loading > 0) { deferred.Add(mb); return; }
            if (c.gameObject.activeInHierarchy) Activate(mb);
        }

        static void Activate(MonoBehaviour mb) {
            if (!mb.awoken) {
                mb.awoken = true;
                behaviours.Add(mb);
                Messages.Call(mb, "Awake", null, false);
            }
            if (mb.enabledRef && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy) {
                mb.onEnableCalled = true;
                Messages.Call(mb, "OnEnable", null, false);
            }
        }

        static void Deactivate(MonoBehaviour mb) {
            if (mb.onEnableCalled) {
                mb.onEnableCalled = false;
                Messages.Call(mb, "OnDisable", null, false);
            }
        }

        /// <summary>Called after Instantiate: the copies wake up unless a scene is being built.</summary>
        internal static void Awaken(GameObject root) {
            foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true)) {
                if (loading > 0) deferred.Add(mb);
                else if (!mb.destroyed && mb.gameObject.activeInHierarchy) Activate(mb);
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active) {
            if (go.isAsset || loading > 0) return;
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true).ToList()) {
                if (mb.gameObject.activeInHierarchy != active) continue;
                if (active) Activate(mb);
                else {
                    Deactivate(mb);
                    foreach (var co in mb.coroutines.ToList()) co.Stop();
                }
            }
        }

        internal static void EnabledChanged(Behaviour b) {
            if (!(b is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy || loading > 0) return;
            if (mb.enabledRef) Activate(mb); else Deactivate(mb);
        }

        internal static void ScheduleDestroy(Object obj, float t) { destroyQueue.Add((obj, Time.time + t)); }

        internal static void DestroyNow(Object obj) {
            if (obj is GameObject go) {
                var all = go.GetComponentsInChildren<Component>(true);
                var gos = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
                foreach (var c in all) if (c is MonoBehaviour mb) Deactivate(mb);
                foreach (var c in all) if (c is MonoBehaviour mb) Forget(mb);
                foreach (var c in all) c.destroyed = true;
                foreach (var g in gos) { g.destroyed = true; objects.Remove(g); }
                if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
            } else if (obj is Component c && !(c is Transform)) {
                if (c is MonoBehaviour mb) { Deactivate(mb); Forget(mb); }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            } else if (!(obj is Transform)) {
                obj.destroyed = true;
            }
        }

        static void Forget(MonoBehaviour mb) {
            foreach (var co in mb.coroutines.ToList()) co.Stop();
            if (mb.awoken) Messages.Call(mb, "OnDestroy", null, false);
            behaviours.Remove(mb);
            deferred.Remove(mb);
        }

        /// <summary>Sends OnApplicationPause/OnApplicationFocus to every live behaviour, as the device does when the app leaves or returns.</summary>
        public static void SetApplicationPaused(bool paused) {
            foreach (var mb in behaviours.ToList()) if (mb.isActiveAndEnabled) Messages.Call(mb, "OnApplicationPause", paused, true);
            foreach (var mb in behaviours.ToList()) if (mb.isActiveAndEnabled) Messages.Call(mb, "OnApplicationFocus", !paused, true);
        }

        /// <summary>The persistent data folder that Application.persistentDataPath reports.</summary>
        public static string PersistentDataPath { get { return Application.persistentDataFolder; } set { Application.persistentDataFolder = value; } }

        /// <summary>Touch input for the coming frames: down starts a held touch, up ends it.</summary>
        public static void TouchDown(Vector2 position) { Input.Press(position); }
        public static void TouchUp() { Input.Release(); }
        public static void KeyDown(KeyCode key) { Input.keysRequested.Add(key); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal enum Phase { Frame, Fixed, EndOfFrame }
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly string methodName;
        internal readonly IEnumerator Root;
        internal bool done;
        object waitFor;
        float resumeAt;
        int yieldedFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            this.owner = owner; this.methodName = methodName; Root = routine;
            stack.Push(routine);
        }

        internal bool Ready(Phase phase) {
            switch (waitFor) {
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Frame && Time.time >= resumeAt - 1e-5f && Time.frameCount > yieldedFrame;
                case WaitForSecondsRealtime _: return phase == Phase.Frame && Time.realtimeSinceStartup >= resumeAt - 1e-5f && Time.frameCount > yieldedFrame;
                case Coroutine c: return phase == Phase.Frame && c.done;
                case AsyncOperation a: return phase == Phase.Frame && a.isDone;
                default: return phase == Phase.Frame && Time.frameCount > yieldedFrame;
            }
        }

        internal void Resume() {
            while (!done) {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); } catch (Exception ex) { Debug.LogException(ex); Stop(); return; }
                if (done) return;
                if (!moved) {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitFor = y;
                yieldedFrame = Time.frameCount;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime r) resumeAt = Time.realtimeSinceStartup + r.seconds;
                return;
            }
        }

        internal void Stop() {
            done = true;
            owner.coroutines.Remove(this);
            Engine.coroutines.Remove(this);
        }
    }

    public class AsyncOperation : YieldInstruction {
        internal string scene;
        int age;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        internal void Tick() {
            if (++age >= 2 && progress < 0.9f) progress = 0.9f;
            if (progress >= 0.9f && allowSceneActivation && scene != null) {
                Engine.pendingAsync = null;
                Engine.pendingScene = scene;
                progress = 1f;
                isDone = true;
            }
        }
    }

    public static class Time {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// This stub gives the plain deltaTime; Unity gives a smoothed value over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        static float levelLoadTime;
        static bool inFixed;

        internal static void Advance(float dt) {
            inFixed = false;
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // This clock grows by the stepped frame length, not by wall-clock time as in Unity, so
            // WaitForSecondsRealtime counts stepped time.
            realtimeSinceStartup += dt;
            deltaTime = Mathf.Min(dt, maximumDeltaTime) * timeScale;
            time += deltaTime;
            timeSinceLevelLoad = time - levelLoadTime;
        }
        internal static void FixedStep() { fixedTime += fixedDeltaTime; inFixed = true; }
        internal static float PhysicsDelta { get { return inFixed ? fixedDeltaTime : deltaTime; } }
        internal static void LevelLoaded() { levelLoadTime = time; timeSinceLevelLoad = 0; }
        internal static void ResetClock() {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = fixedTime = levelLoadTime = 0;
            timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, LeftArrow = 276, RightArrow = 275, UpArrow = 273, DownArrow = 274, Mouse0 = 323 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input {
        internal static readonly HashSet<KeyCode> keysRequested = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool pressRequested, releaseRequested, held, downThisFrame, upThisFrame;
        static Vector2 pressPosition;
        static Touch[] current = new Touch[0];

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return current.Length; } }
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static Touch GetTouch(int index) { return current[index]; }
        public static Vector3 mousePosition { get { return pressPosition; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && downThisFrame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && upThisFrame; }
        public static bool GetMouseButton(int button) { return button == 0 && (held || downThisFrame); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// A key counts as down only in the frame after KeyDown, so GetKey equals GetKeyDown here;
        /// Unity's GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// This is always false in this stub; Unity returns true in the frame in which the key is
        /// released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool anyKeyDown { get { return keysDown.Count > 0 || downThisFrame; } }

        internal static void Press(Vector2 position) { pressPosition = position; pressRequested = true; }
        internal static void Release() { releaseRequested = true; }

        internal static void BeginFrame() {
            keysDown.Clear();
            keysDown.UnionWith(keysRequested);
            keysRequested.Clear();
            downThisFrame = upThisFrame = false;
            if (pressRequested) {
                pressRequested = false; downThisFrame = true; held = true;
                current = new[] { new Touch { position = pressPosition, phase = TouchPhase.Began, tapCount = 1 } };
            } else if (releaseRequested && held) {
                releaseRequested = false; upThisFrame = true; held = false;
                current = new[] { new Touch { position = pressPosition, phase = TouchPhase.Ended, tapCount = 1 } };
            } else if (held) {
                current = new[] { new Touch { position = pressPosition, phase = TouchPhase.Stationary, tapCount = 1 } };
            } else {
                releaseRequested = false;
                current = new Touch[0];
            }
        }
        internal static void EndFrame() { keysDown.Clear(); }
        internal static void ResetInput() {
            keysRequested.Clear(); keysDown.Clear();
            pressRequested = releaseRequested = held = downThisFrame = upThisFrame = false;
            current = new Touch[0];
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { English = 10, German = 15, Hungarian = 18, Unknown = 43 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application {
        internal static string persistentDataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data");
        public static string persistentDataPath { get { System.IO.Directory.CreateDirectory(persistentDataFolder); return persistentDataFolder; } }
        /// <summary>The device the game ships for.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// This is always false here even though platform reports Android; Unity gives true on
        /// Android.
        /// </summary>
        public static bool isMobilePlatform { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// This is a fixed string in this stub; Unity returns the version set in the project's
        /// player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return Engine.InternetReachability; } }
        /// <summary>
        /// This only sets a flag that the host can read; Unity closes the running player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
        /// <summary>
        /// This only logs the URL; Unity opens it in the device's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class Screen {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get { return 160f; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class QualitySettings {
        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
        static int level;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public class Logger {
        public bool logEnabled { get; set; } = true;
        public void Log(object message) { if (logEnabled) Write("Log", message); }
        public void LogError(string tag, object message) { if (logEnabled) Write("Error", tag + ": " + message); }
        internal static void Write(string kind, object message) {
            if (Debug.Output != null) Debug.Output(kind + ": " + message);
        }
    }

    public static class Debug {
        /// <summary>Where log lines go (stand-in only); standard error by default, null to drop them.</summary>
        public static Action<string> Output = line => Console.Error.WriteLine(line);
        public static readonly Logger unityLogger = new Logger();
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { unityLogger.Log(message); }
        public static void LogWarning(object message) { if (unityLogger.logEnabled) Logger.Write("Warning", message); }
        public static void LogError(object message) { if (unityLogger.logEnabled) Logger.Write("Error", message); }
        /// <summary>
        /// This writes even when unityLogger.logEnabled is false; Unity routes exceptions through
        /// the logger, which drops them in that case.
        /// </summary>
        public static void LogException(Exception exception) { Logger.Write("Exception", exception); }
        /// <summary>
        /// These bodies are empty; Unity draws these lines in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Resources {
        public static Object Load(string path) { return Engine.assets.TryGetValue(path, out var a) ? a : null; }
        public static Object Load(string path, Type type) {
            var a = Load(path);
            if (a is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            if (a != null && type.IsInstanceOfType(a)) return a;
            // Unity returns null for a path with no asset, but this stub hands back a fresh object
            // of the requested type for any Object type other than GameObject, Component and
            // ScriptableObject.
            if (a == null && typeof(Object).IsAssignableFrom(type) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)
                && !typeof(ScriptableObject).IsAssignableFrom(type)) {
                // Missing art or sound: a blank placeholder, named by its path.
                var blank = (Object)Activator.CreateInstance(type, true);
                blank.name = System.IO.Path.GetFileName(path);
                return blank;
            }
            return null;
        }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static T[] LoadAll<T>(string path) where T : Object {
            return Engine.assets.Where(p => p.Key.StartsWith(path)).Select(p => Load(p.Key, typeof(T)) as T).Where(a => a != null).ToArray();
        }
        /// <summary>
        /// This is done at once; Unity's operation finishes over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { progress = 1f, isDone = true }; }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// This stub only constructs the object; Unity also calls the new ScriptableObject's Awake
        /// and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }
}

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single, Additive }

    public struct Scene {
        static int loads;
        readonly string sceneName;
        readonly int index, handleRef;
        internal Scene(string name, int index) { sceneName = name; this.index = index; handleRef = ++loads; }
        public int handle { get { return handleRef; } }
        public string name { get { return sceneName; } }
        public int buildIndex { get { return index; } }
        public bool isLoaded { get { return sceneName != null; } }
        public bool IsValid() { return sceneName != null; }
    }

    public static class SceneManager {
        static Scene active;
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCountInBuildSettings { get { return Engine.scenes.Count; } }
        public static Scene GetActiveScene() { return active; }
        internal static void SetActive(Scene s) { active = s; }
        internal static void RaiseLoaded() { sceneLoaded?.Invoke(active, LoadSceneMode.Single); }
        internal static void ResetScenes() { active = default(Scene); sceneLoaded = null; }

        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(Engine.scenes[sceneBuildIndex].name); }
        public static AsyncOperation LoadSceneAsync(string sceneName) {
            var op = new AsyncOperation { scene = sceneName };
            Engine.pendingAsync = op;
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(Engine.scenes[sceneBuildIndex].name); }
    }
}
