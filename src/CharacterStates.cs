/// <summary>
/// Movement states of a character, from NotMoving through ClosingUp.
/// </summary>
public enum CharacterStates { NotMoving, Running, MakingDistance, ClosingUp }
