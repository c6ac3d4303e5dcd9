/*
 * Stores named string, int, float and dictionary values alongside named UnityEvents, so other code
 * can subscribe by key and react. Events are created the first time they are looked up, so a
 * listener can subscribe before any value is set or event fired. Setting a string or int invokes
 * that key's OnSet event. Subclasses raise named events through FireEvent, which logs a warning
 * before invoking.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Events;

public class ViewModel
{
	private Dictionary<string, UnityEvent> _dataMap = new Dictionary<string, UnityEvent>();
	/// <summary>
	/// Kept apart from _dataMap, so a named event and a data key with the same name never share
	/// listeners.
	/// </summary>
	private Dictionary<string, UnityEvent> _eventMap = new Dictionary<string, UnityEvent>();
	private Dictionary<string, string> _stringFields = new Dictionary<string, string>();
	private Dictionary<string, int> _intFields = new Dictionary<string, int>();
	private Dictionary<string, float> _floatFields = new Dictionary<string, float>();
	private Dictionary<string, bool> _booltFields = new Dictionary<string, bool>();
	private Dictionary<string, Dictionary<string, string>> _dictionaryFields = new Dictionary<string, Dictionary<string, string>>();


	public void AddListener(string eventName, Action onEvent)
	{
		// The lambda adapts the Action to the UnityAction that UnityEvent.AddListener expects.
		this.GetEvent(eventName).AddListener(() => { onEvent(); });
	}
	protected void FireEvent(string eventName)
	{
		Debug.LogWarning("--EVENT--" + eventName);
		this.GetEvent(eventName).Invoke();
	}
	private UnityEvent GetEvent(string eventName)
	{
		if (!this._eventMap.ContainsKey(eventName))
		{
			this._eventMap[eventName] = new UnityEvent();
		}
		return this._eventMap[eventName];
	}

	public UnityEvent OnSet(string key)
	{
		if (!this._dataMap.ContainsKey(key))
		{
			this._dataMap[key] = new UnityEvent();
		}
		return this._dataMap[key];
	}

	public string GetString(string key)
	{
		if (!this._stringFields.ContainsKey(key))
		{
			this._stringFields[key] = string.Empty;
		}
		return this._stringFields[key];
	}

	public void SetString(string key, string value, bool checkChange = false)
	{
		bool changed = GetString(key) != value;
		this._stringFields[key] = value;
		// With checkChange false, the event fires even for an unchanged value; SetString(k, "a",
		// true) called twice fires only once.
		if (!checkChange || changed)
		{
			this.OnSet(key).Invoke();
		}
	}

	public int GetInt(string key)
	{
		if (!this._intFields.ContainsKey(key))
		{
			this._intFields[key] = 0;
		}
		return this._intFields[key];
	}

	public void SetInt(string key, int value, bool checkChange = false)
	{
		// A new key reads as 0, so SetInt(k, 0, true) on a new key fires nothing.
		bool isChange = this.GetInt(key) != value;
		this._intFields[key] = value;
		if (!checkChange || isChange)
		{
			this.OnSet(key).Invoke();
		}
	}

	public float GetFloat(string key)
	{
		// Unlike GetString and GetInt there is no default here, so an unset key throws
		// KeyNotFoundException.
		return this._floatFields[key];
	}

	public void SetFloat(string key, float value)
	{
		// Raises no OnSet event.
		this._floatFields[key] = value;
	}

	public Dictionary<string, string> GetDictionary(string key)
	{
		return this._dictionaryFields[key];
	}
	public void SetDictionary(string key, Dictionary<string, string> value)
	{
		// The caller's dictionary reference is stored, so later changes to it show through
		// GetDictionary.
		this._dictionaryFields[key] = value;
	}
}
