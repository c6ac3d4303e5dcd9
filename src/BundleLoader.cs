/*
 * Runs asset bundles through DownloadManager from a single object that persists across scenes. It
 * resets the manager to the app's bundle URL, waits for its config, and seeds the cache from
 * bundles shipped in StreamingAssets. It then downloads, checks and loads bundles and scenes. The
 * work runs as coroutines started on this object, which report back through success and failure
 * delegates. _downloadingMap records which bundles are mid-download, and Update reads it each
 * frame to raise OnDownloadProgress. Callers pass bundle names without the .assetBundle suffix,
 * and the methods append it before asking DownloadManager.
 */
using System.Collections;
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using LitJson;

public class BundleLoader: MonoBehaviour {

	private static BundleLoader _instance;

	private string _currentBundle;
	/// <summary>
	/// An entry is true while WaitDownloading is awaiting that bundle and false once it finishes;
	/// entries are never removed, so finished bundles stay in the map as false.
	/// </summary>
	private Dictionary<string,bool> _downloadingMap = new Dictionary<string, bool>();
	public UnityEventStringFloat OnDownloadProgress = new UnityEventStringFloat();
	public UnityEventStringString OnInitError = new UnityEventStringString();
	
	private static readonly string BundleFileSuffix = ".assetBundle";
	private static readonly int Timeout = 8;
	public int MaxConcurrrentThreads{
		get{ return DownloadManager.Instance.bmConfiger.downloadThreadsCount - 1;}
	}

	/// <summary>
	/// Destroys any existing DownloadManager object and clears its static reference before setting
	/// the manual URL from AppInfo.BundleUrl.
	/// </summary>
	public void ResetDownloadManager(){
		if (DownloadManager.instance != null) {
			Destroy (DownloadManager.instance.gameObject);
			DownloadManager.instance = null;
		}

		Debug.LogWarning ("BundleUrl: " + AppInfo.BundleUrl);
		DownloadManager.SetManualUrl (AppInfo.BundleUrl);
	}

	public int DownloadingCount {
		get {
			return _downloadingMap.Where ((kv) => kv.Value).Count ();
		}
	}

	public IEnumerator PrimeBundleCache()
	{
		//Wait until cache is ready
		while (!Caching.ready)
		{
			yield return null;
		}
		Debug.Log ("- !bundle_cache_primed-");
		//Only the first time when player play the game should cache lobby asset bundle from StreamingAssets/
		//because the bundle in the StreamingAssets folder should be the most early version.

		//Check the PlayerPrefs named as initial_bundle version key, if the initial_x < baked versioin, then start cache
		foreach (var config in JALNERASettings.Instance.initialBundleConfig)
		{
			// Seeds the cache when no version is recorded for this bundle or the recorded one is
			// lower than the configured one; for example, a stored 2 against a config of 3 loads
			// the StreamingAssets copy as version 3.
			if(!PlayerPrefs.HasKey("initial_"+config.name ) || PlayerPrefs.GetInt("initial_"+config.name )<config.version) {
				
				string bundlePath = "file://"+System.IO.Path.Combine(Application.streamingAssetsPath, "Bundles/"+ config.name + BundleFileSuffix);
				WWW www = WWW.LoadFromCacheOrDownload(bundlePath, config.version);
				yield return www;
				
				// To handle non network connection 
				if (!string.IsNullOrEmpty(www.error)) 
				{
					Debug.Log (www.error);
					www.Dispose ();
					// On a load error the loop stops, so later bundles are not primed and this
					// bundle's version is not saved, which leaves it to be tried again on a later
					// run.
					break;
				}
				
				if (www != null) {
					if (www.assetBundle != null) {
						// Only the cached copy is wanted, so the loaded bundle is unloaded at
						// once.
						www.assetBundle.Unload (true);
					}
					www.Dispose ();
				}
				Debug.Log ("- cache primed-");
				PlayerPrefs.SetInt("initial_"+config.name ,config.version);
			}
		}
	}

