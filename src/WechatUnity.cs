using UnityEngine;
using WeChat;

/// <summary>
/// The WeChat SDK on each platform: the iOS plugin (WechatUnityIOS) on iOS; elsewhere WeChatApp.
/// </summary>
public static class WechatUnity
{
	static bool OnIOS {
		get { return Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	public static bool IsWechatInstalled()
	{
		return OnIOS ? WechatUnityIOS.IsWechatInstalled() : WeChatApp.Installed;
	}

	public static void SendAuthRequest()
	{
		if (OnIOS) {
			WechatUnityIOS.SendAuthRequest();
		} else {
			WeChatApp.SendAuthRequest(OnAuthCode);
		}
	}

	/// <summary>
	/// The plugin's answer to SendAuthRequest: the auth code of the WeChat user.
	/// </summary>
	public static void OnAuthCode(string code)
	{
		AccountData.LoginWithWechatCode(code);
	}
}
