/*
 * Holds the player's progress counters, purchase flags, boost charges, settings and timers as
 * public fields of one [Serializable] class. A serializer that reads public fields can therefore
 * write and restore the whole object in one step.
 */
using System;

/// <summary>
/// The player's progress, purchases and settings, written to the save by SaveManager.
/// </summary>
[Serializable]
public class PlayerData {
    public int totalCandies;
    public int totalStars;
    public int totalCharactersRescued;
    public int totalDiamondPickedUp;
    public int achievementStars;
    public int TotalHardcoreTries;
    // 0 = Classic, 1 = Hardcore
    public int lastPlayedGameMode;
    public int selectedCharacterStyleIndex;
    public int levelsPlayedSinceLastRating;
    public int endlessBestDistance;
    public int endlessCurrentDistance;
    public int boostUsedTotal;

    // Owned boost charges
    public int helmetIAP;
    public int candyMagnetsIAP;
    public int tripleJumpsIAP;
    public int twinsIAP;

    public int totalClover;
    public int totalCloverUsed;
    public int adsWatchedForClover;
    public int totalPickedUpClover;
    public int totalmissedCloverOnMap;
    public int missedClover;
    public int missedCloverOnMap;

    public int inGameLeftTapsTotal;
    public int inGameRightTapsTotal;

    public int totalCustomizationItemsUnlocked;
    public int achievementCustomizationItemsUnlocked;

    public bool introducedBoosts;
    public bool tutorialCompleted;
    public bool removeAdsPurchased;
    public bool freeCheckpointsPurchased;
    public bool candyDoublerPurchased;
    public bool unlockedAllCustomizationItems;
    public bool rateItSuppressed;
    public bool canFindClover;

    // Settings
    public bool musicEnabled = true;
    /// <summary>
    /// Like musicEnabled above, sound and high quality start on in a new PlayerData, while every
    /// other bool starts false.
    /// </summary>
    public bool soundEnabled = true;
    public bool highQuality = true;
    public bool wantNotification;
    public bool autoSyncEnabled;

    /// <summary>
    /// These strings are initialised to empty strings, so a new PlayerData never holds null in
    /// them.
    /// </summary>
    public string lastPlayedLevelID = "";
    public string cloverMapId = "";
    // Language code, "" until the player picks one
    public string language = "";

    /// <summary>
    /// DateTime fields start at DateTime.MinValue, so until they are set, any comparison with the
    /// current time finds them long past.
    /// </summary>
    public DateTime giftTimer;
    public DateTime cloverTimer;
    public DateTime androidShareTimer;
}
