using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One symbol the pool can make: its prefab (carrying a Symbol whose name and length are the
/// symbol's) and how many reels it covers.
/// </summary>
[Serializable]
public class SymbolPrefab {
	public GameObject prefab;
	public int colSpan = 1;
}

/// <summary>
/// Makes and keeps the symbol objects of a reel set, and holds the reel metrics.
/// Names may carry a section suffix ("T_1"); the pool keys symbols by the trimmed name.
/// </summary>
public class SymbolPool : MonoBehaviour {
	public float cellHeight = 1f;
	public float StepTime = 0.1f;
	public int maxSymbolLength = 1;
	public GameObject winningFramePrefab;
	public List<SymbolPrefab> symbols = new List<SymbolPrefab>();

	private Dictionary<string, SymbolPrefab> prefabMap;
	private Dictionary<string, Stack<Symbol>> free = new Dictionary<string, Stack<Symbol>>();
	private HashSet<Symbol> pooled = new HashSet<Symbol>();

	private SymbolPrefab Find(string symbolName) {
		if (prefabMap == null) {
			prefabMap = new Dictionary<string, SymbolPrefab>();
			foreach (SymbolPrefab s in symbols) {
				prefabMap[s.prefab.GetComponent<Symbol>().name] = s;
			}
		}
		return prefabMap[SlotsHelper.TrimName(symbolName)];
	}

	public SymbolArea GetSymbolArea(string symbolName) {
		SymbolPrefab s = Find(symbolName);
		return new SymbolArea(s.prefab.GetComponent<Symbol>().length, s.colSpan);
	}

	public int GetSymbolLength(string symbolName) {
		return GetSymbolArea(symbolName).rowSpan;
	}

	/// <summary>
	/// Draws a name with probability weight / sum of weights; weight 0 never comes up.
	/// </summary>
	public string GetRandomName(List<SymbolWeight> weights) {
		int total = 0;
		foreach (SymbolWeight w in weights) {
			total += w.weight;
		}
		int r = UnityEngine.Random.Range(0, total);
		foreach (SymbolWeight w in weights) {
			if (r < w.weight) return w.name;
			r -= w.weight;
		}
		return null;
	}

	/// <summary>
	/// A one-cell symbol, picked at random, that is not in excludeSymbols.
	/// </summary>
	public string FindPlaceholderName(List<string> excludeSymbols) {
		List<string> names = new List<string>();
		foreach (SymbolPrefab s in symbols) {
			Symbol symbol = s.prefab.GetComponent<Symbol>();
			if (s.colSpan == 1 && symbol.length == 1 && !excludeSymbols.Contains(symbol.name)) {
				names.Add(symbol.name);
			}
		}
		return names[UnityEngine.Random.Range(0, names.Count)];
	}

	public GameObject GetSymbolObject(string symbolName) {
		SymbolPrefab s = Find(symbolName);
		string name = s.prefab.GetComponent<Symbol>().name;
		Stack<Symbol> stack;
		Symbol symbol;
		if (free.TryGetValue(name, out stack) && stack.Count > 0) {
			symbol = stack.Pop();
			pooled.Remove(symbol);
		} else {
			symbol = Instantiate(s.prefab).GetComponent<Symbol>();
		}
		symbol.Initialize(cellHeight, StepTime, this);
		symbol.gameObject.SetActive(true);
		return symbol.gameObject;
	}

	/// <summary>
	/// Parks the symbol, inactive, under the pool; a symbol already parked is left alone.
	/// </summary>
	public void RetakeSymbol(Symbol symbol) {
		if (!pooled.Add(symbol)) {
			return;
		}
		if (!free.ContainsKey(symbol.name)) {
			free[symbol.name] = new Stack<Symbol>();
		}
		free[symbol.name].Push(symbol);
		symbol.transform.SetParent(transform);
		symbol.gameObject.SetActive(false);
	}
}
