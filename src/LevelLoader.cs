/*
 * Saves the game, posts the target level name to the next scene under "LevelToLoad", and switches
 * to the loading scene, which reads that message and loads the level.
 */
using System.Collections;
using ALLETOR.Messenger;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelLoader : MonoBehaviour
{
    #region StaticFuncs

    public static void LoadLevel(string level)
    {
        SaveManager.Instance.Save();

        Hashtable msg = new Hashtable();
        msg.Add("LevelToLoad", level);
        Messenger.Instance.SendMessageToNextScene(msg);

        SceneManager.LoadScene("loadingScene");
    }

    #endregion EndOfStaticFuncs

}
