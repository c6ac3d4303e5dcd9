/*
 * Covers number formatting and JsonData helpers, error and popup dialogs, asset bundle loading,
 * avatars, the view model, a scrolling message list, the tap-opened test panel and several small
 * scene components. The constructor fixes the locale to "en", clears CurrentServer and sets the
 * invariant culture so formatted numbers compare as plain strings. Go borrows BonusTests.Go, Text
 * reads a Text component by scene path, Click presses an object and steps 0.01 s so its handler
 * runs, and Logged captures what an action writes to Console.Error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using BaseData;
using DG.Tweening;
using LitJson;
using MyExtension;
using NumberExtension;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Windows, number text, bundles, avatars, view model, debug panel, small parts.
public class WindowsTests : IDisposable
{
	public WindowsTests()
	{
		Engine.Reset();
		AppInfo.Locale = "en";
		AppInfo.CurrentServer = null;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
	}
	public void Dispose() { Engine.Reset(); }

	static GameObject Go(string name, Transform parent = null, params Type[] types) { return BonusTests.Go(name, parent, types); }
	static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }
	static void Click(string path) { Engine.Click(GameObject.Find(path)); Engine.Step(0.01f); }

	static string Logged(Action action)
	{
		TextWriter old = Console.Error, log = new StringWriter();
		Console.SetError(log);
		// Console.Error is restored in finally so a throwing action leaves no redirect for later
		// tests.
		try { action(); } finally { Console.SetError(old); }
		return log.ToString();
	}

	[Fact]
	public void NumbersShowShortWithLocaleUnitsAndThousandSeparators()
	{
		Assert.Equal("1.23K", 1234L.ToShortNumber());
		Assert.Equal("-1.5K", (-1500).ToShortNumber());
		// ToShortNumber works on a JsonData number as well as on long and int values.
		Assert.Equal("12.3M", JsonMapper.ToObject(@"{""n"": 12345678}")["n"].ToShortNumber());
		Assert.Equal("1.5万", JsonDataExtension.NumberWithUnit(15000, "zh-CN"));
		Assert.Equal("2.5億", JsonDataExtension.NumberWithUnit(250000000, "zh-TW"));
		Assert.Equal("1,234,567", 1234567L.ToThousandFormatString());
		Assert.Equal(-1234567L, "-1,234,567".ParseThousandFormatToNumber());

		var events = JsonMapper.ToObject(@"[{""type"": ""spin""}, {""type"": ""win"", ""n"": ""5""}]");
		// FindEvent returns the element whose type is "win", whose string "5" converts with
		// ToInteger; Exist is true when any listed type occurs.
		Assert.Equal(5, events.FindEvent("win")["n"].ToInteger());
		Assert.True(events.Exist(new[] { "luck", "spin" }));
		var data = new Hashtable { { "coin", 12 } }.ToJsonData();
		Assert.Equal(new List<string> { "coin" }, data.Keys());
		// An array has no keys, and ContainsKey on it is false.
		Assert.Empty(events.Keys());
		Assert.False(JsonDataExtension.ContainsKey(events, "type"));
		Assert.Equal(12L, data["coin"].ToLong());

		var label = Go("Coins", null, typeof(Text)).GetComponent<Text>();
		Helper.twThousandNumber(label, 2000000, 1f, 1000);
		Engine.Run(1.1f);
		Assert.Equal("2,000,000", label.text);
	}

	[Fact]
	public void ErrorKindsOpenTheirDialogs()
	{
		// NOTIFY shows title and message with an OK that closes, RETRY calls ErrorHandler.Retry,
		// REDIRECT with force true offers no Cancel, and an unknown kind falls back to "Error" and
		// "...".
		ErrorHandler.Show("NOTIFY", ErrorHandler.ToJonsData("Oops", "Try later"));
		Assert.Equal("Oops", Text("DialogBox/Title"));
		Assert.Equal("Try later", Text("DialogBox/Message"));
		Click("DialogBox/OK");
		Assert.Null(GameObject.Find("DialogBox"));

		int retried = 0;
		ErrorHandler.Retry = () => retried++;
		ErrorHandler.Show("RETRY", ErrorHandler.ToJonsData("Lost", "No network"));
		Click("DialogBox/Retry");
		Assert.Equal(1, retried);
		Assert.Null(GameObject.Find("DialogBox"));

		var redirect = JsonMapper.ToObject(@"{""title"": ""New version"", ""description"": ""Update now"",
			""url"": ""http://store.example/app"", ""label"": ""Update"", ""force"": true}");
		ErrorHandler.Show("REDIRECT", redirect);
		Assert.Null(GameObject.Find("DialogBox/Cancel"));
		// Opening the URL is seen through the log written during the Update click.
		Assert.Contains("OpenURL http://store.example/app", Logged(() => Click("DialogBox/Update")));

		ErrorHandler.Show("SOMETHING", new JsonData());
		Assert.Equal("Error", Text("DialogBox/Title"));
		Assert.Equal("...", Text("DialogBox/Message"));
	}

	[Fact]
	public void RedirectNotForcedCanBeCancelledWithoutOpening()
	{
		var redirect = JsonMapper.ToObject(@"{""title"": ""T"", ""description"": ""D"", ""url"": ""http://store.example/app"", ""label"": ""Update"", ""force"": false}");
		ErrorHandler.Show("REDIRECT", redirect);
		// Without force the dialog has a Cancel that closes it without logging OpenURL.
		Assert.DoesNotContain("OpenURL", Logged(() => Click("DialogBox/Cancel")));
		Assert.Null(GameObject.Find("DialogBox"));
	}

	[Fact]
	public void PopupsStackAndMuteBroadcastsWhileAnyIsOpen()
	{
		// Each popup opened over another gets the next sorting order, and broadcasts stay muted
		// until the last one closes; LastWinWindow opened afterwards starts again at 1.
		MyMessageBox.Show("Level 2", "Debug");
		DialogBox.Show("Notice", "Hello", new List<string> { "A", "B" }, new List<Action> { null, null }, null);
		Assert.Equal(1, GameObject.Find("MyMessageBox").GetComponent<Canvas>().sortingOrder);
		Assert.Equal(2, GameObject.Find("DialogBox").GetComponent<Canvas>().sortingOrder);
		Assert.Equal("Level 2", Text("MyMessageBox/Message"));
		Assert.True(BroadcastManager.IsMuted);

		Click("MyMessageBox/OK");
		Engine.Run(0.2f);
		Assert.True(BroadcastManager.IsMuted);
		Click("DialogBox/B");
		Assert.False(BroadcastManager.IsMuted);
		LastWinWindow.Show("9,000");
		Assert.Equal(1, GameObject.Find("LastWinWindow").GetComponent<Canvas>().sortingOrder);
	}

	static string BundleDir() { return "file://" + Path.Combine(Application.streamingAssetsPath, "Bundles"); }

	/// <summary>
	/// This wait never asserts; it gives up after seconds times 60 frames, 180 by default, and
	/// callers check the outcome themselves.
	/// </summary>
	static void RunUntil(Func<bool> done, float seconds = 3f)
	{
		for (int i = 0; i < seconds * 60 && !done(); i++) Engine.Step(1f / 60);
	}

	[Fact]
	public void BundlesPrimeTheBakedOneThenDownloadWithProgressAndLoadScenesAndPrefabs()
	{
		// With no BundleUrl the loader primes the baked Lobby bundle: the initial_Lobby preference
		// becomes 1 and Lobby counts as cached.
		AppInfo.BundleUrl = null;
		var loader = BundleLoader.Instance;
		string failure = null;
		bool ready = false;
		loader.GetBundleIndexReady(() => ready = true, (e, d) => failure = e);
		RunUntil(() => ready);
		Assert.True(ready);
		Assert.Equal(1, PlayerPrefs.GetInt("initial_Lobby"));
		Assert.True(loader.IsCached("Lobby"));

		var progress = new List<float>();
		// Progress for UnderSea arrives through GameTypeData's per-name download event.
		GameTypeData.onDownloadProgress("UnderSea").AddListener(progress.Add);
		bool done = false;
		loader.StartDownloadBundles(new List<string> { "Lobby", "UnderSea" }, () => done = true, (e, d) => failure = e);
		RunUntil(() => done);
		Assert.True(done);
		Assert.Null(failure);
		Assert.NotEmpty(progress);
		Assert.True(loader.IsCached("UnderSea"));

		loader.LoadScene("UnderSea");
		RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "UnderSea");
		Assert.Equal("UnderSea", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		bool assets = false;
		// Asset bundles are made ready before InstantiatePrefab, and the clone is expected active.
		loader.GetAssetBundlesReady(new List<string> { "UnderSea" }, () => assets = true);
		RunUntil(() => assets);
		var wheel = loader.InstantiatePrefab("UnderSea", "Wheel");
		Assert.Equal("Wheel(Clone)", wheel.name);
		Assert.True(wheel.activeInHierarchy);
		// Returning to the cached Lobby is expected within one 0.01 s step, with no BusyIndicator
		// left.
		loader.LoadScene("Lobby");
		Engine.Step(0.01f);
		Assert.Equal("Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Null(GameObject.Find("BusyIndicator"));
	}

	[Fact]
	public void BundleServerOutOfReachFailsAfterTheTimeout()
	{
		AppInfo.BundleUrl = "file://" + Path.Combine(Application.streamingAssetsPath, "NoBundles");
		string failure = null;
		BundleLoader.Instance.GetBundleIndexReady(() => failure = "ready", (e, d) => failure = e);
		// After 8 s against a folder with no bundles there is still no failure and BusyIndicator
		// shows; by 10.5 s the timeout has reported the connection error and removed it.
		Engine.Run(8f);
		Assert.Null(failure);
		Assert.NotNull(GameObject.Find("BusyIndicator"));
		Engine.Run(2.5f);
		Assert.Equal("BUNDLE SERVER CONNECTION ERROR", failure);
		Assert.Null(GameObject.Find("BusyIndicator"));
	}

	[Fact]
	public void ABundleMissingFromTheServerFailsItsDownloadAndItsSceneLoad()
	{
		DownloadManager.SetManualUrl(BundleDir());
		string failure = null;
		// The missing bundle fails the download with WWW_NULL and UnderSea, listed after it, is
		// expected not to be cached; loading the missing scene opens a BUNDLE_LOAD_ERROR dialog.
		BundleLoader.Instance.StartDownloadBundles(new List<string> { "Missing", "UnderSea" }, () => failure = "ok", (e, d) => failure = e);
		RunUntil(() => failure != null);
		Assert.Equal("WWW_NULL", failure);
		Assert.False(BundleLoader.Instance.IsCached("UnderSea"));

		BundleLoader.Instance.LoadScene("Missing");
		RunUntil(() => GameObject.Find("DialogBox") != null);
		Assert.Equal("BUNDLE_LOAD_ERROR", Text("DialogBox/Title"));
	}

	[Fact]
	public void AvatarsLoadLocallyOrOverHttpAndAreCachedAndScaled()
	{
		int port = new Uri(AppInfo.ServerUrl).Port;
		GameServer.Start(port);
		try {
			var image = Go("Avatar", null, typeof(Image)).GetComponent<Image>();
			// A local avatar name such as "m001" is set without waiting, its texture 1 pixel wide.
			UserAvatar.Set(image, "m001");
			Assert.Equal(1, image.sprite.texture.width);

			// A fresh GUID keeps the URL out of any earlier cache, so the first loads go over HTTP
			// to GameServer.
			string url = string.Format("http://127.0.0.1:{0}/avatars/{1}.png", port, Guid.NewGuid().ToString("N"));
			UserAvatar.Set(image, url);
			var first = Go("Web").AddComponent<SpriteRenderer>();
			UserAvatar.Set(first, url);
			RunUntil(() => first.sprite != null && image.sprite.texture.width == 200);
			Assert.Equal(200, first.sprite.texture.width);
			// A 200-pixel texture is expected to get a local scale of 0.5.
			Assert.Equal(0.5f, first.transform.localScale.x);

			var second = Go("Web2").AddComponent<SpriteRenderer>();
			// The second renderer gets its sprite with no frame stepped, from the cache the first
			// load filled.
			UserAvatar.Set(second, url);
			Assert.Equal(200, second.sprite.texture.width);
			Assert.Equal(0.5f, second.transform.localScale.x);

			// An empty path, a missing local avatar and a web error (from a server that finds nothing) keep the placeholder.
			var notFound = new TcpListener(IPAddress.Loopback, 0);
			notFound.Start();
			// Port 0 lets the system pick a free port; the one accepted connection is answered
			// with an empty 404.
			notFound.AcceptSocketAsync().ContinueWith(t => t.Result.Send(Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n\r\n")));
			foreach (var path in new[] { "", "f999", "http://" + notFound.LocalEndpoint + "/a.png" }) {
				UserAvatar.Set(image, path);
				Engine.Step(1f / 60);
				Assert.Equal("UnknownAvatar", image.sprite.name);
			}
			notFound.Stop();
		} finally {
			GameServer.Stop();
		}
	}

	[Fact]
	public void ViewModelNotifiesChangesAndEventsAndEntranceShowsTheGoogleState()
	{
		var root = Go("Entrance");
		// The object stays inactive while the scene and its Google objects are attached, since
		// Unity starts the component only on activation; not yet signed in, Connect shows and
		// Connected hides.
		root.SetActive(false);
		var scene = root.AddComponent<EntranceScene>();
		scene.googleConnect = Go("Connect", root.transform);
		scene.googleConnected = Go("Connected", root.transform);
		scene.googleConnect.SetActive(false);
		scene.googleConnected.SetActive(false);
		root.SetActive(true);
		Engine.Step(0.01f);
		Assert.True(scene.googleConnect.activeSelf);
		Assert.False(scene.googleConnected.activeSelf);

		var model = scene.viewModel;
		int sets = 0, fired = 0;
		model.OnSet("coin").AddListener(() => sets++);
		// With the third argument true, OnSet fires only on a change: 0 and the repeated 5 are
		// silent, the first 5 fires; without it, setting 5 again fires.
		model.SetInt("coin", 0, true);
		Assert.Equal(0, sets);
		model.SetInt("coin", 5, true);
		model.SetInt("coin", 5, true);
		Assert.Equal(1, sets);
		model.SetInt("coin", 5);
		Assert.Equal(2, sets);
		Assert.Throws<KeyNotFoundException>(() => model.GetFloat("missing"));
		model.AddListener("ready", () => fired++);
		// FireEvent is not public, so reflection raises the "ready" event.
		typeof(ViewModel).GetMethod("FireEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(model, new object[] { "ready" });
		Assert.Equal(1, fired);

		// After LoginFB, a second EntranceScene sharing googleConnected is expected to show it.
		root.AddComponent<LoginService>().LoginFB();
		Go("Entrance (1)").AddComponent<EntranceScene>().googleConnected = scene.googleConnected;
		Engine.Step(0.01f);
		Assert.True(scene.googleConnected.activeSelf);
	}

	class MessageList : VerticalList
	{
		/// <summary>
		/// Lets the test add one templated item through VerticalList's Post.
		/// </summary>
		public void Add() { Post(CreateItem()); }
	}

	[Fact]
	public void MessageListGrowsByItemHeightAndFollowsNewItemsAtTheBottom()
	{
		var root = Go("Messages");
		root.SetActive(false);
		var list = root.AddComponent<MessageList>();
		var content = Go("Content", root.transform, typeof(RectTransform));
		Go("Old", content.transform);
		var scrollbar = Go("Scrollbar", root.transform, typeof(Scrollbar)).GetComponent<Scrollbar>();
		// The private fields are set while the root is inactive; on activation the old child of
		// content is expected to be gone.
		BonusTests.Set(list, "_content", content);
		BonusTests.Set(list, "_itemTemplate", Go("Item", null, typeof(LayoutElement)));
		BonusTests.Set(list, "_scrollbar", scrollbar);
		root.SetActive(true);
		Engine.Step(0.01f);
		Assert.Empty(content.transform);

		// Five items of 60 make content 300 high. At 0.05 the first adds leave the scrollbar alone
		// and the next one moves it to 0, while at 0.5 a new item leaves it where it is.
		scrollbar.value = 0.05f;
		for (int i = 0; i < 5; i++) list.Add();
		Assert.Equal(300f, content.GetComponent<RectTransform>().sizeDelta.y);
		Assert.Equal(60f, content.GetComponentsInChildren<LayoutElement>()[4].preferredHeight);
		Engine.Run(0.2f);
		Assert.Equal(0.05f, scrollbar.value);
		list.Add();
		Engine.Run(0.2f);
		Assert.Equal(0f, scrollbar.value);

		scrollbar.value = 0.5f;
		list.Add();
		Engine.Run(0.2f);
		Assert.Equal(0.5f, scrollbar.value);
	}

	class TestPanel : MonoBehaviour
	{
		void OnGUI() { Helper.TestAll(); }
	}

	/// <summary>
	/// Clears Helper's private tap list and last tap time by reflection so taps from earlier tests
	/// do not count toward opening the panel.
	/// </summary>
	static void ResetTaps()
	{
		Helper.Testing = false;
		((List<int>)typeof(Helper).GetField("_btnTapped", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		typeof(Helper).GetField("_lastTapped", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
	}

	static void Press(string label) { Engine.ClickGUI(label); Engine.Step(0.01f); }

	[Fact]
	public void ThreeTapsOfSixOpenTheTestPanelAndEachTestButtonDoesItsAction()
	{
		ResetTaps();
		var pad = Go("TestPad");
		foreach (var type in new[] { typeof(TestPanel), typeof(TestPassword), typeof(TestLoadPrefab), typeof(TestMenu), typeof(HideDebugButtons), typeof(TestBusy) })
			pad.AddComponent(type);
		var zoom = Go("System");
		zoom.tag = "Zoom";
		int hello = 0;
		Helper.AddTest("Hello", () => hello++);
		Engine.Step(0.01f);
		// One of the added components is expected to show BusyIndicator by the first frame.
		Assert.NotNull(GameObject.Find("BusyIndicator"));

		for (int i = 0; i < 3; i++) Helper.RecordTap(6);
		Assert.True(Helper.Testing);
		Press("Hello");
		Assert.Equal(1, hello);

		Press("Bind PW");
		Assert.NotNull(GameObject.Find("UserPasswordEditor/OK"));
		Press("Logout");
		Assert.NotNull(GameObject.Find("UserPassword/Cancel"));
		Press("Show Last Win");
		Assert.Equal("hello", Text("LastWinWindow/Message"));
		Press("Zoom Out");
		Engine.Run(2.1f);
		// Zoom Out scales the object tagged Zoom to 0.007 within 2.1 s.
		Assert.Equal(0.007f, zoom.transform.localScale.x, 4);

		Press("Close Test");
		Assert.False(Helper.Testing);
	}

	[Fact]
	public void ATapAfterAPauseOverTwoSecondsStartsTheCountAgain()
	{
		ResetTaps();
		// A 2.5 s gap starts the count over at the third tap, so only the fifth completes a run of
		// three.
		Helper.RecordTap(6);
		Helper.RecordTap(6);
		Engine.Run(2.5f);
		Helper.RecordTap(6);
		Assert.False(Helper.Testing);
		Helper.RecordTap(6);
		Helper.RecordTap(6);
		Assert.True(Helper.Testing);
	}

	[Fact]
	public void SmallScenePartsShowTheirState()
	{
		var version = Go("Version", null, typeof(Text));
		version.AddComponent<BuildVersion>();
		var cn = Go("Invite");
		cn.AddComponent<HideForCnVersion>();
		var camera = Go("Camera", null, typeof(Camera));
		camera.AddComponent<AspectRatio>();
		var spinner = Go("Spinner").AddComponent<Rotate>();
		spinner.RotateSpeed = 45;
		var boost = Go("Boost").AddComponent<DragonBoost>();
		var label = Go("BoostText", null, typeof(Text)).GetComponent<Text>();
		BonusTests.Set(boost, "txtBoost", label);
		var frame = Go("Frame", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		var cell = Go("Cell").AddComponent<CellEffect>();
		cell.effects = new List<ParticleEffect> { new ParticleEffect { name = "frame", effect = frame } };
		// localCN is set and LocalData reloaded before the first frame, when the components start.
		AppInfo.CurrentServer = "localCN";
		SingletonRecordData<AccountRecord>.Clear();
		LocalData.Load();
		string log = Logged(() => { Go("Sound").AddComponent<GameSoundEvent>(); Engine.Step(0.01f); });

		Assert.Equal("BUILD: " + Resources.Load<TextAsset>("build_version").text, version.GetComponent<Text>().text);
		Assert.False(cn.activeSelf);
		Assert.Contains("normal_spin", log);
		// Size is 2275 × 3.6 over screen width: 8190 / 720 = 11.375, and once the width becomes
		// 1080, 8190 / 1080 ≈ 7.583.
		Assert.Equal(2275 * 3.6f / 720, camera.GetComponent<Camera>().orthographicSize, 3);
		Screen.width = 1080;
		Engine.Run(1f);
		Assert.Equal(2275 * 3.6f / 1080, camera.GetComponent<Camera>().orthographicSize, 3);
		// A speed of 45 over the roughly one-second run turns the spinner to about 45 degrees.
		Assert.Equal(45f, spinner.transform.eulerAngles.z, 0);

		// The renderer registered for spin_ok/dragon_boost shows the boost and clears it within
		// two seconds.
		GameSessionData.rendererMap["spin_ok/dragon_boost"](JsonMapper.ToObject(@"{""boost"": 3}"));
		Engine.Step(0.01f);
		Assert.Equal("BOOST X3", label.text);
		Engine.Run(2f);
		Assert.Equal("", label.text);

		// An unknown effect name gives null; the frame effect plays for its one-second length and
		// then stops.
		Assert.Null(cell.Render("fire"));
		cell.Render("frame", 1f);
		Engine.Step(0.01f);
		Assert.True(frame.isPlaying);
		Engine.Run(1f);
		Assert.False(frame.isPlaying);
	}
}
