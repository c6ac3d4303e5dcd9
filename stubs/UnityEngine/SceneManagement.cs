// Stand-in for Unity's engine (UnityEngine.SceneManagement), written from the callers in src/, not from Unity's source.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static string active = "", pending;

		public static Scene GetActiveScene() { return new Scene { name = active }; }

		// Takes effect at the end of the current frame (at once when called between frames).
		public static void LoadScene(string sceneName)
		{
			if (!Loadable(sceneName)) return;
			pending = sceneName;
			if (!Engine.InFrame) LoadPending();
		}

		// Done on the next frame.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (!Loadable(sceneName)) return null;
			var op = new AsyncOperation();
			Engine.Post(() => { Load(sceneName); op.done = true; });
			return op;
		}

		static bool Loadable(string sceneName)
		{
			if (Application.CanStreamedLevelBeLoaded(sceneName)) return true;
			Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return false;
		}

		internal static void LoadPending()
		{
			if (pending == null) return;
			string name = pending;
			pending = null;
			Load(name);
		}

		// Destroys every object not kept with DontDestroyOnLoad and records the scene name.
		static void Load(string sceneName)
		{
			foreach (GameObject go in Engine.objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) Engine.DestroyNow(go);
			active = sceneName;
		}

		internal static void Reset() { active = ""; pending = null; }
	}
}
