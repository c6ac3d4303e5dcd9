using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine.Events;

/// <summary>
/// Plays a server's event list as one chain: each event is drawn by the sequence that its renderer
/// ("prefix/type") makes; events without a renderer are skipped. While it plays with the lock, the
/// named UI lock is held: OnLock(name) fires at the start, OnUnlock(name) at the end, then OnComplete.
/// </summary>
public class Workflow
{
	static Dictionary<string, UnityEvent> lockEvents = new Dictionary<string, UnityEvent>();
	static Dictionary<string, UnityEvent> unlockEvents = new Dictionary<string, UnityEvent>();

	List<Sequence> workItems = new List<Sequence>();
	Sequence first;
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
		flow.lockName = lockName;
		flow.OnComplete = new UnityEvent();
		for (int i = 0; i < events.Count; i++) {
			string key = eventPrefix + "/" + events[i]["type"].ToString();
			if (rendererMap.ContainsKey(key)) {
				flow.workItems.Add(rendererMap[key](events[i]));
			}
		}
		flow.workItems.Add(DOTween.Sequence().AppendCallback(flow.Finish));
		// Every item is paused now and starts the next when it completes.
		flow.first = Helper.CreateWorkflow(flow.workItems);
		return flow;
	}

	public void Play(bool lockScreen)
	{
		if (lockScreen) {
			locked = true;
			OnLock(lockName).Invoke();
		}
		first.Play();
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
