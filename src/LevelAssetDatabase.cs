/*
 * Singleton list of level prefab asset paths with a preview texture for each. The AssetPath
 * attribute limits the path to prefabs under the levels folder.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using System;

public class LevelAssetDatabase : MonoBehaviour
{
    public List<LevelAsset> assets;

	private static LevelAssetDatabase instance;
	public static LevelAssetDatabase Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<LevelAssetDatabase>();
			}
			return instance;
		}
	}
	void Awake() {
		instance = this;
	}

	[Serializable]
	public class LevelAsset {
		[AssetPath("t:prefab", "Assets/Prefab/levels", true)]
		public string path;
	    public Texture2D image;
	}
}
