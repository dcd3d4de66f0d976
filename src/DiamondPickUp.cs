/*
 * Secret diamond of a level. At start it reads the level's foundSecret flag from the save data
 * and, if it is set, shows the diamond faded and unpickable. When the player touches it, it sets
 * that flag, counts the pickup, reports it and hides itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

public class DiamondPickUp : MonoBehaviour {

	public Sprite inactiveSprite;

	public GameObject[] thingsToDisable;

	void Start ()
	{
		try
		{
			// Any exception, such as the active scene having no level data, is logged and leaves
			// the diamond collectible.
			if (SaveManager.Instance.GetLevelData (SceneManager.GetActiveScene ().name).foundSecret)
			{
				GetComponent<BoxCollider2D> ().enabled = false;
				SpriteRenderer visual = GetComponentInChildren<SpriteRenderer> ();
				visual.sprite = inactiveSprite;
				visual.color = new Color (visual.color.r, visual.color.g, visual.color.b, .6f);
				foreach (GameObject obj in thingsToDisable)
				{
					obj.gameObject.SetActive (false);
				}
			}
		}
		catch
		{
			Debug.LogException (new Exception ("Nincs felveve a palya"));
		}
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if (other.CompareTag ("Player"))
		{
			SaveManager.Instance.GetLevelData (SceneManager.GetActiveScene ().name).foundSecret = true;
			// Raised before the analytics event, so the reported total includes this pickup.
			SaveManager.Instance.GetPlayerData().totalDiamondPickedUp++;
			AchievementManager.IncrementalAchievements (7);

			AnalyticsManager.LogEvent("DiamondsCollectedTotal",new Dictionary<string, string>(){
				{"diamonds",SaveManager.Instance.GetPlayerData().totalDiamondPickedUp.ToString()}
			});

			gameObject.SetActive(false);
		}
	}

}
