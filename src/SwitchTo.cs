/// <summary>
/// A target state to switch to: on or off.
/// </summary>
public enum SwitchTo { on, off }
