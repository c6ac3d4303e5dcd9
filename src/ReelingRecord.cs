using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Recording of one reel spin: the initial grid (row 0 up), the result, every random symbol name
/// drawn, in draw order, and the step indexes at which Stop and Snap came (0 before the first
/// step); the default -1 means "never".
/// </summary>
[Serializable]
public class ReelingRecord {
	public List<string> initial = new List<string>();
	public List<string> result;
	public List<string> random = new List<string>();
	public int stoppedAt = -1;
	public int snappedAt = -1;

	private int next;

	public static ReelingRecord FromJson(string json) {
		return JsonMapper.ToObject<ReelingRecord>(json);
	}

	public void Reset(List<string> initial) {
		this.initial = initial;
		result = null;
		random = new List<string>();
		stoppedAt = -1;
		snappedAt = -1;
		next = 0;
	}

	public void EnqueueToRandom(string symbolName) {
		random.Add(symbolName);
	}

	public string DequeueFromRandom() {
		return random[next++];
	}
}
