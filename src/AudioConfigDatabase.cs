/*
 * Holds the scene's audio assets and mixer routing in inspector fields and hands them out through
 * lookup methods. Other scripts reach it through the static Instance property, which finds and
 * caches the AudioConfigDatabase in the scene. Sound effects come back as the stored CustomClip
 * objects. Music entries are stored as CustomClipMemoryFriendly and are converted with
 * CloneToCustomClip on every request. The enum-based getters map a type to the matching field and
 * fall back to a fixed choice for unmatched values.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioConfigDatabase : MonoBehaviour
{

    /// <summary>
    /// This cache is filled on first access to Instance. Unity's null check also reports a
    /// destroyed component as null, so the next access searches again.
    /// </summary>
    static AudioConfigDatabase instance;

    public AudioMixer audioMixer;

    public AudioMixerGroup musicAudioMixerGroup;
    public AudioMixerGroup soundAudioMixerGroup;
    public AudioMixerGroup ambientAudioMixerGroup;
    public AudioMixerGroup characterAudioMixerGroup;
    public AudioMixerGroup trapAudioMixerGroup;
    public AudioMixerGroup GUIAudioMixerGroup;
    public AudioMixerGroup masterAudioMixerGroup;

    [Header("Sounds")]
    public CustomClip smallCandyPickUpSound;
    public CustomClip normalCandyPickUpSound;
    public CustomClip bigCandyPickUpSound;
    public CustomClip mapPanelSwapSound;
    public CustomClip CCPanelSwapSound;
    public CustomClip CardSelectionSound;
    public CustomClip characterDeathSplashSound;
    public CustomClip stargateStartSound;
    public CustomClip stargateFinishSound;
    public CustomClip boostPaySoundEffect;
    public CustomClip failedResultsPanelSound;
    public CustomClip gainedStarSound;
    public CustomClip lightSpeedLoopSound;
    public CustomClip generalPopUpSound;
    public CustomClip positivePopUpSound;
    public CustomClip jetPackLoopSound;
    public CustomClip laserLoopSound;
    public CustomClip spinWheelClikcSound;

    [Header("BackGroundMusic")]
    public CustomClipMemoryFriendly bgMusic1;
    public CustomClipMemoryFriendly bgMusic2;
    public CustomClipMemoryFriendly bgMusic3;
    public CustomClipMemoryFriendly bgMusic4;
    public CustomClipMemoryFriendly bgMusic5;
    public CustomClipMemoryFriendly bgMusicHardcore;
    public CustomClipMemoryFriendly menuMusic;
    public CustomClipMemoryFriendly ambientMusic;

    public static AudioConfigDatabase Instance
    {
        get
        {
            if (AudioConfigDatabase.instance == null)
            {
                // FindObjectOfType returns null when no active AudioConfigDatabase exists, so
                // callers can receive null and the search repeats on each later access.
                AudioConfigDatabase.instance = FindObjectOfType(typeof(AudioConfigDatabase)) as AudioConfigDatabase;
            }
            return AudioConfigDatabase.instance;
        }
    }

    /// <summary>
    /// Only Music, Ambient, Character, Trap and Gui map to a group. Any other value returns null,
    /// so callers must handle a missing group.
    /// </summary>
    public AudioMixerGroup GetAudioMixerGroup(AudioMixerGroupTypes type)
    {
        switch (type)
        {
            case (AudioMixerGroupTypes.Music):
                return musicAudioMixerGroup;
            case (AudioMixerGroupTypes.Ambient):
                return ambientAudioMixerGroup;
            case (AudioMixerGroupTypes.Character):
                return characterAudioMixerGroup;
            case (AudioMixerGroupTypes.Trap):
                return trapAudioMixerGroup;
            case (AudioMixerGroupTypes.Gui):
                return GUIAudioMixerGroup;
            default:
                return null;
        }
    }

    /// <summary>
    /// Unmatched candy types fall back to the small pickup sound rather than to null.
    /// </summary>
    public CustomClip GetCandyPickUpSound(CandyType type)
    {
        switch (type)
        {
            case (CandyType.Small):
                return smallCandyPickUpSound;
            case (CandyType.Normal):
                return normalCandyPickUpSound;
            case (CandyType.Big):
                return bigCandyPickUpSound;
            default:
                return smallCandyPickUpSound;
        }
    }

    /// <summary>
    /// Each call goes through CloneToCustomClip rather than returning the stored field.
    /// </summary>
    public CustomClip GetAmbientMusic()
    {
        return ambientMusic.CloneToCustomClip();
    }


    public CustomClip GetMenuMusic()
    {
        return menuMusic.CloneToCustomClip();
    }

    /// <summary>
    /// Each case converts the chosen entry with CloneToCustomClip. Values outside the listed cases
    /// get bgMusic1, so an unmatched type still yields music.
    /// </summary>
    public CustomClip GetBackgroundMusicWithType(BackgroundMusicTypes type)
    {
        switch (type)
        {
            case (BackgroundMusicTypes.bgMusic1):
                return bgMusic1.CloneToCustomClip();
            case (BackgroundMusicTypes.bgMusic2):
                return bgMusic2.CloneToCustomClip();
            case (BackgroundMusicTypes.bgMusic3):
                return bgMusic3.CloneToCustomClip();
            case (BackgroundMusicTypes.bgMusic4):
                return bgMusic4.CloneToCustomClip();
            case (BackgroundMusicTypes.bgMusic5):
                return bgMusic5.CloneToCustomClip();
            case (BackgroundMusicTypes.bgMusicHardcore):
                return bgMusicHardcore.CloneToCustomClip();
            default:
                return bgMusic1.CloneToCustomClip();
        }
    }


}
