using UnityEngine;
using LitJson;

/// <summary>
/// Represents a GameSession.
/// </summary>
public class GameSessionRecord : Record
{
	/// <summary>
	/// Gets the associated GameTypeRecord ID.
	/// </summary>
	/// <value>The game type ID.</value>
	public int gameTypeID { 
		// Pass this to GameTypeData.Get(int) to resolve the game type record.
		get { return GetInteger("game_type_id");}
	}
}
