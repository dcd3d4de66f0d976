/*
 * Shows every character with its saved headwear, accessory and glasses, and pays a candy reward
 * for sharing a screenshot at most once per 24 hours. FacebookShare captures the GUI camera
 * without the share and back buttons and hands the image to the share call. OnApplicationFocus
 * treats leaving the app and returning at least five seconds later as a completed share. It then
 * sets the next reward time and restarts the countdown that TickTock shows on the share button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ALLETOR.GuiManager;
using UnityEngine;
using UnityEngine.UI;

public class ShareLooksPanelController : GummyGuiPanel
{
	public UICharacter[] characters;

	private Material imgEffectMat;

	public GuiButton shareButton;

	public Text shareButtonText;

	public GuiButton backButton;

	private bool startedSharing;

	private bool sharePopUpArrived;

	private float sharePopUpArriveTime;

	protected internal override void OnOpened(Dictionary<object, object> messages)
	{
		base.OnOpened(messages);
		for (int i = 0; i < characters.Length; i++)
		{
			// Character i takes color i from the config database, so that list needs at least as
			// many entries as characters.
			characters[i].Initialize(CharacterConfigDatabase.Instance.characters[i].color, SaveManager.Instance.GetCharacterGraphicsData(i, CharacterCustomizationPanelController.CategoryType.headwear), SaveManager.Instance.GetCharacterGraphicsData(i, CharacterCustomizationPanelController.CategoryType.accessory), SaveManager.Instance.GetCharacterGraphicsData(i, CharacterCustomizationPanelController.CategoryType.glass));
		}
		shareButtonText.text = "+" + ConfigDatabase.Instance.shareRewardCandyAmount.ToString() + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("GUI.Candy");
		// The countdown runs only while the reward time is still ahead; otherwise the button keeps
		// showing the reward amount.
		if (DateTime.Now < SaveManager.Instance.GetPlayerData().androidShareTimer)
		{
			StartCoroutine(TickTock());
		}
	}

	protected internal override void OnWillClosed(String id)
	{
		base.OnWillClosed(id);
		// Stops TickTock so that it no longer writes to the button once the panel has closed.
		StopAllCoroutines();
	}

	private IEnumerator TickTock()
	{
		TimeSpan span;
		while (true)
		{
			span = SaveManager.Instance.GetPlayerData().androidShareTimer.Subtract(DateTime.Now);
			shareButtonText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Text.RewardTimer"), span.Hours, span.Minutes, span.Seconds);
			// The label refreshes ten times a second. Once one second or less is left, the loop
			// ends and the reward-available text is shown.
			if (span.TotalSeconds <= 1.0)
			{
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
		shareButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Text.RewardAvailable");
	}

	public Texture2D CreateScreenShot()
	{
		// A temporary render texture the size of the screen, with a 16-bit depth buffer, is used
		// and released at the end.
		RenderTexture renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 16);
		Camera guiCamera = GuiCamera.Instance.GetComponent<Camera>();
		guiCamera.targetTexture = renderTexture;
		// The buttons are hidden only for the single Render call, so they don't appear in the
		// image.
		shareButton.gameObject.SetActive(false);
		backButton.gameObject.SetActive(false);
		guiCamera.Render();
		shareButton.gameObject.SetActive(true);
		backButton.gameObject.SetActive(true);
		Texture2D screenShot = new Texture2D(guiCamera.targetTexture.width, guiCamera.targetTexture.height, TextureFormat.RGB24, false);
		// ReadPixels copies from the active render texture, so it has to be set before reading and
		// cleared afterwards.
		RenderTexture.active = renderTexture;
		screenShot.ReadPixels(new Rect(0f, 0f, guiCamera.targetTexture.width, guiCamera.targetTexture.height), 0, 0);
		screenShot.Apply();
		RenderTexture.active = null;
		guiCamera.targetTexture = null;
		RenderTexture.ReleaseTemporary(renderTexture);
		return screenShot;
	}

	public void FacebookShare()
	{
		startedSharing = true;
		Texture2D image = CreateScreenShot();
		SocialHandler.ShareAndroid(image);
	}

	private void OnApplicationFocus(bool focus)
	{
		if (!focus && startedSharing)
		{
			sharePopUpArrived = true;
			sharePopUpArriveTime = Time.realtimeSinceStartup;
		}
		else if (focus)
		{
			// A return counts as a share only if sharing started, the app lost focus and at least
			// 5 real seconds passed. For example, leaving at 100 s and coming back at 104 s pays
			// nothing, while coming back at 106 s pays if the timer has run out.
			if (startedSharing && sharePopUpArrived && Time.realtimeSinceStartup - sharePopUpArriveTime >= 5f)
			{
				// The share is used up on return, so a later leave without a share pays nothing.
				startedSharing = false;
				sharePopUpArrived = false;
				// The reward is given only after the last 24-hour window has passed, so a share
				// made during the countdown pays nothing.
				if (DateTime.Now > SaveManager.Instance.GetPlayerData().androidShareTimer)
				{
					SaveManager.Instance.GetPlayerData().androidShareTimer = DateTime.Now.AddHours(24.0);
					GiveShareReward();
					StartCoroutine(TickTock());
				}
			}
			else
			{
				startedSharing = false;
				sharePopUpArrived = false;
			}
		}
	}

	private void GiveShareReward()
	{
		GummyPanelManager.Instance.OpenMessagePopup("<size=180><color=#ffff00ff>" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.ShareThanks") + "</color></size>\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.ShareReward") + "\n" + string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Message.CandyEarned"), ConfigDatabase.Instance.shareRewardCandyAmount.ToString()), MessagePopupController.CharacterImageType.Positive);
		// The candies are added and saved after the thanks popup is opened.
		SaveManager.Instance.GetPlayerData().totalCandies += ConfigDatabase.Instance.shareRewardCandyAmount;
		SaveManager.Instance.Save();
	}
}
