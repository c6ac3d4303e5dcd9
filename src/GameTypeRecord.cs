using UnityEngine;
using LitJson;

/// <summary>
/// Represents a GameType.
/// </summary>
public class GameTypeRecord : Record
{
    public void FetchBundle() {
    }

	/// <summary>
	/// Gets a value indicating whether this instance is room.
	/// </summary>
	/// <value><c>true</c> if this instance is room; otherwise, <c>false</c>.</value>
	public bool isRoom {
		get {
			// Read from the "is_room" field of the record's JSON.
			return GetBool ("is_room");
		}
	}
}
