/*
 * Runs the options panel: six toggles tied to saved player settings, a language cycler, purchase
 * restoring, and links to leaderboards, achievements and a review prompt. OnOpened subscribes the
 * toggle handlers and calls Initialize, which sets each toggle from saved data or live plugin
 * state. OnWillClosed unsubscribes the handlers and saves, so they only run while the panel is
 * open, and their changes are persisted on close. The music and sound flags reach the AudioMixer
 * through the SetSound coroutine, started on Awake and after either toggle changes. Cloud sync,
 * social login and restoring go through PluginManager and show blocker or message popups while
 * waiting or on failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.Audio;
using System;

public class OptionsPanelController : GummyGuiPanel{
	
	// Toggles
	public ToggleButton musicToggle;
	public ToggleButton soundToggle;
	public ToggleButton graphicsToggle;
	public ToggleButton autoSyncToggle;
	public ToggleButton socialToggle;
	public ToggleButton notificationToggle;

	// Language
	public Text languageText;
	/// <summary>
	/// Refilled from LanguageManager on each Initialize. currentLanguageIndex points into this list
	/// and keeps its previous value if the saved language code is not found.
	/// </summary>
	List<SmartCultureInfo> languages = new List<SmartCultureInfo>();
	int currentLanguageIndex;

	// Scroll
	public ScrollRect buttonsScroll;
	/// <summary>
	/// Set from the scroll position every frame in Update; verticalNormalizedPosition is 1 at the
	/// top and 0 at the bottom.
	/// </summary>
	public Slider buttonsSlider;

    public AudioMixer audioMixer;

    /// <summary>
    /// SetSound waits for SaveManager, so the mixer is still set if this runs before the save
    /// manager exists. The social toggle is hidden on every platform except Android.
    /// </summary>
    void Awake()
    {
        StartCoroutine(SetSound());

        if (Application.platform != RuntimePlatform.Android)
        {
            socialToggle.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        buttonsSlider.value = buttonsScroll.verticalNormalizedPosition;
    }

    protected internal override void OnOpened(Dictionary<object, object> messages)
    {
        base.OnOpened(messages);
        // Scrolls the option list back to the top each time the panel opens.
        buttonsScroll.verticalNormalizedPosition = 1;
        // These subscriptions are paired with the removals in OnWillClosed; without those, each
        // reopening would add every handler once more.
        musicToggle.onToggle += OnMusicToggle;
        soundToggle.onToggle += OnSoundToggle;
        graphicsToggle.onToggle += OnGraphicsToggle;
        autoSyncToggle.onToggle += OnAutoSyncToggle;
        socialToggle.onToggle += OnSocialToggle;
        notificationToggle.onToggle += OnNotificationToggle;
        Initialize();
	}

    protected internal override void OnWillClosed(string id)
    {
        musicToggle.onToggle -= OnMusicToggle;
        soundToggle.onToggle -= OnSoundToggle;
        graphicsToggle.onToggle -= OnGraphicsToggle;
        autoSyncToggle.onToggle -= OnAutoSyncToggle;
        socialToggle.onToggle -= OnSocialToggle;
        notificationToggle.onToggle -= OnNotificationToggle;
        // Persists every setting the toggles and the language button changed while the panel was
        // open.
        SaveManager.Instance.Save();
		base.OnWillClosed(id);
	}

    /// <summary>
    /// Sets each toggle to 1 for on and 0 for off. Auto-sync shows on only when the saved flag is
    /// set, a cloud save plugin exists and it reports support. The social toggle reflects the live
    /// login state rather than saved data.
    /// </summary>
    private void Initialize()
    {
		musicToggle.Initialize(SaveManager.Instance.GetPlayerData().musicEnabled ? 1 : 0);
		soundToggle.Initialize(SaveManager.Instance.GetPlayerData().soundEnabled ? 1 : 0);
		graphicsToggle.Initialize(SaveManager.Instance.GetPlayerData().highQuality ? 1 : 0);
		autoSyncToggle.Initialize(SaveManager.Instance.GetPlayerData().autoSyncEnabled && PluginManager.cloudSave != null && PluginManager.cloudSave.IsCloudSaveSupported() ? 1 : 0);
		socialToggle.Initialize(PluginManager.social.IsLoggedIn() ? 1 : 0);
		notificationToggle.Initialize(SaveManager.Instance.GetPlayerData().wantNotification ? 1 : 0);

        // Finds the saved language's index. ChangeLanguage then reapplies it, which also writes
        // the same code back to player data and shows the language's native name.
        languages = LanguageManager.Instance.GetSupportedLanguages();
		for (int i = 0; i < languages.Count; i++) {
			if (languages[i].languageCode.Equals(SaveManager.Instance.GetPlayerData().language))
			{
				currentLanguageIndex = i;
				break;
			}
		}
		ChangeLanguage(currentLanguageIndex);
		autoSyncToggle.SetInteractable(true);
    }

    /// <summary>
    /// Polls once per frame until the social plugin reports a login, then sets the social toggle.
    /// Until then it keeps running, unless the MonoBehaviour's coroutines are stopped.
    /// </summary>
    IEnumerator CheckButtons()
    {
        while (!PluginManager.social.IsLoggedIn())
        {
            yield return null;
        }

        socialToggle.Initialize(PluginManager.social.IsLoggedIn() ? 1 : 0);
    }

    #region Toggles

	/// <summary>
	/// Sets the sound flag and the global AudioListener volume directly: 0 silences all audio and 1
	/// restores it. It does not touch the music flag or the mixer.
	/// </summary>
	public void OnMusicAndSoundToggle(int state)
	{
		if(state == 0)
		{
			SaveManager.Instance.GetPlayerData().soundEnabled = false;
            AudioListener.volume = 0;

            AnalyticsManager.LogEvent("SoundTurnedOff", null);
        }
		else
		{
			SaveManager.Instance.GetPlayerData().soundEnabled = true;
            AudioListener.volume = 1;

            AnalyticsManager.LogEvent("SoundTurnedOn", null);
        }
	}

	/// <summary>
	/// Stores and logs the music flag, then restarts SetSound so the mixer follows the new value.
	/// </summary>
	public void OnMusicToggle(int state)
	{
		if(state == 0)
		{
			SaveManager.Instance.GetPlayerData().musicEnabled = false;

            AnalyticsManager.LogEvent("MusicTurnedOff", null);
        }
		else
		{
			SaveManager.Instance.GetPlayerData().musicEnabled = true;

            AnalyticsManager.LogEvent("MusicTurnedOn", null);
        }
        StartCoroutine(SetSound());
	}

    public void OnSoundToggle(int state)
    {
        if (state == 0)
        {
            SaveManager.Instance.GetPlayerData().soundEnabled = false;

            AnalyticsManager.LogEvent("SoundTurnedOff", null);
        }
        else
        {
            SaveManager.Instance.GetPlayerData().soundEnabled = true;

            AnalyticsManager.LogEvent("SoundTurnedOn", null);
        }

        StartCoroutine(SetSound());
    }

    /// <summary>
    /// Applies both saved flags to the mixer. A disabled channel's exposed volume is pinned at -80
    /// dB, the mixer's silent floor. An enabled one is cleared, so it returns to the value the
    /// mixer itself gives it.
    /// </summary>
    IEnumerator SetSound()
    {
        while (SaveManager.Instance == null)
        {
            yield return null;
        }

        if (!SaveManager.Instance.GetPlayerData().musicEnabled)
        {
            audioMixer.SetFloat("MusicVolume", -80);
        }
        else
        {
            audioMixer.ClearFloat("MusicVolume");
        }
        if (!SaveManager.Instance.GetPlayerData().soundEnabled)
        {
            audioMixer.SetFloat("SoundVolume", -80);
        }
        else
        {
            audioMixer.ClearFloat("SoundVolume");
        }

    }

	/// <summary>
	/// Stores and logs the quality choice; nothing in this method applies it to rendering.
	/// </summary>
	void OnGraphicsToggle(int state) {
		if(state == 0)
		{
			SaveManager.Instance.GetPlayerData().highQuality = false;

            AnalyticsManager.LogEvent("QualitySetLow", null);
        }
		else
		{
			SaveManager.Instance.GetPlayerData().highQuality = true;

            AnalyticsManager.LogEvent("QualitySetHigh", null);
        }
	}

	/// <summary>
	/// A message popup on top is closed first. With no cloud save plugin, or one that reports no
	/// support, the toggle and the saved flag are forced off and a message explains why. Turning
	/// sync off just clears the flag. Turning it on opens a blocker and synchronizes; the callback
	/// closes the blocker and reruns Initialize whatever the success value, so all toggles show the
	/// state after syncing.
	/// </summary>
	public void OnAutoSyncToggle(int state)
	{
		if(GummyPanelManager.Instance.GetTopPopup() != null && GummyPanelManager.Instance.GetTopPopup().Equals("Message Popup"))
		{
			GummyPanelManager.Instance.CloseTopPopup();
		}

		if(PluginManager.cloudSave == null)
		{
			autoSyncToggle.Initialize(0);
			SaveManager.Instance.GetPlayerData().autoSyncEnabled = false;
            GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + 
			                                            LanguageManager.Instance.GetTextValue ("Message.CloudProblem") + "\n" + 
			                                            LanguageManager.Instance.GetTextValue ("Message.TryLater") + 
			                                            "</color>",
			                                            MessagePopupController.CharacterImageType.Negative,
                                                        MessagePopupController.IconType.None, string.Empty);
			return;
		}

		if(!PluginManager.cloudSave.IsCloudSaveSupported())
		{
			GummyPanelManager.Instance.OpenMessagePopup("<color=#00DDFFFF>" + LanguageManager.Instance.GetTextValue ("Message.CloudPlayServices") +
				"</color>",
                MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
			autoSyncToggle.Initialize(0);
			SaveManager.Instance.GetPlayerData().autoSyncEnabled = false;
			return;
		}

		if(state == 0)
		{
			SaveManager.Instance.GetPlayerData().autoSyncEnabled = false;
		}
		else
		{
			SaveManager.Instance.GetPlayerData().autoSyncEnabled = true;
			GummyPanelManager.Instance.OpenPopup("Blocker Popup", null);
			SaveManager.Instance.Syncronize((bool success)=>{
				GummyPanelManager.Instance.ClosePopup("Blocker Popup");
				Initialize();
			});
			return;
		}
	}

	/// <summary>
	/// Turning social off logs out, clears auto-sync and resets both toggles. Turning it on only
	/// requests a login; CheckButtons sets the toggle once the login is reported.
	/// </summary>
	public void OnSocialToggle(int state)
    {
		if(state == 0)
		{
			PluginManager.UsesSocial = false;
			SaveManager.Instance.GetPlayerData().autoSyncEnabled = false;
			PluginManager.social.Logout();
			autoSyncToggle.Initialize(0);
			socialToggle.Initialize(0);
		}
		else
		{
			PluginManager.UsesSocial = true;
			PluginManager.social.Login();
            StartCoroutine(CheckButtons());
		}
	}

    public void OnNotificationToggle(int state)
    {
        if (state == 0)
        {
            SaveManager.Instance.GetPlayerData().wantNotification = false;
        }
        else
        {
            SaveManager.Instance.GetPlayerData().wantNotification = true;
        }
    }

    #endregion

    #region Language Button
    /// <summary>
    /// Cycles through the supported languages, wrapping after the last. Example: with three
    /// languages, index 2 becomes 3, which is reset to 0.
    /// </summary>
    public void ButtonLanugagePressed()
	{
		currentLanguageIndex ++;
		if(currentLanguageIndex >= languages.Count)
		{
			currentLanguageIndex = 0;
		}
		ChangeLanguage(currentLanguageIndex);
	}

    /// <summary>
    /// Applies the language at once, stores its code in player data to be saved on close, and shows
    /// its native name on the button.
    /// </summary>
    void ChangeLanguage(int index)
	{
		LanguageManager.Instance.ChangeLanguage(languages[index].languageCode);
		SaveManager.Instance.GetPlayerData().language = languages[index].languageCode;
		languageText.text = languages[index].nativeName;
	}
	#endregion

    #region Restore Purchases
	public void ButtonRestorePurchases()
	{
		StartCoroutine(RestorePurchases());
	}

    /// <summary>
    /// Resets the shared PluginManager restore flags before calling RestorePurchase, then polls
    /// every 0.1 s until restoreDone is set. restoreSuccess starts true, so the outcome counts as a
    /// success unless something clears it during the restore.
    /// </summary>
    IEnumerator RestorePurchases()
    {
		if(PluginManager.iap != null && PluginManager.iap.IsAvailable())
		{
			PluginManager.restore = true;
			PluginManager.restoreSuccess = true;
			PluginManager.restoreDone = false;
			GummyPanelManager.Instance.OpenPopup("Blocker Popup", null);
			PluginManager.iap.RestorePurchase();
			float timer = 0;
			while(!PluginManager.restoreDone)
			{
				timer += Time.deltaTime;
				yield return new WaitForSeconds(0.1f);
			}
			// Closes the blocker only if it is still the top popup.
			if(GummyPanelManager.Instance.GetTopPopup() != null && GummyPanelManager.Instance.GetTopPopup().Equals("Blocker Popup"))
			{
				GummyPanelManager.Instance.ClosePopup("Blocker Popup");
			}
			// The restore flag is cleared before the result message opens.
			PluginManager.restore = false;
			if(PluginManager.restoreSuccess)
			{
				GummyPanelManager.Instance.OpenMessagePopup(LanguageManager.Instance.GetTextValue("Message.RestoreSuccess"),
                    MessagePopupController.CharacterImageType.Positive, MessagePopupController.IconType.None, string.Empty);
			}
			else
			{
				GummyPanelManager.Instance.OpenMessagePopup("<color=#ff0000ff>" + LanguageManager.Instance.GetTextValue("Message.RestoreFail") + "\n" +
                    LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>",
                    MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
			}
		}
		else
		{
			// With no IAP plugin, or one that is not available, the failure message is shown at
			// once.
			GummyPanelManager.Instance.OpenMessagePopup("<color=#ff0000ff>" + LanguageManager.Instance.GetTextValue("Message.RestoreFail") + "\n" +
                LanguageManager.Instance.GetTextValue("Message.TryLater") + "</color>",
                MessagePopupController.CharacterImageType.Negative, MessagePopupController.IconType.None, string.Empty);
		}
	}
	#endregion

    #region Leaderboards and Achievements
    public void OnOpenLeaderBoards()
	{
        PluginManager.social.ShowLeaderboards();
	}

	public void OnOpenAchievements()
	{
        PluginManager.social.ShowAchievements();
	}

	public void RateIt() {
		SocialHandler.AskForReview ();
	}
	#endregion

}
