/*
 * Singleton holding the releasable character count for each level, read by level index.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;

public class ReleasableCharsDatabase : MonoBehaviour {

    private static ReleasableCharsDatabase instance;
    public static ReleasableCharsDatabase Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<ReleasableCharsDatabase>();
            }
            return instance;
        }
    }

	public List<int> releasableCharsPerLevel = new List<int>();

    public string GetReleasableCharsString (int level) {
        // An index past the end gives "0"; for example, with 3 entries level 3 returns "0".
        if (level > releasableCharsPerLevel.Count - 1)
            return "0";
        else
            return releasableCharsPerLevel [level].ToString();
    }
}
