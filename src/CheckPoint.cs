/*
 * Marks a checkpoint when the player first enters its trigger: it disables its own collider, plays
 * a cutoff fade and a short effect, and writes a snapshot of the run into GameStateController's
 * checkpoint data. The checkpoint's ID is its index in CheckPointContainer's list, so that list
 * must be built before a player arrives. SetToAlreadyActivated puts a checkpoint straight into its
 * finished look without a snapshot or effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheckPoint : MonoBehaviour
{
    #region Variables

    public GameObject circleObj;
    public GameObject spawnPoint;
    /// <summary>
    /// Set on first activation or by SetToAlreadyActivated; together with the disabled collider it
    /// keeps the snapshot from being written twice.
    /// </summary>
    bool usedCheckpoint = false;
    Material mat;

    public GameObject checkpointEffect;
    GameObject instancedEffect;

    #endregion EndOfVariables

    #region MonoBehaviourFuncs

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && !usedCheckpoint)
        {
            usedCheckpoint = true;
            GetComponent<BoxCollider2D>().enabled = false;
            StartCoroutine(ActivateCheckPoint());

            var cpData = GameStateController.Instance.cpData;
            cpData.alreadyActivatedCheckPointIDs.Add(CheckPointContainer.Instance.checkPoints.IndexOf(this));
            cpData.numberOfCharacters = CharacterHandler.Instance.characters.Count;
            cpData.numberOfCandies = CharacterHandler.Instance.Coins;
            cpData.checkPointID = CheckPointContainer.Instance.checkPoints.IndexOf(this);
            cpData.levelTimeWhenDiscovered = Time.timeSinceLevelLoad - GameStateController.Instance.levelStartTime;
            // With runningDirection 1, (1+1)/2 = 1 converts to true and is negated to false; with
            // -1, (-1+1)/2 = 0 gives true, so the checkpoint counts as inversed for a player
            // running in direction -1.
            cpData.isInversedCheckPoint = !System.Convert.ToBoolean((other.GetComponent<CharacterMover>().runningDirection + 1) / 2);
            // New lists are built, so later changes to GameStateController's lists don't alter the
            // saved snapshot.
            cpData.alreadyReleasedCharacterIDs = new List<int>(GameStateController.Instance.alreadyReleasedCharIDs);
            cpData.switchedLaserTraps = new List<int>(GameStateController.Instance.laserTrapsNeedsToSwitched);
        }
    }

    #endregion EndOfMonoBehaviourFuncs

    void Awake()
    {
        // The effect sits 7 units above the checkpoint and stays hidden until ActivateCheckPoint
        // shows it.
        instancedEffect = Instantiate(checkpointEffect, new Vector2(transform.position.x, transform.position.y + 7), Quaternion.identity);
        instancedEffect.gameObject.SetActive(false);
        mat = circleObj.GetComponent<SpriteRenderer>().material;
    }

    public void SetToAlreadyActivated()
    {
        usedCheckpoint = true;
        GetComponent<BoxCollider2D>().enabled = false;
        // A _Cutoff of 1 is the end value the activation coroutine fades to.
        mat.SetFloat("_Cutoff", 1);
    }

    IEnumerator ActivateCheckPoint()
    {
        float timer = 0f;
        instancedEffect.gameObject.SetActive(true);

        // Over the first half second _Cutoff ramps toward 1; for example, at timer 0.25 it is 0.5.
        while (timer < 0.5f)
        {
            timer += Time.deltaTime;

            mat.SetFloat("_Cutoff", timer / 0.5f);

            yield return null;
        }

        // The effect then stays visible until 3 seconds in total have passed.
        while(timer < 3f)
        {
            timer += Time.deltaTime;
            yield return null;
        }

		instancedEffect.gameObject.SetActive(false);
	}
}
