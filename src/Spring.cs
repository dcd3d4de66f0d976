/*
 * Collects characters that enter its trigger and shows the count as "standing/required". Once
 * every character of the party is inside, AlignChars freezes each one as it reaches its slot, and
 * SpringAway then moves all of them toward target. If the party is smaller than
 * requiredNumberToJump, the characters are released and the component removes itself. If a
 * follower arrives before the leader, the spring is marked used and never works.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class Spring : MonoBehaviour {

    public Text numberText;
    public int requiredNumberToJump = 2;
    public float timeToSpring = 1f;

    public GameObject target;
    private bool allCharactersInside;

    public List<GameObject> charactersStanding = new List<GameObject>();
    private bool alreadyUsed;

    void Awake() {
        // With an empty list and a requirement of 2, the text starts as "0/2".
        numberText.text = charactersStanding.Count.ToString() + "/" + requiredNumberToJump.ToString();
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (!alreadyUsed && other.CompareTag("Player") && !charactersStanding.Contains(other.gameObject)) {
            // The spring cannot be triggered by followers
            if (charactersStanding.Count == 0 && other.gameObject != CharacterHandler.Instance.leadingPlayer.gameObject) {
                // Marking the spring used blocks every later entry as well, including the leader.
                alreadyUsed = true;
                return;
            }
            charactersStanding.Add(other.gameObject);

            // The text is capped at the requirement. For example, 3 standing with 2 required shows
            // "2/2".
            numberText.text = charactersStanding.Count > requiredNumberToJump ? requiredNumberToJump.ToString() + "/" + requiredNumberToJump.ToString() : charactersStanding.Count.ToString() + "/" + requiredNumberToJump.ToString();

            // The spring is almost charged, all characters have to be inside. If there's only one, the spring will release immediately
            if (charactersStanding.Count == CharacterHandler.Instance.characters.Count) {
                allCharactersInside = true;
            }
        }
    }

    void Update() {

        if (charactersStanding.Count > 0) {
            AlignChars();
        }

        // SpringAway returns early until every character is frozen, so the launch is retried each
        // frame.
        if (!alreadyUsed && allCharactersInside && CharacterHandler.Instance.characters.Count >= requiredNumberToJump) {
            SpringAway();
        }
        else if (!alreadyUsed && allCharactersInside && CharacterHandler.Instance.characters.Count < requiredNumberToJump) {
            foreach (GameObject obj in charactersStanding) {
                obj.GetComponent<Rigidbody2D>().isKinematic = false;
                obj.GetComponent<CharacterMover>().enabled = true;
                obj.GetComponent<CharacterMover>().currentState = CharacterStates.Running;
            }

            charactersStanding.Clear();

            Destroy(this);
        }
    }

    void AlignChars() {
        for (int i = 0; i < charactersStanding.Count; i++) {
            Vector3 charPos = charactersStanding[i].transform.position;
            // Slot i is i units left of the spring's x, so the first character stops at the spring
            // and the second one unit before it. A character is frozen once its x reaches its
            // slot.
            if (charPos.x >= transform.position.x - i && charactersStanding[i].GetComponent<CharacterMover>().currentState != CharacterStates.NotMoving) {
                charactersStanding[i].GetComponent<CharacterMover>().currentState = CharacterStates.NotMoving;
                charactersStanding[i].GetComponent<CharacterMover>().enabled = false;
                charactersStanding[i].GetComponent<Rigidbody2D>().isKinematic = true;
            }
        }
    }

    void SpringAway() {
        bool charsAlignedWithSpring = true;

        foreach (GameObject obj in charactersStanding) {
            if (obj.GetComponent<CharacterMover>().currentState != CharacterStates.NotMoving) {
                charsAlignedWithSpring = false;
            }
        }

        if (!charsAlignedWithSpring) {
            return;
        }

        foreach (GameObject obj in charactersStanding) {
            StartCoroutine(SpringCharacterToTarget(obj));
        }

        // Setting alreadyUsed stops Update from starting the coroutines again.
        alreadyUsed = true;
    }

    IEnumerator SpringCharacterToTarget(GameObject obj) {
        // Each frame moves a deltaTime*5 share of the remaining distance, so the motion slows near
        // the target. It stops within 1 unit.
        while (Vector2.Distance(new Vector2(obj.transform.position.x, obj.transform.position.y), new Vector2(target.transform.position.x, target.transform.position.y)) > 1f) {
            obj.transform.position = Vector2.Lerp(new Vector2(obj.transform.position.x, obj.transform.position.y), new Vector2(target.transform.position.x, target.transform.position.y), Time.deltaTime * 5f);
            yield return null;
        }

        // The first character to arrive empties the list, which ends AlignChars. The other
        // coroutines still finish because each holds its own obj.
        charactersStanding.Clear();
        obj.GetComponent<Rigidbody2D>().isKinematic = false;
        obj.GetComponent<CharacterMover>().enabled = true;
        obj.GetComponent<CharacterMover>().currentState = CharacterStates.Running;
    }
}
