/*
 * In-game panel manager that routes the Escape key by game phase. Before the game starts, Escape
 * saves and returns to the main menu scene. During play it toggles the Pause Panel, and after a
 * win or loss it goes to the main menu. gameStarted and gameEnded are set by handlers that Start
 * subscribes to the game state controller.
 */
using System.Collections;
using ALLETOR.Messenger;
using UnityEngine;

public class GummyIngamePanelManager : GummyPanelManager
{
	private bool gameStarted;

	/// <summary>
	/// Holds 0 while playing, 1 after a win and 2 after a loss; GameStarting and GameEnding set it.
	/// </summary>
	private int gameEnded;

	private void Start()
	{
		// Unity calls this derived Start, so the base setup, including opening the first panel,
		// has to be called explicitly.
		base.Start();
		GameStateController.Instance.OnGameStarting += GameStarting;
		GameStateController.Instance.OnGameEnding += GameEnding;
	}

	protected override void CheckAndroidBackInput()
	{
		if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
		{
			if (!gameStarted)
			{
				BackToPreviousPanel();
			}
			else
			{
				CheckIngamePanels();
			}
		}
	}

	private void GameStarting()
	{
		gameStarted = true;
		gameEnded = 0;
	}

	private void GameEnding(bool win)
	{
		gameEnded = ((!win) ? 2 : 1);
	}

	private void BackToPreviousPanel()
	{
		// Level data and the save are written before leaving, unlike ButtonMainMenu, which loads
		// the menu without saving.
		GameStateController.Instance.SaveLevelData();
		SaveManager.Instance.Save();
		Hashtable sceneMessage = new Hashtable();
		// The next scene's panel manager reads OpenPanel in its Start and opens New Map Panel.
		sceneMessage.Add("OpenPanel", "New Map Panel");
		Messenger.Instance.SendMessageToNextScene(sceneMessage);
		Hashtable transitionMessage = new Hashtable();
		transitionMessage.Add("ScreenTransition", "GoFullBlack");
		// The full-black transition message is not sent in endless mode.
		if (!PluginManager.endlessModeOn)
		{
			Messenger.Instance.SendDefaultMessage("TransitionMessage", transitionMessage);
		}
		LevelLoader.LoadLevel("mainMenu");
	}

	private void CheckIngamePanels()
	{
		switch (gameEnded)
		{
		case 0:
			CheckPausePanel();
			break;
		case 1:
		case 2:
			ButtonMainMenu();
			break;
		}
	}

	private void CheckPausePanel()
	{
		// Pause opens only when no popup is on top, the pause panel isn't already current and the
		// last character hasn't started dying. Escape on an open pause panel resumes instead.
		if (string.IsNullOrEmpty(GummyPanelManager.Instance.GetTopPopup()) && !GummyPanelManager.Instance.GetCurrentlyOpenPanelID().Equals("Pause Panel") && !CharacterHandler.Instance.lastCharacterAlreadyStartedDieing)
		{
			GummyPanelManager.Instance.OpenPanel("Pause Panel", null);
		}
		else if (GummyPanelManager.Instance.GetCurrentlyOpenPanelID().Equals("Pause Panel"))
		{
			ResumeButton();
		}
	}

	public void ButtonMainMenu()
	{
		Hashtable sceneMessage = new Hashtable();
		sceneMessage.Add("OpenPanel", "New Map Panel");
		Messenger.Instance.SendMessageToNextScene(sceneMessage);
		Hashtable transitionMessage = new Hashtable();
		transitionMessage.Add("ScreenTransition", "GoFullBlack");
		if (!PluginManager.endlessModeOn)
		{
			Messenger.Instance.SendDefaultMessage("TransitionMessage", transitionMessage);
		}
		LevelLoader.LoadLevel("mainMenu");
	}

	public void ResumeButton()
	{
		if (GameStateController.Instance != null)
		{
			GameStateController.Instance.OnGamePaused.Invoke(false);
			// The time scale is set back to 1 before the Ingame Panel is shown.
			Time.timeScale = 1f;
			GummyPanelManager.Instance.OpenPanel("Ingame Panel", null);
		}
	}
}
