using UnityEngine;

/// <summary>
/// Applies shake effect to the given camera
/// </summary>
public class CameraEffects : MonoBehaviour {

    /// <summary>
    /// Reference to the game camera
    /// </summary>
    Camera gameCamera;

    /// <summary>
    /// Tells whether the camera is zooming out or not
    /// </summary>
    bool zooming;

    /// <summary>
    /// The amount of time shake effect is active
    /// </summary>
    float shakeValue;

    /// <summary>
    /// The amount of shaking when shake animation is applied
    /// </summary>
    float shakeAmount;

    /// <summary>
    /// The rate at which the shake effect runs out
    /// </summary>
    float decreaseFactor;

    /// <summary>
    /// Says whether the shake effect is active or not
    /// </summary>
    bool isShake;

    /// <summary>
    /// Offset at previous frame
    /// </summary>
    Vector3 lastShakeOffset = Vector3.zero;

    /// <summary>
    /// Singleton instance reference
    /// </summary>
    static CameraEffects instance;

    /// <summary>
    /// Singleton instance
    /// </summary>
    /// <value>The instance.</value>
    public static CameraEffects Instance
    {
        get
        {
            if(instance == null)
                instance = FindObjectOfType<CameraEffects>();
            return instance;
        }
    }

    /// <summary>
    /// Initialize singleton instance reference and game camera reference
    /// </summary>
    public void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        zooming = false;
        gameCamera = GetComponent<Camera>();
    }

    /// <summary>
    /// Updates the camera position to give shake effect
    /// </summary>
    void Update()
    {
        // Shake time does not run down while paused.
        if (isShake && !GameStateController.Instance.gameIsPaused)
        {
            if (shakeValue > 0)
            {
                // Removing the previous offset before adding the new one keeps the camera from
                // drifting. The last offset is removed when the shake ends.
                gameCamera.transform.localPosition -= lastShakeOffset;
                lastShakeOffset = Random.insideUnitSphere * shakeAmount;
                gameCamera.transform.localPosition += lastShakeOffset;
                // With the defaults (0.7, decreaseFactor 1), the shake lasts about 0.7 s of
                // unpaused time.
                shakeValue -= Time.deltaTime * decreaseFactor;
            }
            else
            {
                gameCamera.transform.localPosition -= lastShakeOffset;
                lastShakeOffset = Vector3.zero;
                shakeValue = 0f;
                isShake = false;
            }
        }
    }

    /// <summary>
    /// Apply shake effect
    /// </summary>
    public void Shake(float shake = 0.7f, float shakeAmount = 0.3f, float decreaseFactor = 1f)
    {
        shakeValue = shake;
        this.shakeAmount = shakeAmount;
        this.decreaseFactor = decreaseFactor;
        isShake = true;
    }
}
