/*
 * Exercises account login, purchase recovery, record lookups and error reporting against a local
 * GameServer on the port of AppInfo.ServerUrl. Each test starts from a reset Engine and cleared
 * account and session records, so no login carries over, and Dispose stops the server. Time moves
 * only through Engine; tests wait with Until, and most begin with LogIn, a device login that
 * counts as done once the account record is ready.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using WeChat;
using Xunit;

public class DataTests : IDisposable
{
	public DataTests()
	{
		Engine.Reset();
		SingletonRecordData<AccountRecord>.Clear();
		SingletonRecordData<GameSessionRecord>.Clear();
		AppInfo.CurrentServer = "local";
		GameServer.Start(new Uri(AppInfo.ServerUrl).Port);
	}

	public void Dispose()
	{
		GameServer.Stop();
	}

	/// <summary>
	/// Steps at most 120 frames of 1/60 s, two simulated seconds, and stops early once done is
	/// true; the final check makes a timeout fail the test instead of letting later asserts read
	/// stale state.
	/// </summary>
	static void Until(Func<bool> done)
	{
		for (int i = 0; i < 120 && !done(); i++) Engine.Step(1f / 60);
		Assert.True(done());
	}

	static void LogIn()
	{
		// Both callbacks are null, so completion is seen only through
		// SingletonRecordData<AccountRecord>.Ready.
		AccountData.LoginByDevice(null, null);
		Until(() => SingletonRecordData<AccountRecord>.Ready);
	}

	[Fact]
	public void UnpaidReceiptStaysSavedAndIsSentAgain()
	{
		LogIn();
		long coins = LocalData.coin;

		// The server has not been told this receipt is paid, so the test expects a DialogBox and
		// the receipt kept under the "processing_purchase" preference.
		PurchaseManager.PostPurchaseResult("receipt-1");
		Until(() => GameObject.Find("DialogBox") != null);
		Assert.Equal("receipt-1", PlayerPrefs.GetString("processing_purchase"));
		// The extra 0.2 s gives a late reply time to arrive, so the unchanged coin count is not
		// just an early read.
		Engine.Run(0.2f);
		Assert.Equal(coins, LocalData.coin);

		// The dialog's retry runs RecoverFailedIAP, which sends the saved receipt again.
		GameServer.MarkPaid("receipt-1");
		// The retry button is found by its localized label as a child of DialogBox.
		Engine.Click(GameObject.Find("DialogBox/" + I2.Loc.ScriptLocalization.Get("retry")));
		Until(() => LocalData.coin > coins);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("processing_purchase"));
	}

	[Fact]
	public void LoginServiceInitsLogsInAndRefreshesTheToken()
	{
		// Each of the three GUI clicks gets two frames before the next press, and Console.Error is
		// captured because the asserts read the service's log; the finally puts it back even if a
		// click throws.
		new GameObject("LoginService").AddComponent<LoginService>();
		var log = new StringWriter();
		var stderr = Console.Error;
		Console.SetError(log);
		try {
			foreach (var button in new[] { "init", "login", "token refresh" }) {
				Engine.ClickGUI(button);
				Engine.Step(1f / 60);
				Engine.Step(1f / 60);
			}
		} finally {
			Console.SetError(stderr);
		}
		Assert.True(FB.IsInitialized);
		Assert.True(FB.IsLoggedIn);
		Assert.Equal(new[] { "public_profile", "email" }, AccessToken.CurrentAccessToken.Permissions);
		// Splitting on "RawResult: " gives three pieces when the text holds it exactly twice.
		var text = log.ToString();
		Assert.Contains("--init sucssess--", text);
		Assert.Contains("--login success--", text);
		// The login and the refresh each log their result.
		Assert.Equal(3, text.Split("RawResult: ").Length);
	}

	[Fact]
	public void LogInByDeviceThenByEmailThenLogOut()
	{
		new GameObject("TestAccounts").AddComponent<TestAccounts>();
		LogIn();
		Assert.Equal("device", AccountData.AccountType);
		int deviceAccount = SingletonRecordData<AccountRecord>.ID;
		Assert.Equal(SingletonRecordData<AccountRecord>.GetLong("coin"), LocalData.coin);

		Engine.ClickGUI("Log In By Email");
		Until(() => AccountData.AccountType == "email");
		// An email login keeps the device account's ID, while logging out then yields a new device
		// account.
		Assert.Equal(deviceAccount, SingletonRecordData<AccountRecord>.ID);

		Engine.ClickGUI("Log Out");
		Until(() => AccountData.AccountType == "device");
		Assert.NotEqual(deviceAccount, SingletonRecordData<AccountRecord>.ID);

		// WeChat binds the new device account; after a log out, it reaches that account again.
		int wechatAccount = SingletonRecordData<AccountRecord>.ID;
		Engine.ClickGUI("Log In By Wechat");
		Until(() => AccountData.AccountType == "wechat");
		Assert.Equal(wechatAccount, SingletonRecordData<AccountRecord>.ID);
		Engine.ClickGUI("Log Out");
		Until(() => AccountData.AccountType == "device");
		Engine.ClickGUI("Log In By Wechat");
		Until(() => AccountData.AccountType == "wechat");
		Assert.Equal(wechatAccount, SingletonRecordData<AccountRecord>.ID);
	}

	[Fact]
	public void BindWidgetShowsWechatOrWithoutItFacebookForADeviceAccount()
	{
		// The buttons are assigned after AddComponent; before login the first frame is expected to
		// leave Facebook hidden.
		var widget = new GameObject("BindAccounts").AddComponent<BindAccountsWidget>();
		widget.btnFacebook = new GameObject("Facebook").AddComponent<Button>();
		widget.btnWechat = new GameObject("Wechat").AddComponent<Button>();
		widget.btnEmail = new GameObject("Email").AddComponent<Button>();
		Engine.Step(1f / 60);
		Assert.False(widget.btnFacebook.gameObject.activeSelf);

		LogIn();
		Engine.Step(1f / 60);
		Assert.True(widget.btnWechat.gameObject.activeSelf);
		Assert.False(widget.btnFacebook.gameObject.activeSelf);

		// With WeChat not installed the widget swaps to Facebook, and email stays hidden for a
		// device account.
		WeChatApp.Installed = false;
		Engine.Step(1f / 60);
		Assert.True(widget.btnFacebook.gameObject.activeSelf);
		Assert.False(widget.btnWechat.gameObject.activeSelf);
		Assert.False(widget.btnEmail.gameObject.activeSelf);

		// Binding to Facebook keeps the account and hides the button.
		int id = SingletonRecordData<AccountRecord>.ID;
		Engine.Click(widget.btnFacebook.gameObject);
		Until(() => AccountData.AccountType == "facebook");
		Assert.Equal(id, SingletonRecordData<AccountRecord>.ID);
		Engine.Step(1f / 60);
		Assert.False(widget.btnFacebook.gameObject.activeSelf);
	}

	[Fact]
	public void RecordsByNameAndIdMessagesAndRanks()
	{
		// Game types can be looked up by name or id, with is_room read as isRoom; an unknown name
		// gives null.
		GameTypeData.Update(JsonMapper.ToObject("[{\"id\":1,\"name\":\"apple_slots\",\"is_room\":true},{\"id\":2,\"name\":\"five_frogs\",\"is_room\":false}]"));
		Assert.True(GameTypeData.Get("apple_slots").isRoom);
		Assert.Equal("five_frogs", GameTypeData.Get(2).GetString("name"));
		Assert.False(GameTypeData.Get(2).isRoom);
		Assert.Null(GameTypeData.Get("none"));

		LogIn();
		int me = SingletonRecordData<AccountRecord>.ID;
		// isSent compares sender_id with the logged-in account ID, so it needs LogIn first.
		Assert.True(new MessageRecord(JsonMapper.ToObject("{\"sender_id\":" + me + "}")).isSent);
		Assert.False(new MessageRecord(JsonMapper.ToObject("{\"sender_id\":" + (me + 1) + "}")).isSent);

		var ranks = new List<RankRecord>();
		foreach (var order in new[] { 3, 1, 2 })
			ranks.Add(new RankRecord(JsonMapper.ToObject("{\"order\":" + order + "}")));
		// RankRecord sorts by its order field: 3, 1, 2 becomes 1, 2, 3.
		ranks.Sort();
		Assert.Equal(new[] { 1, 2, 3 }, ranks.ConvertAll(r => r.GetInteger("order")));
	}

	[Fact]
	public void ErrorRepliesReachOnFailureWithTheirKind()
	{
		// Failures are recorded as "kind: title", and every success callback adds "ok", so a
		// wrongful success shows up as a mismatched entry.
		var failures = new List<string>();
		Action<string, JsonData> onFailure = (kind, data) => failures.Add(kind + ": " + data["title"]);

		AccountData.LoginByEmail("a@mail.example", "right", null, null);
		Until(() => AccountData.AccountType == "email");
		AccountData.LoginByEmail("a@mail.example", "wrong", () => failures.Add("ok"), onFailure);
		Until(() => failures.Count == 1);
		Assert.Equal("NOTIFY: Login failed", failures[0]);

		// A restarted server no longer knows the session.
		GameServer.Start(new Uri(AppInfo.ServerUrl).Port);
		// A GET of "account" with the old session is expected to fail with kind RELOAD.
		AppData.NewRequest("account", BestHTTP.HTTPMethods.Get, null, data => failures.Add("ok"), onFailure);
		Until(() => failures.Count == 2);
		Assert.Equal("RELOAD: Session expired", failures[1]);

		GameServer.Stop();
		AccountData.LoginByDevice(() => failures.Add("ok"), onFailure);
		Until(() => failures.Count == 3);
		Assert.Equal("NOTIFY: Connection error", failures[2]);

		WeChatApp.Installed = false;
		// There is no Until here: with WeChat not installed the failure is expected before
		// LoginByWechat returns.
		AccountData.LoginByWechat(() => failures.Add("ok"), onFailure);
		Assert.Equal("NOTIFY: WeChat", failures[3]);
	}
}