	public void GetBundleIndexReady(Action onSuccess, Action<string,JsonData> onFailure)
	{
		ResetDownloadManager ();
		StartCoroutine (WaitBundleIndexReady (onSuccess, onFailure));
	}

	private IEnumerator WaitBundleIndexReady(Action onSuccess, Action<string,JsonData> onFailure)
	{	
		BusyIndicator.Show (false);
		int timeElapsed = 0;
		while (!DownloadManager.Instance.ConfigLoaded) {
			// Polls once a second; with Timeout at 8, the check fails when timeElapsed reaches 9,
			// roughly nine seconds after the first check.
			if (timeElapsed > Timeout) {
				
				BusyIndicator.Hide ();
				onFailure ("BUNDLE SERVER CONNECTION ERROR", "...");
				yield break;
			}
			timeElapsed ++;
			yield return new WaitForSeconds (1);
		}
		//cache bundle first
		yield return StartCoroutine(PrimeBundleCache());

		BusyIndicator.Hide ();
		onSuccess ();
	}

	//then slot scene launches, loader is ready to access the bundle
	public void LoadScene(string scene, Action<string,JsonData> onFailure = null)
	{
		StartCoroutine (WaitSceneLoading (scene, onFailure));
	}

	private IEnumerator WaitSceneLoading(string scene, Action<string, JsonData> onFailure = null)
	{
		if (onFailure == null) {
			onFailure = ErrorHandler.Show;
		}

		string bundle = scene + BundleFileSuffix;
		Debug.Log ("IsCached ->" + IsCached (scene));

		//if the scene is in the Packages, load it
		if (Application.CanStreamedLevelBeLoaded (scene)) {
			UnityEngine.SceneManagement.SceneManager.LoadScene (scene);
			yield break;
		}

		BusyIndicator.Show (false);
		// A non-null WWW means DownloadManager already holds the bundle, so the scene loads
		// straight away; otherwise the bundle is downloaded first and checked again.
		if (DownloadManager.Instance.GetWWW (bundle) != null) {
			Debug.Log ("- www not null -");
			AsyncOperation loading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync (scene);
			yield return loading;

		} else {
			yield return StartCoroutine (DownloadManager.Instance.WaitDownload (bundle));
			if (DownloadManager.Instance.GetWWW (bundle) == null) {
				onFailure ("NOTIFY", ErrorHandler.ToJonsData ("BUNDLE_LOAD_ERROR", "Can not load"));
			} else {
				AsyncOperation loading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync (scene);
				yield return loading;
			}
		}
		BusyIndicator.Hide ();

	}

	public bool IsDownloading(string bundle) {
		return _downloadingMap.ContainsKey(bundle) && _downloadingMap[bundle];
	}

	public float DownloadProgress(string bundle) {
		string[]bundles = new string[]{ bundle + BundleFileSuffix };

		return DownloadManager.Instance.ProgressOfBundles(bundles);
	}

	/// <summary>
	/// Created on first use, handing its progress on to GameTypeData, and kept across scene loads.
	/// </summary>
	public static BundleLoader Instance {
		get {
			if (_instance == null) {
				_instance = new GameObject ("BundleLoader").AddComponent<BundleLoader>();
				_instance.OnDownloadProgress.AddListener (GameTypeData.UpdateDownloadProgress);
				DontDestroyOnLoad (_instance.gameObject);
			}
			return _instance;
		}
	}

	/// <summary>
	/// Chains the downloads one after another: for [a, b], actions[0] downloads a with actions[1]
	/// as its success callback, which downloads b and then calls onSucess. A failure stops the
	/// chain, since the next action is passed only as onSucess. The list must hold at least one
	/// bundle, because actions[0] is called directly.
	/// </summary>
	public void StartDownloadBundles(List<string> bundles, Action onSucess = null, Action<string,JsonData> onFailure = null) {
		List<Action> actions = new List<Action>();
		foreach (var b in bundles) { 
			actions.Add (null);
		}
		for (int i = 0; i < bundles.Count; i++) {
			// Copy of i, so each closure captures its own index rather than the shared loop
			// variable.
			int ii = i;
			if (ii < bundles.Count - 1) {
				actions [ii] = () => {
					Download (bundles [ii], actions [ii + 1], onFailure);
				};
			} else {
				actions [ii] = () => {
					Download (bundles [ii], onSucess, onFailure);
				};
			}
		}
		actions [0] ();
	}

