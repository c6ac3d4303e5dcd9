using System.Collections.Generic;
using BestHTTP;
using UnityEngine.Events;

/// <summary>
/// The player's state on this device. Every set fires onSet(key) with the key in snake case
/// ("coin", "last_win", "bet_level", "free_spins", "is_auto_spin").
/// </summary>
public static class LocalData
{
	static Dictionary<string, UnityEvent> EventMap = new Dictionary<string, UnityEvent>();
	static long _coin;
	static long _lastWin;
	static int _betLevel;
	static int _freeSpins;
	static bool _isAutoSpin;

	/// <summary>
	/// Creates the event on first request, so listeners may subscribe before anything invokes it.
	/// </summary>
	public static UnityEvent onSet(string key)
	{
		if (!EventMap.ContainsKey(key)) {
			EventMap[key] = new UnityEvent();
		}
		return EventMap[key];
	}

	public static long coin {
		get { return _coin; }
		set { _coin = value; onSet("coin").Invoke(); }
	}

	public static long lastWin {
		get { return _lastWin; }
		set { _lastWin = value; onSet("last_win").Invoke(); }
	}

	public static int betLevel {
		get { return _betLevel; }
		private set { _betLevel = value; onSet("bet_level").Invoke(); }
	}

	public static int freeSpins {
		get { return _freeSpins; }
		private set { _freeSpins = value; onSet("free_spins").Invoke(); }
	}

	public static bool isAutoSpin {
		get { return _isAutoSpin; }
		set { _isAutoSpin = value; onSet("is_auto_spin").Invoke(); }
	}

	/// <summary>
	/// Takes coins and free spins from the account record, dropping local changes, and keeps the
	/// bet level inside the session's bets.
	/// </summary>
	public static void Load()
	{
		coin = SingletonRecordData<AccountRecord>.GetLong("coin");
		freeSpins = (int)SingletonRecordData<AccountRecord>.GetLong("free_spins");
		int levels = AppData.BetsMap.Count;
		if (betLevel > levels - 1) {
			betLevel = levels > 0 ? levels - 1 : 0;
		}
	}

	/// <summary>
	/// Fetches the account from the server, then loads it.
	/// </summary>
	public static void LoadAccount()
	{
		AppData.NewRequest("account", HTTPMethods.Get, null, data => Load(), null);
	}

	public static void IncreaseBet()
	{
		if (betLevel < AppData.BetsMap.Count - 1) {
			betLevel++;
		}
	}

	public static void DecreaseBet()
	{
		if (betLevel > 0) {
			betLevel--;
		}
	}
}
