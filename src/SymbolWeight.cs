using System;

/// <summary>
/// Relative weight of a symbol in a reel's random draws; 0 keeps it out.
/// </summary>
[Serializable]
public class SymbolWeight {
	public string name;
	public int weight;
}
