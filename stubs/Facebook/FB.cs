// Stand-in for the Facebook SDK (Facebook.Unity, a sign-in service): init at once, login as a local test user.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IAccessTokenRefreshResult : IResult { }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = permissions.ToList();
		}

		internal string ToJson()
		{
			return string.Format("{{\"access_token\":\"{0}\",\"user_id\":\"{1}\",\"permissions\":\"{2}\"}}",
				TokenString, UserId, string.Join(",", Permissions));
		}
	}

	class Result : ILoginResult, IAccessTokenRefreshResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
	}

	public sealed class FB
	{
		// The local test user that every login signs in as.
		const string TestUserId = "100000000000001";

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// <summary>
		/// Unlike the real SDK, which initializes asynchronously, this stub calls onInitComplete at
		/// once and never calls onHideUnity.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp()
		{
			if (!IsInitialized) throw new InvalidOperationException("FB.Init has not been called");
		}

		/// <summary>
		/// Shows no login dialog and never fails or cancels, unlike the real SDK; it grants every
		/// requested permission.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (!IsInitialized) throw new InvalidOperationException("FB.Init has not been called");
			var token = new AccessToken(Guid.NewGuid().ToString("N"), TestUserId, permissions ?? new string[0]);
			AccessToken.CurrentAccessToken = token;
			if (callback != null) callback(new Result { RawResult = token.ToJson() });
		}

		public sealed class Mobile
		{
			public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
			{
				var token = AccessToken.CurrentAccessToken;
				var result = new Result();
				if (token == null) {
					result.Error = "No active access token";
					result.RawResult = "{\"error\":\"No active access token\"}";
				} else {
					result.RawResult = token.ToJson();
				}
				if (callback != null) callback(result);
			}
		}
	}
}
