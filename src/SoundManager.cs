using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Game-wide player of one-shots and id-keyed loops. Created on first use and kept across scenes.
/// One-shot sources hang under this object, so a sound started just before a scene change plays out.
/// Loop sources belong to the scene that started them: nothing stops "MenuMusic" or "BackgroundMusic",
/// so a scene change is what ends them.
/// </summary>
public class SoundManager : MonoBehaviour
{
    static SoundManager instance;

    Dictionary<string, AudioSource> loopedSounds = new Dictionary<string, AudioSource>();

    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SoundManager>();
            }
            if (instance == null)
            {
                instance = new GameObject("SoundManager").AddComponent<SoundManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void CreateOneShot(CustomClip clip)
    {
        AudioSource source = CreateSource("OneShot", transform);
        ApplyClip(source, clip);
        PlayOnce(source);
    }

    public void CreateOneShot(AudioClip clip, float volume, float pitch, AudioMixerGroup group)
    {
        AudioSource source = CreateSource("OneShot", transform);
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.outputAudioMixerGroup = group;
        PlayOnce(source);
    }

    /// <summary>
    /// While a loop with this id plays, a second call leaves it as it is.
    /// </summary>
    public void LoopUntilStopped(CustomClip clip, string id)
    {
        if (GetLoop(id) != null)
        {
            return;
        }
        AudioSource source = CreateSource(id, null);
        source.loop = true;
        ApplyClip(source, clip);
        source.Play();
        loopedSounds[id] = source;
    }

    public void StopLoopedSound(string id)
    {
        AudioSource source = GetLoop(id);
        loopedSounds.Remove(id);
        if (source != null)
        {
            source.Stop();
            Destroy(source.gameObject);
        }
    }

    /// <summary>
    /// Turns the loop with this id down over the first half of the time, swaps in the new clip and
    /// turns it up over the second half. Without such a loop the new clip fades in from silence.
    /// </summary>
    public void FadeLoopTo(CustomClip clip, string id, float seconds)
    {
        AudioSource source = GetLoop(id);
        if (source == null)
        {
            source = CreateSource(id, null);
            source.loop = true;
            source.volume = 0f;
            loopedSounds[id] = source;
        }
        StartCoroutine(FadeLoop(source, clip, seconds));
    }

    IEnumerator FadeLoop(AudioSource source, CustomClip clip, float seconds)
    {
        float half = seconds / 2f;
        float startVolume = source.volume;
        for (float t = 0f; t < half; t += Time.unscaledDeltaTime)
        {
            if (source == null) yield break;
            source.volume = Mathf.Lerp(startVolume, 0f, t / half);
            yield return null;
        }
        if (source == null) yield break;
        ApplyClip(source, clip);
        float targetVolume = source.volume;
        source.volume = 0f;
        source.Play();
        for (float t = 0f; t < half; t += Time.unscaledDeltaTime)
        {
            if (source == null) yield break;
            source.volume = Mathf.Lerp(0f, targetVolume, t / half);
            yield return null;
        }
        if (source == null) yield break;
        source.volume = targetVolume;
    }

    AudioSource GetLoop(string id)
    {
        AudioSource source;
        loopedSounds.TryGetValue(id, out source);
        return source;
    }

    AudioSource CreateSource(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        AudioSource source = go.AddComponent<AudioSource>();
        source.playOnAwake = false;
        return source;
    }

    void ApplyClip(AudioSource source, CustomClip clip)
    {
        source.clip = clip.audioClip;
        source.volume = clip.randomizeVolume ? Random.Range(clip.randomizeVolumeBetween.x, clip.randomizeVolumeBetween.y) : clip.volume;
        source.pitch = clip.randomizePitch ? Random.Range(clip.randomizePitchBetween.x, clip.randomizePitchBetween.y) : clip.pitch;
        source.outputAudioMixerGroup = AudioConfigDatabase.Instance.GetAudioMixerGroup(clip.audioMixerGroupType);
    }

    void PlayOnce(AudioSource source)
    {
        source.Play();
        Destroy(source.gameObject, source.clip != null ? source.clip.length : 0f);
    }
}
