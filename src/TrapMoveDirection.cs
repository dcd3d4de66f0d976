/// <summary>
/// Two values, up and down, for the direction a trap moves.
/// </summary>
public enum TrapMoveDirection { up, down }
