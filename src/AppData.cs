using System;
using System.Collections.Generic;
using BestHTTP;
using LitJson;
using MyExtension;

/// <summary>
/// Requests to the current server. A reply is a JSON object; one with an "error" field (the kind:
/// NOTIFY, RETRY, REDIRECT or RELOAD, beside "title", "description" and for REDIRECT "url", "label",
/// "force") goes to onFailure. Otherwise its "records" reach their data by model name, a "token" signs
/// the later requests in, and onSuccess gets the reply. A missing onFailure shows the error dialog.
/// </summary>
public static class AppData
{
	static string token;

	static readonly Dictionary<string, Action<JsonData>> Models = new Dictionary<string, Action<JsonData>>() {
		{ new AccountRecord().Model, SingletonRecordData<AccountRecord>.Update },
		{ new GameSessionRecord().Model, SingletonRecordData<GameSessionRecord>.Update },
		{ new GameTypeRecord().Model, GameTypeData.Update },
		{ new UserRecord().Model, UserRecordManager.Update },
	};

	/// <summary>
	/// The bets of the current game session's levels; an entry / 100 is the bet ratio.
	/// </summary>
	public static List<long> BetsMap {
		get {
			var bets = new List<long>();
			var session = SingletonRecordData<GameSessionRecord>.Current;
			var map = session == null ? null : session.Get("bets_map");
			for (int i = 0; map != null && i < map.Count; i++) {
				bets.Add(map[i].ToLong());
			}
			return bets;
		}
	}

	public static void Post(string path, Dictionary<string, string> param, Action<JsonData> onSuccess, Action<string, JsonData> onFailure)
	{
		NewRequest(path, HTTPMethods.Post, param, onSuccess, onFailure);
	}

	public static void NewRequest(string path, HTTPMethods method, Dictionary<string, string> param, Action<JsonData> onSuccess, Action<string, JsonData> onFailure)
	{
		var url = AppInfo.ServerUrl + path;
		if (token != null) {
			url += "?token=" + Uri.EscapeDataString(token);
		}
		var request = new HTTPRequest(new Uri(url), method, (req, response) => OnReply(response, onSuccess, onFailure));
		if (param != null) {
			foreach (var field in param) {
				request.AddField(field.Key, field.Value);
			}
		}
		request.Send();
	}

	static void OnReply(HTTPResponse response, Action<JsonData> onSuccess, Action<string, JsonData> onFailure)
	{
		if (response == null) {
			Fail(onFailure, "NOTIFY", ErrorHandler.ToJonsData("Connection error", "The server cannot be reached."));
			return;
		}
		if (!response.IsSuccess) {
			Fail(onFailure, "NOTIFY", ErrorHandler.ToJonsData("Server error", "The server answered " + response.StatusCode + "."));
			return;
		}
		JsonData data;
		try {
			data = JsonMapper.ToObject(response.DataAsText);
		} catch (JsonException) {
			data = null;
		}
		if (data == null || !data.IsObject) {
			Fail(onFailure, "NOTIFY", ErrorHandler.ToJonsData("Server error", "The server's answer cannot be read."));
			return;
		}
		if (data.ContainsKey("error")) {
			Fail(onFailure, data["error"].ToString(), data);
			return;
		}
		if (data.ContainsKey("token")) {
			token = data["token"].ToString();
		}
		if (data.ContainsKey("records")) {
			for (int i = 0; i < data["records"].Count; i++) {
				var record = data["records"][i];
				Action<JsonData> update;
				if (Models.TryGetValue(record["model"].ToString(), out update)) {
					update(record);
				}
			}
		}
		if (onSuccess != null) {
			onSuccess(data);
		}
	}

	internal static void Fail(Action<string, JsonData> onFailure, string kind, JsonData data)
	{
		(onFailure ?? ErrorHandler.Show)(kind, data);
	}
}
