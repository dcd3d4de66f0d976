/*
 * Spins the wheel by speed degrees each physics step and calls Die on any player that touches it.
 */
using UnityEngine;

public class WheelRotating : MonoBehaviour
{
    public float speed = 1;

    private void FixedUpdate()
    {
        transform.Rotate(new Vector3(0, 0, speed));
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("Player"))
        {
            other.GetComponent<CharacterMover>().Die(true, false, true, false, false);
        }
    }
}
