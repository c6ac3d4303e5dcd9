/*
 * Writes info messages to the Unity log with an "[INFO]" prefix.
 */
using UnityEngine;

public static class AppLog
{
	public static void Info(string message)
	{
		Debug.Log("[INFO] " + message);
	}
}
