using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's registry of captives and laser traps; a checkpoint remembers them by their index
/// here, so the lists keep the order the level gives them.
/// </summary>
public class MapContainer : MonoBehaviour
{
    private static MapContainer instance;

    public static MapContainer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<MapContainer>();
            }
            return instance;
        }
    }

    public List<ReleasableChar> releasableCharacters = new List<ReleasableChar>();
    public List<LaserTrap> laserTraps = new List<LaserTrap>();
}
