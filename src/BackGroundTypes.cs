/// <summary>
/// Background kinds; Halloween is the only value.
/// </summary>
public enum BackGroundTypes { Halloween }
