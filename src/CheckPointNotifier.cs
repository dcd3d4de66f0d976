/*
 * Carries a CheckPointData across a scene load. Initialize stores the data and keeps the object
 * alive. When a scene other than the loading scene finishes loading, the data is sent to
 * GameStateController as OnCheckPointNotification and the object destroys itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CheckPointNotifier : MonoBehaviour {

    CheckPointData cpData;
    bool initialized = false;
    
    public void Initialize(CheckPointData checkPointData)
    {
        initialized = true;
        cpData = checkPointData;
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelLoaded;
    }

    void OnLevelLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        // Without Initialize, scene loads are ignored and the object is not destroyed here.
        if (SceneManager.GetActiveScene().name != "loadingScene" && initialized)
        {
            GameStateController.Instance.SendMessage("OnCheckPointNotification", cpData, SendMessageOptions.DontRequireReceiver);
            Destroy(gameObject);
        }
    }

}
