using UnityEngine;

/// <summary>
/// Scrolls the texture of this object's renderer sideways, for a moving background; direction is
/// 1 or -1 and flips with the running direction.
/// </summary>
public class OffsetScroller : MonoBehaviour
{
    public float scrollSpeed = 0.05f;
    public int direction = 1;

    Material mat;

    void Start()
    {
        mat = GetComponent<Renderer>().material;
    }

    void Update()
    {
        Vector2 offset = mat.mainTextureOffset;
        // The texture repeats, so the offset wraps round 0..1.
        offset.x = Mathf.Repeat(offset.x + Time.deltaTime * scrollSpeed * direction, 1f);
        mat.mainTextureOffset = offset;
    }
}
