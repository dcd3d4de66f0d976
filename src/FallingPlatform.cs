/*
 * Turns this platform's Rigidbody2D non-kinematic, so it falls, when a Player collides with it.
 */
using UnityEngine;

public class FallingPlatform : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D other)
    {
        if(other.collider.CompareTag("Player"))
        {
            GetComponent<Rigidbody2D>().isKinematic = false;
        }
    }
}
