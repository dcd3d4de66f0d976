using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paints the splats of bursting runners: static ones stay where they landed, in front of the
/// surfaces they hit; dynamic ones ride along with the moving object they hit.
/// </summary>
public class SplatterHandler : MonoBehaviour
{
    private static SplatterHandler instance;

    public static SplatterHandler Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SplatterHandler>();
            }
            return instance;
        }
    }

    /// <summary>
    /// How far in front of the surface a splat is drawn.
    /// </summary>
    public float zOffset = 0.05f;

    public void CreateStaticSplash(List<Transform> targets, Vector3 pos, Color color, int rotationDeg, SplatterObject.SplatterTypes type)
    {
        // In front of the nearest of the surfaces it covers.
        float z = targets[0].position.z;
        foreach (Transform target in targets)
        {
            z = Mathf.Min(z, target.position.z);
        }
        CreateSplash(transform, new Vector3(pos.x, pos.y, z - zOffset), color, rotationDeg, type);
    }

    public void CreateDynamicSplash(Transform target, Vector3 pos, Color color, int rotationDeg, SplatterObject.SplatterTypes type)
    {
        CreateSplash(target, new Vector3(pos.x, pos.y, target.position.z - zOffset), color, rotationDeg, type);
    }

    void CreateSplash(Transform parent, Vector3 pos, Color color, int rotationDeg, SplatterObject.SplatterTypes type)
    {
        GameObject splash = Instantiate(ConfigDatabase.Instance.splashObject, pos, Quaternion.Euler(0, 0, rotationDeg), parent);
        SplatterObject splatter = splash.GetComponent<SplatterObject>();
        splatter.type = type;
        splatter.spriteRenderer.color = color;
        if (PluginManager.endlessModeOn)
        {
            GameStateController.Instance.endlessShouldBeDestroyed.Add(splash);
        }
    }
}
