// Stand-in for WeChat (a sign-in service) where its iOS plugin can't run: installed; an auth request is answered with a local test user's code on a later frame.
using System;
using UnityEngine;

namespace WeChat
{
	public static class WeChatApp
	{
		// The auth code of the local test user that every request signs in as.
		const string TestUserCode = "localtestuser";

		// Tests only: false makes WeChat not installed (Engine.Reset installs it again).
		public static bool Installed = true;

		public static void SendAuthRequest(Action<string> onAuthCode)
		{
			Debug.Log("WeChat: auth request");
			Engine.Post(() => onAuthCode(TestUserCode));
		}
	}
}
