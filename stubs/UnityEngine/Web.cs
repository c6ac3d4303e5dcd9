// Stand-in for Unity's engine (WWW, AssetBundle, Caching), written from the callers in src/, not from Unity's source.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	// Loads file:// with File and http(s):// with HttpClient off the frame loop; the result lands on a frame.
	public class WWW : IDisposable, IYieldWait
	{
		static readonly HttpClient http = new HttpClient();
		readonly string url;
		readonly int version = -1;
		bool done, bundleOpened;
		string err;
		byte[] data = new byte[0];
		AssetBundle bundle;

		public WWW(string url) : this(url, -1) { }
		WWW(string url, int version)
		{
			this.url = url;
			this.version = version;
			if (version >= 0 && Caching.cache.TryGetValue(Caching.Key(url, version), out byte[] cached)) { data = cached; done = true; return; }
			Engine.Track(Task.Run(Fetch));
		}

		// The version cache: a cached url+version loads without touching the source.
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, version); }

		async Task Fetch()
		{
			byte[] d = null;
			string e = null;
			try
			{
				if (url.StartsWith("file://")) d = await File.ReadAllBytesAsync(url.Substring(7));
				else
				{
					using (HttpResponseMessage resp = await http.GetAsync(url))
					{
						d = await resp.Content.ReadAsByteArrayAsync();
						if (!resp.IsSuccessStatusCode) e = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception ex) { e = ex is FileNotFoundException || ex is DirectoryNotFoundException ? "Couldn't open file " + url : ex.Message; }
			Engine.Post(() =>
			{
				data = d ?? new byte[0];
				err = e;
				if (e == null && version >= 0) Caching.cache[Caching.Key(url, version)] = data;
				done = true;
			});
		}

		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return err; } }
		public string text { get { return TextAsset.Decode(data); } }
		public AssetBundle assetBundle
		{
			get
			{
				if (!done || err != null) return null;
				if (!bundleOpened) { bundleOpened = true; bundle = AssetBundle.Open(url); }
				return bundle;
			}
		}
		public void Dispose() { }
	}

	public sealed class Caching
	{
		internal static readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();
		internal static string Key(string url, int version) { return url + "#" + version; }
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return cache.ContainsKey(Key(url, version)); }
	}

	// A bundle file is a blank placeholder: a bundle named X holds scene X and hands out named prefabs.
	public class AssetBundle : Object
	{
		internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();

		internal static AssetBundle Open(string url)
		{
			string path = url.Split('?')[0];
			string name = Path.GetFileNameWithoutExtension(path);
			if (loaded.Exists(b => b.name == name))
			{
				Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			var bundle = new AssetBundle { name = name };
			loaded.Add(bundle);
			return bundle;
		}

		readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		// Unloading destroys the bundle (it then equals null) and, with true, the prefabs taken from it.
		public void Unload(bool unloadAllLoadedObjects)
		{
			loaded.Remove(this);
			if (unloadAllLoadedObjects) foreach (GameObject p in prefabs.Values) Engine.DestroyNow(p);
			destroyed = true;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			if (destroyed || !typeof(T).IsAssignableFrom(typeof(GameObject))) return null;
			if (!prefabs.TryGetValue(name, out GameObject go) || go == null)
			{
				// The asset is held inactive so it runs nothing; its instances are active, as it was saved.
				prefabs[name] = go = new GameObject(name);
				go.SetActive(false);
				go.keepOnLoad = go.prefabAsset = true;
			}
			return go as T;
		}
	}
}
