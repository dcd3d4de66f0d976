/*
 * In Awake, instantiates every prefab in loadPrefabs under prefabsRootTransform at local origin,
 * so their singleton components exist in the scene. It then unloads unreferenced assets.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;

public class LoadDatabases : MonoBehaviour {

    public Transform prefabsRootTransform;

    public List<GameObject> loadPrefabs;

    void Awake () {
        LoadAllPrefabs();
    }

    void LoadAllPrefabs() {
        foreach (GameObject go in loadPrefabs) {
            GameObject goInstantiated = GameObject.Instantiate(go);

            goInstantiated.transform.SetParent(prefabsRootTransform);
            goInstantiated.transform.localPosition = Vector3.zero;
        }

        Resources.UnloadUnusedAssets();
    }
}
