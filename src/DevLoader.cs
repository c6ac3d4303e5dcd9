using UnityEngine;

/// <summary>
/// A scene started on its own (in development) has nobody logged in: it logs in by device against
/// the named server, then opens a session of its game.
/// </summary>
public static class DevLoader
{
	public static void Load(string scene, string serverName)
	{
		Debug.Log("DevLoader: " + scene + " on " + serverName);
		AppInfo.CurrentServer = serverName;
		AccountData.LoginByDevice(() => GameSessionData.Join(scene), null);
	}
}
