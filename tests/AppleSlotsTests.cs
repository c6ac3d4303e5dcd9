using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FENTATRA.JALNERA.AppleSlotsMachine;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AppleSlotsTests : IDisposable
{
	/// <summary>
	/// Every stake, spin and bet-box path below is this panel path with a child path appended.
	/// </summary>
	const string Panel = AppleSlotsScene.Panel;
	const string Spin = Panel + "Spin/BtnSpin";
	AppleSlotsScene scene;

	public AppleSlotsTests()
	{
		Engine.Reset();
		SingletonRecordData<AccountRecord>.Clear();
		SingletonRecordData<GameSessionRecord>.Clear();
		GameSessionData.rendererMap.Clear();
		LocalAppleSlotsData.NewBet = false;
		LocalAppleSlotsData.CurrentPos = 0;
		LocalAppleSlotsData.LightCount = 0;
		while (LocalData.betLevel > 0) LocalData.DecreaseBet();
	}

	public void Dispose()
	{
		// One test stops and restarts the server, so it is stopped after every test.
		GameServer.Stop();
	}

	void Build()
	{
		scene = new AppleSlotsScene();
		scene.Build();
	}

	static void Click(string path)
	{
		// After the click, one 1/60 s frame is stepped so that work posted to the next frame has
		// run before the test asserts.
		Engine.Click(GameObject.Find(path));
		Engine.Step(1f / 60);
	}

	static void Hold(string path, float seconds)
	{
		var go = GameObject.Find(path);
		// The pointer stays down for the given seconds of frames, is released, and then one more
		// frame runs.
		Engine.PointerDown(go);
		Engine.Run(seconds);
		Engine.PointerUp(go);
		Engine.Step(1f / 60);
	}

	/// <summary>
	/// Reads the two-digit count shown on stake cell i, such as "01" or "99".
	/// </summary>
	static string Bet(int i) => GameObject.Find(Panel + "Bet (" + i + ")/Count").GetComponent<Text>().text;
	static string Window(string name, string part) => GameObject.Find(name + "/" + part).GetComponent<Text>().text;
	/// <summary>
	/// Lit gives the indices of the 24 board cells whose Light child is active, and BetsShining
	/// does the same for the 8 stake cells.
	/// </summary>
	List<int> Lit() => Enumerable.Range(0, 24).Where(i => scene.cells[i].transform.Find("Light").gameObject.activeSelf).ToList();
	List<int> BetsShining() => Enumerable.Range(0, 8).Where(i => scene.betCells[i].transform.Find("Light").gameObject.activeSelf).ToList();

	// Records each event that the server's spin reply hands to the renderer of its type.
	List<JsonData> Record(string type)
	{
		var seen = new List<JsonData>();
		var render = GameSessionData.rendererMap["spin_ok/" + type];
		// The wrapper records the event and then calls the renderer it replaced, so the scene
		// still plays the event while the test sees it.
		GameSessionData.rendererMap["spin_ok/" + type] = data => { seen.Add(data); return render(data); };
		return seen;
	}

	[Fact]
	public void Stakes()
	{
		Build();
		Assert.Equal("x100", GameObject.Find(Panel + "Bet (0)/Pay").GetComponent<Text>().text);
		Assert.Equal("x5", GameObject.Find(Panel + "Bet (7)/Pay").GetComponent<Text>().text);
		Click(Panel + "Bet (2)/Button");
		Assert.Equal("01", Bet(2));
		// One click shows 01. Holding for 11 s keeps raising the count until it stops at 99, and
		// the next click wraps it to 00.
		Hold(Panel + "Bet (2)/Button", 11f);
		Assert.Equal("99", Bet(2));
		Click(Panel + "Bet (2)/Button");
		Assert.Equal("00", Bet(2));
		Click(Panel + "BetAll");
		Assert.True(Enumerable.Range(0, 8).All(i => Bet(i) == "01"));

		Click(Panel + "BetBox/IncreaseBet");
		Assert.Equal(2, LocalAppleSlotsData.BetRatio);
		// Ratio 2 times one coin on each of 8 cells gives 16.
		Assert.Equal(16, LocalAppleSlotsData.Bet);
		Click(Panel + "BetBox/DecreaseBet");
		Click(Panel + "BetBox/DecreaseBet");
		// Two decreases from 2 leave the ratio at 1, so it does not go below 1.
		Assert.Equal(1, LocalAppleSlotsData.BetRatio);
	}

	[Fact]
	public void SpinStopsWhereTheServerSaysAndPaysWhatItSays()
	{
		Build();
		var spins = Record("spin");
		var wins = Record("win");
		var lucks = Record("luck");
		Click(Panel + "BetAll");
		long coins = SingletonRecordData<AccountRecord>.GetLong("coin");
		Click(Spin);
		// Eight stakes of one coin at ratio 1 are taken as soon as the spin is pressed.
		Assert.Equal(coins - 8, LocalData.coin);
		Engine.Run(20f);

		// Single also checks that the reply held exactly one spin event.
		int position = (int)spins.Single()["position"];
		Assert.True(scene.cells[position].IsShinning);
		foreach (var luck in lucks)
			for (int i = 0; i < luck["result"].Count; i++) Assert.True(scene.cells[(int)luck["result"][i]].IsShinning);
		var won = wins.Single()["symbols"];
		// The lit stake cells must match the reply's symbols list, in the same order.
		Assert.Equal(Enumerable.Range(0, won.Count).Select(i => (int)won[i]), BetsShining());
		long lastWin = (int)wins.Single()["last_win"];
		Assert.Equal(lastWin, LocalData.lastWin);
		// After the spin the shown coins equal the account record again.
		Assert.Equal(SingletonRecordData<AccountRecord>.GetLong("coin"), LocalData.coin);

		// The first stake after a spin clears the old ones and the win lights.
		Click(Panel + "Bet (0)/Button");
		Assert.Equal("01", Bet(0));
		Assert.Equal("00", Bet(1));
		Assert.Empty(BetsShining());
		Assert.Empty(Lit());
	}

	[Fact]
	public void LuckShotsAfterTheSpinLightTheLandingCellAndEachShot()
	{
		Build();
		// No server is used here: the scene's renderers play a hand-built reply that lands on cell
		// 3, then shoots cells 9 and 20.
		var events = JsonMapper.ToObject("[{\"type\":\"spin\",\"position\":3},{\"type\":\"luck\",\"result\":[9,20]}]");
		Workflow.Create(events, GameSessionData.rendererMap, "spin_ok", "main_screen").Play(true);
		Engine.Run(20f);
		Assert.Equal(new[] { 3, 9, 20 }, Enumerable.Range(0, 24).Where(i => scene.cells[i].IsShinning));
		// The current position ends on the last shot, not on the landing cell.
		Assert.Equal(20, LocalAppleSlotsData.CurrentPos);
	}

	[Fact]
	public void NoStakeAndTooFewCoinsGiveTheirMessages()
	{
		Build();
		Click(Spin);
		Assert.Equal("No Bet", Window("MyMessageBox", "Title"));
		Assert.Equal("Place a bet first.", Window("MyMessageBox", "Message"));
		Click("MyMessageBox/OK");
		Assert.Null(GameObject.Find("MyMessageBox"));

		for (int i = 0; i < 4; i++) Click(Panel + "BetBox/IncreaseBet");
		Hold(Panel + "BetAll", 11f);
		// Four increases from ratio 1 give ratio 20, and the hold fills each of the 8 cells to 99:
		// 20 × 99 × 8 = 15840.
		Assert.Equal(20 * 99 * 8, LocalAppleSlotsData.Bet);
		Click(Spin);
		Assert.Equal("Out of Coins", Window("MyMessageBox", "Title"));
		// A refused spin takes no coins and lights no lamps.
		Assert.Equal(SingletonRecordData<AccountRecord>.GetLong("coin"), LocalData.coin);
		Assert.Empty(Lit());
	}

	[Fact]
	public void ServerErrorResetsTheLampsAndShowsTheError()
	{
		Build();
		Click(Panel + "BetAll");
		// With the server down, the spin fails with a connection error within a second.
		GameServer.Stop();
		Click(Spin);
		Engine.Run(1f);
		Assert.Equal("Connection error", Window("DialogBox", "Title"));
		Assert.Equal(SingletonRecordData<AccountRecord>.GetLong("coin"), LocalData.coin);
		Assert.Empty(Lit());
		Assert.DoesNotContain(scene.cells, c => c.IsShinning);
		// The lobby button is enabled again after the error.
		Assert.True(GameObject.Find("AppleSlots/BtnLobby").GetComponent<Button>().interactable);
		// The machine takes stakes again after the error: the first one clears the old ones.
		Click(Panel + "Bet (0)/Button");
		Assert.Equal("01", Bet(0));
		Assert.Equal("00", Bet(1));

		// A restarted server knows no session: RELOAD's OK loads the scene again, which logs in again.
		Click("DialogBox/OK");
		// The new server listens on the port of the app's server address.
		GameServer.Start(new Uri(AppInfo.ServerUrl).Port);
		Click(Spin);
		Engine.Run(1f);
		Assert.Equal("Session expired", Window("DialogBox", "Title"));
		Click("DialogBox/OK");
		Assert.Null(GameObject.Find("AppleSlots"));
		Assert.Equal("AppleSlots", SceneManager.GetActiveScene().name);
		scene.Build();
		var spins = Record("spin");
		Click(Panel + "Bet (0)/Button");
		Click(Spin);
		Engine.Run(1f);
		// After the scene loads again, one spin reaches the server and the reply is rendered.
		Assert.Single(spins);
	}

	[Fact]
	public void LongHoldSpinsOnAutoUntilStopped()
	{
		Build();
		var spins = Record("spin");
		Click(Panel + "BetAll");
		// A 1.2 s hold switches the machine to auto spin, and a stop button labelled AUTO replaces
		// the spin button.
		Hold(Spin, 1.2f);
		Assert.True(LocalData.isAutoSpin);
		Assert.Null(GameObject.Find(Spin));
		Assert.Equal("AUTO", GameObject.Find(Panel + "Spin/BtnStopAuto/Text").GetComponent<Text>().text);

		Engine.Run(30f);
		Assert.True(spins.Count >= 2);
		Click(Panel + "Spin/BtnStopAuto");
		Assert.False(LocalData.isAutoSpin);
		Assert.NotNull(GameObject.Find(Spin));
		Assert.Null(GameObject.Find(Panel + "Spin/BtnStopAuto"));
		// The spin under way is given 20 s to finish. The next 10 s must then bring no new spin.
		Engine.Run(20f);
		int count = spins.Count;
		Engine.Run(10f);
		Assert.Equal(count, spins.Count);
	}

	[Fact]
	public void LobbyEndsTheSpinAndLoadsTheLobby()
	{
		Build();
		var spins = Record("spin");
		Click(Panel + "BetAll");
		Hold(Spin, 1.2f);
		// The lobby is clicked in the wait before the next auto spin, which must not start.
		for (int i = 0; i < 1200 && LocalAppleSlotsData.SysStatus != GameStatus.WaitForCoin; i++) Engine.Step(1f / 60);
		Engine.Run(1f);
		Click("AppleSlots/BtnLobby");
		Engine.Run(0.5f);
		Assert.Single(spins);
		Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
		Assert.Null(GameObject.Find("AppleSlots"));
		// CompleteAll returns how many tweens it completed, so 0 means no tween was still running
		// after the scene changed.
		Assert.Equal(0, DOTween.CompleteAll(false));
	}

	[Fact]
	public void MainScreenButtonsLockWhileTheSpinPlays()
	{
		Build();
		var spinButton = GameObject.Find(Spin).GetComponent<Button>();
		var test = GameObject.Find("AppleSlots/TestButton").GetComponent<Button>();
		Click(Panel + "BetAll");
		Click(Spin);
		// Half a second into the spin, the spin and test buttons are both locked. They unlock once
		// the spin has played out.
		Engine.Run(0.5f);
		Assert.False(spinButton.interactable);
		Assert.False(test.interactable);
		Engine.Run(20f);
		Assert.True(spinButton.interactable);
		Assert.True(test.interactable);
	}

	[Fact]
	public void LevelUpShowsItsLevelAndTheAdGoesOn()
	{
		Build();
		var events = JsonMapper.ToObject("[{\"type\":\"ad\"},{\"type\":\"level_up\",\"level\":3}]");
		var flow = Workflow.Create(events, GameSessionData.rendererMap, "spin_ok", "main_screen");
		bool done = false;
		// The listener records when the flow has played every event.
		flow.OnComplete.AddListener(() => done = true);
		flow.Play(true);
		// The ad starts on the first frame and ends on a later one: the flow holds until then.
		Engine.Step(1f / 60);
		Engine.Step(1f / 60);
		Assert.False(done);
		// By 0.2 s later the ad has ended and the level-up message has shown.
		Engine.Run(0.2f);
		Assert.True(done);
		Assert.Equal("Level Up", Window("MyMessageBox", "Title"));
		Assert.Equal("Level 3", Window("MyMessageBox", "Message"));
	}
}
