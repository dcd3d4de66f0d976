/*
 * Fades the attached Image's alpha to zero over timeToLive seconds, keeping its RGB, then destroys
 * the GameObject. Example: with 2 s, after 1 s the alpha is half its start.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeAway : MonoBehaviour {

    public float timeToLive = 2.0f;

    private float timer;
    private Image img;
    private Color defColor;
    private Color tarColor;

    void Start() {
        img = GetComponent<Image>();
        defColor = img.color;
        tarColor = new Color(img.color.r, img.color.g, img.color.b, 0.0f);
    }

	void Update () {
        timer += Time.deltaTime;
        img.color = Color.Lerp(defColor, tarColor, timer / timeToLive);

        if (timer >= timeToLive) {
            GameObject.Destroy(gameObject);
        }
    }
}
