using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

/// <summary>
/// The `Slots` scene: a five-reel machine of three visible rows (AddReelSlots with two extra reels
/// that respin rounds bring in), its symbol pool and prefabs, the round and collection indicators.
/// `spin <file.json>` plays the game's reel controller: Spin, then RenderSpin with the file's data.
/// </summary>
public class SlotsScene : IScene {
	public Slots slots;

	static readonly string[] Names = { "A", "B", "C", "D" };

	public void Build() {
		slots = BuildSlots("Slots", 2);
	}

	/// <summary>
	/// Builds a machine as a scene file would hold it, under an inactive root that is activated
	/// at the end (so every Awake sees the whole machine), and renders an initial grid.
	/// extraReels > 0 or not colossal: AddReelSlots with AddReelSlotsLayout and that many extra
	/// reels. colossal: FourSetsSlots of ten reels in two ReelLockers (reels 0-4 and 5-9) with
	/// ColossalSlotsLayout, and a symbol "W" two reels wide and two rows high.
	/// </summary>
	public static Slots BuildSlots(string name, int extraReels = 0, bool colossal = false) {
		MakeIndicator<RoundIndicator>("RoundIndicator");
		MakeIndicator<CollectionIndicator>("CollectionIndicator");

		var prefabs = new GameObject(name + "Prefabs");
		prefabs.SetActive(false);
		var root = new GameObject(name);
		root.SetActive(false);

		var poolGO = Child(root, "SymbolPool");
		var pool = poolGO.AddComponent<SymbolPool>();
		pool.cellHeight = 1.2f;
		pool.StepTime = 0.1f;
		pool.maxSymbolLength = 2;
		foreach (var n in Names) {
			pool.symbols.Add(SymbolPrefab(prefabs, n, 1, 1));
		}
		pool.symbols.Add(SymbolPrefab(prefabs, "T", 2, 1));
		if (colossal) {
			pool.symbols.Add(SymbolPrefab(prefabs, "W", 2, 2));
		}

		var frame = Child(prefabs, "WinningFrame");
		var particles = Child(frame, "Frame").AddComponent<ParticleSystem>();
		var cellEffect = frame.AddComponent<CellEffect>();
		cellEffect.effects = new List<ParticleEffect> { new ParticleEffect { name = "frame", effect = particles } };
		pool.winningFramePrefab = frame;

		Slots s;
		var board = Child(root, "Board");
		int n_reels = colossal ? 10 : 5;
		if (colossal) {
			s = root.AddComponent<FourSetsSlots>();
		} else {
			var a = root.AddComponent<AddReelSlots>();
			a.board = board.transform;
			a.reelWidth = 1.3f;
			s = a;
		}
		Serialized(s);
		s.content = board.transform;
		s.dimmers = new GameObject[0];

		ReelLocker[] lockers = new ReelLocker[0];
		if (colossal) {
			lockers = new[] { Child(root, "Locker0").AddComponent<ReelLocker>(), Child(root, "Locker1").AddComponent<ReelLocker>() };
		}
		s.reels = new Reel[n_reels];
		for (var i = 0; i < n_reels; i++) {
			// Design positions: one row of 1.3 apart, a colossal machine's second set lower down.
			var at = new Vector3((i % 5) * 1.3f - 2.6f, i < 5 ? 0 : -5f, 0);
			s.reels[i] = MakeReel(board, "Reel" + i, i, pool, at, colossal);
			if (colossal) {
				s.reels[i].locker = lockers[i / 5];
			}
		}
		s.extraReels = new Reel[extraReels];
		for (var i = 0; i < extraReels; i++) {
			// Placed by AddReelSlotsLayout when the machine starts.
			s.extraReels[i] = MakeReel(board, "ExtraReel" + i, -1 - i, pool, Vector3.zero, false);
		}
		if (colossal) {
			root.AddComponent<ColossalSlotsLayout>();
		} else {
			root.AddComponent<AddReelSlotsLayout>();
		}

		root.SetActive(true);
		var initial = new List<List<string>>();
		for (var i = 0; i < n_reels; i++) {
			initial.Add(new List<string> { Names[i % 4], Names[(i + 1) % 4], Names[(i + 2) % 4] });
		}
		s.RenderInitial(initial);
		return s;
	}

	static void MakeIndicator<T>(string name) where T : Component {
		if (GameObject.Find(name) == null) {
			var go = new GameObject(name);
			go.AddComponent<Text>();
			go.AddComponent<T>();
		}
	}

	static GameObject Child(GameObject parent, string name) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static SymbolPrefab SymbolPrefab(GameObject prefabs, string name, int length, int colSpan) {
		var go = Child(prefabs, "Symbol" + name);
		go.SetActive(false);
		go.AddComponent<SpriteRenderer>();
		var symbol = go.AddComponent<Symbol>();
		symbol.name = name;
		symbol.length = length;
		symbol.floatingBg = Child(go, "FloatingBg");
		symbol.collectEffect = Child(go, "Collect");
		symbol.collectEffect.SetActive(false);
		var replace = go.AddComponent<SymbolEffect>();
		replace.Tags.Add("replace");
		replace.effect = Child(go, "Replace");
		replace.effect.SetActive(false);
		go.AddComponent<BlinkWatch>();
		return new SymbolPrefab { prefab = go, colSpan = colSpan };
	}

