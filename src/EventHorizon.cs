using UnityEngine;

/// <summary>
/// The wall of the endless run; a restart puts it back where the run began.
/// </summary>
public class EventHorizon : MonoBehaviour
{
    Vector3 startPosition;

    void Awake()
    {
        startPosition = transform.position;
    }

    public void ResetEventHorizonForEndless()
    {
        transform.position = startPosition;
    }
}
