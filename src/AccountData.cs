using System;
using System.Collections.Generic;
using Facebook.Unity;
using LitJson;
using UnityEngine;

/// <summary>
/// Logs the player in. A login from a device account binds that account to the e-mail, Facebook
/// or WeChat login (the server keeps its coins); logging in by device again starts a device account.
/// </summary>
public static class AccountData
{
	static Action pendingWechatSuccess;
	static Action<string, JsonData> pendingWechatFailure;

	/// <summary>
	/// "invalid" until the account is loaded, then its type: "device", "email", "facebook" or "wechat".
	/// </summary>
	public static string AccountType {
		get {
			var account = SingletonRecordData<AccountRecord>.Current;
			return account == null ? "invalid" : account.GetString("type");
		}
	}

	public static void LoginByDevice(Action onSuccess, Action<string, JsonData> onFailure)
	{
		Login("device", new Dictionary<string, string>(), onSuccess, onFailure);
	}

	public static void LoginByEmail(string email, string password, Action onSuccess, Action<string, JsonData> onFailure)
	{
		var param = new Dictionary<string, string>() { { "email", email }, { "password", password } };
		Login("email", param, onSuccess, onFailure);
	}

	/// <summary>
	/// Signs in to Facebook through the game's LoginService, then logs in with its token.
	/// </summary>
	public static void LoginByFB(Action onSuccess, Action<string, JsonData> onFailure)
	{
		var services = UnityEngine.Object.FindObjectsOfType(typeof(LoginService));
		var service = services.Length > 0 ? (LoginService)services[0] : new GameObject("LoginService").AddComponent<LoginService>();
		service.LoginFB(() => {
			var token = AccessToken.CurrentAccessToken;
			var param = new Dictionary<string, string>() { { "user_id", token.UserId }, { "access_token", token.TokenString } };
			Login("facebook", param, onSuccess, onFailure);
		}, () => {
			AppData.Fail(onFailure, "NOTIFY", ErrorHandler.ToJonsData("Facebook", "The Facebook login did not succeed."));
		});
	}

	/// <summary>
	/// Asks WeChat for an auth code; WechatUnity.OnAuthCode carries it back and logs in with it.
	/// </summary>
	public static void LoginByWechat(Action onSuccess, Action<string, JsonData> onFailure)
	{
		if (!WechatUnity.IsWechatInstalled()) {
			AppData.Fail(onFailure, "NOTIFY", ErrorHandler.ToJonsData("WeChat", "WeChat is not installed."));
			return;
		}
		pendingWechatSuccess = onSuccess;
		pendingWechatFailure = onFailure;
		WechatUnity.SendAuthRequest();
	}

	internal static void LoginWithWechatCode(string code)
	{
		var param = new Dictionary<string, string>() { { "code", code } };
		Login("wechat", param, pendingWechatSuccess, pendingWechatFailure);
	}

	static void Login(string kind, Dictionary<string, string> param, Action onSuccess, Action<string, JsonData> onFailure)
	{
		param["device_id"] = AppInfo.UniqueDeviceID;
		AppData.Post("login/" + kind, param, data => {
			LocalData.Load();
			if (onSuccess != null) {
				onSuccess();
			}
		}, onFailure);
	}
}
