using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Game analytics; every event goes to the log.
/// </summary>
public static class AnalyticsManager
{
	private static readonly HashSet<string> checkedEvents = new HashSet<string>();

	public static void LogEvent(string name, Dictionary<string, string> parameters)
	{
		string text = "Analytics: " + name;
		if (parameters != null)
		{
			text += " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray()) + "}";
		}
		Logger.Log(text);
	}

	/// <summary>
	/// Logs the event only the first time its name comes in this run; later calls are dropped.
	/// </summary>
	public static void CheckedLogEvent(string name, Dictionary<string, string> parameters)
	{
		if (checkedEvents.Add(name))
		{
			LogEvent(name, parameters);
		}
	}

	/// <summary>
	/// Rounds down to a multiple of step, e.g. RoundDown(57, 10) is 50.
	/// </summary>
	public static int RoundDown(int value, int step)
	{
		return value / step * step;
	}
}
