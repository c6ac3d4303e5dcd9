/*
 * Builds the AppleSlots scene's objects in code and prints the screen's state for the command
 * loop. Build loads the scene and finds the server port from the scene's data file and
 * servers.json. It then makes the lamp ring, the bet panel and the machine under inactive roots
 * and fills their fields by reflection through Set. Activating the roots last lets every Awake see
 * finished objects. Show reads those objects back through the cells and betCells lists, the slots
 * field and GameObject.Find paths, so it reports little before Build has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FENTATRA.JALNERA.AppleSlotsMachine;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The `AppleSlots` scene: the ring of 24 lamps "Cell (0)".."Cell (23)" and, under "AppleSlots",
/// the bet panel ("Bet (0)".."Bet (7)", "BetAll", "BetBox/DecreaseBet|IncreaseBet",
/// "Spin/BtnSpin|BtnStopAuto"), "BtnLobby" and "TestButton". It starts the game-server stand-in
/// on the port of the server that the scene's data file names; AppleSlots' Awake logs in.
/// The scene becomes the active one, so a reload (ErrorHandler's RELOAD) names it.
/// </summary>
public class AppleSlotsScene : IScene
{
	/// <summary>
	/// Find prefix built from the root "AppleSlots" and its child "BetPanel"; the trailing slash
	/// lets child paths such as "Spin/BtnSpin" be appended directly.
	/// </summary>
	public const string Panel = "AppleSlots/BetPanel/";
	public AppleSlots slots;
	public readonly List<Cell> cells = new List<Cell>();
	public readonly List<BetCell> betCells = new List<BetCell>();

	/// <summary>
	/// Lives on the instance, so when Build runs again after a reload, it rebuilds the objects
	/// without starting a second server on the same port.
	/// </summary>
	bool serverStarted;

	// Also the host's part when the game loads the scene again: the server keeps running.
	public void Build()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("AppleSlots");
		// Build runs again on reload; without clearing, the lists would keep the previous build's
		// objects, giving 48 lamps instead of 24.
		cells.Clear();
		betCells.Clear();
		var dataFile = Resources.Load<TextAsset>("AppleSlots");
		var servers = JsonMapper.ToObject(Resources.Load<TextAsset>("servers").text);
		// "server_name" in the scene's data file selects a key of servers.json whose value is a
		// URL; an http URL without a port yields Port 80.
		var server = servers[JsonMapper.ToObject(dataFile.text)["server_name"].ToString()].ToString();
		if (!serverStarted) GameServer.Start(new Uri(server).Port);
		serverStarted = true;

		// Roots stay inactive while the scene is put together, so Awake sees it whole, as on a load.
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		// The shining template sits under the inactive Prefabs root, so its components never wake.
		var shining = Child(prefabs, "Shining");
		shining.AddComponent<ParticleSystem>();

		var ring = new GameObject("Ring");
		ring.SetActive(false);
		for (int i = 0; i < 24; i++) {
			var go = Child(ring, string.Format("Cell ({0})", i));
			var light = Child(go, "Light");
			// Lamps start dark; Show reports a lamp as lit from this Light's activeSelf.
			light.SetActive(false);
			var cell = go.AddComponent<Cell>();
			cell.PrefabShinning = shining;
			// Set throws if the field name matches no field, because GetField then returns null.
			Set(cell, "Light", light);
			cells.Add(cell);
		}

		var root = new GameObject("AppleSlots");
		root.SetActive(false);
		var panelGO = Child(root, "BetPanel");
		var betObjects = new List<GameObject>();
		for (int i = 0; i < 8; i++) {
			// BetCell reads its index from name.Substring(5, 1): "Bet (3)"[5] is '3'.
			var go = Child(panelGO, string.Format("Bet ({0})", i));
			var button = Child(go, "Button");
			button.AddComponent<Button>();
			button.AddComponent<FastClick>();
			var light = Child(go, "Light");
			var bet = go.AddComponent<BetCell>();
			Set(bet, "betButton", button);
			Set(bet, "betCount", Child(go, "Count").AddComponent<Text>());
			Set(bet, "payTable", Child(go, "Pay").AddComponent<Text>());
			Set(bet, "imgSymbol", Child(go, "Symbol").AddComponent<Image>());
			Set(bet, "Light", light);
			betObjects.Add(go);
			betCells.Add(bet);
		}
		var betAll = Child(panelGO, "BetAll");
		betAll.AddComponent<FastClick>();
		var betBox = Child(panelGO, "BetBox");
		var decrease = Locked(Child(betBox, "DecreaseBet"));
		var increase = Locked(Child(betBox, "IncreaseBet"));
		var spinBox = Child(panelGO, "Spin");
		var btnSpin = Locked(Child(spinBox, "BtnSpin"));
		btnSpin.gameObject.AddComponent<TapAndHoldDetector>();
		var btnStop = Child(spinBox, "BtnStopAuto").AddComponent<Button>();
		// Starts inactive, and GameObject.Find skips inactive objects, so Show prints "(hidden)"
		// for it until it is activated.
		btnStop.gameObject.SetActive(false);
		var panel = panelGO.AddComponent<BetPanel>();
		// The panel gets the eight bet GameObjects themselves, in index order, not their buttons.
		Set(panel, "betButton", betObjects);
		Set(panel, "btnBetAll", betAll.AddComponent<Button>());
		Set(panel, "btnBetLevelIncrease", increase);
		Set(panel, "btnBetLevelDecrease", decrease);

		var lobby = Child(root, "BtnLobby").AddComponent<Button>();
		Locked(Child(root, "TestButton"));

		slots = root.AddComponent<AppleSlots>();
		Set(slots, "dataFile", dataFile);
		Set(slots, "txtSpin", Child(btnSpin.gameObject, "Text").AddComponent<Text>());
		Set(slots, "txtAutoSpin", Child(btnStop.gameObject, "Text").AddComponent<Text>());
		Set(slots, "btnToSpin", btnSpin);
		Set(slots, "btnToStopAuto", btnStop);
		Set(slots, "btnToLobby", lobby);
		Set(slots, "BetPanel", panelGO);
		Set(slots, "BtnStart", btnSpin.gameObject);

		// SetActive(true) wakes the ring's lamps before the root, so their Awake calls have
		// already run when AppleSlots wakes and logs in.
		ring.SetActive(true);
		root.SetActive(true);
		// The first frames: every Start runs and the device login answers.
		Engine.Run(0.5f);
	}

	public void Show()
	{
		// Unity reports a destroyed component as null, so this case covers both a scene that was
		// never built and one whose objects are gone.
		if (slots == null) {
			Console.WriteLine("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			return;
		}
		// Looked up on each call rather than cached, because the buttons may be deactivated or
		// replaced between calls.
		var btnSpin = GameObject.Find(Panel + "Spin/BtnSpin");
		var btnStop = GameObject.Find(Panel + "Spin/BtnStopAuto");
		Console.WriteLine("spin: {0}  auto: {1}", Label(btnSpin), Label(btnStop));
		Console.WriteLine("bets: " + string.Join(" ", betCells.Select(b => TextOf(b.gameObject, "Count"))));
		Console.WriteLine("pays: " + string.Join(" ", betCells.Select(b => TextOf(b.gameObject, "Pay"))));
		Console.WriteLine("bet ratio: {0}  coins: {1}  last win: {2}",
			AppData.BetsMap.Count > 0 ? LocalAppleSlotsData.BetRatio.ToString() : "-", LocalData.coin, LocalData.lastWin);
		Console.WriteLine("lamps lit: " + Indexes(cells.Select(c => c.transform.Find("Light").gameObject.activeSelf)));
		Console.WriteLine("cells shining: " + Indexes(cells.Select(c => c.IsShinning)));
		Console.WriteLine("bets shining: " + Indexes(betCells.Select(b => b.transform.Find("Light").gameObject.activeSelf)));
		foreach (var name in new[] { "MyMessageBox", "DialogBox" }) {
			var window = GameObject.Find(name);
			if (window == null) continue;
			var buttons = window.GetComponentsInChildren<Button>().Select(b => b.name);
			Console.WriteLine("{0}: {1} / {2} [{3}]", name, TextOf(window, "Title"), TextOf(window, "Message"), string.Join(", ", buttons));
		}
	}

	public bool Command(string[] words)
	{
		// Returning false lets Program print "unknown command" for every word.
		return false;
	}

	static string Label(GameObject button)
	{
		return button == null ? "(hidden)" : "[" + TextOf(button, "Text") + "]";
	}

	static string TextOf(GameObject go, string child)
	{
		var t = go.transform.Find(child);
		// A missing child gives an empty string, but a child without a Text component throws.
		return t == null ? "" : t.GetComponent<Text>().text;
	}

	static string Indexes(IEnumerable<bool> flags)
	{
		// Flags false, true, true give "1 2"; an empty or all-false sequence gives "none".
		var on = flags.Select((f, i) => f ? i.ToString() : null).Where(s => s != null).ToList();
		return on.Count == 0 ? "none" : string.Join(" ", on);
	}

	// A button whose interactable follows the main-screen lock.
	static Button Locked(GameObject go)
	{
		var button = go.AddComponent<Button>();
		go.AddComponent<InteracableSwitch>();
		return button;
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static void Set(object target, string field, object value)
	{
		// Private fields declared on a base class are not found by this lookup, only fields
		// declared on the runtime type and public inherited ones.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}
