using FullSerializer;

//This saves the configurable volume settings in settings menu.
[fsObject]
public class GameSettingsData
{
    /// <summary>
    /// The volumes run from 0 to 1, with 1 as the default.
    /// </summary>
	public float masterVolume = 1f;
	public float musicVolume = 1f;
	public float soundVolume = 1f;
    public CloudSaveAutoSync autoSync;
}
