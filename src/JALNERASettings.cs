using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// The game's own settings, read once from Resources/JALNERASettings.
/// </summary>
public class JALNERASettings
{
	static JALNERASettings _instance;

	// Bundles baked into StreamingAssets/Bundles with their versions.
	public List<InitialBundleConfig> initialBundleConfig = new List<InitialBundleConfig>();

	public static JALNERASettings Instance {
		get {
			if (_instance == null) {
				TextAsset file = Resources.Load<TextAsset>("JALNERASettings");
				_instance = JsonMapper.ToObject<JALNERASettings>(file.text);
			}
			return _instance;
		}
	}
}

public class InitialBundleConfig
{
	public string name;
	public int version;
}
