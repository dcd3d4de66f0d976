/*
 * Holds only collider display settings, and with no methods, no code runs here.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditCollider2D : MonoBehaviour
{
    BoxCollider2D[] m_colliders;
   
    public Color colliderColor = Color.blue;

    [SerializeField]
    bool alwaysShowCollider = true;
}
