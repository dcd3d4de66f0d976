/*
 * Pairs an eye sprite with a mouth sprite, forming one facial expression.
 */
using UnityEngine;

[System.Serializable]
public class FaceEntry
{
    public Sprite eyeSprite;
    public Sprite mouthSprite;
}
