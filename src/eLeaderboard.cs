/// <summary>
/// Leaderboard of a level; its value is the level's 0-based index.
/// </summary>
public enum eLeaderboard { }
