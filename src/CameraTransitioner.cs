/*
 * Animates a full-screen image effect by driving the _Cutoff value of a private copy of
 * transitionMaterial. Awake adds the ApplyImgEffectToCam component that every transition call
 * relies on, so it must run first. A pending ScreenTransition message makes Awake start the screen
 * fully black. TransitionIn and TransitionOut cancel any running fade and start the shared
 * Transition coroutine, which enables the effect only while it runs.
 */
using UnityEngine;
using System.Collections;
using ALLETOR.Messenger;
using System.Collections.Generic;

public class CameraTransitioner : MonoBehaviour {

	public Material transitionMaterial;

	private Material instancedTransMat;
	private ApplyImgEffectToCam imgEffectScript;

	private bool inTransition;

	/// <summary>
	/// Found with FindObjectOfType on first access and cached; returns null when the scene has
	/// none.
	/// </summary>
	public static CameraTransitioner Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<CameraTransitioner> ();
			}
			return instance;
		}
	}

	private static CameraTransitioner instance;

	public void TransitionIn (float transitionTime) {
		if (inTransition) {
			StopAllCoroutines ();
		}
		if (!instancedTransMat) {
			instancedTransMat = Instantiate (transitionMaterial);
		}
		StartCoroutine (Transition (transitionTime, instancedTransMat, startValue: 1f, destValue: 0f));
	}

	public void TransitionOut (float transitionTime) {
		if (inTransition) {
			StopAllCoroutines ();
		}
		if (!instancedTransMat) {
			instancedTransMat = Instantiate (transitionMaterial);
		}
		StartCoroutine (Transition (transitionTime, instancedTransMat, startValue: 0f, destValue: 1f));
	}

	IEnumerator Transition (float transitionTime, Material mat, float startValue, float destValue) {
		inTransition = true;
		imgEffectScript.enabled = true;

		float timer = 0;
		// The Lerp factor is timer / transitionTime, and Lerp clamps it, so a last step that
		// pushes timer past transitionTime lands exactly on destValue. With a transitionTime of 0
		// the loop runs once and reaches destValue at once.
		while (timer <= transitionTime) {
			timer += Time.deltaTime;
			imgEffectScript.mat.SetFloat ("_Cutoff", Mathf.Lerp (startValue, destValue, timer / transitionTime));
			yield return null;
		}
		// The effect stays enabled 0.1 seconds after reaching the end value.
		yield return new WaitForSeconds (.1f);
		inTransition = false;
		imgEffectScript.enabled = false;
	}

	public void GoFullBlack () {
		// No coroutine runs here, so the effect stays on until a later transition finishes.
		inTransition = true;
		if (!instancedTransMat) {
			instancedTransMat = Instantiate (transitionMaterial);
		}
		imgEffectScript.enabled = true;

		instancedTransMat.SetFloat ("_Cutoff", 1f);
	}

	void Awake () {
		if (!instancedTransMat) {
			instancedTransMat = Instantiate (transitionMaterial);
		}

		if (!imgEffectScript) {
			imgEffectScript = gameObject.AddComponent<ApplyImgEffectToCam> ();
			imgEffectScript.mat = instancedTransMat;
			imgEffectScript.enabled = false;
		}

		List<Hashtable> messages = Messenger.Instance.ReceiveMessage ("TransitionMessage");
		foreach (Hashtable message in messages) {
			foreach (DictionaryEntry msg in message) {
				if (msg.Key.ToString () == "ScreenTransition") {
					GoFullBlack ();
				}
			}
		}
	}
}