	public void Download(string bundle, Action onSucess = null, Action<string, JsonData> onFailure = null) {
		StartCoroutine (WaitDownloading(bundle, onSucess, onFailure));
	}

	public GameObject InstantiatePrefab(string bundle, string prefab) {
		UnityEngine.Object p = null;
		if (AppInfo.InEditorWithoutAB) {
			
		} else {
			WWW www = DownloadManager.Instance.GetWWW (bundle + BundleFileSuffix);
			p = www.assetBundle.LoadAsset<GameObject> (prefab);
		}
		return UnityEngine.Object.Instantiate (p) as GameObject;
	}

	public void GetAssetBundlesReady(List<string> bundles, Action onSuccess) {
		StartCoroutine (WaitAssetBundlesReady (bundles, onSuccess));
	}

	public IEnumerator WaitAssetBundlesReady(List<string> bundles, Action onSuccess)
	{
		foreach (var b in bundles) {
			DownloadManager.Instance.StartDownload(b + BundleFileSuffix);
		}
		bool success = false;
		// Polls every frame until DownloadManager returns a WWW for every bundle, with no time
		// limit.
		do {
			success = true;
			foreach (var b in bundles) {
				if (DownloadManager.Instance.GetWWW (b + BundleFileSuffix) == null) {
					success = false;
				}
			}
			yield return null;
		} while(!success);

		Debug.Log("--assets ready--");
		onSuccess ();
	}

	public bool IsCached(string bundle) {		
		// Returns false until the DownloadManager config has loaded, whatever the cache holds.
		return DownloadManager.Instance.ConfigLoaded && DownloadManager.Instance.IsBundleCached (bundle + BundleFileSuffix);
	}

	//downloading
	private void Update() {
		// Raises progress only for bundles flagged as downloading in _downloadingMap.
		foreach (var k in _downloadingMap.Keys.Where((k) => _downloadingMap [k])) {
			RenderProgress (k);
		}
	}


	//wait util download ready for a bundle
	private IEnumerator WaitDownloading(string bundle, Action onSucess = null, Action<string, JsonData> onFailure = null) {


		while (!DownloadManager.Instance.ConfigLoaded) {
			yield return null;
		}

		// A cached bundle succeeds at once, without touching _downloadingMap.
		if (IsCached (bundle)) {
			if (onSucess != null) {
				onSucess ();
			}
			yield break;
		}	

		_downloadingMap [bundle] = true;
		string bundleFile = bundle + BundleFileSuffix;

		yield return StartCoroutine (DownloadManager.Instance.WaitDownload(bundleFile));

		_downloadingMap[bundle] = false;

		WWW www = DownloadManager.Instance.GetWWW (bundleFile);
		if (www == null) {
			if (onFailure != null) {
				onFailure ("WWW_NULL", string.Empty);
			}
		} else if (www.assetBundle == null) {
			if (onFailure != null) {
				onFailure ("BUNDEL_NULL", string.Empty);
			}
		} else {
			// After a successful download the bundle is unloaded and its WWW disposed, so this
			// path only makes sure the bundle is cached rather than keeping it loaded.
			www.assetBundle.Unload (true);
			DownloadManager.Instance.DisposeWWW (bundleFile);
			if (onSucess != null) {
				onSucess ();
			}
		}
	}

	//render progress bar
	private void RenderProgress(string bundle)
	{
		// Progress is read from DownloadManager for the suffixed bundle name and passed with the
		// bare name to OnDownloadProgress listeners.
		float progress = DownloadProgress (bundle);
		if (Debug.isDebugBuild) {
			Debug.Log (string.Format ("{0} @ {1}", bundle, progress));
		}
		OnDownloadProgress.Invoke (bundle, progress);
	}
}
