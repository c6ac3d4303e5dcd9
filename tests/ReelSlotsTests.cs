/*
 * Builds reel machines through SlotsScene, feeds them JSON spin results and checks the landed
 * grid, win rendering, respin rounds, wide symbols, replay and symbol dropping. Result holds five
 * reels of three visible symbols each; Grid reads a machine's visible symbols in the same shape
 * Parse gives that JSON, so the two compare directly. SpinFile writes results to temp files that
 * Dispose deletes, Line picks one labelled line out of SlotsScene.Describe, and RunUntil advances
 * 60 frames per simulated second until its condition holds or the limit trips.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using LitJson;
using UnityEngine;
using Xunit;

// The reel machine of the Slots scene, built and spun through SlotsScene.
public class ReelSlotsTests : IDisposable
{
	const string Result = "[[\"A\",\"B\",\"C\"],[\"A\",\"T\",\"T_1\"],[\"D\",\"C\",\"B\"],[\"B\",\"D\",\"C\"],[\"C\",\"A\",\"D\"]]";
	readonly List<string> files = new List<string>();

	public ReelSlotsTests()
	{
		Engine.Reset();
		LocalData.lastWin = 0;
		SingletonRecordData<GameSessionRecord>.Clear();
	}

	public void Dispose()
	{
		Engine.Reset();
		foreach (var f in files) File.Delete(f);
	}

	string SpinFile(string json)
	{
		var path = Path.GetTempFileName();
		File.WriteAllText(path, json);
		files.Add(path);
		return path;
	}

	static List<List<string>> Grid(IEnumerable<Reel> reels) { return reels.Select(SlotsScene.Visible).ToList(); }

	static List<List<string>> Parse(string result)
	{
		var data = JsonMapper.ToObject(result);
		var grid = new List<List<string>>();
		for (int i = 0; i < data.Count; i++) grid.Add(Enumerable.Range(0, data[i].Count).Select(j => data[i][j].ToString()).ToList());
		return grid;
	}

	static void RunUntil(Func<bool> done, float seconds = 20)
	{
		// The limit counts simulated seconds: the default 20 allows about 1200 frames before the
		// "timed out" assertion fails.
		for (float t = 0; !done(); t += 1f / 60) {
			Assert.True(t < seconds, "timed out");
			Engine.Step(1f / 60);
		}
	}

	static string Line(Slots slots, string head)
	{
		// Describe output is split on newlines; First throws if no line starts with head, and the
		// text after the label is trimmed.
		return SlotsScene.Describe(slots).Split('\n').First(l => l.StartsWith(head)).Substring(head.Length).Trim();
	}

	[Fact]
	public void SpinStopsReelsOneAfterAnotherOnTheResult()
	{
		var scene = new SlotsScene();
		scene.Build();
		var slots = scene.slots;
		int finished = 0;
		slots.onSpinFinished.AddListener(() => finished++);
		var stoppedAt = new float[5];
		for (int i = 0; i < 5; i++) { int ii = i; slots.reels[i].onSpinFinished.AddListener(() => stoppedAt[ii] = Time.time); }

		// Command is expected to accept "spin" with a result file path; the machine has not
		// finished after 1 s but has after 5 s.
		Assert.True(scene.Command(new[] { "spin", SpinFile("{\"result\": " + Result + "}") }));
		Engine.Run(1f);
		Assert.Equal(0, finished);
		Engine.Run(4f);

		Assert.Equal(Parse(Result), Grid(slots.reels));
		Assert.Equal(1, finished);
		// Each reel is expected to stop 0.15 to 0.35 s after the one before it.
		for (int i = 1; i < 5; i++) Assert.InRange(stoppedAt[i] - stoppedAt[i - 1], 0.15f, 0.35f);
	}

	[Fact]
	public void SnapLandsTheReelsAtOnce()
	{
		var slots = SlotsScene.BuildSlots("Slots");
		int finished = 0;
		slots.onSpinFinished.AddListener(() => finished++);
		SlotsScene.Spin(slots, "{\"result\": " + Result + "}");
		Engine.Run(0.1f);
		// Snapping 0.1 s into the spin still lands the exact result and raises onSpinFinished only
		// once.
		slots.Snap();
		Engine.Run(0.8f);

		Assert.Equal(1, finished);
		Assert.Equal(Parse(Result), Grid(slots.reels));
	}

	[Fact]
	public void PoppingWinBlinksTheLineSymbolsCollectsAndSetsLastWin()
	{
		var slots = SlotsScene.BuildSlots("Slots");
		// lines and collect are lists of [reel, row] pairs, and records carries the game_session
		// last_win the spin should apply.
		SlotsScene.Spin(slots, "{\"result\": " + Result + ", \"lines\": [[[0,0],[1,0],[2,0]], [[0,0],[1,1]]]," +
			" \"collect\": [[3,0],[4,1]], \"records\": [{\"model\": \"game_session\", \"id\": 3, \"last_win\": 120}]}");

		RunUntil(() => Line(slots, "blinking:") != "");
		// [0,0] is in both lines yet listed once in the blinking set, and a popping win shows no
		// effects.
		Assert.Equal("0_0 1_0 1_1 1_2 2_0", Line(slots, "blinking:"));
		Assert.Equal("", Line(slots, "effects:"));
		Assert.EndsWith("collected: 2", Line(slots, "round:"));
		RunUntil(() => LocalData.lastWin == 120, 3);
		Engine.Run(2f);
		// Blinking is still going two seconds later; only StopWinRendering ends it and reactivates
		// the symbols.
		Assert.Equal("0_0 1_0 1_1 1_2 2_0", Line(slots, "blinking:"));

		slots.StopWinRendering();
		Engine.Run(1.2f);
		Assert.Equal("", Line(slots, "blinking:"));
		Assert.True(slots.reels[1].GetSymbol(1).gameObject.activeSelf);
	}

	[Fact]
	public void ShinningWinPlaysTheFrameAtEachPositionAfterTheWildReplace()
	{
		var slots = SlotsScene.BuildSlots("Slots");
		// In SHINNING mode the wild replacement at 4_1 plays first, then a frame at each line
		// position; nothing blinks and, with no records entry, lastWin stays 0.
		slots.winningRenderType = WinningRenderType.SHINNING;
		SlotsScene.Spin(slots, "{\"result\": " + Result + ", \"lines\": [[[0,2],[1,1],[2,0]]], \"replace_with_wild\": [[4,1]]}");

		RunUntil(() => Line(slots, "effects:") != "");
		Assert.Equal("replace 4_1", Line(slots, "effects:"));
		RunUntil(() => Line(slots, "effects:").Contains("frame"), 3);
		Engine.Run(0.2f);
		Assert.Equal("frame 0_2, frame 1_1, frame 2_0", Line(slots, "effects:"));
		Assert.Equal("", Line(slots, "blinking:"));
		Assert.Equal(0, LocalData.lastWin);

		slots.StopWinRendering();
		Assert.Equal("", Line(slots, "effects:"));
		// A reel with no floating container has no frames to show.
		var bare = new GameObject("Bare");
		// The object is inactive while the Reel is added, so Unity holds back the reel's Awake
		// until symbolPool is set; RenderWinningFrame is then expected not to throw.
		bare.SetActive(false);
		var reel = bare.AddComponent<Reel>();
		reel.symbolPool = slots.reels[0].symbolPool;
		bare.SetActive(true);
		reel.RenderWinningFrame(0);

		// Rows grouped by reel leave out the extra reels' positions (negative indexes).
		var lines = JsonMapper.ToObject("[[[0,2],[-1,1],[0,1]]]");
		// For five reels, reel 0's rows come out as 1, 2 from GetOrderedReelRowData and in line
		// order 2, 1 from GetReelRowData, with the [-1,1] pair dropped.
		Assert.Equal(new List<int> { 1, 2 }, SlotsHelper.GetOrderedReelRowData(lines, 5)[0]);
		Assert.Equal(new List<int> { 2, 1 }, SlotsHelper.GetReelRowData(lines, 5)[0]);
	}

	[Fact]
	public void RespinRoundsSpinOneAddedReelEachAndSlideTheBoardBack()
	{
		var scene = new SlotsScene();
		scene.Build();
		// The scene's machine is an AddReelSlots; after one frame the second extra reel sits two
		// steps of 1.3 to the left of reel 0.
		var slots = (AddReelSlots)scene.slots;
		Engine.Step(1f / 60);
		float originX = slots.board.position.x;
		Assert.Equal(slots.reels[0].transform.position.x - 2 * 1.3f, slots.extraReels[1].transform.position.x, 3);

		// Each round names winning positions, one added reel's symbols and a last_win; the -1 reel
		// index in the second round is expected to blink.
		var actions = SlotsScene.Spin(slots, "{\"result\": " + Result + ", \"lines\": []," +
			" \"rounds\": [{\"win_symbols\": [[0,0]], \"add_reel\": [\"C\",\"A\",\"D\"], \"last_win\": 30}," +
			" {\"win_symbols\": [[-1,1]], \"add_reel\": [\"B\",\"T\",\"T_1\"], \"last_win\": 60}]}");
		float maxX = originX;
		var lastWins = new List<long>();
		// The listener records LocalData.lastWin at each last_win set and is removed afterwards so
		// it does not outlive the test.
		UnityEngine.Events.UnityAction onLastWin = () => lastWins.Add(LocalData.lastWin);
		LocalData.onSet("last_win").AddListener(onLastWin);
		bool done = false;
		actions.OnComplete(() => done = true);
		// maxX samples the board every frame: it should peak at originX + 2.6 with two added reels
		// and end back at originX.
		RunUntil(() => { maxX = Math.Max(maxX, slots.board.position.x); return done; }, 30);
		LocalData.onSet("last_win").RemoveListener(onLastWin);

		Assert.Equal(originX + 2 * 1.3f, maxX, 3);
		Assert.Equal(originX, slots.board.position.x, 3);
		Assert.Equal(Parse("[[\"C\",\"A\",\"D\"],[\"B\",\"T\",\"T_1\"]]"), Grid(slots.extraReels));
		Assert.Equal(Parse(Result), Grid(slots.reels));
		Assert.Equal(new long[] { 30, 60 }, lastWins);
		Assert.StartsWith("2 ", Line(slots, "round:"));
		Assert.Contains("-1_1", Line(slots, "blinking:").Split(' '));
		// A plain spin after the respin has no rounds.
		SlotsScene.Spin(slots, "{\"result\": " + Result + "}");
	}

	[Fact]
	public void WideSymbolCoversEveryLockedReelItSpans()
	{
		var slots = SlotsScene.BuildSlots("Colossal", 0, true);
		int finished = 0;
		slots.onSpinFinished.AddListener(() => finished++);
		const string result = "[[\"W\",\"W_1\",\"A\"],[\"W\",\"W_1\",\"B\"],[\"C\",\"D\",\"A\"],[\"T\",\"T_1\",\"B\"],[\"A\",\"B\",\"C\"]," +
			"[\"B\",\"C\",\"D\"],[\"A\",\"W\",\"W_1\"],[\"D\",\"W\",\"W_1\"],[\"C\",\"A\",\"B\"],[\"D\",\"D\",\"A\"]]";
		SlotsScene.Spin(slots, "{\"result\": " + result + "}");
		RunUntil(() => finished > 0);
		Engine.Run(0.5f);

		Assert.Equal(1, finished);
		Assert.Equal(Parse(result), Grid(slots.reels));
		// The test expects one symbol object shared by reels 0 and 1, and another by reels 6 and
		// 7, and reels 5 and 9 at the same height.
		Assert.Same(slots.reels[0].GetSymbol(1), slots.reels[1].GetSymbol(0));
		Assert.Same(slots.reels[6].GetSymbol(2), slots.reels[7].GetSymbol(1));
		Assert.Equal(slots.reels[5].transform.position.y, slots.reels[9].transform.position.y);
	}

	[Fact]
	public void RecordedSpinReplaysOnAnotherMachineToTheSameGrid()
	{
		var source = SlotsScene.BuildSlots("Slots");
		// The first reel stops before its first step.
		source.stoppingDelay = 0;
		int finished = 0;
		source.onSpinFinished.AddListener(() => finished++);
		SlotsScene.Spin(source, "{\"result\": " + Result + "}");
		RunUntil(() => finished > 0);
		// Each recorded step is round-tripped through JSON so the replay also covers ReelingRecord
		// serialization.
		for (int i = 0; i < source._spinRecord.Count; i++) {
			source._spinRecord[i] = ReelingRecord.FromJson(JsonMapper.ToJson(source._spinRecord[i]));
		}

		var copy = SlotsScene.BuildSlots("Replay");
		int stopped = 0;
		foreach (var reel in copy.reels) reel.onSpinFinished.AddListener(() => stopped++);
		// The copy is driven from the source's record, and symbol names at rows 3 to 6 must match
		// as well as the visible grid.
		copy.Replay(source);
		RunUntil(() => stopped == 5);

		Assert.Equal(Grid(source.reels), Grid(copy.reels));
		for (int i = 0; i < 5; i++) {
			for (int row = 3; row < 7; row++) Assert.Equal(source.reels[i].GetSymbol(row).name, copy.reels[i].GetSymbol(row).name);
		}
	}

	[Fact]
	public void DroppedSymbolsVanishThoseAboveFallAndNewOnesAreBornOnTop()
	{
		var slots = SlotsScene.BuildSlots("Slots");
		var reel = slots.reels[2];
		// Dropping indexes 0 and 2 hides them at once and empties index 6. After a second the
		// other five sit at 0 to 4 in order, before[3] now at index 1, 1.2 above the reel, and two
		// new symbols fill 5 and 6.
		reel.Reset(new List<string> { "A", "B", "C", "D", "A", "B", "C" });
		var before = Enumerable.Range(0, 7).Select(reel.GetSymbol).ToList();

		reel.DropSymbols(new List<int> { 0, 2 });
		Assert.False(before[0].gameObject.activeSelf);
		Assert.False(before[2].gameObject.activeSelf);
		Assert.Null(reel.GetSymbol(6));
		Engine.Run(1f);

		var fallen = new[] { before[1], before[3], before[4], before[5], before[6] };
		Assert.Equal(fallen, Enumerable.Range(0, 5).Select(reel.GetSymbol));
		Assert.Equal(new List<string> { "B", "D", "A" }, SlotsScene.Visible(reel));
		Assert.Equal(reel.transform.position.y + 1.2f, before[3].transform.position.y, 3);
		Assert.NotNull(reel.GetSymbol(6));
		Assert.DoesNotContain(reel.GetSymbol(5), fallen);
		Assert.DoesNotContain(reel.GetSymbol(6), fallen);
	}

	[Fact]
	public void WideSymbolFitsOnlyWhereTheLockerHasReelsToItsRight()
	{
		var reels = SlotsScene.BuildSlots("Colossal", 0, true).reels;

		// With 20, reels 3 and 8 accept W while 4 and 9 refuse it; with 0 even reel 3 refuses it.
		Assert.True(SlotsHelper.AreaAvailable(reels[3], 20, "W"));
		Assert.False(SlotsHelper.AreaAvailable(reels[4], 20, "W"));
		Assert.True(SlotsHelper.AreaAvailable(reels[8], 20, "W"));
		Assert.False(SlotsHelper.AreaAvailable(reels[9], 20, "W"));
		Assert.False(SlotsHelper.AreaAvailable(reels[3], 0, "W"));
	}
}
