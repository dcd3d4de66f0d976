/*
 * Scene-level panel manager reached through a lazily found singleton. On Start it takes the first
 * panel from messages sent by the previous scene, falls back to the initially open panel, and
 * forwards any panel arguments. It also builds the argument dictionary for the Message Popup. On
 * the main menu, Escape asks whether to exit.
 */
using System.Collections;
using System.Collections.Generic;
using ALLETOR.GuiManager;
using ALLETOR.Messenger;
using UnityEngine;

public class GummyPanelManager : GuiPanelManager
{
	private static GummyPanelManager instance;

	public static GummyPanelManager Instance
	{
		get
		{
			if (instance == null)
			{
				// The object is found once by a scene search and cached. It is searched again only
				// after the cached object is destroyed, because Unity's == treats destroyed
				// objects as null.
				instance = FindObjectOfType<GummyPanelManager>();
			}
			return instance;
		}
	}

	protected override void Start()
	{
		string panelId = initiallyOpen.id;
		Dictionary<object, object> panelMessages = new Dictionary<object, object>();
		bool hasPanelMessages = false;
		List<Hashtable> messages = Messenger.Instance.ReceiveMessageFromPreviousScene();
		// For OpenPanel, the last message wins. OpenPanelMessage entries from all messages are
		// merged into one dictionary, so a key repeated across messages makes Add throw.
		foreach (Hashtable message in messages)
		{
			if (message != null && message["OpenPanel"] != null)
			{
				panelId = message["OpenPanel"] as string;
			}
			if (message != null && message["OpenPanelMessage"] != null)
			{
				Hashtable openPanelMessage = message["OpenPanelMessage"] as Hashtable;
				foreach (DictionaryEntry entry in openPanelMessage)
				{
					panelMessages.Add(entry.Key, entry.Value);
				}
				hasPanelMessages = true;
			}
		}
		if (panelId.Equals("New Map Panel"))
		{
			// Main Menu panel is added to the panel history before New Map Panel is opened.
			AddPanelHistory("Main Menu panel");
		}
		// When no panel arguments arrived, null is passed instead of an empty dictionary.
		if (!hasPanelMessages)
		{
			OpenPanel(panelId, null);
		}
		else
		{
			OpenPanel(panelId, panelMessages);
		}
	}

	public void OpenMessagePopup(string msg, MessagePopupController.CharacterImageType charImgType, MessagePopupController.ButtonType[] activeButtonTypes, MessagePopupController.IconType iconType = MessagePopupController.IconType.None, string iconText = "")
	{
		Dictionary<object, object> dictionary = new Dictionary<object, object>();
		// The popup receives its text, character image, buttons, icon and icon text under these
		// five keys.
		dictionary.Add("Message", msg);
		dictionary.Add("CharacterImageType", charImgType);
		dictionary.Add("ActiveButtonTypes", activeButtonTypes);
		dictionary.Add("IconImageType", iconType);
		dictionary.Add("IconText", iconText);
		OpenPopup("Message Popup", dictionary);
	}

	public void OpenMessagePopup(string msg, MessagePopupController.CharacterImageType charImgType, MessagePopupController.IconType iconType = MessagePopupController.IconType.None, string iconText = "")
	{
		// new ButtonType[1] holds one element with the enum's default value, so the popup gets a
		// single button of that type.
		OpenMessagePopup(msg, charImgType, new MessagePopupController.ButtonType[1], iconType, iconText);
	}

	protected override void CheckAndroidBackInput()
	{
		if (!Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}
		// On the main menu, Escape asks to quit with No and Exit buttons. Elsewhere it uses the
		// base back handling, but only while PluginManager.canWatchForClover is true.
		if (GetCurrentlyOpenPanelID().Equals("Main Menu panel"))
		{
			Instance.OpenMessagePopup(SmartLocalization.LanguageManager.Instance.GetTextValue("MessagePopup.ExitQuestion"), MessagePopupController.CharacterImageType.Neutral, new MessagePopupController.ButtonType[2]
			{
				MessagePopupController.ButtonType.No,
				MessagePopupController.ButtonType.Exit
			});
		}
		else if (PluginManager.canWatchForClover)
		{
			base.CheckAndroidBackInput();
		}
	}
}
