/*
 * Passes messages to Unity's log, errors at the error level.
 */
using UnityEngine;

public static class LogManager
{
	public static void LogInfo(string message)
	{
		Debug.Log(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
