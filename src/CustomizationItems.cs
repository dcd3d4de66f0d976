using System;

/// <summary>
/// The items one character wears; an empty slot holds an item with an empty id.
/// </summary>
[Serializable]
public class CustomizationItems {
    public CharacterGraphicsData accessory;
    public CharacterGraphicsData glass;
    public CharacterGraphicsData headwear;
}
