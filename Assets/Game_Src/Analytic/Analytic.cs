/*
 * Every overload funnels into Log, which writes through Debug.Log with the [Analytic] prefix and
 * any value or position appended after a space in its default string form. For example,
 * LogEvent("Died", 3) writes "[Analytic] Died 3".
 */
using UnityEngine;

public static class Analytic {

	public static void LogEvent(string eventName) {
		Log(eventName, "");
	}

	public static void LogEvent(string eventName, float value) {
		Log(eventName, " " + value);
	}

	public static void LogEvent(string eventName, int value) {
		Log(eventName, " " + value);
	}

	public static void LogEvent(string eventName, Vector3 position) {
		Log(eventName, " " + position);
	}

	public static void LogEvent(string eventName, float value, Vector3 position) {
		Log(eventName, " " + value + " " + position);
	}

	//one line in the game's log per event: name, then value, then position
	private static void Log(string eventName, string details) {
		Debug.Log("[Analytic] " + eventName + details);
	}
}
