/*
 * Singleton that maps level ids to background prefabs, music and releasable character counts
 * through the map data. Background prefabs are loaded from Resources by path. Each one is cached
 * per background type after the first request.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using System;

public class LevelDataConfigDatabase : MonoBehaviour {

	private static LevelDataConfigDatabase instance;
	public static LevelDataConfigDatabase Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<LevelDataConfigDatabase>();
			}
			return instance;
		}
	}

	public MapData map;
    public BackgroundType[] bgTypes;

	[AssetPath("", "Assets/Prefab/backgrounds/Resources", true)]
	public string hardCoreBackground;
	/// <summary>
	/// No caching here: each read calls Resources.Load again.
	/// </summary>
	public GameObject hardCoreBackgroundObject {
		get {
			return Resources.Load<GameObject>(hardCoreBackground);
		}
	}

    Dictionary<BackGroundTypes, GameObject> bgReferences = new Dictionary<BackGroundTypes, GameObject>();

    public GameObject GetBackGroundWithType(BackGroundTypes type) {
        GameObject bgObject;

        // A cached result is returned as is, even if an earlier load produced null.
        if (bgReferences.TryGetValue(type, out bgObject)) {
            return bgObject;
        }

        string bgPath = null;

        // The loop does not stop at a match, so if several entries share a type, the last one's
        // path is used.
        foreach (var bgType in bgTypes) {
            if (bgType.type == type)
                bgPath = bgType.bgPrefab;
        }

        bgReferences.Add(type, Resources.Load<GameObject>(bgPath));

        bgReferences.TryGetValue(type, out bgObject);
        return bgObject;
    }

    public BackgroundMusicTypes GetBackgroundMusicType(string id) {
        return map.GetLevelDataWithLevelID(id).bgMusic;
    }

    public GameObject GetBackgroundPrefab(string id) {
        // An unknown level id falls back to the Halloween background. The music and
        // character-count lookups have no such fallback.
        if (map.GetLevelDataWithLevelID(id) == null)
            return GetBackGroundWithType(BackGroundTypes.Halloween);

        return GetBackGroundWithType(map.GetLevelDataWithLevelID(id).bgType);
    }

    public int GetNumberOfReleasableCharacters (string id) {
        return map.GetLevelDataWithLevelID(id).numberOfReleasableChars;
    }

    [Serializable]
    public class BackgroundType {
        public BackGroundTypes type;
		[AssetPath("", "Assets/Prefab/backgrounds/Resources", true)]
		public string bgPrefab;
    }
}
