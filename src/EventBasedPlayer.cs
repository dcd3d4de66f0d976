using UnityEngine;

/// <summary>
/// Plays one of its sounds when a runner reaches this object; a springing runner passes silently
/// unless the object asks to be heard even then.
/// </summary>
public class EventBasedPlayer : MonoBehaviour
{
    public CustomClip[] soundEntries;
    public bool shouldPlaySounedEvenWhileCharacterIsSpringing;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && (!other.GetComponent<CharacterMover>().springing || shouldPlaySounedEvenWhileCharacterIsSpringing))
        {
            SoundManager.Instance.CreateOneShot(soundEntries[Random.Range(0, soundEntries.Length)]);
        }
    }
}
