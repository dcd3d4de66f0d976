/// <summary>
/// Two values, up and down, for the direction an activator moves.
/// </summary>
public enum ActivatorMoveDirection { up, down }
