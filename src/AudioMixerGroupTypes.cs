/// <summary>
/// Audio mixer groups: Music, Ambient, Character, Trap and Gui.
/// </summary>
public enum AudioMixerGroupTypes { Music, Ambient, Character, Trap, Gui }
