using System;

/// <summary>
/// How many copies of a symbol are born in a row: Random.Range(min, max), max exclusive.
/// </summary>
[Serializable]
public class SymbolBlockSizeRange {
	public string name;
	public int min = 1;
	public int max = 2;
}
