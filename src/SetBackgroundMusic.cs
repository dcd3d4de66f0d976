/*
 * Plays the ambient loop at Start, fades to the level's music (or the hardcore track) when the
 * game starts, and switches to the light-speed loop and back on pickup events.
 */
using UnityEngine;

public class SetBackgroundMusic : MonoBehaviour {

	CustomClip bgClip;

	void OnEnable () {
		GameStateController.Instance.OnLightSpeedPickUp += LightSpeedChangeMusic;
		GameStateController.Instance.OnGameStarting += GameStarted;
	}

	void Start () {
		if (PluginManager.hardCoreModeOn) {
			bgClip = AudioConfigDatabase.Instance.GetBackgroundMusicWithType(BackgroundMusicTypes.bgMusicHardcore);
        }
		else {
			bgClip = AudioConfigDatabase.Instance.GetBackgroundMusicWithType(LevelDataConfigDatabase.Instance.GetBackgroundMusicType(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name));
		}
		// The ambient loop starts only when the chosen level clip has audio.
		if(bgClip.audioClip != null)
		SoundManager.Instance.LoopUntilStopped(AudioConfigDatabase.Instance.GetAmbientMusic(), "BackgroundMusic");
    }
	void GameStarted () {
		SoundManager.Instance.FadeLoopTo(bgClip, "BackgroundMusic", 1.0f);
	}

	/// <summary>
	/// Every change uses the same "BackgroundMusic" channel with a one-second fade, so each clip
	/// replaces the one before it.
	/// </summary>
	public void LightSpeedChangeMusic (bool onOff) {
		if (onOff) {
			SoundManager.Instance.FadeLoopTo(AudioConfigDatabase.Instance.lightSpeedLoopSound, "BackgroundMusic", 1.0f);
		} else {
			SoundManager.Instance.FadeLoopTo(bgClip, "BackgroundMusic", 1.0f);
		}

	}

}
