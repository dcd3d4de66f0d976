/*
 * Acts as the main menu's singleton. On Awake it registers itself and instantiates each prefab in
 * loadPrefabs under prefabsRootTransform at the world origin. It also sets the frame rate to 60
 * with vsync off and turns off Unity's logger.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuController : MonoBehaviour 
{
    #region variables

    public Transform prefabsRootTransform;

    public List<GameObject> loadPrefabs;

    private static MainMenuController instance;
    public static MainMenuController Instance
    {
        get
        {
            if (instance == null) { instance = FindObjectOfType<MainMenuController>(); }
            return instance;
        }
    }
    #endregion

    #region MonoBehaviour funtions

    private void Awake()
    {
        instance = this;
        LoadAllPrefabs();
        Application.targetFrameRate = 60;
        QualitySettings.vSyncCount = 0;
        Debug.unityLogger.logEnabled = false;
    }

    #endregion

    #region private funcs
    private void LoadAllPrefabs()
    {
        foreach (var loadPref in loadPrefabs)
        {
            var addedPref = Instantiate(loadPref);
            addedPref.transform.SetParent(prefabsRootTransform);
            // Position is set after parenting, so each prefab lands at the world origin wherever
            // the root sits.
            addedPref.transform.position = Vector3.zero;
        }
    }
    #endregion

}
