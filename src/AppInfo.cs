using System;
using System.Globalization;
using LitJson;
using UnityEngine;

/// <summary>
/// Build, device and server settings. The servers are named in Resources/servers.json
/// (name → base URL); the first one is current until another is chosen.
/// </summary>
public static class AppInfo
{
	static JsonData servers;
	static string currentServer;
	static string locale;
	static string bundleUrl;

	static JsonData Servers {
		get {
			if (servers == null) {
				servers = Helper.LoadJsonFile("servers");
			}
			return servers;
		}
	}

	/// <summary>
	/// Name of the selected server; names ending in "CN" mark the China build.
	/// </summary>
	public static string CurrentServer {
		get {
			if (currentServer == null) {
				foreach (string name in Servers.Keys) {
					return currentServer = name;
				}
			}
			return currentServer;
		}
		set { currentServer = value; }
	}

	/// <summary>
	/// Base URL of the current server, ending in "/".
	/// </summary>
	public static string ServerUrl {
		get {
			return Servers[CurrentServer].ToString();
		}
	}

	/// <summary>
	/// Made once per device and kept in PlayerPrefs.
	/// </summary>
	public static string UniqueDeviceID {
		get {
			if (PlayerPrefs.GetString("device_id", string.Empty) == string.Empty) {
				PlayerPrefs.SetString("device_id", Guid.NewGuid().ToString("N"));
			}
			return PlayerPrefs.GetString("device_id");
		}
	}

	/// <summary>
	/// The system's language such as "zh-CN", "zh-TW" or "en".
	/// </summary>
	public static string Locale {
		get {
			if (locale == null) {
				var name = CultureInfo.CurrentUICulture.Name;
				locale = name == string.Empty ? "en" : name;
			}
			return locale;
		}
		set { locale = value; }
	}

	/// <summary>
	/// Where asset bundles are downloaded from: the bundles in the player's StreamingAssets unless set.
	/// </summary>
	public static string BundleUrl {
		get {
			if (bundleUrl == null) {
				bundleUrl = new Uri(Application.streamingAssetsPath + "/Bundles/").AbsoluteUri;
			}
			return bundleUrl;
		}
		set { bundleUrl = value; }
	}

	/// <summary>
	/// The editor loads prefabs from the project, without asset bundles.
	/// </summary>
	public static bool InEditorWithoutAB {
		get {
			var platform = Application.platform;
			return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor;
		}
	}
}
