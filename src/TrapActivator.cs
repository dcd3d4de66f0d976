/// <summary>
/// What a trap activator does: activate, deactivate or flip.
/// </summary>
public enum TrapActivator { activate, deactivate, flip }