	static Reel MakeReel(GameObject board, string name, int index, SymbolPool pool, Vector3 at, bool wide) {
		var go = Child(board, name);
		go.transform.position = at;
		go.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		var reel = go.AddComponent<Reel>();
		Serialized(reel);
		reel.index = index;
		reel.symbolPool = pool;
		reel.movable = Child(go, "Movable").transform;
		reel.floating = Child(go, "Floating").transform;
		reel.symbolBlockSizeSetup = new List<SymbolBlockSizeRange>();
		var weights = new Dictionary<string, int> { { "A", 4 }, { "B", 3 }, { "C", 3 }, { "D", 2 }, { "T", 1 } };
		if (wide) {
			weights["W"] = 1;
		}
		reel.SetSymbolWeights(weights);
		return reel;
	}

	/// <summary>
	/// A scene file gives every serialized UnityEvent field an (empty) event.
	/// </summary>
	static void Serialized(object o) {
		for (var t = o.GetType(); t != null; t = t.BaseType) {
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType) && f.GetValue(o) == null) {
					f.SetValue(o, Activator.CreateInstance(f.FieldType));
				}
			}
		}
	}

	public bool Command(string[] words) {
		if (words.Length == 2 && words[0] == "spin") {
			Spin(slots, File.ReadAllText(words[1]));
			return true;
		}
		return false;
	}

	/// <summary>
	/// What the reel controller does with a spin reply: its "game_session" records (e.g. the
	/// whole last_win) reach the session record as AppData would put them, then it clears the last
	/// win rendering, spins, hands the data to RenderSpin and plays the sequence it returns.
	/// Spin data: "result" (per reel, bottom row first; "T_1" is row 2 of T), "lines" (lists of
	/// [reel, row]); optional "rounds" ({"win_symbols", "add_reel", "last_win"}), "collect" and
	/// "replace_with_wild" ([reel, row] lists), "offset" (a bool per reel), "records".
	/// </summary>
	public static Sequence Spin(Slots slots, string json) {
		var data = JsonMapper.ToObject(json);
		if (data.ContainsKey("records")) {
			for (var i = 0; i < data["records"].Count; i++) {
				if (data["records"][i]["model"].ToString() == "game_session") {
					SingletonRecordData<GameSessionRecord>.Update(data["records"][i]);
				}
			}
		}
		slots.StopWinRendering();
		slots.Spin();
		var actions = slots.RenderSpin(data);
		actions.Play();
		return actions;
	}

	public void Show() {
		Console.Write(Describe(slots));
	}

	/// <summary>
	/// Each reel's visible symbols, bottom row first ("T_1" is the second row of T), then the
	/// positions shown as wins: blinking symbols, playing cell effects, symbol effects.
	/// </summary>
	public static string Describe(Slots slots) {
		var sb = new StringBuilder();
		var blinking = new List<string>();
		var effects = new List<string>();
		var all = new List<Reel>(slots.reels);
		all.AddRange(slots.extraReels);
		foreach (var reel in all) {
			var label = reel.index < 0 ? "extra " + (-1 - reel.index) : "reel " + reel.index;
			sb.Append(label + ":");
			foreach (var cell in Visible(reel)) {
				sb.Append(" " + cell);
			}
			sb.AppendLine();
			for (var row = 0; row < reel.visibleRows; row++) {
				var symbol = reel.GetSymbol(row);
				if (symbol == null) continue;
				var position = reel.index + "_" + row;
				if (symbol.GetComponent<BlinkWatch>().Blinking) blinking.Add(position);
				foreach (var e in symbol.GetComponents<SymbolEffect>()) {
					if (e.effect.activeSelf) effects.Add(e.Tags[0] + " " + position);
				}
			}
			var cells = reel.floating.GetComponentsInChildren<CellEffect>();
			for (var row = 0; row < cells.Length; row++) {
				foreach (var p in cells[row].effects) {
					if (p.effect.isPlaying) effects.Add(p.name + " " + reel.index + "_" + row);
				}
			}
		}
		sb.AppendLine("blinking: " + string.Join(" ", blinking));
		sb.AppendLine("effects: " + string.Join(", ", effects));
		var round = GameObject.Find("RoundIndicator");
		var collected = GameObject.Find("CollectionIndicator");
		sb.AppendLine("round: " + round.GetComponent<Text>().text + " collected: " + collected.GetComponent<Text>().text);
		return sb.ToString();
	}

	/// <summary>
	/// The visible rows of a reel, bottom first; an empty cell is "-".
	/// </summary>
	public static List<string> Visible(Reel reel) {
		var cells = new List<string>();
		for (var row = 0; row < reel.visibleRows; row++) {
			var symbol = reel.GetSymbol(row);
			var section = symbol == null ? 0 : row - symbol.FirstRow;
			cells.Add(symbol == null ? "-" : section == 0 ? symbol.name : symbol.name + "_" + section);
		}
		return cells;
	}
}

/// <summary>
/// On each symbol prefab: notes when the symbol was hidden while on a reel (a win blink hides it
/// every second; a symbol going back to its pool is hidden under the pool and does not count).
/// </summary>
public class BlinkWatch : MonoBehaviour {
	float hiddenAt = -10f;

	public bool Blinking {
		get { return Time.time - hiddenAt <= 1.05f; }
	}

	void OnDisable() {
		var parent = transform.parent;
		if (parent == null || parent.GetComponent<SymbolPool>() == null) {
			hiddenAt = Time.time;
		}
	}
}
