/*
 * Popup type that adds nothing to its animator-driven panel base class.
 */
using ALLETOR.GuiManager;
using UnityEngine;

public class GummyGuiPopup : GuiAnimatorControlledByPanel
{
}
