/*
 * Coordinates all reels whose locker field points here, keyed by their index. It checks and claims
 * areas that span several adjacent reels, and it acts as a barrier: per occasion, each reel
 * registers a callback, and the callbacks run in index order only once every reel has registered.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ReelLocker : MonoBehaviour {
  private int minReelIndex;
  private int maxReelIndex;
  private Dictionary<int, Reel> reelMap = new Dictionary<int, Reel>();
  private Dictionary<string, Dictionary<int, Action>> onReferenceUpdatedMap =
    new Dictionary<string, Dictionary<int, Action>>();

  public bool AreaAvailable(int firstCol, int colSpan, int firstRow, int rowSpan) {
    // out of range
    if (firstCol + colSpan - 1 > maxReelIndex) return false;
    for (int col = firstCol; col < firstCol + colSpan; col++) {
      if (!reelMap[col].AreaAvailable(firstRow, rowSpan)) return false;
    }
    return true;
  }

  public void OccupyArea(Reel reel, int firstRow, Symbol symbol) {
    // Claims colSpan reels starting at the placing reel.
    int n = reel.symbolPool.GetSymbolArea(symbol.name).colSpan;
    for (int i = reel.index; i < reel.index + n; i++) {
      reelMap[i].OccupyArea(firstRow, symbol);
    }
  }

  public void SyncReference(string ocassion, int reelIndex, Action callAfterSync) {
    // A second registration before release logs an error and replaces the first callback.
    if (onReferenceUpdatedMap[ocassion][reelIndex] != null) {
      Debug.LogError("===== invalid =========");
    }
    onReferenceUpdatedMap[ocassion][reelIndex] = callAfterSync;

    // Check for callback of every reel
    foreach (int key in reelMap.Keys) {
      if (onReferenceUpdatedMap[ocassion][key] == null)
        return;
    }

    // Invokes callback and clear reference
    for (int r = minReelIndex; r <= maxReelIndex; r++) {
      onReferenceUpdatedMap[ocassion][r]();
      onReferenceUpdatedMap[ocassion][r] = null;
    }
  }

  private void Awake() {
    Reel[] reels = FindObjectsOfType(typeof(Reel)) as Reel[];
    foreach (Reel reel in reels) {
      if (reel.locker == this) {
        reelMap[reel.index] = reel;
      }
    }

    // Throws if no reel points at this locker, because Min on an empty sequence throws.
    minReelIndex = reelMap.Keys.Min();
    maxReelIndex = reelMap.Keys.Max();

    string[] ocassions = {"on_step", "on_generate_result"};
    foreach (string ocassion in ocassions) {
      onReferenceUpdatedMap[ocassion] = new Dictionary<int, Action>();
      foreach (Reel reel in reelMap.Values) {
        onReferenceUpdatedMap[ocassion][reel.index] = null;
      }
    }
  }
}
