using LitJson;

/// <summary>
/// The one current record of a kind: the signed-in account, the game session being played.
/// </summary>
public static class SingletonRecordData<T> where T : Record, new()
{
	static T current;

	public static bool Ready {
		get { return current != null; }
	}

	public static T Current {
		get { return current; }
	}

	public static int ID {
		get { return Ready ? current.ID : 0; }
	}

	/// <summary>
	/// 0 while the record is not loaded or lacks the field.
	/// </summary>
	public static long GetLong(string key)
	{
		return Ready ? current.GetLong(key) : 0;
	}

	/// <summary>
	/// A record with another id replaces the current one; the same id is merged into it.
	/// </summary>
	public static void Update(JsonData data)
	{
		if (current == null || (data.ContainsKey("id") && (int)data["id"] != current.ID)) {
			current = new T();
		}
		current.Update(data);
	}

	public static void Clear()
	{
		current = null;
	}
}
