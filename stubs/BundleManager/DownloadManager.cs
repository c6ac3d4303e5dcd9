// Stand-in for the BundleManager asset's DownloadManager (the game's copy, with SetManualUrl): bundle downloads through WWW (BundleLoader).
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// On start it reads the config file "BM.data" at the URL that SetManualUrl gave, JSON of the form
/// {"downloadThreadsCount": 2, "bundles": {"Lobby.assetBundle": 1}}; then it downloads the listed
/// bundle files from that URL with WWW.LoadFromCacheOrDownload at their versions, at most
/// downloadThreadsCount at a time.
/// </summary>
public class DownloadManager : MonoBehaviour
{
	public static DownloadManager instance;
	static string _manualUrl;

	public BMConfiger bmConfiger = new BMConfiger();
	public bool ConfigLoaded { get; private set; }

	Dictionary<string, int> _versions = new Dictionary<string, int>();
	List<string> _waiting = new List<string>();
	Dictionary<string, WWW> _processing = new Dictionary<string, WWW>();
	Dictionary<string, WWW> _succeeded = new Dictionary<string, WWW>();
	HashSet<string> _failed = new HashSet<string>();

	public static DownloadManager Instance {
		get {
			if (instance == null) {
				instance = new GameObject("DownloadManager").AddComponent<DownloadManager>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	public static void SetManualUrl(string url)
	{
		_manualUrl = url;
	}

	void Awake()
	{
		StartCoroutine(LoadConfig());
	}

	string Url(string file)
	{
		return _manualUrl.TrimEnd('/') + "/" + file;
	}

	IEnumerator LoadConfig()
	{
		WWW www = new WWW(Url("BM.data"));
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("BundleManager: no config at " + _manualUrl + ": " + www.error);
			yield break;
		}
		using (JsonDocument doc = JsonDocument.Parse(www.text)) {
			bmConfiger.downloadThreadsCount = doc.RootElement.GetProperty("downloadThreadsCount").GetInt32();
			foreach (JsonProperty bundle in doc.RootElement.GetProperty("bundles").EnumerateObject()) {
				_versions[bundle.Name] = bundle.Value.GetInt32();
			}
		}
		www.Dispose();
		ConfigLoaded = true;
	}

	void Update()
	{
		while (ConfigLoaded && _waiting.Count > 0 && _processing.Count < System.Math.Max(1, bmConfiger.downloadThreadsCount)) {
			string file = _waiting[0];
			_waiting.RemoveAt(0);
			StartCoroutine(Fetch(file));
		}
	}

	IEnumerator Fetch(string file)
	{
		if (!_versions.ContainsKey(file)) {
			Debug.LogError("BundleManager: " + file + " is not in the config");
			_failed.Add(file);
			yield break;
		}
		WWW www = WWW.LoadFromCacheOrDownload(Url(file), _versions[file]);
		_processing[file] = www;
		yield return www;
		_processing.Remove(file);
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("BundleManager: " + file + ": " + www.error);
			www.Dispose();
			_failed.Add(file);
		} else {
			// Opening the bundle makes its scene loadable; null when a bundle of that name is already open.
			if (www.assetBundle == null) {
				Debug.LogWarning("BundleManager: " + file + " holds no bundle");
			}
			_succeeded[file] = www;
		}
	}

	// Requests the file unless it is done or on its way; a failed file is tried again.
	public void StartDownload(string url)
	{
		if (_succeeded.ContainsKey(url) || _processing.ContainsKey(url) || _waiting.Contains(url)) {
			return;
		}
		_failed.Remove(url);
		_waiting.Add(url);
	}

	public IEnumerator WaitDownload(string url)
	{
		StartDownload(url);
		while (!_succeeded.ContainsKey(url) && !_failed.Contains(url)) {
			yield return null;
		}
	}

	public WWW GetWWW(string url)
	{
		WWW www;
		return _succeeded.TryGetValue(url, out www) ? www : null;
	}

	public float ProgressOfBundles(string[] bundlefiles)
	{
		float sum = 0;
		foreach (string file in bundlefiles) {
			if (_succeeded.ContainsKey(file)) {
				sum += 1;
			} else if (_processing.ContainsKey(file)) {
				sum += _processing[file].progress;
			}
		}
		return bundlefiles.Length == 0 ? 0 : sum / bundlefiles.Length;
	}

	public bool IsBundleCached(string bundlefile)
	{
		return _versions.ContainsKey(bundlefile) && Caching.IsVersionCached(Url(bundlefile), _versions[bundlefile]);
	}

	public void DisposeWWW(string url)
	{
		WWW www = GetWWW(url);
		if (www != null) {
			www.Dispose();
			_succeeded.Remove(url);
		}
	}
}
