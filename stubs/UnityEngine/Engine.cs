// Stand-in for Unity's engine (the host's frame loop, Time, Screen, Random, Debug, Application, PlayerPrefs, GUI), written from the callers in src/, not from Unity's source.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	// The host's part of Unity: runs frames and delivers input. Stand-in only.
	public static partial class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<Task> tracked = new List<Task>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static bool inFrame;
		internal static string guiClick, guiClickNext;

		internal static Action<float> TweenUpdate;
		internal static Action TweenReset;

		internal static void Track(Task task) { lock (tracked) tracked.Add(task); }
		internal static void Post(Action action) { posted.Enqueue(action); }

		public static void Step(float deltaTime)
		{
			Task[] waiting;
			lock (tracked) { waiting = tracked.ToArray(); tracked.RemoveAll(t => t.IsCompleted); }
			if (waiting.Length > 0)
			{
				try { Task.WaitAll(waiting, TimeSpan.FromSeconds(10)); } catch (AggregateException) { }
				lock (tracked) tracked.RemoveAll(t => t.IsCompleted);
			}
			Time.Advance(deltaTime);
			inFrame = true;
			try
			{
				for (int n = posted.Count; n > 0 && posted.TryDequeue(out Action a); n--)
				{
					try { a(); } catch (Exception e) { Debug.LogError(e); }
				}
				for (int i = 0; i < behaviours.Count; i++)
				{
					MonoBehaviour mb = behaviours[i];
					if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; mb.Send("Start"); }
				}
				foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.live && mb.started && !mb.destroyed) mb.Send("Update");
				RunRoutines();
				TweenUpdate?.Invoke(Time.deltaTime);
				EndOfFrame();
				guiClick = guiClickNext;
				guiClickNext = null;
				foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.live && !mb.destroyed) mb.Send("OnGUI");
				guiClick = null;
				EndOfFrame();
			}
			finally { inFrame = false; }
		}

		public static void Run(float seconds)
		{
			for (int frames = (int)Math.Ceiling(seconds * 60 - 1e-3); frames > 0; frames--) Step(1f / 60);
		}

		public static void PointerDown(GameObject go) { Deliver<IPointerDownHandler>(go, h => h.OnPointerDown(new PointerEventData())); }
		public static void PointerUp(GameObject go) { Deliver<IPointerUpHandler>(go, h => h.OnPointerUp(new PointerEventData())); }
		public static void Click(GameObject go)
		{
			PointerDown(go);
			PointerUp(go);
			Deliver<IPointerClickHandler>(go, h => h.OnPointerClick(new PointerEventData()));
		}
		public static void ClickGUI(string label) { guiClickNext = label; }

		// As Unity's event system: the nearest object up the hierarchy that handles the event gets it; a throw is logged.
		static void Deliver<T>(GameObject go, Action<T> send)
		{
			if (go == null || !go.activeInHierarchy) { Debug.LogWarning("No active object to receive " + typeof(T).Name); return; }
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				var handlers = new List<T>();
				foreach (Component c in t.gameObject.components)
					if (c is T h && (!(c is MonoBehaviour mb) || mb.live)) handlers.Add(h);
				if (handlers.Count == 0) continue;
				foreach (T h in handlers)
				{
					try { send(h); } catch (Exception e) { Debug.LogError(e); }
				}
				return;
			}
		}

		// Also clears PlayerPrefs, the bundle cache and the Facebook login and installs WeChat, as a fresh start of the app.
		public static void Reset()
		{
			pendingDestroy.Clear();
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			routines.Clear();
			lock (tracked) tracked.Clear();
			while (posted.TryDequeue(out _)) { }
			TweenReset?.Invoke();
			AssetBundle.loaded.Clear();
			Caching.cache.Clear();
			PlayerPrefs.store.Clear();
			Facebook.Unity.AccessToken.CurrentAccessToken = null;
			WeChat.WeChatApp.Installed = true;
			SceneManagement.SceneManager.Reset();
			Time.Reset();
			Screen.width = 720; Screen.height = 1280;
			guiClick = guiClickNext = null;
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}

		static void EndOfFrame()
		{
			while (pendingDestroy.Count > 0)
			{
				Object obj = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(obj);
			}
			SceneManagement.SceneManager.LoadPending();
		}

		static void Gather(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.children.ToArray()) Gather(child.gameObject, tree);
		}

		internal static bool InFrame { get { return inFrame; } }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				// The subtree is disabled first (OnDisable), then destroyed (OnDestroy), parents before children.
				var tree = new List<GameObject>();
				Gather(go, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb && mb.live && !mb.destroyed) { StopRoutines(mb); mb.live = false; mb.Send("OnDisable"); }
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
					g.transform.destroyed = g.destroyed = true;
					objects.Remove(g);
				}
				go.transform.Attach(null);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					StopRoutines(mb);
					if (mb.live) { mb.live = false; mb.Send("OnDisable"); }
					if (mb.awoken) mb.Send("OnDestroy");
					StopRoutines(mb);
					behaviours.Remove(mb);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}
	}

	public static class Time
	{
		internal static double timeValue, realtime;
		public static float time { get { return (float)timeValue; } }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return (float)realtime; } }
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt * timeScale;
			timeValue += deltaTime;
			realtime += dt;
		}
		internal static void Reset() { timeValue = realtime = 0; deltaTime = 0; timeScale = 1; frameCount = 0; }
	}

	public sealed class Screen
	{
		/// <summary>
		/// Settable here and preset to 720 by 1280, which Engine.Reset restores; Unity's width and
		/// height are read-only and give the real display size.
		/// </summary>
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	public static class Debug
	{
		/// <summary>
		/// Fixed to true here; Unity reports true only in the Editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		/// <summary>
		/// Writes to standard error with no stack trace, where Unity writes to its console and log
		/// file.
		/// </summary>
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, LinuxPlayer, LinuxEditor }

	public static class Application
	{
		/// <summary>
		/// Always LinuxPlayer here, whatever the machine; Unity reports the platform it actually
		/// runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		/// <summary>
		/// Only logs the address; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		// Scenes of the build list (BuildScenes.txt beside the program) or of a loaded asset bundle.
		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			string list = Path.Combine(AppContext.BaseDirectory, "BuildScenes.txt");
			if (File.Exists(list))
				foreach (string line in File.ReadAllLines(list)) if (line.Trim() == levelName) return true;
			return AssetBundle.loaded.Exists(b => b.name == levelName);
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Kept only in memory for this process; Unity's PlayerPrefs are written to disk and
		/// survive a restart.
		/// </summary>
		internal static readonly Dictionary<string, object> store = new Dictionary<string, object>();
		public static bool HasKey(string key) { return store.ContainsKey(key); }
		public static int GetInt(string key) { return store.TryGetValue(key, out object v) && v is int i ? i : 0; }
		public static void SetInt(string key, int value) { store[key] = value; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return store.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { store[key] = value; }
	}

	public static class GUI
	{
		// True in the frame after Engine.ClickGUI(text).
		public static bool Button(Rect position, string text) { return Engine.guiClick != null && Engine.guiClick == text; }
	}
}
