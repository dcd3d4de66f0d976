/*
 * Registers a mirror pickup when the leading player runs into the mirror in the direction it
 * accepts. Convert.ToInt32(!isInverseMirror)*2-1 gives 1 for a normal mirror and -1 for an inverse
 * one. A pickup adds a TapPoints at the player's collider centre and records this mirror as the
 * last one picked up, so the same mirror can't fire twice in a row.
 */
using System;
using UnityEngine;

public class Mirror : MonoBehaviour
{
    public bool isInverseMirror = false;

    private void Awake()
    {
        if(isInverseMirror)
            GetComponent<Renderer>().material.SetFloat("_MirrorOffset", 0.65f);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("Player") && GameStateController.Instance.lastMirrorPickUpObject != gameObject 
            && other.gameObject == CharacterHandler.Instance.leadingPlayer.gameObject && other.GetComponent<CharacterMover>().runningDirection == Convert.ToInt32(!isInverseMirror)*2-1)
        {
            TapPoints tp = new TapPoints(other.GetComponent<CharacterMover>().physicalCollider.bounds.center.x, Convert.ToInt32(!isInverseMirror) * 2 - 1);
            CharacterHandler.Instance.MirrorPointAdded(tp);
            GameStateController.Instance.lastMirrorPickUpObject = gameObject;
            GameStateController.Instance.OnMirrorPickUp();
        }
    }
}
