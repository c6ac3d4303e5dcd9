using System.Collections.Generic;
using LitJson;

/// <summary>
/// Records of one kind, by id.
/// </summary>
public class RecordCollection<T> where T : Record, new()
{
	List<T> records = new List<T>();

	/// <summary>
	/// Merges a JSON list of records (or one record) into the collection: a known id is updated,
	/// a new id is added.
	/// </summary>
	public void Update(JsonData data)
	{
		if (data.IsArray) {
			for (int i = 0; i < data.Count; i++) {
				Update(data[i]);
			}
			return;
		}
		T record = Find((int)data["id"]);
		if (record == null) {
			record = new T();
			records.Add(record);
		}
		record.Update(data);
	}

	public T Find(int id)
	{
		return records.Find(r => r.ID == id);
	}

	public T FindByStringValue(string key, string value)
	{
		return records.Find(r => r.GetString(key) == value);
	}
}
