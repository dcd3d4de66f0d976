/// <summary>
/// The game's log, in the global namespace so that it wins over UnityEngine.Logger.
/// </summary>
public static class Logger {
    public static bool logEnabled = true;

    public static void Log(string message) {
        if (logEnabled) UnityEngine.Debug.Log(message);
    }

    public static void LogWarning(string message) {
        if (logEnabled) UnityEngine.Debug.LogWarning(message);
    }

    public static void LogError(string message) {
        if (logEnabled) UnityEngine.Debug.LogError(message);
    }
}
