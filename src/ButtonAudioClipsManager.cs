/*
 * Loads GUI button clips from Resources on demand and caches them by path. It is reached through a
 * lazily cached scene singleton.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonAudioClipsManager : MonoBehaviour
{
    static ButtonAudioClipsManager instance;

    Dictionary<string, AudioClip> loadedClips = new Dictionary<string, AudioClip>();

    public static ButtonAudioClipsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(ButtonAudioClipsManager)) as ButtonAudioClipsManager;
            }
            return instance;
        }
    }

    public AudioClip GetAudioClip(string path)
    {

        foreach (KeyValuePair<string, AudioClip> item in loadedClips)
        {
            if (item.Key == path)
            {
                return item.Value;
            }
        }

        // Resources.Load returns null for a missing clip, and that null is still cached, so later
        // requests for the path return null without reloading.
        AudioClip audioClip = Resources.Load<AudioClip>("GUI Button Audio/" + path);

        loadedClips.Add(path, audioClip);
        return audioClip;
    }
}
