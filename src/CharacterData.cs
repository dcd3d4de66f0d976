using UnityEngine;
using System;

/// <summary>
/// One runner of the crowd: its colour and the items it wears.
/// </summary>
[Serializable]
public class CharacterData {
    public Color color;
    public CustomizationItems customizationItems = new CustomizationItems();
}
