// Stand-in for the Unity engine's rendering types (namespace UnityEngine): renderers, materials, shaders, textures, cameras and particle systems hold the state the game sets and reads; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public class Renderer : Component {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        Material shared;
        static readonly List<Renderer> renderers = new List<Renderer>();
        public Renderer() { renderers.Add(this); }
        public bool isVisible { get; private set; }

        /// <summary>After each frame: a renderer whose object comes within (or leaves) the main camera's view
        /// sends OnBecameVisible (OnBecameInvisible) to its object's scripts.</summary>
        internal static void UpdateVisibility() {
            renderers.RemoveAll(r => r.destroyed);
            var cam = Camera.main;
            foreach (var r in renderers.ToArray()) {
                if (r.gameObject.isAsset) continue;
                bool visible = cam != null && r.enabled && r.gameObject.activeInHierarchy && InView(cam, r.transform);
                if (visible == r.isVisible) continue;
                r.isVisible = visible;
                foreach (var mb in r.gameObject.GetComponents<MonoBehaviour>())
                    if (mb.awoken) Messages.Call(mb, visible ? "OnBecameVisible" : "OnBecameInvisible", null, false);
            }
        }

        /// <summary>
        /// Unlike Unity, which tests a renderer's bounds against each camera's view, this stub
        /// counts only the main camera and treats the object as an upright box of its lossy scale
        /// around its position, with the camera taken as orthographic and unrotated.
        /// </summary>
        static bool InView(Camera cam, Transform t) {
            var c = cam.transform.position; var p = t.position; var s = t.lossyScale;
            float halfH = cam.orthographicSize, halfW = halfH * cam.aspect;
            return Mathf.Abs(p.x - c.x) <= halfW + Mathf.Abs(s.x) / 2 && Mathf.Abs(p.y - c.y) <= halfH + Mathf.Abs(s.y) / 2;
        }

        public Material sharedMaterial { get { return shared; } set { shared = value; } }
        // The first read makes this renderer its own copy of the shared material.
        public Material material {
            get {
                if (shared != null && shared.owner != this) shared = new Material(shared) { name = shared.name + " (Instance)", owner = this };
                return shared;
            }
            set { shared = value; }
        }
    }

    public class SpriteRenderer : Renderer {
        static Material spritesDefault;
        public SpriteRenderer() {
            if (spritesDefault == null) spritesDefault = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
            sharedMaterial = spritesDefault;
        }
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class LineRenderer : Renderer {
        Vector3[] points = new Vector3[0];
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public int positionCount { get { return points.Length; } set { Array.Resize(ref points, Math.Max(0, value)); } }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public void SetPositions(Vector3[] positions) {
            for (int i = 0; i < Math.Min(positions.Length, points.Length); i++) points[i] = positions[i];
        }
        public Vector3 GetPosition(int index) { return points[index]; }
    }

    public class Shader : Object {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();
        Shader() { }
        /// <summary>
        /// Unity gives null for a shader it can't find; this stub never does, making and caching a
        /// new empty shader for any name.
        /// </summary>
        public static Shader Find(string name) {
            if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { name = name };
            return s;
        }
        public static void SetGlobalFloat(string name, float value) { globalFloats[name] = value; }
        public static float GetGlobalFloat(string name) { return globalFloats.TryGetValue(name, out var v) ? v : 0f; }
    }

    public class Material : Object {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal Renderer owner;

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) {
            name = source.name;
            shader = source.shader;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            mainTextureOffset = source.mainTextureOffset;
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get; set; }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out var v) ? v : Color.white; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out var v) ? v : null; }
        /// <summary>
        /// Unity answers from the shader's declared properties; this stub answers only for names
        /// already set on this material.
        /// </summary>
        public bool HasProperty(string name) { return floats.ContainsKey(name) || colors.ContainsKey(name) || textures.ContainsKey(name); }
    }

    public sealed class Sprite : Object {
        Sprite() { }
    }

    public sealed class Font : Object {
        public Font() { }
    }

    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object {
        internal Color[] pixels = new Color[0];
        public int width { get; internal set; }
        public int height { get; internal set; }
        internal void Allocate(int w, int h) { width = w; height = h; pixels = new Color[Math.Max(0, w * h)]; }
    }

    public sealed class Texture2D : Texture {
        Texture2D() { }
        public Texture2D(int width, int height) { Allocate(width, height); }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Allocate(width, height); }

        // Coordinates outside the texture wrap around (repeat).
        int Index(int x, int y) {
            int px = ((x % width) + width) % width, py = ((y % height) + height) % height;
            return py * width + px;
        }
        public void SetPixel(int x, int y, Color color) { if (pixels.Length > 0) pixels[Index(x, y)] = color; }
        public Color GetPixel(int x, int y) { return pixels.Length > 0 ? pixels[Index(x, y)] : default(Color); }
        /// <summary>
        /// Unity uploads the changed pixels to the GPU here; this stub keeps no GPU copy, so the
        /// call does nothing.
        /// </summary>
        public void Apply() { }

        // Copies from RenderTexture.active; without one the pixels are left as they are.
        public void ReadPixels(Rect source, int destX, int destY) {
            var src = RenderTexture.active;
            // Unity reads from the screen when no render texture is active.
            if (src == null) return;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++) {
                    int fx = sx + i, fy = sy + j, tx = destX + i, ty = destY + j;
                    if (fx < 0 || fy < 0 || fx >= src.width || fy >= src.height) continue;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height) continue;
                    pixels[ty * width + tx] = src.pixels[fy * src.width + fx];
                }
        }
    }

    public sealed class RenderTexture : Texture {
        public static RenderTexture active { get; set; }
        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { Allocate(width, height); this.depth = depth; }
        public int depth { get; set; }
        /// <summary>
        /// Unity hands out pooled textures; this stub makes a new one on every call, and
        /// ReleaseTemporary returns nothing to a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics {
        /// <summary>
        /// Both overloads leave dest's pixels unchanged, where Unity copies source into dest,
        /// through the material's shader when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class GUI {
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public static class Gizmos {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public sealed class Camera : Behaviour {
        public static Camera main {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        // Only the orthographic projection is worked out by this stand-in.
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return Screen.width / (float)Screen.height; } }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public float depth { get; set; }
        /// <summary>
        /// Unity draws the view into targetTexture or the screen; here nothing is drawn and no
        /// texture changes.
        /// </summary>
        public void Render() { }

        public Vector3 WorldToViewportPoint(Vector3 position) {
            float halfH = orthographicSize, halfW = halfH * aspect;
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2f * halfW) + 0.5f, local.y / (2f * halfH) + 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position) {
            float halfH = orthographicSize, halfW = halfH * aspect;
            var local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 position) {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }
    }

    public sealed class ParticleSystem : Component {
        bool playing, paused;
        public bool isPlaying { get { return playing; } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !playing && !paused; } }
        public Color startColor { get; set; } = Color.white;

        IEnumerable<ParticleSystem> Systems(bool withChildren) {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) { p.playing = true; p.paused = false; } }
        public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) { p.playing = false; p.paused = false; } }
        public void Pause(bool withChildren = true) { foreach (var p in Systems(withChildren)) if (p.playing) { p.playing = false; p.paused = true; } }
        public void Clear() { }
    }
}
