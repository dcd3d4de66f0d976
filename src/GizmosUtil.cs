/*
 * Draws a gizmo line between two points given in the transform's local space.
 */
using UnityEngine;

public static class GizmosUtil  {
    public static void DrawLocalLine(Transform tr, Vector3 p1, Vector3 p2)
    {
        Gizmos.DrawLine(tr.TransformPoint(p1),tr.TransformPoint(p2));
    }
}
