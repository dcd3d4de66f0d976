using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent bridge to the platform services (ads, store, social, cloud save) plus the game's
/// run-wide flags. The first scene holds it; it survives scene loads and a later copy destroys
/// itself.
/// </summary>
public class PluginManager : MonoBehaviour
{
	public static PluginManager Instance;

	public static bool hardCoreModeOn;

	public static bool endlessModeOn;

	public static bool showUI = true;

	public static bool showDebug;

	public static bool invincible;

	/// <summary>
	/// True on the first main menu open of this run.
	/// </summary>
	public static bool firstStart = true;

	/// <summary>
	/// True until the main menu's first cloud save check has answered.
	/// </summary>
	public static bool wait = true;

	public static bool languageSet;

	public static bool atClover;

	public static bool scrollToLarge;

	public static bool canWatchForClover = true;

	public static bool showEvilHeroes;

	public static bool UsesSocial;

	public static bool restore;

	public static bool restoreDone;

	public static bool restoreSuccess;

	public static int interstitialCounter = 1;

	/// <summary>
	/// An interstitial is shown when the counter is a multiple of this.
	/// </summary>
	public static int interstitialRate = 3;

	public static float waitTimeForAds = 0.5f;

	/// <summary>
	/// Seconds between two clovers.
	/// </summary>
	public static float cloverTime = 14400f;

	public static eIAP productToBuy;

	public static string mapIDForSavedCoordinates = "";

	public static List<Vector3> leadingCoordinates = new List<Vector3>();

	/// <summary>
	/// The runner whose path is recorded for the next try's route line: the leader, while any runs.
	/// </summary>
	public static CharacterMover moverForRecording;

	public static IADAdapter ads;

	public static IAPManager iap;

	public static SocialService social;

	public static CloudSaveService cloudSave;

	public Action unlockedAllLevels;

	public Action freeCandyReward;

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		ads = gameObject.AddComponent<AdAdapterIronSource>();
		ads.Init();
		ads.OnVideoFinished += OnVideoFinished;
		iap = new IAPManager();
		social = new SocialService();
		cloudSave = new CloudSaveService();
		SceneManager.sceneLoaded += AchievementManager.OnSceneLoaded;
		StartCoroutine(SetSavedLanguage());
	}

	/// <summary>
	/// Answers before it returns, since callers read the answer on the next line.
	/// </summary>
	public void IsConnected(Action<bool> callback)
	{
		callback(Application.internetReachability != NetworkReachability.NotReachable);
	}

	/// <summary>
	/// The free-candy video pays its candy, then resumes whoever waits on it (the pause panel).
	/// </summary>
	private void OnVideoFinished(eAdReward reward)
	{
		if (reward == eAdReward.freecandy)
		{
			ShopPanelController.FreeCandyReward();
			if (freeCandyReward != null)
			{
				freeCandyReward();
			}
		}
	}

	/// <summary>
	/// Applies the saved language once the save has loaded; languageSet tells the main menu.
	/// </summary>
	private IEnumerator SetSavedLanguage()
	{
		while (SaveManager.Instance == null)
		{
			yield return null;
		}
		string language = SaveManager.Instance.GetPlayerData().language;
		if (language != "")
		{
			LanguageManager.Instance.ChangeLanguage(language);
		}
		languageSet = true;
	}
}
