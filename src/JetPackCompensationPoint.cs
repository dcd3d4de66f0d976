/*
 * Pairs a point position with an optimal y value, for use as an IDetectionPoint.
 */
using UnityEngine;

public class JetPackCompensationPoint : IDetectionPoint
{
    public float pointPosition;
    public float optimalY;

    public JetPackCompensationPoint(float pos, float y)
    {
        pointPosition = pos;
        optimalY = y;
    }
}
