// Stand-in for the Unity engine's audio (namespaces UnityEngine and UnityEngine.Audio): sources record what they are told to play; mixers hold their exposed parameters and snapshots. Nothing is heard.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine {

    public sealed class AudioClip : Object {
        AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour {
        public readonly List<AudioClip> played = new List<AudioClip>();
        bool playing, paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        // The engine would start a playOnAwake clip when the source wakes; this stand-in does not.
        public bool playOnAwake { get; set; } = true;
        public bool mute { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float spatialBlend { get; set; }
        public float time { get; set; }
        public bool isPlaying { get { return playing; } }

        /// <summary>
        /// Only adds the clip to played in this stub; nothing is heard, and isPlaying stays true
        /// past the clip's end, unlike Unity.
        /// </summary>
        public void Play() {
            if (clip == null) return;
            played.Add(clip);
            playing = true; paused = false; time = 0f;
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) played.Add(clip); }
        public void Stop() { playing = paused = false; time = 0f; }
        public void Pause() { if (playing) { playing = false; paused = true; } }
        public void UnPause() { if (paused) { paused = false; playing = true; } }
    }

    public sealed class AudioListener : Behaviour {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio {

    public enum AudioMixerUpdateMode { Normal, UnscaledTime }

    public sealed class AudioMixer : Object {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
        AudioMixer() { }

        public AudioMixerSnapshot currentSnapshot;
        public AudioMixerUpdateMode updateMode { get; set; }

        public AudioMixerSnapshot FindSnapshot(string name) {
            // Any name gives a snapshot here; Unity returns null for a snapshot the mixer lacks.
            if (!snapshots.TryGetValue(name, out var s)) snapshots[name] = s = new AudioMixerSnapshot(this, name);
            return s;
        }
        /// <summary>
        /// Always true here; Unity gives false for a parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return floats.Remove(name); }
    }

    public sealed class AudioMixerGroup : Object {
        AudioMixerGroup() { }
        public AudioMixer audioMixer { get; internal set; }
    }

    public sealed class AudioMixerSnapshot : Object {
        AudioMixerSnapshot() { }
        internal AudioMixerSnapshot(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
        public AudioMixer audioMixer { get; private set; }
        /// <summary>
        /// Switches at once here, ignoring timeToReach, over which Unity blends.
        /// </summary>
        public void TransitionTo(float timeToReach) { audioMixer.currentSnapshot = this; }
    }
}
