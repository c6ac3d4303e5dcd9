/*
 * Checks Helper's time text, DOTween sequencing, delays, timers, counting number tweens and the
 * blocking debug box, advancing simulated time only through Engine. Engine is reset on
 * construction and on disposal so tweens and objects left by one test do not reach the next.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Helper utilities the game rests on, driven frame by frame.
public class HelperTests : IDisposable
{
	public HelperTests() { Engine.Reset(); }
	public void Dispose() { Engine.Reset(); }

	[Fact]
	public void TimeTextPadsAndDropsSecondsPastTwoHours()
	{
		// 3725 s is 1 h 2 min 5 s; 10800 s, three hours, shows as "03:00", and a negative time
		// gives an empty string.
		Assert.Equal("01:02:05", Helper.TimeText(3725, true));
		Assert.Equal("02:05", Helper.TimeText(3725));
		Assert.Equal("03:00", Helper.TimeText(10800));
		Assert.Equal("", Helper.TimeText(-1));
	}

	[Fact]
	public void CreateWorkflowWaitsForPlayThenEachItemStartsTheNext()
	{
		var log = new List<int>();
		var items = new List<Sequence>();
		for (int i = 0; i < 3; i++) {
			int n = i;
			items.Add(DOTween.Sequence().AppendCallback(() => log.Add(n)).AppendInterval(0.5f));
		}
		// The returned first sequence stays idle until Play; each item's 0.5 s interval then puts
		// item 1 at about 0.5 s and item 2 at about 1 s.
		Sequence first = Helper.CreateWorkflow(items);
		Engine.Run(1f);
		Assert.Empty(log);

		first.Play();
		Engine.Run(0.3f);
		Assert.Equal(new[] { 0 }, log);
		Engine.Run(0.5f);
		Assert.Equal(new[] { 0, 1 }, log);
		Engine.Run(0.5f);
		Assert.Equal(new[] { 0, 1, 2 }, log);
	}

	[Fact]
	public void DelayRunsItsActionOnceAfterItsTime()
	{
		int runs = 0;
		Helper.Delay(1f, () => runs++);
		// A null action is accepted and must not throw when its time comes.
		Helper.Delay(0.5f, null);
		Engine.Run(0.9f);
		Assert.Equal(0, runs);
		Engine.Run(1f);
		Assert.Equal(1, runs);
	}

	[Fact]
	public void OnTimerTicksEachIntervalForItsTimesOrForever()
	{
		int ticks = 0, forever = 0;
		// Three ticks at 0.5 s give two by 1.1 s and stop at three; the default timer is expected
		// to reach three ticks by 3.1 s.
		Helper.OnTimer(() => ticks++, 0.5f, 3);
		Helper.OnTimer(() => forever++);
		Engine.Run(1.1f);
		Assert.Equal(2, ticks);
		Engine.Run(2f);
		Assert.Equal(3, ticks);
		Assert.Equal(3, forever);
	}

	[Fact]
	public void TwNumberCountsTheLabelUpFromItsStartToTheTarget()
	{
		Text label = new GameObject("Coins").AddComponent<Text>();
		label.text = "100";
		// The start value 40 replaces the label's "100" on the first frame, not at the call.
		Helper.twNumber(label, 250, 1f, 40);
		Assert.Equal("100", label.text);
		Engine.Step(1 / 60f);
		Assert.Equal("40", label.text);
		Engine.Run(0.6f);
		Assert.InRange(long.Parse(label.text), 41, 249);
		Engine.Run(0.6f);
		Assert.Equal("250", label.text);

		// By name, counting from the text the label holds when the tween starts.
		Helper.twNumber("Coins", 300, 0.5f);
		Engine.Run(0.7f);
		Assert.Equal("300", label.text);
	}

	[Fact]
	public void RenderDebugHoldsTheSequenceUntilTheMessageBoxIsDismissed()
	{
		bool resumed = false;
		// The returned sequence continues only after OK, as the appended callback shows.
		Helper.RenderDebug("Reel 3 stuck", "Debug").AppendCallback(() => resumed = true);
		Engine.Run(1f);
		Assert.Equal("Reel 3 stuck", GameObject.Find("MyMessageBox/Message").GetComponent<Text>().text);
		Assert.False(resumed);

		Engine.Click(GameObject.Find("MyMessageBox/OK"));
		Engine.Run(0.5f);
		Assert.True(resumed);
		Assert.Null(GameObject.Find("MyMessageBox"));
	}
}
