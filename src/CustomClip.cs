using System;
using UnityEngine;

/// <summary>
/// Serializable playback settings for one clip: mixer group type, volume and pitch with inspector
/// ranges, and optional random volume and pitch ranges.
/// </summary>
[System.Serializable]
public class CustomClip
{
    [HideInInspector]
    public string name = "Zene";
    public AudioClip audioClip;
    public AudioMixerGroupTypes audioMixerGroupType;
    [Range(0.0f, 1.0f)]
    public float volume = 0.5f;
    [Range(-3.0f, 3.0f)]
    public float pitch = 1;
    public bool randomizeVolume;
    public Vector2 randomizeVolumeBetween;
    public bool randomizePitch;
    public Vector2 randomizePitchBetween;
}
