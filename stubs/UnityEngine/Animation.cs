// Stand-in for the Unity engine's animation (namespace UnityEngine): Animator records what it is told to play and its parameters; legacy Animation plays AnimationClip curves on the transform; AnimationCurve evaluates keyframes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class Animator : Behaviour {
        static readonly Dictionary<int, string> hashedNames = new Dictionary<int, string>();

        public string currentState;
        public List<string> triggers = new List<string>();
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        public Dictionary<string, int> ints = new Dictionary<string, int>();
        public float speed { get; set; } = 1f;

        public static int StringToHash(string name) {
            int h = unchecked((int)2166136261);
            foreach (char c in name) h = unchecked((h ^ c) * 16777619);
            hashedNames[h] = name;
            return h;
        }

        /// <summary>
        /// Only records the name in this stub: layer and normalizedTime are ignored and no state
        /// machine runs, whereas Unity plays the named state on the Animator's controller.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { currentState = stateName; }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) {
            // Only hashes made by StringToHash in this process map back to a name; any other hash
            // is stored as its decimal text.
            currentState = hashedNames.TryGetValue(stateNameHash, out var n) ? n : stateNameHash.ToString();
        }
        /// <summary>
        /// Switches at once in this stub, ignoring the transition duration that Unity blends over.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) {
            currentState = stateName;
        }

        /// <summary>
        /// Triggers pile up here until ResetTrigger, because no transition consumes them as it does
        /// in Unity.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.RemoveAll(t => t == name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        /// <summary>
        /// In this stub an unset name gives false, 0f or 0 with no warning, and any name can be
        /// set; Unity warns about parameters its controller lacks.
        /// </summary>
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out var v) ? v : 0; }
    }

    public struct Keyframe {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve {
        List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys {
            get { return keyList.ToArray(); }
            set { keyList = value.OrderBy(k => k.time).ToList(); }
        }
        public int length { get { return keyList.Count; } }
        internal float lastTime { get { return keyList.Count > 0 ? keyList[keyList.Count - 1].time : 0f; } }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        // A key at a time that already has one is not added (-1); otherwise the index it was put at.
        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        public int AddKey(Keyframe key) {
            if (keyList.Any(k => k.time == key.time)) return -1;
            int i = keyList.FindIndex(k => k.time > key.time);
            if (i < 0) i = keyList.Count;
            keyList.Insert(i, key);
            return i;
        }

        // Cubic Hermite between the two keys around t, using the first's out and the second's in tangent;
        // before the first key and after the last the curve holds their values.
        public float Evaluate(float time) {
            // Outside the keys the value is always held; this curve has no preWrapMode or
            // postWrapMode, which Unity's curve uses to loop or ping-pong there.
            int n = keyList.Count;
            if (n == 0) return 0f;
            if (time <= keyList[0].time) return keyList[0].value;
            if (time >= keyList[n - 1].time) return keyList[n - 1].value;
            int i = 0;
            while (keyList[i + 1].time < time) i++;
            Keyframe a = keyList[i], b = keyList[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                 + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }

        // Both tangents of the key become weight times the slope between its neighbours (for an end key,
        // the slope to its one neighbour): a weight of 0 flattens the key.
        public void SmoothTangents(int index, float weight) {
            if (index < 0 || index >= keyList.Count) return;
            var k = keyList[index];
            float slope = 0f;
            if (keyList.Count > 1) {
                var prev = keyList[Math.Max(0, index - 1)];
                var next = keyList[Math.Min(keyList.Count - 1, index + 1)];
                if (next.time != prev.time) slope = (next.value - prev.value) / (next.time - prev.time);
            }
            k.inTangent = k.outTangent = slope * weight;
            keyList[index] = k;
        }
    }

    public sealed class AnimationClip : Object {
        [Serializable]
        internal class Binding {
            public string path;
            public Type type;
            public string property;
            public AnimationCurve curve;
        }
        internal List<Binding> bindings = new List<Binding>();

        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length {
            get { return bindings.Select(b => b.curve.lastTime).DefaultIfEmpty(0f).Max(); }
        }

        // A null curve removes the binding.
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) {
            bindings.RemoveAll(b => b.path == relativePath && b.type == type && b.property == propertyName);
            if (curve != null) bindings.Add(new Binding { path = relativePath, type = type, property = propertyName, curve = curve });
        }

        internal void Sample(Transform root, float time) {
            foreach (var b in bindings) {
                // Only Transform curves on localPosition, localScale or localEulerAngles with an
                // x, y or z suffix are applied here; Unity's legacy animation also drives other
                // properties.
                if (b.type != typeof(Transform)) continue;
                var t = string.IsNullOrEmpty(b.path) ? root : root.Find(b.path);
                if (t == null) continue;
                int dot = b.property.LastIndexOf('.');
                if (dot < 0) continue;
                string prop = b.property.Substring(0, dot);
                int axis = "xyz".IndexOf(b.property.Substring(dot + 1));
                if (axis < 0 || b.property.Length - dot != 2) continue;
                float v = b.curve.Evaluate(time);
                switch (prop) {
                    case "localPosition": { var p = t.localPosition; p[axis] = v; t.localPosition = p; break; }
                    case "localScale": { var s = t.localScale; s[axis] = v; t.localScale = s; break; }
                    case "localEulerAngles": { var e = t.localEulerAngles; e[axis] = v; t.localEulerAngles = e; break; }
                }
            }
        }
    }

    // Legacy animation. A MonoBehaviour here (Unity's is a Behaviour) so that the engine calls its Update,
    // which advances the playing clip by Time.deltaTime and applies its curves to the transforms.
    public sealed class Animation : MonoBehaviour {
        [Serializable]
        internal class State {
            public string name;
            public AnimationClip clip;
            public WrapMode wrapMode;
            public bool playing;
            public float time;
        }
        internal List<State> states = new List<State>();
        WrapMode mode;

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode {
            get { return mode; }
            set { mode = value; foreach (var s in states) s.wrapMode = value; }
        }
        public bool isPlaying { get { return states.Any(s => s.playing); } }
        public bool IsPlaying(string name) { return states.Any(s => s.name == name && s.playing); }

        State Find(string name) { return states.FirstOrDefault(s => s.name == name); }

        public void AddClip(AnimationClip clip, string newName) {
            var s = Find(newName);
            if (s == null) states.Add(s = new State { name = newName });
            s.clip = clip;
            s.wrapMode = clip.wrapMode;
            s.playing = false;
            s.time = 0f;
        }

        public bool Play() {
            if (clip == null) return false;
            var s = states.FirstOrDefault(x => x.clip == clip);
            if (s == null) { AddClip(clip, clip.name); s = Find(clip.name); }
            return Play(s.name);
        }
        // Stops the other clips; a clip that is already playing goes on from where it is.
        public bool Play(string animation) {
            var s = Find(animation);
            if (s == null) return false;
            foreach (var o in states) if (o != s) { o.playing = false; o.time = 0f; }
            s.playing = true;
            return true;
        }

        public void Stop() { foreach (var s in states) { s.playing = false; s.time = 0f; } }
        public void Stop(string name) { var s = Find(name); if (s != null) { s.playing = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in states) s.time = 0f; }
        public void Rewind(string name) { var s = Find(name); if (s != null) s.time = 0f; }

        void Update() {
            foreach (var s in states.ToList()) {
                if (!s.playing) continue;
                s.time += Time.deltaTime;
                float length = s.clip.length;
                var wrap = s.wrapMode != WrapMode.Default ? s.wrapMode : mode;
                float t;
                if (wrap == WrapMode.Loop) t = length > 0 ? Mathf.Repeat(s.time, length) : 0f;
                else if (wrap == WrapMode.PingPong) t = length > 0 ? Mathf.PingPong(s.time, length) : 0f;
                else t = Mathf.Min(s.time, length);
                s.clip.Sample(transform, t);
                if ((wrap == WrapMode.Once || wrap == WrapMode.Default) && s.time >= length) {
                    s.playing = false;
                    s.time = 0f;
                }
            }
        }
    }
}
