/// <summary>
/// Background music tracks: five numbered ones and bgMusicHardcore.
/// </summary>
public enum BackgroundMusicTypes { bgMusic1, bgMusic2, bgMusic3, bgMusic4, bgMusic5, bgMusicHardcore }
