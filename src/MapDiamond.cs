/*
 * Diamond icon on the map for a level's secret. Initialize hides it when the level has no secret.
 * Once the secret is found, two endless coroutines play a sprite animation and keep a glow effect
 * visible.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MapDiamond : MonoBehaviour {

	/// <summary>
	/// Seconds per sprite frame.
	/// </summary>
	public float delayBetweenFrames = 0.1f;
	public float delayBetweenAnimations = 3f;
	/// <summary>
	/// Total width of the random spread around delayBetweenAnimations.
	/// </summary>
	public float randomRangeDelay = 1f;
	public Sprite[] diamondSpriteAnimation;

	Image img;

	bool anim;

	GameObject glow;

	public void Initialize (bool mapHasSecret, bool secretFound) {

		if (mapHasSecret == false) {
			this.gameObject.SetActive (false);
			return;
		}

		img = GetComponent<Image> ();

		if (secretFound == true) {
			anim = true;
			img.sprite = diamondSpriteAnimation [0];
			StartCoroutine ("DiamondAnimation");
			StartCoroutine ("DiamondGlow");
		}
	}

	void Awake () {
		// Awake runs before Initialize on an active object, so glow already exists when
		// DiamondGlow uses it.
		glow = (GameObject)Instantiate (Resources.Load ("CFX4 Magic Drain (Red)"));
		glow.gameObject.SetActive (false);
	}

	IEnumerator DiamondGlow () {
		// The glow is attached at local (0, 1, -10) only when the icon has no children yet.
		if (transform.childCount == 0) {
			glow.gameObject.SetActive (true);
			glow.transform.SetParent (transform, true);
			glow.transform.localPosition = new Vector3 (0f, 1f, -10f);
		}
		while (true) {
			// Checked every frame: the glow hides while any popup is on top and shows again once
			// none is.
			if (GummyPanelManager.Instance.GetTopPopup () != null && glow.activeSelf) {
				glow.SetActive (false);
			} else if (GummyPanelManager.Instance.GetTopPopup () == null && glow.activeSelf == false) {
				glow.SetActive (true);
			}
			yield return null;
		}
	}

	IEnumerator DiamondAnimation () {
		while (true) {
			// With the defaults the pause is 3 ± 0.5, so 2.5 to 3.5 seconds between runs of the
			// animation.
			yield return new WaitForSeconds (delayBetweenAnimations + Random.Range (-randomRangeDelay / 2, randomRangeDelay / 2));
			for (int i = 0; i < diamondSpriteAnimation.Length; i++) {
				img.sprite = diamondSpriteAnimation [i];
				yield return new WaitForSeconds (delayBetweenFrames);
			}
		}
	}

}
