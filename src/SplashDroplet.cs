using UnityEngine;

/// <summary>
/// One droplet of a runner's burst, stuck where its ray hit a surface.
/// </summary>
public class SplashDroplet : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    /// <summary>
    /// Places the droplet at the hit point, turned by angleDeg away from up and in the runner's
    /// colour.
    /// </summary>
    public void Initalize(Vector2 hitPoint, float angleDeg, Color color)
    {
        transform.position = new Vector3(hitPoint.x, hitPoint.y, transform.position.z);
        transform.rotation = Quaternion.Euler(0, 0, angleDeg);
        spriteRenderer.color = color;
    }
}
