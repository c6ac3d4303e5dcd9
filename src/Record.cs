using System;
using System.Text.RegularExpressions;
using LitJson;
using MyExtension;

/// <summary>
/// A record of the server's data, kept as the JSON the server sent. The server names each record's
/// kind in its "model" field; by default a class's model is its name without "Record", in snake case
/// (GameSessionRecord → "game_session").
/// </summary>
public class Record : IComparable<Record>
{
	JsonData data = new JsonData();

	public int ID {
		get { return GetInteger("id"); }
	}

	public string Model {
		get { return model; }
	}

	protected virtual string model {
		get {
			var name = GetType().Name;
			if (name.EndsWith("Record")) name = name.Substring(0, name.Length - "Record".Length);
			return Regex.Replace(name, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();
		}
	}

	/// <summary>
	/// Merges the fields of a JSON object into the record; fields missing from data keep their value.
	/// </summary>
	public void Update(JsonData data)
	{
		foreach (string key in data.Keys) {
			this.data[key] = data[key];
		}
	}

	/// <summary>
	/// The field's JSON, or null when the record has no such field.
	/// </summary>
	public JsonData Get(string key)
	{
		return data.ContainsKey(key) ? data[key] : null;
	}

	public string GetString(string key)
	{
		var value = Get(key);
		return value == null ? null : value.ToString();
	}

	public long GetLong(string key)
	{
		var value = Get(key);
		if (value == null) {
			return 0;
		}
		return value.ToLong();
	}

	public int GetInteger(string key)
	{
		return (int)GetLong(key);
	}

	protected bool GetBool(string key)
	{
		var value = Get(key);
		if (value == null) {
			return false;
		}
		return value.ToBool();
	}

	/// <summary>
	/// Orders records by id unless a kind orders itself otherwise.
	/// </summary>
	public virtual int CompareTo(Record other)
	{
		return ID.CompareTo(other.ID);
	}
}

/// <summary>
/// Another player, as ranks and messages refer to them.
/// </summary>
public class UserRecord : Record
{
}

public static class UserRecordManager
{
	static RecordCollection<UserRecord> users = new RecordCollection<UserRecord>();

	public static UserRecord Find(int id)
	{
		return users.Find(id);
	}

	public static void Update(JsonData data)
	{
		users.Update(data);
	}
}
