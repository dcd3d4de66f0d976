/// <summary>
/// Which arc is active: the red one, the blue one, or both.
/// </summary>
public enum ActiveArc { redActive, blueActive, bothActive }
