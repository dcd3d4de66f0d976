/*
 * Kills a non-invincible player on first trigger contact. It then disables its own collider and
 * slides the graphic child down by a configured amount. ResetSpike restores the collider and
 * graphic position after a hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpikeKillOnContact : MonoBehaviour
{
    public GameObject graphicChild;
    public float drawBackSpeed = 1f;
    public float drawBackAmount = 1f;
    Vector3 tarPosition;
    Collider2D myCollider2D;
    Vector3 oldPos;
    bool spiked;
    // Use this for initialization
    void Start()
    {
        // The inspector value is replaced by the shared config value at Start.
        drawBackAmount = ConfigDatabase.Instance.spikeDrawBackAmount;
        myCollider2D = GetComponent<Collider2D>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            CharacterMover mover = other.GetComponent<CharacterMover>();
            if (!mover.currentlyInvincible)
            {
                mover.Die(true, false, true, false, false);
                // Disabling the collider keeps the spike from triggering again until ResetSpike.
                myCollider2D.enabled = false;
                spiked = true;
                StartCoroutine(DrawBack());
            }

        }
    }

    IEnumerator DrawBack()
    {
        float timer = 0f;
        // oldPos is saved here and is what ResetSpike restores.
        tarPosition = graphicChild.transform.localPosition - (Vector3.up * drawBackAmount);
        oldPos = graphicChild.transform.localPosition;
        //while drawback backTime
        while (timer <= 1f / drawBackSpeed)
        {
            timer += Time.deltaTime;
            graphicChild.transform.localPosition = Vector3.Lerp(oldPos, tarPosition, timer / (1f / drawBackSpeed));

            yield return null;
        }

    }

    public void ResetSpike()
    {
        if (spiked)
        {
            // Fetched again here in case ResetSpike runs before Start.
            if (myCollider2D == null)
                myCollider2D = GetComponent<Collider2D>();

            myCollider2D.enabled = true;
            graphicChild.transform.localPosition = oldPos;
        }
    }
}
