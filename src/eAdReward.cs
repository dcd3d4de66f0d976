/// <summary>
/// Ad reward kinds, with none first so that a zeroed field means no reward.
/// </summary>
public enum eAdReward { none, revive, randomgift, freecandy, customizationitem, coinpickupdoubler }
