/*
 * Moves its object up by posChange while fading the child Text to transparent over speed seconds,
 * then destroys the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FloatingCandyText : MonoBehaviour {

    public float speed = 1f;
    public float posChange = 5f;

    void Awake() {
        StartCoroutine(FloatUpwards());
    }


    IEnumerator FloatUpwards() {
        Vector3 tarPos = transform.position + Vector3.up * posChange;
        Vector3 defPos = transform.position;
        Text childText = GetComponentInChildren<Text>();
        Color defColor = childText.color;
        Color tarColor = new Color(defColor.r, defColor.g, defColor.b, 0f);

        float timer = 0;

        // speed is a duration in seconds, not a rate. With speed 1 and posChange 5, the text rises
        // 5 units in one second. With speed 0 the loop is skipped and the object is destroyed at
        // once.
        while(timer < speed) {
            timer += Time.deltaTime;

            transform.position = Vector3.Lerp(defPos, tarPos, timer / speed);
            childText.color = Color.Lerp(defColor, tarColor, timer / speed);
            yield return null;
        }

        Destroy(gameObject);
    }
}
