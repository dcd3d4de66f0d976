using UnityEngine;

public static class AssetUtility
{
    /// <summary>
    /// Instantiates the asset at an asset path under a Resources folder
    /// (".../Resources/Sounds/Hum.prefab" is loaded as "Sounds/Hum"). Returns null when nothing is found.
    /// </summary>
    public static T CreateInstance<T>(string assetPath) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(assetPath)) return null;
        string path = assetPath;
        int resources = path.LastIndexOf("Resources/");
        if (resources >= 0) path = path.Substring(resources + "Resources/".Length);
        int extension = path.LastIndexOf('.');
        if (extension > path.LastIndexOf('/')) path = path.Substring(0, extension);
        Object asset = Resources.Load(path, typeof(T));
        if (asset == null) return null;
        return Object.Instantiate(asset) as T;
    }
}
