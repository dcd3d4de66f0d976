/*
 * Holds one level's data. The fields marked fsIgnore come from the level database and are left out
 * of FullSerializer output. The Inspector-hidden fields hold the player's progress.
 * MergeDatabaseAndSave starts from a copy of the database entry and overwrites the progress fields
 * with the save's values. Fields it does not copy, such as hasSecret and id, keep their database
 * values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FullSerializer;
[Serializable]
[fsObject]
public class LevelData
{
	[HideInInspector]
	public int achievedStars;
	[HideInInspector]
    public int releasedCharacters;
    [HideInInspector]
	public int tries;
    [HideInInspector]
    public int hardcoreTries;
    [HideInInspector]
    public int failedTimes;
    [HideInInspector]
    public int numberOfCheckPointsUsed;
    [HideInInspector]
    public int graceJumps;
    [HideInInspector]
    public int failedTripleJumps;

    [FullSerializer.fsIgnore]
    public BackgroundMusicTypes bgMusic;
    [FullSerializer.fsIgnore]
    public BackGroundTypes bgType;
    [FullSerializer.fsIgnore]
    public int numberOfReleasableChars;

    /// <summary>
    /// This id is the key that the section and map lookups use to find a level.
    /// </summary>
    [AssetPath("t:Scene", "Assets/Scenes/Levels", true)]
    public string id = string.Empty;
    

    [FullSerializer.fsIgnore]
    public eLeaderboard leaderboardID;

    [HideInInspector]
    public List<int> bigCandiesPickedUpIDs = new List<int>();
    [HideInInspector]
    public List<int> normalCandiesPickedUpIDs = new List<int> ();
    [HideInInspector]
    public bool foundSecret;
    public bool hasSecret;
    [HideInInspector]
    public bool hardCoreModeCompleted;
    public LevelData Copy() {
        // MemberwiseClone is shallow: the copy shares both candy id lists with the original.
        return (LevelData)this.MemberwiseClone();
    }

    public static LevelData MergeDatabaseAndSave(LevelData database, LevelData save) {
        var mergedResult = database.Copy();
        mergedResult.releasedCharacters = save.releasedCharacters;
        mergedResult.achievedStars = save.achievedStars;
        mergedResult.tries = save.tries;
        mergedResult.hardcoreTries = save.hardcoreTries;
        mergedResult.failedTimes = save.failedTimes;
        mergedResult.numberOfCheckPointsUsed = save.numberOfCheckPointsUsed;
        mergedResult.graceJumps = save.graceJumps;
        mergedResult.failedTripleJumps = save.failedTripleJumps;
        // The merged level holds the save's own list instances, so adding an id through one object
        // also changes the other.
        mergedResult.bigCandiesPickedUpIDs = save.bigCandiesPickedUpIDs;
        mergedResult.normalCandiesPickedUpIDs = save.normalCandiesPickedUpIDs;
        mergedResult.foundSecret = save.foundSecret;
        mergedResult.hardCoreModeCompleted = save.hardCoreModeCompleted;
        return mergedResult;
    }
}
