/*
 * Plays a looping sound, created from the asset named by type, while this object is visible, and
 * pauses it when the object becomes invisible. A shared static event lets each object that becomes
 * visible pause the other instances with the same type.
 */
using System;
using UnityEngine;

public class SoundActivatorIsVisible : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty lambda, so it can be invoked without a null check.
    /// </summary>
    private static Action<String, GameObject> onBecameVisible = (type, origin) => { };
    [AssetPath("t:prefab", "Assets/Audio/Audio Settings/Resources", true)]
    public string type;

    private AudioSource audioSource;

    private void Start()
    {
        onBecameVisible += OnBecameVisibleActivated;
        var go = AssetUtility.CreateInstance<GameObject>(type);
        // If no instance is created, audioSource stays null and the Play and Pause guards skip it.
        if (go == null) return;
        audioSource = go.GetComponent<AudioSource>();
        audioSource.transform.SetParent(transform);
        audioSource.transform.localPosition = Vector3.zero;
        audioSource.loop = true;
        audioSource.playOnAwake = false;
    }

    private void OnDestroy()
    {
        onBecameVisible -= OnBecameVisibleActivated;
    }

    private void OnBecameVisibleActivated(String type, GameObject obj)
    {
        if (this.type == type && obj != null && obj != gameObject) OnBecameInvisible();
    }

    private void OnBecameVisible()
    {
        if (audioSource != null)
            audioSource.Play();
        onBecameVisible(type, gameObject);
    }

    private void OnBecameInvisible()
    {
        if (audioSource != null)
            audioSource.Pause();
    }
}
