using System;
using UnityEngine;

/// <summary>
/// A CustomClip whose clip is kept as a Resources path, so the audio is loaded only when
/// CloneToCustomClip asks for it. An empty path gives a CustomClip without an audioClip.
/// </summary>
[System.Serializable]
public class CustomClipMemoryFriendly
{
    public string audioClipPath;
    public AudioMixerGroupTypes audioMixerGroupType;
    [Range(0.0f, 1.0f)]
    public float volume = 0.5f;
    [Range(-3.0f, 3.0f)]
    public float pitch = 1;
    public bool randomizeVolume;
    public Vector2 randomizeVolumeBetween;
    public bool randomizePitch;
    public Vector2 randomizePitchBetween;

    public CustomClip CloneToCustomClip()
    {
        CustomClip clip = new CustomClip();
        if (!string.IsNullOrEmpty(audioClipPath))
        {
            clip.audioClip = Resources.Load<AudioClip>(audioClipPath);
        }
        clip.audioMixerGroupType = audioMixerGroupType;
        clip.volume = volume;
        clip.pitch = pitch;
        clip.randomizeVolume = randomizeVolume;
        clip.randomizeVolumeBetween = randomizeVolumeBetween;
        clip.randomizePitch = randomizePitch;
        clip.randomizePitchBetween = randomizePitchBetween;
        return clip;
    }
}
