/*
 * Starts looping the menu music on start, under the key "MenuMusic" for stopping.
 */
using UnityEngine;

public class MenuMusicManager : MonoBehaviour {
    
    void Start ()
    {
        SoundManager.Instance.LoopUntilStopped(AudioConfigDatabase.Instance.GetMenuMusic(), "MenuMusic");
    }

}
