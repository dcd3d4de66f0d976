/*
 * Runs one level scene from start to end. On Awake it prepares the scene for the mode chosen by
 * the PluginManager flags, and on Start it fades in from black. It records the leader's route
 * during play and draws the route from the previous run. It can rebuild the run from checkpoint
 * data. When the game ends it logs analytics, submits a score and unlocks items. Other components
 * reach it through the Instance singleton and the public Action events; OnEnable subscribes its
 * own handlers to the starting, ending, pause and light-speed events. A 1x1 texture drawn over the
 * whole screen in OnGUI provides every fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public class GameStateController : MonoBehaviour {

	public enum GameStates {
		OnBoostPanel,
		InGame,
		GameEnded
	}

	//Történet mentesre váró dolgai
	public GameObject lastMirrorPickUpObject;
    /// <summary>
    /// Each event starts with an empty handler, so it can be invoked while nothing else has
    /// subscribed.
    /// </summary>
    public Action<bool> OnLightSpeedPickUp = (bool a) => { };
    public Action<bool> OnJetPackPickUp = (bool a) => { };
    public Action OnMirrorPickUp = () => {};
    public Action OnGameStarting = () => {};
    public Action<bool> OnGameEnding = (bool a) => { };
    public Action<float> OnLeaderDiedAtX = (float a) => { };
    public Action<float> OnPopulationChange = (float a) => { };
    public Action<float> OnCandyChange = (float a) => { };
    public Action OnIntroducedBoosts = () => { };
    public Action<bool> OnGamePaused = (bool a) => { };
    public Action OnResetForEndless = () => { };
	private static GameStateController instance;
	/// <summary>
	/// Eased towards 2 or back to 1 by LightSpeed through LerpSpeedTo.
	/// </summary>
	public float characterSpeedMultiplier = 1.0f;
	//Adott pályán tartósan aktivált checkpointok id-ai tömbönként
	public List<int> activatedCheckPointIDs = new List<int>();
	/// <summary>
	/// Replaced by the snapshot passed to InitializeLevelFromCheckPoint.
	/// </summary>
	public CheckPointData cpData = new CheckPointData();
	//Tartósan felnyitott bezártan talált karakterek ID-i
	public List<int> alreadyReleasedCharIDs = new List<int>();
	public List<int> laserTrapsNeedsToSwitched = new List<int>();
	/// <summary>
	/// Static, so it outlives the scene; Awake resets it to 0, and SaveLevelData and the score
	/// formula read it.
	/// </summary>
	public static int savedPeople;
	public bool startedFromCheckPoint;
	Vector3[] drawnCoordinates = new Vector3[] { };
	public float levelStartTime;
	/// <summary>
	/// Makes SaveLevelData report the rescued-heroes achievement only once per controller.
	/// </summary>
	private bool reported;
	public Material lineRouteMaterial;
	/// <summary>
	/// Filled only by the hardcore branch of Awake.
	/// </summary>
	public ReleasableChar[] releasableCharacters = new ReleasableChar[] { };
	public GameObject[] candiesToRemove = new GameObject[] { };
	public List<GameObject> endlessShouldBeDestroyed = new List<GameObject>();
	public GameObject mineTrapPrefab;
	public bool gameIsPaused = false;
	public GameStates currentGameState;

	public static GameStateController Instance {

		get {
			if (instance == null) {
				// Returns null when no GameStateController exists in the scene; the result is
				// cached after the first successful lookup.
				instance = FindObjectOfType<GameStateController>();
			}

			return instance;
		}

	}

	void Awake() {
		PluginManager.ads.CacheFullscreenAd();
		// Only advances the counter when it is not a multiple of the rate, e.g. with a rate of 3,
		// a counter of 4 becomes 5 but a counter of 6 stays 6.
		if (PluginManager.interstitialCounter%PluginManager.interstitialRate != 0) {
			PluginManager.interstitialCounter ++;
		}
		QualitySettings.vSyncCount = 0;
		Time.timeScale = 1;
		savedPeople = 0;
		// In hardcore mode, characters waiting to be rescued become mines and all candies are
		// removed, so nothing in the level can be rescued or collected.
		if (PluginManager.hardCoreModeOn) {
			releasableCharacters = FindObjectsOfType<ReleasableChar>();
			for (int i = 0; i < releasableCharacters.Length; i++) {
				// Characters flagged this way are removed without a mine taking their place.
				if (releasableCharacters[i].shouldNotTurnIntoMineInHardcoreMode) {
					Destroy(releasableCharacters[i].gameObject);
				}
				else {
					// The mine is placed at the character's "MinePosition" child and under the
					// same parent, so it stays in the character's local hierarchy.
					Vector3 minePos = releasableCharacters[i].transform.Find("MinePosition").transform.position;
					GameObject mine = Instantiate(mineTrapPrefab, minePos, releasableCharacters[i].transform.rotation, releasableCharacters[i].transform.parent);
					// Multiplies the mine's Y scale by the character's Y scale, so a character
					// flipped vertically gives a flipped mine.
					mine.transform.localScale = new Vector3(mine.transform.localScale.x, mine.transform.localScale.y * releasableCharacters[i].transform.localScale.y, mine.transform.localScale.z);
					Destroy(releasableCharacters[i].gameObject);
				}
			}
			candiesToRemove = GameObject.FindGameObjectsWithTag("Candy");
			for (int i = 0; i < candiesToRemove.Length; i++) {
				Destroy(candiesToRemove[i]);
			}
		}
		else
		if (!PluginManager.endlessModeOn) {
			// Only normal levels draw the previous route; endless mode draws nothing.
			StartCoroutine(DrawLine());
		}
	}
		
	void Start() {
		if (!PluginManager.endlessModeOn) {
			SaveManager.Instance.GetPlayerData().lastPlayedLevelID = SceneManager.GetActiveScene().name;
		}
		if (PluginManager.hardCoreModeOn) {
			SaveManager.Instance.GetPlayerData().lastPlayedGameMode = 1;
		} else {
			SaveManager.Instance.GetPlayerData().lastPlayedGameMode = 0;
		}
        {
			GameObject container = ConfigDatabase.Instance.splashObject;
			// Starts fully covered and clears the cover over half a second.
			FadeOutUnder(0.5f);
		}
	}
    void GameStarting() {
        if (!PluginManager.hardCoreModeOn && !PluginManager.endlessModeOn) {
            // Started by its string name so that GameEnding can stop it with
            // StopCoroutine("SavePosition").
            StartCoroutine("SavePosition");
        }
		if (PluginManager.hardCoreModeOn) {
			// Counts every hardcore attempt, whether or not it is won.
			SaveManager.Instance.GetPlayerData().TotalHardcoreTries++;
		}
		currentGameState = GameStates.InGame;
    }
	IEnumerator DrawLine() {
		// Waits one frame at a time until the SaveManager exists, because the level lookup below
		// needs it.
		while(SaveManager.Instance == null) {
			yield return null;
		}
		// The recorded route is drawn only when it was recorded on this same level.
		if (PluginManager.mapIDForSavedCoordinates.Equals(SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).id)) {
			drawnCoordinates = PluginManager.leadingCoordinates.ToArray();
			if (drawnCoordinates.Length != 0) {
				LineRenderer routeLine = gameObject.AddComponent<LineRenderer>();
				routeLine.material = lineRouteMaterial;
				// Both shader values grow with the number of points, e.g. 100 recorded points give
				// 13.69 and 11.8.
				routeLine.material.SetFloat("_AlphaFadeShortness", drawnCoordinates.Length * 0.1369f);
				routeLine.material.SetFloat("_XTiling", drawnCoordinates.Length * 0.118f);
				routeLine.SetWidth(1.2f, 1.2f);
				routeLine.SetVertexCount(drawnCoordinates.Length);
				routeLine.SetPositions(drawnCoordinates);
			}
		}
		yield break;
	}
	IEnumerator SavePosition() {
		// Clears the previous route and tags the new one with this level's id, which DrawLine
		// later compares against.
		PluginManager.leadingCoordinates = new List<Vector3>();
		PluginManager.mapIDForSavedCoordinates = SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).id;
		while(true) {
			if(PluginManager.moverForRecording != null) {
				// Samples the recorded mover's collider centre, raised by 0.5 or lowered by 0.5
				// when gravity is inverted, at z of -1.
				PluginManager.leadingCoordinates.Add(new Vector3
					(PluginManager.moverForRecording.physicalCollider.bounds.center.x, 
						PluginManager.moverForRecording.physicalCollider.bounds.center.y + (!PluginManager.moverForRecording.gravityInversed ? 0.5f : -0.5f), 
						-1f
					));
			}
			// Samples 20 times per second until GameEnding stops the coroutine.
			yield return new WaitForSeconds(0.05f);
		}
	}

	void OnCheckPointNotification(CheckPointData data) {
		InitializeLevelFromCheckPoint(data);
	}
		
	/// <summary>
	/// Rebuilds the level state from a checkpoint snapshot; cpData is replaced at the very end.
	/// </summary>
	void InitializeLevelFromCheckPoint(CheckPointData cpDat) {
		startedFromCheckPoint = true;

		//AnalyticsLogCheckpointRelated
		if (SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name) != null) {
			// The LevelData lookup can return null, so the counter is raised only when this scene
			// has saved data.
			SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).numberOfCheckPointsUsed ++;
		}

		// Shares the snapshot's list instead of copying it, so changes to either list show in
		// both; released IDs below are copied.
		activatedCheckPointIDs = cpDat.alreadyActivatedCheckPointIDs;
		//Checkpointok visszarakása
		for (int i = 0; i < cpDat.alreadyActivatedCheckPointIDs.Count; i++) {
			// IDs index directly into the checkpoint and character arrays, so they must be valid
			// indices there.
			CheckPointContainer.Instance.checkPoints[cpDat.alreadyActivatedCheckPointIDs[i]].SetToAlreadyActivated();
		}

		//Már megmentett karakterek visszarakása
		for (int i = 0; i < cpDat.alreadyReleasedCharacterIDs.Count; i++) {
			MapContainer.Instance.releasableCharacters[cpDat.alreadyReleasedCharacterIDs[i]].SetToReleased();
		}
		alreadyReleasedCharIDs = new List<int>(cpDat.alreadyReleasedCharacterIDs);
		// The checkpoint cost is charged unless the restart came from a video or free checkpoints
		// were purchased.
		if (!cpDat.videoRestart && !SaveManager.Instance.GetPlayerData().freeCheckpointsPurchased) {
			SaveManager.Instance.GetPlayerData().totalCandies -= ConfigDatabase.Instance.checkPointCost;
			AchievementManager.candyUsed += ConfigDatabase.Instance.checkPointCost;
			AchievementManager.IncrementalAchievements(4);
		}
		// Listeners first receive the charged total; Coins is then overwritten with the snapshot's
		// candy count further down.
		CharacterHandler.Instance.Coins = SaveManager.Instance.GetPlayerData().totalCandies;
		OnCandyChange(CharacterHandler.Instance.Coins);

		// Shifts the start time back so that elapsed time keeps counting from the original run,
		// e.g. a checkpoint reached at 40 s gives -40, so 10 s after the restart the time reads
		// 50.
		levelStartTime -= cpDat.levelTimeWhenDiscovered;

		//Checkponton belüli szükséges dolgok visszatöltése
		CheckPoint cp = CheckPointContainer.Instance.checkPoints[cpDat.checkPointID];
		// Moves only X and Y of the camera onto the spawn point and keeps its Z depth.
		Camera.main.transform.position = new Vector3(cp.spawnPoint.transform.position.x, cp.spawnPoint.transform.position.y, Camera.main.transform.position.z);
		CharacterHandler.Instance.spawnPosition.transform.position = cp.spawnPoint.transform.position;
		CharacterHandler.Instance.numberOfCharacters = cpDat.numberOfCharacters;
		CharacterHandler.Instance.Coins = cpDat.numberOfCandies;
		CharacterHandler.Instance.startWithInversedDirection = cpDat.isInversedCheckPoint;

		//5 kocka behúzó lezáró cuccok kapcsolása
		for (int i = 0; i < cpDat.switchedLaserTraps.Count; i++) {
			// Re-applies each laser trap switch recorded in the snapshot.
			MapContainer.Instance.laserTraps[cpDat.switchedLaserTraps[i]].SwitchLaserTrap(true);
		}

		this.cpData = cpDat;
	}

	/// <summary>
	/// Stores this run's result; any exception inside is caught and only logged.
	/// </summary>
	public void SaveLevelData() {
		try {
			LevelData level = SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name);	
			if (!reported) {
				AchievementManager.savedHeroes = savedPeople;
				AchievementManager.IncrementalAchievements(0);
				reported = true;
			}

			// Stars and totals are recalculated only when this run beats the level's saved best.
			if(savedPeople > level.releasedCharacters) {

				// One star for rescuing anyone, one more above 55% of the rescuable characters and
				// one more above 90%, e.g. 6 of 10 gives 2 stars and 10 of 10 gives 3.
				int stars = 0;
				if (savedPeople > 0)
					stars ++;

				if (((float)savedPeople/(float)level.numberOfReleasableChars) > 0.55f)
					stars++;

				if (((float)savedPeople/(float)level.numberOfReleasableChars) > 0.9f)
					stars++;


				level.releasedCharacters = savedPeople;
				level.achievedStars = stars;

				int totalStars = 0;
				int totalChars = 0;
				// Totals are recomputed across every level of every section rather than
				// incremented, so a replayed level is not counted twice.
				foreach (SectionData sectionData in SaveManager.Instance.GetMapData().sectionDataList) {
					foreach (LevelData ldata in sectionData.levelDataList) {
						totalChars += ldata.releasedCharacters;
						totalStars += ldata.achievedStars;
					}
				}
				SaveManager.Instance.GetPlayerData().totalCharactersRescued = totalChars;
				SaveManager.Instance.GetPlayerData().totalStars = totalStars;

				int hardCorePerfectLevelCount = 0;
				foreach (SectionData sectionData in SaveManager.Instance.GetMapData().sectionDataList) {
					foreach (LevelData ldata in sectionData.levelDataList) {
						if(ldata.achievedStars >= 3) {
							hardCorePerfectLevelCount++;
						}
					}
				}
                // Reported once at least 30 levels have 3 or more stars.
                if (hardCorePerfectLevelCount >= 30) {
                    AchievementManager.ReportAchievement(eAchievement.stars90);
                }

				// Scales total stars onto a 0–81 range, e.g. 63 stars give 27.
				float calculateSc = (Convert.ToSingle(SaveManager.Instance.GetPlayerData().totalStars) / 189.000f) * 81.000f;
				float possibleScStars = (calculateSc - SaveManager.Instance.GetPlayerData().achievementStars);
				// Only the increase since the last stored value is reported, and the stored value
				// is truncated to an int.
				SaveManager.Instance.GetPlayerData().achievementStars = (int)calculateSc;
                PluginManager.social.ReportAchievement(eAchievement.complete, possibleScStars, true);

				//AnalyticsLogEndOfLevel
				Dictionary<string, string> charsSaved = new Dictionary<string, string>();
				// Totals are logged rounded down to steps of 10, and candies below to steps of 50.
				charsSaved.Add("characters", AnalyticsManager.RoundDown(SaveManager.Instance.GetPlayerData().totalCharactersRescued, 10).ToString());
				AnalyticsManager.LogEvent("CharactersRescuedTotal", charsSaved);	
				Dictionary<string, string> starsSaved = new Dictionary<string, string>();
				starsSaved.Add("stars", AnalyticsManager.RoundDown(SaveManager.Instance.GetPlayerData().totalStars, 10).ToString());
				AnalyticsManager.LogEvent("StarsCollectedTotal", starsSaved);	

			}

			//AnalyticsLogEndOfLevel
			if (CharacterHandler.Instance.candiesCollectedThisLevel > 0) {
				// Logged only when candies were collected in this level; the candy total itself is
				// saved after this block in either case.
				Dictionary<string, string> candiesSaved = new Dictionary<string, string>();
				candiesSaved.Add("candies", AnalyticsManager.RoundDown(SaveManager.Instance.GetPlayerData().totalCandies, 50).ToString());
				AnalyticsManager.LogEvent("CandiesCollectedTotal", candiesSaved);	
			}	


			//Candy count mentése
			SaveManager.Instance.GetPlayerData().totalCandies = CharacterHandler.Instance.Coins;

		} catch {
            Debug.LogError("Nem található a pálya az adatbázisban");
		}
	}

	void OnEnable() {
		OnLightSpeedPickUp += LightSpeed;
		OnGameEnding += GameEnding;
        OnGameStarting += GameStarting;
		OnGamePaused += UpdatePauseState;
	}

	void UpdatePauseState(bool pause) {
		gameIsPaused = pause;
	}
		
	/// <summary>
	/// Handles the end of a game; endless runs only log analytics, and normal or hardcore levels
	/// also score, and unlock items on a win.
	/// </summary>
	void GameEnding(bool win) {
		currentGameState = GameStates.GameEnded;
		// Mirrors the condition under which GameStarting started the recording.
		if(!PluginManager.hardCoreModeOn && !PluginManager.endlessModeOn) {
			StopCoroutine("SavePosition");	
		}

		if(PluginManager.endlessModeOn) {
			Dictionary<string, string> endlessFinished = new Dictionary<string, string>();
			endlessFinished.Add("tries", SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).tries.ToString());
			endlessFinished.Add("tripleJumpUsed", CharacterHandler.Instance.boostData.tripleJumpActivated.ToString());
			endlessFinished.Add("helmetUsed", CharacterHandler.Instance.boostData.helmetActivated.ToString());
			endlessFinished.Add("time", Convert.ToInt32(Time.timeSinceLevelLoad - levelStartTime).ToString());
			endlessFinished.Add("traveledDistance", Convert.ToInt32(EndlessController.instance.traveledDistance).ToString());
			AnalyticsManager.LogEvent("EndlessFinished", endlessFinished);
		} else if (SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name) != null) {
			//Elérhető boostokból használt boostok adatait küldöm először
			Dictionary<string, string> levelFinished = new Dictionary<string, string>();
			levelFinished.Add("level", SceneManager.GetActiveScene().name);
			levelFinished.Add("success", win.ToString());
			levelFinished.Add("tries", SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).tries.ToString());
			levelFinished.Add("candyMagnetUsed", CharacterHandler.Instance.boostData.magnetActiavetd.ToString());
			levelFinished.Add("tripleJumpUsed", CharacterHandler.Instance.boostData.tripleJumpActivated.ToString());
			levelFinished.Add("helmetUsed", CharacterHandler.Instance.boostData.helmetActivated.ToString());
			levelFinished.Add("doubleCharactersUsed", CharacterHandler.Instance.boostData.charDoublerActivated.ToString());
			levelFinished.Add("checkpointsUsed", SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).numberOfCheckPointsUsed.ToString());
			levelFinished.Add("candies", CharacterHandler.Instance.candiesCollectedThisLevel.ToString());
			levelFinished.Add("time", Convert.ToInt32(Time.timeSinceLevelLoad - levelStartTime).ToString());
			AnalyticsManager.LogEvent("LevelFinished", levelFinished);



            // Score is 100 × (saved² + leaderboard id as int), multiplied by 100 in hardcore, plus
            // 40 per candy, minus 20 per checkpoint used and 5 per second. For example, 5 saved,
            // an id cast to 0, normal mode, 10 candies, 1 checkpoint and 60 s give 2500 + 400 − 20
            // − 300 = 2580.
            int score = (100 * (((savedPeople * savedPeople) + (int)SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).leaderboardID)) * (!PluginManager.hardCoreModeOn ? 1 : 100) + CharacterHandler.Instance.candiesCollectedThisLevel * 40) - (SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).numberOfCheckPointsUsed * 20) - (Convert.ToInt32(Time.timeSinceLevelLoad - Instance.levelStartTime) * 5);
            // Zero or negative scores are not submitted.
            if (PluginManager.social != null && score > 0) {
                PluginManager.social.SubmitScore(SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).leaderboardID, score);
            }
            Logger.Log("Figyelni: score: " + score);
			if (win) {
				if (PluginManager.hardCoreModeOn && !SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).hardCoreModeCompleted) {
					// The hardcore completion achievement advances only the first time this level
					// is won in hardcore.
					AchievementManager.IncrementalAchievements(10);
					SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).hardCoreModeCompleted = true;
				}
				// Clears the level's checkpoint count after a win, so it no longer reduces the
				// score of the next run.
				SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).numberOfCheckPointsUsed = 0;
				List<CharacterGraphicsData> newUnlocks = new List<CharacterGraphicsData>();
				string activeSceneName = SceneManager.GetActiveScene().name;
				// Unlocks every locked item tied to this scene by name, across accessories,
				// headwear and glasses.
				foreach(CharacterGraphicsData cData in SaveManager.Instance.GetGraphicsCollection().characterAccessories) {
					if(!cData.itemUnlocked && (cData.unlockedOnLevel == activeSceneName)) {
						newUnlocks.Add(cData);
						cData.itemUnlocked = true;
					}
				}

				foreach(CharacterGraphicsData cData in SaveManager.Instance.GetGraphicsCollection().characterHeadwears) {
					if(!cData.itemUnlocked && (cData.unlockedOnLevel == activeSceneName)) {
						newUnlocks.Add(cData);
						cData.itemUnlocked = true;
					}
				}

				foreach(CharacterGraphicsData cData in SaveManager.Instance.GetGraphicsCollection().characterGlasses) {
					if(!cData.itemUnlocked && (cData.unlockedOnLevel == activeSceneName)) {
						newUnlocks.Add(cData);
						cData.itemUnlocked = true;
					}
				}
				// Hardcore wins unlock items silently without the popup.
				if(newUnlocks.Count != 0 && !PluginManager.hardCoreModeOn) {
					StartCoroutine(ShowPopup());
				}
				// Winning this level also shows the endless-mode popup.
				if(activeSceneName.Equals("antigravity_001")) {
					StartCoroutine(ShowUnlockedEndless());
				}
			}
		}
	}
	/// <summary>
	/// Waits one second, then shows a random localized congratulation above the new-item message.
	/// </summary>
	IEnumerator ShowPopup() {
		yield return new WaitForSeconds(1.0f);
        GummyPanelManager.Instance.OpenMessagePopup("<size=190><color=#ffff00ff>" + SmartLocalization.LanguageManager.Instance.GetTextValue(MessageVariants.congratulationVariants[UnityEngine.Random.Range(0, MessageVariants.congratulationVariants.Length)]) + "</color></size>\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.NewItemUnlocked"), MessagePopupController.CharacterImageType.Customization, new MessagePopupController.ButtonType[2] { MessagePopupController.ButtonType.Customization, MessagePopupController.ButtonType.Close }, MessagePopupController.IconType.None, string.Empty);
		yield break;
	}

	/// <summary>
	/// Same delayed popup as ShowPopup, offering Yes and Close for the endless-mode message.
	/// </summary>
	IEnumerator ShowUnlockedEndless() {
		yield return new WaitForSeconds(1.0f);
        GummyPanelManager.Instance.OpenMessagePopup("<size=190><color=#ffff00ff>" + SmartLocalization.LanguageManager.Instance.GetTextValue(MessageVariants.congratulationVariants[UnityEngine.Random.Range(0, MessageVariants.congratulationVariants.Length)]) + "</color></size>\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("Message.EndlessUnlocked"), MessagePopupController.CharacterImageType.Positive, new MessagePopupController.ButtonType[2] { MessagePopupController.ButtonType.Yes, MessagePopupController.ButtonType.Close }, MessagePopupController.IconType.None, string.Empty);
		yield break;
	}
		
	void LightSpeed(bool entering) {
		if (entering) {
			StartCoroutine(LerpSpeedTo(2.0f));
		}
		else {
			StartCoroutine(LerpSpeedTo(1.0f));
		}
	}

	/// <summary>
	/// Eases from the current multiplier to the target over about one second of scaled time, e.g.
	/// from 1 to 2 it passes about 1.5 halfway through.
	/// </summary>
	IEnumerator LerpSpeedTo(float amount) {
		float timer = 0;
		float oldValue = characterSpeedMultiplier;
		while(timer <= 1.0f) {
			timer += Time.deltaTime;
			characterSpeedMultiplier = Mathf.Lerp(oldValue, amount, timer);
			yield return null;
		}
	}

	private Texture2D darkenTexture;
	private bool shouldCoverScreenWithTexture;
	private float alphaCoverance;
	private bool initedFade = false;
	/// <summary>
	/// Covers the screen and raises the darkness to opaque; the cover stays on when it finishes.
	/// </summary>
	IEnumerator FadeIn(float seconds) {
		shouldCoverScreenWithTexture = true;
		float timer = 0.0f;
		while(timer <= seconds) {
			// Uses unscaled time so the fade still runs while Time.timeScale is 0.
			timer += Time.unscaledDeltaTime;
			alphaCoverance = Mathf.Lerp(0.0f, 1.0f, timer/seconds);
			darkenTexture.SetPixel(1,1, new Color(0.0f, 0.0f,0.0f,alphaCoverance));
			darkenTexture.Apply();
			yield return null;
		}
	}
	/// <summary>
	/// Lowers the darkness from opaque to clear using scaled time, then removes the cover.
	/// </summary>
	IEnumerator FadeOut(float seconds) {
		shouldCoverScreenWithTexture = true;
		float timer = 0.0f;
		while(timer <= seconds) {
			timer += Time.deltaTime;
			alphaCoverance = Mathf.Lerp(1.0f, 0.0f, timer/seconds);
			darkenTexture.SetPixel(1,1, new Color(0.0f, 0.0f,0.0f,alphaCoverance));
			darkenTexture.Apply();
			yield return null;
		}

		shouldCoverScreenWithTexture = false;
	}

	/// <summary>
	/// The 1x1 texture is created on the first fade call, so FadeIn and FadeOut need one of these
	/// two methods to run first.
	/// </summary>
	public void FadeInUnder(float seconds) {
		if (!initedFade) {
			darkenTexture = new Texture2D(1,1, TextureFormat.RGBA32, false);
			initedFade = true;
		}
		StartCoroutine(FadeIn(seconds));
	}

	public void FadeOutUnder(float seconds) {
		if (!initedFade) {
			darkenTexture = new Texture2D(1,1, TextureFormat.RGBA32, false);
			initedFade = true;
		}
		StartCoroutine(FadeOut(seconds));
	}

	bool startedRestarting;
	/// <summary>
	/// Ignores repeated calls while a restart is already running.
	/// </summary>
	public void FadeAndRestartFromResults() {
		if (!startedRestarting)
			StartCoroutine(FadeAndRestart());
	}
	/// <summary>
	/// Fades to black over 0.5 s, opens the in-game panel after 0.3 s and resets endless mode after
	/// 0.5 s; the waits use real time so they run while the game is paused.
	/// </summary>
	IEnumerator FadeAndRestart() {
		startedRestarting = true;
		FadeInUnder(0.5f);
		yield return new WaitForSecondsRealtime(0.3f);
		GummyPanelManager.Instance.OpenPanel("Ingame Panel", null);
		yield return new WaitForSecondsRealtime(0.2f);
		EndlessController.instance.ResetEndless();
		startedRestarting = false;
	}

	/// <summary>
	/// Draws the fade texture stretched over the whole screen on every GUI pass while the cover
	/// flag is set.
	/// </summary>
	void OnGUI() {
		if(shouldCoverScreenWithTexture) {
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), darkenTexture);
		}
	}
}
