using UnityEngine;

/// <summary>
/// This script forces two overlapping sprite renderers to swap their layer orders by multiplying their Z values with 150 and rounding it.
/// It is a messed up way of getting rid of z-fighting problems, however it is expected that this practice wont have any effect on the visuals.
/// </summary>

public class NoMoreZFighting : MonoBehaviour
{
    SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Each frame, converts world Z to a sorting order so nearer sprites draw on top; the factor
    /// 150 keeps a 0.01 Z gap about two orders apart.
    /// </summary>
    void Update()
    {
        int roundedInt = Mathf.RoundToInt(transform.position.z * 150);
        // Negated because a lower Z is nearer the camera here and needs a higher order.
        spriteRenderer.sortingOrder = roundedInt * -1;
    }
}
