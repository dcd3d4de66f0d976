using UnityEngine;

/// <summary>
/// Editor-only: lets the inspector pick an asset path for a string field. No effect at run time.
/// </summary>
public class AssetPathAttribute : PropertyAttribute {
    public AssetPathAttribute(string searchFilter, string folder, bool flag) { }
}
