using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;

/// <summary>
/// The game session being played (SingletonRecordData&lt;GameSessionRecord&gt;) and how its events
/// are rendered.
/// </summary>
public static class GameSessionData
{
	/// <summary>
	/// "&lt;prefix&gt;/&lt;event type&gt;" → the renderer that builds the event's sequence.
	/// </summary>
	public static Dictionary<string, Func<JsonData, Sequence>> rendererMap = new Dictionary<string, Func<JsonData, Sequence>>();

	/// <summary>
	/// Path prefix of the room's requests, such as RoomType + "/spin".
	/// </summary>
	public static string RoomType {
		get {
			var session = SingletonRecordData<GameSessionRecord>.Current;
			return session == null ? null : session.GetString("room_type");
		}
	}

	/// <summary>
	/// Opens a session of the named game for the signed-in account.
	/// </summary>
	public static void Join(string game)
	{
		var param = new Dictionary<string, string>() { { "game", game } };
		AppData.Post("game_sessions", param, data => LocalData.Load(), null);
	}
}
