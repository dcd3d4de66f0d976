using UnityEngine;

/// <summary>
/// This script is used for items that do not appear during a hardcore mode mini game.
/// When hardcore mode is on, the gameobject is destroyed as soon as it is enabled.
/// </summary>
public class DestroyOnHardcore : MonoBehaviour
{
    private void OnEnable()
    {
        // Checked on every enable, so objects enabled later are also removed.
        if(PluginManager.hardCoreModeOn == true)
        {
            Destroy(gameObject);
        }
    }
}
