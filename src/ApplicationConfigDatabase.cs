/*
 * Exposes a scene-wide singleton component: Awake registers the instance, and any Instance read
 * before that falls back to searching the scene with FindObjectOfType.
 */
using System.Security.Cryptography;
using UnityEngine;

public class ApplicationConfigDatabase : MonoBehaviour {

    private static ApplicationConfigDatabase instance;
	public static ApplicationConfigDatabase Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<ApplicationConfigDatabase>();
			}
			return instance;
		}
	}

    void Awake () {
        instance = this;
    }
}
