using UnityEngine;
using System.Collections;

public class MapLockedPanel : MonoBehaviour {
	public SectionID type;
	public float distanceForTrigger = 100f;

	bool cameraNearby = false;

	Animator anim;

	void Start () {
		anim = GetComponent<Animator> ();
		// Subscribed here, since the polling below stops when the map is left within its second;
		// the handler unsubscribes itself on its first call.
		PluginManager.Instance.unlockedAllLevels += OnUnlockedAllLevels;
		StartCoroutine (CheckLocked ());
	}

	/// <summary>
	/// Re-reads the section state every 0.1 s for about 1 s, so the panel follows map data that
	/// loads after Start.
	/// </summary>
	IEnumerator CheckLocked () {
		bool opened = false;
		float time = 0;
		while (time < 1f) {
			foreach (SectionData data in SaveManager.Instance.GetMapData ().sectionDataList) {
				if (data.id == type) {
					opened = data.isOpened;
				}
			}

			// Deactivating the object stops this coroutine, so an opened section's panel ends here.
			gameObject.SetActive (!opened);
			time += .1f;
			yield return new WaitForSeconds (.1f);
		}
	}

	void OnUnlockedAllLevels () {
		PluginManager.Instance.unlockedAllLevels -= OnUnlockedAllLevels;
		gameObject.SetActive (false);
	}

	void Update () {
		Vector3 camPoint = Camera.main.transform.position;
		// Only the horizontal distance to the camera is checked; the bool is set only when the
		// state changes.
		if (Mathf.Abs (camPoint.x - this.transform.position.x) <= distanceForTrigger) {
			if (!cameraNearby) {
				this.cameraNearby = true;
				anim.SetBool ("CameraNearby", true);
			}
		} else {
			if (cameraNearby) {
				this.cameraNearby = false;
				anim.SetBool ("CameraNearby", false);
			}
		}
	}
}
