/*
 * Stacks canvases: Push gives a canvas a sorting order one above the highest recorded and begins a
 * broadcast mute; Pop drops that order and ends one mute, so calls are meant to pair.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using BaseData;

public static class LayerSorter
{
  private static List<int> Orders = new List<int>();
  
  public static void Push(MonoBehaviour mb)
  {
    Push(mb.gameObject);
  }
  
  public static void Push(GameObject go)
  {
    Push(go.GetComponent<Canvas>()); 
  }

  public static void Push(Canvas canvas)
  {
    // Sorting puts the highest order last; with [1, 2] recorded the next canvas gets 3, and with
    // none it gets 1.
    Orders.Sort();

    int nextOrder = 0;
    if (Orders.Count > 0) {
      nextOrder = Orders[Orders.Count - 1];
    }
    SetSortingOrder(canvas, nextOrder+1);
    
    // Mute every broadcast
    BroadcastManager.BeginMute();
  }
  
  public static void Pop(MonoBehaviour mb)
  {
    if (mb != null) {
      Pop(mb.gameObject);
    }
  }
  
  public static void Pop(GameObject go)
  {
    Pop(go.GetComponent<Canvas>());
  }
  
  public static void Pop(Canvas canvas)
  {
    // Removes one matching entry, so after popping the top canvas the next Push reuses its order.
    Orders.Remove(canvas.sortingOrder);
    BroadcastManager.EndMute();
  }

  static void SetSortingOrder(Canvas canvas, int i)
  {
    canvas.sortingOrder = i;
    Orders.Add(i);
  }
}
