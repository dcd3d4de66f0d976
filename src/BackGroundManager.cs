/*
 * On start, spawns a background prefab as a child: the one for the active scene's name, or the
 * hardcore one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackGroundManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (PluginManager.hardCoreModeOn == false)
        {
            Instantiate(LevelDataConfigDatabase.Instance.GetBackgroundPrefab(SceneManager.GetActiveScene().name), gameObject.transform);

        }
        else
        {
            Instantiate(LevelDataConfigDatabase.Instance.hardCoreBackgroundObject, gameObject.transform);
        }
        // The search covers the spawned background, and a missing component makes the next line
        // throw.
        ApplyImgEffectToCam effectToCam = GetComponentInChildren<ApplyImgEffectToCam>();
        effectToCam.enabled = false;
    }
}
