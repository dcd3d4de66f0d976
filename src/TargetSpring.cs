/*
 * When the leading player enters this trigger while running toward target, registers a SpringPoint
 * at the player's collider center x with CharacterHandler. SpringCharToTarget later moves a
 * character along a curved jump over springTime seconds. The static lastSpringTarget is shared by
 * all instances, so the same target is not registered twice in a row, and every Awake clears it.
 * SetSpringVectors must run before SetForMirror can flip the leaves.
 */
using UnityEngine;
using System.Collections;

public class TargetSpring : MonoBehaviour
{

    public static GameObject lastSpringTarget;

    public GameObject target;

    public bool shouldWorkMoreThanOnce = false;
    Transform leaves;
    private bool wasMirrored = false;
    void Awake() {
        // Each instance's Awake clears the field shared by all springs.
        lastSpringTarget = null;
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Player") && CharacterHandler.Instance.leadingPlayer.gameObject == other.gameObject) {

            bool alreadyTriggeredSpring = false;
            // If this spring is already among the mover's spring points, it is not registered
            // again.
            foreach (SpringPoint springPoint in other.GetComponent<CharacterMover>().springPoints) {
                if (springPoint.involvedSpring == this) {
                    alreadyTriggeredSpring = true;
                    break;
                }
            }

            // Clearing the field lets the same target register again, although the spring-point
            // check above still applies.
            if (shouldWorkMoreThanOnce) {
                lastSpringTarget = null;
            }

            CharacterMover charMover = other.GetComponent<CharacterMover>();
            BoxCollider2D collider = GetComponent<BoxCollider2D>();


            // The target must lie in the running direction. A target right of the trigger center
            // gives Sign 1, which must equal runningDirection 1. Mathf.Sign returns 1 for 0.
            if (lastSpringTarget != target && !alreadyTriggeredSpring && Mathf.Sign(target.transform.position.x - collider.bounds.center.x) == charMover.runningDirection) {
                lastSpringTarget = target;

                SpringPoint springPoint = new SpringPoint(charMover.physicalCollider.bounds.center.x, this);
                CharacterHandler.Instance.SpringPointAdded(springPoint);
            }
        }
    }

    public void SpringCharToTarget(float springTime, GameObject charObj) {
        StartCoroutine(SpringCharacterToTarget(springTime, charObj));
    }

    IEnumerator SpringCharacterToTarget(float springTime, GameObject charObj) {
        CharacterMover mover = charObj.GetComponent<CharacterMover>();
        Rigidbody2D rBody = charObj.GetComponent<Rigidbody2D>();

        // Gives 1 for normal gravity and -1 when inverted: 1*2-1 = 1, 0*2-1 = -1.
        int gravitySign = System.Convert.ToInt32(!mover.gravityInversed) * 2 - 1;
        rBody.isKinematic = true;
        mover.springing = true;
        AnimationCurve springCurve = CharacterConfigDatabase.Instance.springAnimationCurve;

        Vector3 defPos = charObj.transform.position;
        float timer = 0;
        Vector3 tarPos = new Vector3(target.transform.position.x, target.transform.position.y - 0.0f, charObj.transform.position.z);
        // The landing x is the distance the character would run in springTime, not the target's x.
        // For example, speed 5, multiplier 1, time 2 and direction -1 give 10 units to the left.
        tarPos.x = charObj.transform.position.x + mover.speed * GameStateController.Instance.characterSpeedMultiplier * springTime * mover.runningDirection;


        float upOffset = 0;
        var overlappingColl = Physics2D.OverlapBox(tarPos, new Vector2(0.1f, 0.1f), 0);
        // Steps the probe 0.1 against gravity until it is no longer inside solid Ground.
        while (overlappingColl != null && !overlappingColl.isTrigger && overlappingColl.CompareTag("Ground")) {
            upOffset += 0.1f;
            overlappingColl = Physics2D.OverlapBox(tarPos + new Vector3(0, upOffset * gravitySign, 0), new Vector2(0.1f, 0.1f), 0);
        }

        var hit = Physics2D.Raycast(tarPos + new Vector3(0, upOffset * gravitySign, 0), -Vector2.up * gravitySign);
        // The ray from the clear point finds the surface, and the landing y sits half a unit off
        // it, corrected by the collider offset.
        tarPos.y = hit.point.y - mover.physicalCollider.offset.y * gravitySign + 0.5f * gravitySign;


        // Each frame moves along a straight line and adds the curve's height on top.
        while (timer <= springTime) {
            if (!charObj) {
                yield break;
            }

            timer += Time.deltaTime;
            charObj.transform.position = Vector3.Lerp(defPos, tarPos, timer / springTime);
            // The arc height is the curve value times (tarPos.y - spring y + 40) * 3 * 0.25. For
            // example, tarPos.y 2 and spring y 0 give a factor of 31.5.
            charObj.transform.position = new Vector3(charObj.transform.position.x, charObj.transform.position.y + springCurve.Evaluate(timer / springTime) * ((tarPos.y - transform.position.y + 40) * 3) * 0.25f * gravitySign, charObj.transform.position.z);
            yield return null;
        }

        rBody.isKinematic = false;
        mover.springing = false;
    }
    public void SetForMirror(bool mirrored) {
        // The leaves flip only when the mirror state changes, so repeated calls with the same
        // value leave them as they are.
        if ((mirrored && !this.wasMirrored) || (!mirrored && this.wasMirrored)) {
            leaves.transform.localPosition = new Vector3((leaves.transform.localPosition.x*-1), leaves.transform.localPosition.y, leaves.transform.localPosition.z);
            leaves.transform.localScale = new Vector3((leaves.transform.localScale.x * -1), leaves.transform.localScale.y, leaves.transform.localScale.z);
        }
        this.wasMirrored = mirrored;
    }
    public void SetSpringVectors() {
        // leaves stays null until this runs, and SetForMirror uses it whenever the mirror state
        // changes.
        this.leaves = this.transform.Find("CFXM3_Shield_Leaves (1)");
    }
}
