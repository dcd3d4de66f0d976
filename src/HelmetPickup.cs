/*
 * Gives the touching player a helmet and hides this pickup so it triggers only once.
 */
using UnityEngine;

public class HelmetPickup : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("Player"))
        {
            other.GetComponent<CharacterMover>().HelmetPickedUp();
            this.gameObject.SetActive(false);
        }
    }
}
