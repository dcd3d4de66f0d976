/*
 * Main menu panel. On opening it shows the endless best distance, and it may offer a rating popup
 * or unlock the character style at index 1. On first start two coroutines wait on PluginManager
 * flags: once the language is set, CloudSave decides autoSyncEnabled and clears the wait flag,
 * which then lets a blocking cloud sync run. Later openings sync without blocking. It also starts
 * the GDPR consent checks and handles the menu buttons for endless mode and the UI and debug
 * toggles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalderexMoreGames;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuPanelController : GummyGuiPanel {
	GameObject canvasObject;

	//Text references
	public Text showUITExt;

	public Text showDebugTExt;

	public Text endlessBestText;

	public CloudSaveIndicator cloudSaveIndicator;

	void Awake () {
		// The parents of both toggle labels start hidden.
		showUITExt.transform.parent.gameObject.SetActive (false);
		showDebugTExt.transform.parent.gameObject.SetActive (false);
	}

	protected override void StartOpenedAnimation () {
		endlessBestText.text = LanguageManager.Instance.GetTextValue ("Text.Best") + ":\n" + SaveManager.Instance.GetPlayerData ().endlessBestDistance;
		// Normalized time 1 jumps the open animation straight to its last frame.
		if (isTransition) {
			this.animator.Play (this.openAnimationState, 0, 1.0f);
		}
		base.StartOpenedAnimation ();

		// Both coroutines must start together: WaitForAnswer stays idle until CloudSave, run from
		// WaitForLanguageSet, clears PluginManager.wait.
		if (PluginManager.firstStart) {
			StartCoroutine (WaitForAnswer ());
			StartCoroutine (WaitForLanguageSet ());
		} else {
			StartCoroutine (CloudSaveSyncronize ());
		}

		LaunchGDRPPopup ();
	}

	protected internal override void OnOpened (Dictionary<object, object> messages) {
		base.OnOpened (messages);
		if (canvasObject == null) {
			canvasObject = this.transform.parent.parent.gameObject;
		}

		// Shown after at least 3 levels. The counter is reset and saved at once so the next
		// opening does not show the popup again.
		if (SaveManager.Instance.GetPlayerData ().levelsPlayedSinceLastRating >= 3 && !SaveManager.Instance.GetPlayerData ().rateItSuppressed) {
			GummyPanelManager.Instance.OpenPopup ("Review Popup");
			SaveManager.Instance.GetPlayerData ().levelsPlayedSinceLastRating = 0;
			SaveManager.Instance.Save ();
		}

		//gratulálunk, feloldottad az evil hero-t
		CharacterSyleData styleData = SaveManager.Instance.GetGraphicsCollection ().characterStyles [1];
		// Fires once: styleAcquired is saved before the popup opens, so later openings skip this
		// branch.
		if (!styleData.styleAcquired && SaveManager.Instance.GetPlayerData ().totalDiamondPickedUp >= 35) {
			styleData.styleAcquired = true;
			SaveManager.Instance.Save ();
			GummyPanelManager.Instance.OpenMessagePopup (LanguageManager.Instance.GetTextValue ("Message.EvilHeroesUnlocked"), MessagePopupController.CharacterImageType.Positive, new MessagePopupController.ButtonType[] { MessagePopupController.ButtonType.MenuCustomization, MessagePopupController.ButtonType.Close }, MessagePopupController.IconType.None, string.Empty);
		}
	}

	public void OnMoreGames () {
		PluginManager.Instance.IsConnected ((bool connected) => {
			if (connected) {
				MoreGamesPanelController.Instance.Show ();
			} else {
				GummyPanelManager.Instance.OpenMessagePopup ("<color=#00DDFFFF>" + LanguageManager.Instance.GetTextValue ("Message.NoInternet") + "\n" + LanguageManager.Instance.GetTextValue ("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
			}
		});
	}

	public void CloudSave () {
		// Only a message popup on top is closed; other popups stay open.
		if (GummyPanelManager.Instance.GetTopPopup () != null && GummyPanelManager.Instance.GetTopPopup ().Equals ("Message Popup")) {
			GummyPanelManager.Instance.CloseTopPopup ();
		}

		bool internetAvailable = false;
		PluginManager.Instance.IsConnected ((bool connected) => {
			internetAvailable = connected;
		});

		// Every exit path clears PluginManager.wait so WaitForAnswer can continue. Only the
		// missing cloudSave case also tells the player.
		if (!internetAvailable) {
			SaveManager.Instance.GetPlayerData ().autoSyncEnabled = false;
			PluginManager.wait = false;
			return;
		}

		if (PluginManager.cloudSave == null) {
			SaveManager.Instance.GetPlayerData ().autoSyncEnabled = false;
			PluginManager.wait = false;
			GummyPanelManager.Instance.OpenMessagePopup ("<color=#00DDFFFF>" + LanguageManager.Instance.GetTextValue ("Message.CloudProblem") + "\n" + LanguageManager.Instance.GetTextValue ("Message.TryLater") + "</color>", MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
			return;
		}

		if (!PluginManager.cloudSave.IsCloudSaveSupported ()) {
			SaveManager.Instance.GetPlayerData ().autoSyncEnabled = false;
			PluginManager.wait = false;
			return;
		}

		// Auto sync turns on only when the connection and the cloud plugin checks all pass.
		SaveManager.Instance.GetPlayerData ().autoSyncEnabled = true;
		PluginManager.wait = false;
	}

	IEnumerator WaitForAnswer () {
		while (PluginManager.wait) {
			yield return null;
		}
		StartCoroutine (CloudSaveSyncronize (true));
	}

	IEnumerator WaitForLanguageSet () {
		while (PluginManager.languageSet == false) {
			yield return null;
		}

		CloudSave ();
		// Cleared after CloudSave so later openings go straight to the non-blocking sync.
		PluginManager.firstStart = false;
	}

	/// <summary>
	/// Polls each frame until SaveManager.Instance exists. When blocker is true, a Blocker Popup
	/// covers the menu until the sync callback closes it.
	/// </summary>
	IEnumerator CloudSaveSyncronize (bool blocker = false) {
		while (true) {
			if (SaveManager.Instance != null) {
				break;
			}
			yield return null;
		}

		if (SaveManager.Instance.GetPlayerData ().autoSyncEnabled && PluginManager.cloudSave != null && PluginManager.cloudSave.IsCloudSaveSupported ()) {
			cloudSaveIndicator.IndicateProgress ();
			if (blocker) {
				GummyPanelManager.Instance.OpenPopup ("Blocker Popup");
			}
			SaveManager.Instance.Syncronize ((bool success) => {
				// If the indicator was destroyed before the sync finished, the callback returns
				// early and skips the rest.
				if (cloudSaveIndicator == null) {
					return;
				}
				if (success) {
					cloudSaveIndicator.IndicateSuccess ();
				} else {
					cloudSaveIndicator.IndicateError ();
				}
				if (blocker) {
					GummyPanelManager.Instance.ClosePopup ("Blocker Popup");
				}
			});
		} else {
			// The error indicator also shows when auto sync is off or cloud save is unavailable.
			cloudSaveIndicator.IndicateError ();
		}
	}

	//GDRP
	//to use gdpr messages run Ads initialise first
	//use GDRP.instance.Show message after some interaction (not in ads_initialise callback)
	public	void LaunchGDRPPopup () {
		// The stored ads answer is read once and reused by both callbacks below.
		GDPR_Aswer adsAnswer = GDPR.Instance.GetRequestTypeAnswer ("ads");

		//gdpr sample message for ad request 
		if (adsAnswer == GDPR_Aswer.Unanswered) {
			// The consent popup is shown only when the ads question is still unanswered and the
			// GDPR check succeeds.
			GDPR.Instance.CheckGDPR ((bool success) => {
				if (success) {
					GDPR.Instance.ShowPopup ("ads", "Gummy Heroes", "To improve this app and show relevant ads to you Gummy Heroes collects usage data and device identifiers and shares it with Zalderex's data processor partners. By using this app you agree to the Terms of Service and Privacy Policy.", "Accept & Continue");
				}
			});
		}

		//check if privacy policy has modified from last time user has accepted it
		GDPR.Instance.CheckModified ((Privacy_Modified result) => {
			// The popup is shown again only to a player who had enabled ads and whose policy has
			// since changed.
			if (result == Privacy_Modified.Modified && adsAnswer == GDPR_Aswer.Enable) {
				GDPR.Instance.ShowPopup ("ads", "Gummy Heroes", "Terms of Service and Privacy Policy has changed. By using this app you agree to the updated conditions. ", "Accept & Continue");
			}
		});

		// Analytics are enabled from the stored answer, not from whatever the popups above later
		// return.
		if (adsAnswer == GDPR_Aswer.Enable) {
			GDPR.Instance.EnableAnalytics ();
		}
	}

	public void PlayEndless () {
		LevelData chapter = SaveManager.Instance.GetLevelData ("antigravity_001");
		// Endless mode unlocks once the level named antigravity_001 has released characters;
		// otherwise the message is filled with 10.
		if (chapter.releasedCharacters > 0) {
			// Both mode flags are set before loading so the endless scene sees endless on and
			// hardcore off.
			PluginManager.hardCoreModeOn = false;
			PluginManager.endlessModeOn = true;
			LevelLoader.LoadLevel ("endless");
		} else {
			GummyPanelManager.Instance.OpenMessagePopup (string.Format (LanguageManager.Instance.GetTextValue ("Message.LevelToComplete"), "10"), MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
		}
	}

	public void SetUI () {
		// Both toggles refresh both labels through SetShowUIText.
		PluginManager.showUI = !PluginManager.showUI;
		SetShowUIText ();
	}

	public void SetDebug () {
		PluginManager.showDebug = !PluginManager.showDebug;
		SetShowUIText ();
	}

	void SetShowUIText (){
		showUITExt.text = !PluginManager.showUI ? "dont show UI" : "show UI";
		showDebugTExt.text = !PluginManager.showDebug ? "dont show Debug" : "show Debug";
	}
}
