/*
 * Builds bonus-game pieces by hand and checks them after running engine frames. Go makes a named
 * object with components under a parent, and Set writes the private serialized fields that a scene
 * file would fill, so each test assembles only the objects its component reads. Engine.Reset runs
 * before and after every test, and the locale is set to English. The wheels are checked by the
 * angles their cells or board end at, the Five Frogs cards by their visible parts and texts, and
 * the crop chooser by where its icon is on the path and what the bet shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using LitJson;
using SWS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The bonus wheels, the Five Frogs cards and the crop chooser, built as a scene holds them.
public class BonusTests : IDisposable
{
	public BonusTests() { Engine.Reset(); AppInfo.Locale = "en"; }
	public void Dispose() { Engine.Reset(); }

	internal static GameObject Go(string name, Transform parent = null, params Type[] types)
	{
		var go = new GameObject(name);
		foreach (Type t in types) go.AddComponent(t);
		// With worldPositionStays false, the new object's own values (origin, no rotation, unit
		// scale) become its local values under the parent.
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	// A scene file sets private serialized fields; so does this.
	internal static void Set(object target, string field, object value)
	{
		Type type = target.GetType();
		while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null) type = type.BaseType;
		type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	/// <summary>
	/// Maps any angle into 0 to 360. For example, -30: -30 % 360 is -30, plus 360 is 330, and 330 %
	/// 360 stays 330.
	/// </summary>
	static float Angle(float a) { return ((a % 360) + 360) % 360; }
	/// <summary>
	/// The difference is wrapped into -180 to 180, so angles either side of 0 compare as close. For
	/// example, expected 359.98 and actual 0.01 give Angle(-179.97) - 180 = 180.03 - 180 = 0.03,
	/// which is within 0.05.
	/// </summary>
	static void AssertAngle(float expected, float actual) { Assert.InRange(Angle(actual - expected + 180) - 180, -0.05f, 0.05f); }

	[Fact]
	public void DoubleFateWheelLabelsOneCellPerChoiceAndStopsOnTheChosenOne()
	{
		var wheel = Go("Wheel").AddComponent<WheelForDoubleFate>();
		wheel.board = Go("Board", wheel.transform).transform;
		wheel.sample = Go("Cell", null, typeof(Text));
		Go("Image", wheel.sample.transform, typeof(Image));
		// Two sprites are loaded by name from the Resources folder.
		var sprites = new[] { Resources.Load<Sprite>("m001"), Resources.Load<Sprite>("avatarframe") };
		Set(wheel, "images", sprites);
		wheel.choices = new List<long> { 1, 2, 3, 5 };

		wheel.Initialize();
		var cells = wheel.board.GetComponentsInChildren<Text>();
		// One cell is made per choice, labelled with an x and the choice.
		Assert.Equal(new[] { "x1", "x2", "x3", "x5" }, Array.ConvertAll(cells, t => t.text));
		// The second cell's Image child must hold the second sprite itself.
		Assert.Same(sprites[1], cells[1].transform.FindChild("Image").GetComponent<Image>().sprite);
		Assert.False(wheel.sample.activeSelf);

		wheel.indexNTargetDegree = 30f;
		wheel.Rotate(2);
		// The wheel is told to stop choice 2 at 30 degrees and is given 6.1 s to turn and stop.
		Engine.Run(6.1f);
		// Cell 0 sits at 90 degrees on a still board: cell 2, and only it, ends at the target.
		var atTarget = Enumerable.Range(0, cells.Length).Where(i => Math.Abs(Angle(cells[i].transform.eulerAngles.z + 90 - 30f + 180) - 180) < 0.05f);
		Assert.Equal(new[] { 2 }, atTarget);
	}

	static GameObject WinnerSample()
	{
		var sample = Go("Winner");
		Go("Bet", sample.transform, typeof(Text));
		Go("UserName", sample.transform, typeof(Text));
		var avatar = Go("avatar", sample.transform, typeof(Image), typeof(Button));
		Go("profilebg", avatar.transform, typeof(Image));
		sample.AddComponent<WinnerButton>();
		return sample;
	}

	[Fact]
	public void UnderSeaWheelPlacesWinnersAndTurnsBackToItsAdjustedStart()
	{
		var wheel = Go("UnderSea").AddComponent<WheelForUnderSea>();
		wheel.board = Go("Board", wheel.transform).transform;
		Set(wheel, "MultipleSample", Go("Multiple", null, typeof(Text)));
		Set(wheel, "WinnerSample", WinnerSample());
		// Three winners with multiples 12, 20 and 29. The second has a null user id.
		var data = JsonMapper.ToObject(@"{""round"": 1, ""winners"": [
			{""user_id"": 7, ""user_name"": ""Ann"", ""avatar"": ""m001"", ""bet"": 1500, ""multiple"": 12},
			{""user_id"": null, ""multiple"": 20},
			{""user_id"": 9, ""user_name"": ""Bo"", ""avatar"": ""N/A"", ""bet"": 250, ""multiple"": 29}]}");

		wheel.Initialize(data);
		// The winners' multiples must sit at choices 2, 4 and 6, and every choice must lie between
		// 10 and 29.
		Assert.Equal(new[] { 12, 20, 29 }, new[] { wheel.Choices[2], wheel.Choices[4], wheel.Choices[6] });
		Assert.All(wheel.Choices, m => Assert.InRange(m, 10, 29));
		Assert.Equal(wheel.Choices[4].ToString(), wheel.board.GetComponentsInChildren<Text>()[4].text);
		AssertAngle(33.75f, wheel.board.GetComponentsInChildren<Text>()[1].transform.localRotation.eulerAngles.z);

		var winners = wheel.GetComponentsInChildren<WinnerButton>();
		Assert.Equal(3, winners.Length);
		Assert.Equal("Ann", winners[0].transform.Find("UserName").GetComponent<Text>().text);
		// A bet of 1500 shows as 1.5K, while 250 shows unchanged.
		Assert.Equal("1.5K", winners[0].transform.Find("Bet").GetComponent<Text>().text);
		Assert.NotNull(winners[0].transform.Find("avatar").GetComponent<Image>().sprite);
		Assert.NotNull(winners[0].transform.Find("avatar/profilebg").GetComponent<Image>().sprite);
		// A winner with a null user id has its avatar hidden.
		Assert.False(winners[1].transform.Find("avatar").gameObject.activeSelf);
		Assert.Equal("250", winners[2].transform.Find("Bet").GetComponent<Text>().text);
		// The avatar name "N/A" still ends with the sprite named m001.
		Assert.Equal("m001", winners[2].transform.Find("avatar").GetComponent<Image>().sprite.name);

		wheel.Rotate();
		Engine.Run(8.1f);
		// After 8.1 s of turning, the board's angle must equal the wheel's AdjustOffset.
		AssertAngle(wheel.AdjustOffset, wheel.board.eulerAngles.z);
	}

	[Fact]
	public void FiveFrogsCardsDimRevealTheMysteryAndCountFreeGames()
	{
		var white = new Color(1, 1, 1, 1);
		var card = Go("Mystery", null, typeof(Button), typeof(Image));
		var mystery = card.AddComponent<FiveFrogsMysteryChoice>();
		mystery.ActiveTextColor = white;
		foreach (var f in new[] { "freeGameTitle", "allWinWithTitle", "substitutingTitle", "boostsTitle" })
			Set(mystery, f, Go(f, card.transform));
		Set(mystery, "mysteryTitle", Go("mysteryTitle", card.transform, typeof(Image)));
		var freeTimes = Go("freeTimes", card.transform, typeof(TextMeshProUGUI));
		Set(mystery, "freeTimes", freeTimes);
		Set(mystery, "mysteryDescription", Go("mysteryDescription", card.transform, typeof(TextMeshProUGUI)));
		var boosts = new[] { Go("x2", card.transform, typeof(Image)), Go("x3", card.transform, typeof(Image)) };
		Set(mystery, "boostList", boosts);
		// One short frame lets the card start, and the free-games count is hidden at first.
		Engine.Step(0.01f);
		Assert.False(freeTimes.activeSelf);

		mystery.SetChoiceActive(false);
		Assert.False(card.GetComponent<Button>().interactable);
		// A card that is not active refuses clicks and is drawn at half alpha.
		Assert.Equal(0.5f, card.GetComponent<Image>().color.a);
		mystery.SetChoiceActive(true);
		// Choice 1 with boost 0. What the call returns is played, and 1.1 s lets it finish.
		mystery.SetMysteryChoice(1, 0).Play();
		Engine.Run(1.1f);
		Assert.Equal(FiveFrogsGame.FREE_GAMES_GROUP[1].ToString(), freeTimes.GetComponent<TextMeshProUGUI>().text);
		Assert.Equal(1f, freeTimes.GetComponent<TextMeshProUGUI>().color.a, 3);
		// Only the first boost is shown, and the mystery title gives way to the free-game title.
		Assert.True(boosts[0].activeSelf && !boosts[1].activeSelf);
		Assert.False(card.transform.Find("mysteryTitle").gameObject.activeSelf);
		Assert.True(card.transform.Find("freeGameTitle").gameObject.activeSelf);

		var super = Go("Super", null, typeof(Button), typeof(Image)).AddComponent<FiveFrogsSuperBonusChoice>();
		super.freeTimes = Go("freeTimes", super.transform, typeof(TextMeshProUGUI));
		super.boosts = new[] { Go("b0", super.transform), Go("b1", super.transform) };
		Set(super, "originalCount", 8);
		Engine.Step(0.01f);
		super.AddFreeGame();
		super.RemoveMultiPliers(1);
		// Starting from 8 free games, one more shows 9, and removing multiplier 1 hides the second
		// boost.
		Assert.Equal("9", super.freeTimes.GetComponent<TextMeshProUGUI>().text);
		Assert.False(super.boosts[1].activeSelf);
	}

	[Fact]
	public void PickingACropFliesItAlongThePathThenSetsTheBet()
	{
		var game = Go("CropGame");
		var bet = game.AddComponent<BetVegatableControl>();
		bet.txtKind = Go("Kind", game.transform, typeof(Text)).GetComponent<Text>();
		bet.txtNum = Go("Num", game.transform, typeof(Text)).GetComponent<Text>();
		var path = Go("Path", game.transform).AddComponent<PathManager>();
		path.waypoints = new Transform[3];
		for (int i = 0; i < 3; i++) path.waypoints[i] = Go("P" + i, path.transform).transform;
		// P0 and P1 sit at the path's origin, and P2 sits 5 units below it, so a flown icon ends
		// near y = -5.
		path.waypoints[2].localPosition = new Vector3(0, -5, 0);

		var chooser = Go("Chooser", game.transform);
		// The chooser is kept inactive while its parts are wired and is switched on once they are
		// all set.
		chooser.SetActive(false);
		var controller = chooser.AddComponent<CropChooseController>();
		var crops = new List<GameObject>();
		foreach (var name in new[] { "Carrot", "Corn" }) {
			var crop = Go(name, chooser.transform);
			crop.transform.localPosition = new Vector3(name == "Carrot" ? 8 : 4, 2, 0);
			var choosen = crop.AddComponent<CropChoosen>();
			choosen.btnChoose = Go("Button", crop.transform, typeof(Button)).GetComponent<Button>();
			choosen.arrow = Go("Arrow", crop.transform);
			var fly = Go("Icon", crop.transform).AddComponent<splineMove>();
			fly.pathContainer = path;
			fly.timeValue = TimeValue.time;
			crops.Add(crop);
		}
		controller._crops = crops.ToArray();
		controller._PathtoBet = path;
		controller.OnCropSelectOk = controller.SetVegetable;
		chooser.SetActive(true);
		Engine.Step(0.01f);

		controller.RenderChooseGuide(true);
		Assert.True(crops[1].transform.Find("Arrow").gameObject.activeSelf);
		// Picking Carrot locks the other crop's button and hides Carrot's own arrow.
		Engine.Click(crops[0].transform.Find("Button").gameObject);
		Assert.False(crops[1].transform.Find("Button").GetComponent<Button>().interactable);
		Assert.False(crops[0].transform.Find("Arrow").gameObject.activeSelf);

		var icon = crops[0].transform.Find("Icon");
		Engine.Run(1f);
		// One second in, the icon is still on its way along the path and no bet is set yet.
		Assert.InRange(icon.position.y, -4.9f, 1.1f);
		Assert.Equal("", bet.txtKind.text);
		Engine.Run(1.1f);
		// Once the flight ends, the bet shows the crop's name with a count of 0, and both crops
		// are hidden.
		Assert.Equal("Carrot", bet.txtKind.text);
		Assert.Equal("0", bet.txtNum.text);
		Assert.False(crops[0].activeSelf || crops[1].activeSelf);
		// At the end of its path (within the frame it lands on) as the bet is set.
		Assert.InRange(icon.position.y, -5.001f, -4.8f);
		// The guide asked for again next round shows the crops again.
		controller.RenderChooseGuide(true);
		Assert.True(crops[0].activeSelf && crops[1].activeSelf);
	}
}
