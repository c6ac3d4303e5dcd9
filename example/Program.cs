using System;
using UnityEngine;

// The start: `dotnet run --project example -- <Scene>` builds <Scene>Scene, then plays the player's
// input from stdin: click <path>, hold <path> <seconds>, wait <seconds>, show, or the scene's commands.
public static class Program
{
	public static int Main(string[] args)
	{
		string name = args.Length > 0 ? args[0] : "AppleSlots";
		var type = typeof(Program).Assembly.GetType(name + "Scene");
		if (type == null || !typeof(IScene).IsAssignableFrom(type)) {
			Console.WriteLine("unknown scene " + name);
			return 1;
		}
		var scene = (IScene)Activator.CreateInstance(type);
		scene.Build();
		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0) continue;
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string rest = line.Substring(words[0].Length).Trim();
			switch (words[0]) {
			case "click":
				var target = Find(rest);
				if (target != null) Engine.Click(target);
				break;
			case "hold":
				int cut = rest.LastIndexOf(' ');
				float seconds;
				if (cut < 0 || !float.TryParse(rest.Substring(cut + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) {
					Console.WriteLine("usage: hold <path> <seconds>");
					break;
				}
				var held = Find(rest.Substring(0, cut));
				if (held != null) {
					Engine.PointerDown(held);
					Engine.Run(seconds);
					Engine.PointerUp(held);
				}
				break;
			case "wait":
				Engine.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "show":
				scene.Show();
				break;
			default:
				if (!scene.Command(words)) Console.WriteLine("unknown command");
				break;
			}
			for (int i = 0; i < 3; i++) Engine.Step(1f / 60);
			// The host loads the scene's objects again when the game reloads it (its root is named as the scene).
			if (GameObject.Find(name) == null && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == name) scene.Build();
		}
		return 0;
	}

	static GameObject Find(string path)
	{
		var found = GameObject.Find(path);
		if (found == null) Console.WriteLine("not found: " + path);
		return found;
	}
}
