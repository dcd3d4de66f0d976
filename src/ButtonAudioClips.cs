/*
 * Plays a one-shot GUI sound when the sibling Button is clicked, loading its AudioClip by name
 * through ButtonAudioClipsManager at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAudioClips : MonoBehaviour
{
    [AssetPathAttribute("t:AudioClip", "Assets/Audio/Audio Settings/Resources/GUI Button Audio", true)]
    public string audioClips;
    public CustomClip clip;

    Button button;

    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(delegate { OnClicked(); });

        // Replaces any clip set in the inspector with the loaded one.
        clip.audioClip = ButtonAudioClipsManager.Instance.GetAudioClip(audioClips);
    }

    void OnClicked()
    {
        SoundManager.Instance.CreateOneShot(clip);
    }
}
