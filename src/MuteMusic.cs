/*
 * Keeps a Toggle in step with the global audio volume; an on toggle means muted, and Mute changes
 * the volume between 0 and 1 when the two disagree.
 */
using UnityEngine;
using UnityEngine.UI;

public class MuteMusic : MonoBehaviour {

	void Awake () {
		if (AudioListener.volume == 0) {
			GetComponent<Toggle>().isOn = true;
		} else {
			GetComponent<Toggle>().isOn = false;
		}
	}

	public void Mute () {
		if ((AudioListener.volume == 0 && !GetComponent<Toggle>().isOn) || (AudioListener.volume > 0 && GetComponent<Toggle>().isOn)) {
			AudioListener.volume = 1 - AudioListener.volume;
		}
	}

}
