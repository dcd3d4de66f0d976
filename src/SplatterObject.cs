using UnityEngine;

/// <summary>
/// A splat decal left where a runner burst: its sprite takes the runner's colour.
/// </summary>
public class SplatterObject : MonoBehaviour
{
    public enum SplatterTypes
    {
        Simple
    }

    public SplatterTypes type;
    public SpriteRenderer spriteRenderer;
}
