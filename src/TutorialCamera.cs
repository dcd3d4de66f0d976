using UnityEngine;

/// <summary>
/// Marks the walkthrough camera under the main camera; its first child is the screen quad that
/// darkens the level.
/// </summary>
public class TutorialCamera : MonoBehaviour {
}
