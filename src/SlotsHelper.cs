/*
 * Static helpers that read line data, a JSON array of lines each holding [reel, row] pairs, into
 * per-reel row lists, position keys and Symbol lists, and that check or claim reel space for
 * symbols. Symbol names may carry an underscore suffix, which ParseSymbolOffset reads as a row
 * offset and TrimName strips. Negative reel indexes address extraReels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using System;

public static class SlotsHelper
{
    /// <summary>
    /// Example: a symbol named A_2 seen at row 5 starts at row 3; a name without an underscore has
    /// offset 0, so the row comes back unchanged.
    /// </summary>
    public static int GetFirstRow(int row, string name)
    {
        return row - ParseSymbolOffset(name);
    }

	/// <summary>
	/// A one-column symbol is checked by the reel alone over rowSpan rows from firstRow; wider
	/// symbols are checked by the reel's locker, given this reel's index and both spans.
	/// </summary>
	public static bool AreaAvailable(Reel reel, int firstRow, string symbolName){
		int colSpan = reel.symbolPool.GetSymbolArea(symbolName).colSpan;
		int rowSpan = reel.symbolPool.GetSymbolArea(symbolName).rowSpan;

		if(colSpan==1){
			return reel.AreaAvailable(firstRow,rowSpan);
		}else{
			if(reel.locker==null){
				Debug.Log("reel: "+reel.index);
				Debug.Log("firstRow: "+firstRow);
				Debug.Log("symbolName: "+symbolName);
				Debug.Log("colSpan: "+colSpan);
				Debug.Log("rowSpan: "+rowSpan);
				Debug.LogError("---invalid setup test data? server? ---");
			}
            return reel.locker.AreaAvailable(reel.index,colSpan, firstRow, rowSpan);
        }
    }

    /// <summary>
    /// The choice here depends only on whether the reel has a locker, not on column span, so
    /// single-column symbols on a reel with a locker also go through it.
    /// </summary>
    public static void OccupyArea(Reel reel, int firstRow, Symbol symbol)
    {
        if (reel.locker == null)
        {
            reel.OccupyArea(firstRow, symbol);
        }
        else
        {
            reel.locker.OccupyArea(reel, firstRow, symbol);
        }
    }

    /// <summary>
    /// Only reports: each decreasing adjacent pair logs the whole list and an error, and the list
    /// is left unchanged; equal neighbours pass.
    /// </summary>
    public static void ValidateOrder(List<int> positions)
    {
        for (int i = 0; i < positions.Count - 1; i++)
        {
            int a = positions[i];
            int b = positions[i + 1];
            if (a > b)
            {
                Helper.DebugIntArray(positions.ToArray(), "items");
                Debug.LogError("--- list order invalid!!! ---");
            }
        }
    }

    /// <summary>
    /// Distinct rows per main reel across all lines, sorted ascending. Example, two reels, lines
    /// [[0,2],[1,0]] and [[0,1],[1,0]]: reel 0 gets [1,2], reel 1 gets [0]. Untouched reels get
    /// empty lists.
    /// </summary>
    public static List<List<int>> GetOrderedReelRowData(JsonData linesData, int n_of_reels)
    {
        List<HashSet<int>> rowSets = new List<HashSet<int>>();
        for (int i = 0; i < n_of_reels; i++)
        {
            rowSets.Add(new HashSet<int>());
        }

        for (int i = 0; i < linesData.Count; i++)
        {
            for (int j = 0; j < linesData[i].Count; j++)
            {
                JsonData pos = linesData[i][j];
                int reelIndex = int.Parse(pos[0].ToString());
                int row = int.Parse(pos[1].ToString());
                // Drops reel indexes at or past the count and the extra reels' negative ones.
                if (reelIndex >= 0 && reelIndex < n_of_reels)
                {
                    rowSets[reelIndex].Add(row);
                }
            }
        }

        List<List<int>> result = new List<List<int>>();
        foreach(HashSet<int> set in rowSets){
            List<int> list = set.ToList();
            list.Sort();
            result.Add(list);
        }

        return result;
    }

	/// <summary>
	/// Same as GetOrderedReelRowData but rows stay in first-seen order, so the example above gives
	/// reel 0 [2,1].
	/// </summary>
	public static List<List<int>> GetReelRowData(JsonData linesData, int n_of_reels)
	{
		List<List<int>> result = new List<List<int>>();
		for (int i = 0; i < n_of_reels; i++)
		{
			result.Add( new List<int>());
        }

        for (int i = 0; i < linesData.Count; i++)
        {
            for (int j = 0; j < linesData[i].Count; j++)
            {
                JsonData pos = linesData[i][j];
                int reelIndex = int.Parse(pos[0].ToString());
                int row = int.Parse(pos[1].ToString());
                if(reelIndex>=0 && reelIndex<n_of_reels){
					if(!result[reelIndex].Contains(row)){
						result[reelIndex].Add(row);
					}
				}
            }
        }

        return result;
    }

    /// <summary>
    /// Because empty entries are removed, a name starting with an underscore returns the first
    /// non-empty part.
    /// </summary>
    public static string TrimName(string originalName)
    {
        if (originalName.Contains("_"))
		{
            string[] parse = originalName.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
            return parse[0];
        }

        return originalName;
    }

    /// <summary>
    /// A name with no second part, or a non-numeric one, makes this throw rather than return 0.
    /// </summary>
    public static int ParseSymbolOffset(string originalName)
    {
        if (originalName.Contains("_"))
        {
            string[] parse = originalName.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
            return int.Parse(parse[1]);
        }

        return 0;
    }

    /// <summary>
    /// Keeps each symbol's first occurrence, in line order, with repeats found by List.Contains.
    /// </summary>
    public static List<Symbol> GetUniqeSymbols(JsonData linesData, Reel[] mainReels, Reel[] extraReels = null)
    {
        List<Symbol> uniqeList = new List<Symbol>();

        for (int i = 0; i < linesData.Count; i++)
        {
            foreach (Symbol symbol in GetSymbols(linesData[i], mainReels, extraReels))
            {
                if (!uniqeList.Contains(symbol))
                {
                    uniqeList.Add(symbol);
                }
            }
        }
        return uniqeList;
    }

    /// <summary>
    /// Builds reel_row keys such as 0_2; the returned order follows the HashSet, not the input.
    /// </summary>
    public static List<string> GetUniqePositions(this JsonData linesData)
    {
        HashSet<string> setList = new HashSet<string>();

        for (int i = 0; i < linesData.Count; i++)
        {
            for (int j = 0; j < linesData[i].Count; j++)
            {
                JsonData pos = linesData[i][j];
                string position = pos[0].ToString() + "_" + pos[1].ToString();
                setList.Add(position);
            }
        }

        return setList.ToList();
    }

    /// <summary>
    /// Reel -1 reads extraReels[0], -2 reads extraReels[1]. A negative index without extraReels is
    /// logged and skipped, so the result can be shorter than posData.
    /// </summary>
    public static List<Symbol> GetSymbols(JsonData posData, Reel[] mainReels, Reel[] extraReels = null)
    {
        List<Symbol> symbolList = new List<Symbol>();
        for (int i = 0; i < posData.Count; i++)
        {
            JsonData pos = posData[i];
            int reelIndex = int.Parse(pos[0].ToString());
            int row = int.Parse(pos[1].ToString());
            if (reelIndex < 0 && extraReels != null)
            {
                symbolList.Add(extraReels[-1 - reelIndex].GetSymbol(row));
            }
            else if (reelIndex >= 0)
            {
                symbolList.Add(mainReels[reelIndex].GetSymbol(row));
            }
            else
            {
                Debug.LogError("-invalid data-");
            }
        }

        return symbolList;
    }
}
