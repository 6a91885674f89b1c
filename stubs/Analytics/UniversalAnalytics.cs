// Stand-in for the game's analytics plug-in: each event is written to the log.
using UnityEngine;

public static class UniversalAnalytics {
	public static void LogEvent(string category, string action, string label, long value = 0) {
		Debug.Log("Analytics event category=" + category + " action=" + action + " label=" + label + " value=" + value);
	}
}
