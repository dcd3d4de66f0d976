using UnityEngine;

/// <summary>
/// Pulses this object's scale around its size while enabled; disabling restores the size.
/// </summary>
public class PulsingAnimation : MonoBehaviour {

    public float speed = 4f;
    public float amount = 0.08f;

    Vector3 originalScale;
    float timer;

    void OnEnable() {
        originalScale = transform.localScale;
        timer = 0f;
    }

    void Update() {
        timer += Time.unscaledDeltaTime;
        transform.localScale = originalScale * (1f + Mathf.Sin(timer * speed) * amount);
    }

    void OnDisable() {
        transform.localScale = originalScale;
    }
}
