/*
 * Moves a pointing hand toward objectToFollow every frame. It rotates the hand's up axis to face
 * the target and sits 250 units off the target along normalizedDirection, clamped in x to a range
 * around the camera. A wobble value swinging between 0 and handWobblingAmount pulses the hand
 * along the line to the target.
 */
using UnityEngine;

public class TutorialHand : MonoBehaviour
{

    public GameObject objectToFollow;

    public float handWobblingAmount = 200f;
    public Vector2 normalizedDirection;

    float currentWobbling;
    float targetWobbling;

    float width;
    float height;

    void Awake()
    {
        targetWobbling = handWobblingAmount;
    }

    // Update is called once per frame
    void Update()
    {
        width = Screen.width;
        height = Screen.height;
        // The wobble eases toward its target at a rate of 5 per second. Within 5 units it toggles
        // the target, e.g. 200 to 0 and back to 200.
        currentWobbling = Mathf.Lerp(currentWobbling, targetWobbling, Time.deltaTime * 5f);

        if (Mathf.Abs(targetWobbling - currentWobbling) < 5f)
        {
            targetWobbling = Mathf.Abs(targetWobbling - handWobblingAmount);
        }

        // Signed angle from the hand's up to the target, with the sign taken from the cross
        // product's z; rotating by it turns up toward the object.
        Vector3 rotationToObject = new Vector3(0f, 0f, Vector2.Angle(transform.up, (objectToFollow.transform.position - transform.position)) * Mathf.Sign(Vector3.Cross(transform.up, objectToFollow.transform.position - transform.position).z));

        transform.Rotate(rotationToObject);

        // Shifts the hand toward the target by the wobble so the follow and clamp work on the
        // unshifted spot. The step at the end shifts it back.
        transform.position = transform.position + ((objectToFollow.transform.position - transform.position).normalized * currentWobbling);

        transform.position = Vector3.Lerp(transform.position, objectToFollow.transform.position + new Vector3(normalizedDirection.x, normalizedDirection.y, 0f) * 250f, Time.deltaTime * 2f);

        // Only x is clamped; the left bound is camera x minus (half-width - 200) and the right
        // bound is camera x plus (2 × half-width - 400), where half-width is orthographicSize
        // times aspect.
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, Camera.main.transform.position.x - (Camera.main.orthographicSize * (width / height) - 200f), Camera.main.transform.position.x + (Camera.main.orthographicSize * (width / height) * 2f - 400f)), transform.position.y, transform.position.z);

        transform.position = transform.position - ((objectToFollow.transform.position - transform.position).normalized * currentWobbling);
    }
}
