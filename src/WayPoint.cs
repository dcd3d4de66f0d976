using UnityEngine;

/// <summary>
/// Marks a height along the level that the camera follows between waypoints.
/// </summary>
public class WayPoint : MonoBehaviour {
}
