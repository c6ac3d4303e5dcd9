using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine.Events;

/// <summary>
/// Plays a server's event list as one chain: each event is drawn by the sequence that its renderer
/// ("prefix/type") makes when the event before it has finished, since renderers build from the
/// screen's state (such as where the ring's light stands); events without a renderer are skipped.
/// While it plays with the lock, the named UI lock is held: OnLock(name) fires at the start,
/// OnUnlock(name) at the end, then OnComplete.
/// </summary>
public class Workflow
{
	static Dictionary<string, UnityEvent> lockEvents = new Dictionary<string, UnityEvent>();
	static Dictionary<string, UnityEvent> unlockEvents = new Dictionary<string, UnityEvent>();

	JsonData events;
	Dictionary<string, Func<JsonData, Sequence>> rendererMap;
	string eventPrefix;
	string lockName;
	bool locked;

	public UnityEvent OnComplete { get; private set; }

	static UnityEvent Named(Dictionary<string, UnityEvent> map, string name)
	{
		if (!map.ContainsKey(name)) {
			map[name] = new UnityEvent();
		}
		return map[name];
	}

	public static UnityEvent OnLock(string lockName)
	{
		return Named(lockEvents, lockName);
	}

	public static UnityEvent OnUnlock(string lockName)
	{
		return Named(unlockEvents, lockName);
	}

	public static Workflow Create(JsonData events, Dictionary<string, Func<JsonData, Sequence>> rendererMap, string eventPrefix, string lockName)
	{
		var flow = new Workflow();
		flow.events = events;
		flow.rendererMap = rendererMap;
		flow.eventPrefix = eventPrefix;
		flow.lockName = lockName;
		flow.OnComplete = new UnityEvent();
		return flow;
	}

	public void Play(bool lockScreen)
	{
		if (lockScreen) {
			locked = true;
			OnLock(lockName).Invoke();
		}
		PlayFrom(0);
	}

	void PlayFrom(int index)
	{
		for (int i = index; i < events.Count; i++) {
			string key = eventPrefix + "/" + events[i]["type"].ToString();
			if (rendererMap.ContainsKey(key)) {
				int next = i + 1;
				rendererMap[key](events[i]).OnComplete(() => PlayFrom(next));
				return;
			}
		}
		Finish();
	}

	void Finish()
	{
		if (locked) {
			locked = false;
			OnUnlock(lockName).Invoke();
		}
		OnComplete.Invoke();
	}
}
