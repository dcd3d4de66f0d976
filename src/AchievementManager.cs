using UnityEngine.SceneManagement;

/// <summary>
/// Counts achievement progress during play and reports it through the social service.
/// </summary>
public static class AchievementManager
{
	public static int candyUsed;

	public static int boosts;

	public static int boost10;

	/// <summary>
	/// True while the level entered from the map has been neither lost nor restarted.
	/// </summary>
	public static bool firstTry;

	public static bool usedCheckpoint;

	public static int savedHeroes;

	public static int splashedHeroes;

	/// <summary>
	/// The last runner spawned at the start; null once it dies.
	/// </summary>
	public static CharacterMover starterCharacter;

	private static string previousScene = string.Empty;

	private static string sceneBeforeLoading = string.Empty;

	public static void ReportAchievement(eAchievement id)
	{
		PluginManager.social.ReportAchievement(id, 100f);
	}

	/// <summary>
	/// Incremental achievements by number: 0 saved heroes (by savedHeroes), 4 candy spent (by
	/// candyUsed, which is then cleared), and one step each for 6 candy picked up, 7 diamond,
	/// 8 customization item, 9 wheel spin and 10 hardcore level done.
	/// </summary>
	public static void IncrementalAchievements(int id)
	{
		int steps = 1;
		if (id == 0)
		{
			steps = savedHeroes;
		}
		else if (id == 4)
		{
			steps = candyUsed;
			candyUsed = 0;
		}
		if (steps > 0)
		{
			PluginManager.social.IncrementAchievement(id, steps);
		}
	}

	/// <summary>
	/// A level reached through the loading scene from the main menu (the map) starts a first try;
	/// a restart comes through the loading scene from the level itself and does not.
	/// </summary>
	public static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name == "loadingScene")
		{
			sceneBeforeLoading = previousScene;
		}
		else if (sceneBeforeLoading == "mainMenu" && SaveManager.Instance != null && SaveManager.Instance.GetLevelData(scene.name) != null)
		{
			firstTry = true;
		}
		previousScene = scene.name;
	}
}
