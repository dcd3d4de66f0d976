/// <summary>
/// Whether cloud save syncs automatically: Off (0) or On (1).
/// </summary>
public enum CloudSaveAutoSync { Off, On }
