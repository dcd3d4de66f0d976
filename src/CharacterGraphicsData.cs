using UnityEngine;
using System;

/// <summary>
/// One customization item (headwear, glasses or accessory): its shop data from the database and
/// the player's progress with it.
/// </summary>
[Serializable]
public class CharacterGraphicsData {
    // The layers are in z order: accessory below glasses below headwear.
    public enum OverrideLayer {
        None,
        Accessory,
        Glass,
        Headwear
    }

    public string id = "";
    public Sprite sprite;
    public OverrideLayer layer;
    public int cost;
    // Scene name of the level that unlocks the item; empty when it is unlocked from the start.
    public string unlockedOnLevel = "";
    public bool videoExclusiveItem;
    public bool isDisableEyes;
    public bool isDisableMouth;

    public bool itemBought;
    public bool itemUnlocked;
    public bool isNewItem;

    public CharacterGraphicsData Copy() {
        return (CharacterGraphicsData)this.MemberwiseClone();
    }
}
