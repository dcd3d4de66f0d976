/// <summary>
/// Character body builds: Slim, Normal and Fat.
/// </summary>
public enum CharacterTypes { Slim, Normal, Fat }
