/*
 * Static UI helpers: localized text, list and time formatting, lookups of UI objects by name,
 * DOTween sequence builders for chained workflows, delays, timers, counting labels and debug text,
 * plus a hidden test panel. The panel runs on shared static state. RecordTap collects tap codes,
 * and three taps of code 6 with gaps of at most 2 seconds set Testing. Then TestAll, drawn from
 * OnGUI, shows one button per test registered with AddTest until Close Test clears Testing.
 */
using MyExtension;
using BaseData;
using NumberExtension;
using I2.Loc;
using DG.Tweening;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class Helper
{
	/// <summary>
	/// Grid that TestButton splits the screen into: each cell is Screen.height/8 high and
	/// Screen.width/5 wide.
	/// </summary>
	static readonly int TestBtnRows = 8;
	static readonly int TestBtnCols = 5;
	public static bool Testing = false;
	static List<int> _btnTapped;
	static List<int> _testTriggerTaps = new List<int>() { 6, 6, 6 };
	static float _lastTapped;
	/// <summary>
	/// AddTest with an existing name replaces that test's action.
	/// </summary>
	static Dictionary<string, Action> _tests = new Dictionary<string, Action>();

	static Helper()
	{
		_btnTapped = new List<int> ();
		_lastTapped = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// No-op handlers matching Action, Action&lt;T&gt; and Action&lt;T1, T2&gt;.
	/// </summary>
	public static void Empty() {}
	public static void Empty<T>(T value) {}
	public static void Empty<T1, T2>(T1 value1, T2 value2) {}

	public static string Text(string term)
	{
		// Falls back to the term itself when the lookup yields null or empty, so a missing key
		// shows as its key.
		string translation = I2.Loc.ScriptLocalization.Get(term);
		return string.IsNullOrEmpty(translation) ? term : translation;
	}
	
	/// <summary>
	/// Each item gets a "| " prefix, so [1, 2] gives "| 1| 2" and an empty list gives an empty
	/// string.
	/// </summary>
	public static string ToString(List<int> list) {
		string result = string.Empty;
		foreach(int i in list)
		{
			result += string.Format("| {0}", i);
		}
		return result;
	}

	public static string ToString(List<string> list) {
		string result = string.Empty;
		foreach(string item in list)
		{
			result += string.Format("| {0}", item);
		}
		return result;
	}

	public static string ToString(string[] list) {
		string result = string.Empty;
		foreach(string item in list)
		{
			result += string.Format("| {0}", item);
		}
		return result;
	}

	public static string ToString(Dictionary<string, string> dict) {
		string result = string.Empty;
		foreach(KeyValuePair<string, string> item in dict)
		{
			// Each entry becomes "key: value " plus a newline.
			result += string.Format("{0}: {1} \n", item.Key, item.Value);
		}
		return result;
	}

	public static JsonData RandomData(JsonData dataList) {
		int count = dataList.Count;
		// The int overload of Random.Range excludes the upper bound, so the index runs from 0 to
		// count - 1.
		int randomIndex = UnityEngine.Random.Range (0, count);
		return dataList[randomIndex];
	}
	
	public static Button FindButton(string name, UnityAction action = null) 
	{
		GameObject btnObject = GameObject.Find (name);
		if (btnObject != null) {
			Button btn = btnObject.GetComponent<Button> ();
			if (action != null) {
				// The listener is added on every call, so finding the same button twice with an
				// action registers it twice.
				btn.onClick.AddListener (action);
			}
			return btn;
		} else {
			Debug.Log ("===btn " + name + " not found!!!===");
			return null;
		}
	}
	
	public static Text FindText(string name) 
	{
		GameObject textObject = GameObject.Find (name);
		if (textObject != null) {
			return textObject.GetComponent<Text> ();
		} else {
			Debug.LogWarning ("===" + name + " not found!!!===");
			return null;
		}
	}
	
	public static Sequence RenderDebug(string content, string title = null, Sequence actionsToPause = null) {
		Sequence workflow = DOTween.Sequence ();
		// With no sequence given, the returned sequence pauses itself.
		actionsToPause = actionsToPause == null ? workflow : actionsToPause;
		workflow.AppendCallback (() => {
			actionsToPause.Pause ();
			MyMessageBox.Show (content, title, (string result) => {
				actionsToPause.Play ();
			});
		});
		// Gives the sequence time after the callback, so the pause holds it there until the box
		// closes.
		workflow.AppendInterval (0.1f);
		return workflow;
	}
	
	public static JsonData LoadJsonFile(string fileName)
	{
		TextAsset textJsonSrc = Resources.Load (fileName) as TextAsset;
		return JsonMapper.ToObject(textJsonSrc.text);
	}
	
	public static Sequence CreateWorkflow(List<Sequence> workItems) {
		if (workItems.Count == 0) {
			return DOTween.Sequence();
		}
		
		// Chain all the workItems
		for(int i = 0; i<workItems.Count; i++)
		{
			Assert(workItems[i] != null);
			
			// Copied per iteration so each callback keeps its own index; the shared loop variable
			// i would equal Count by the time callbacks run.
			int next = i+1;
			if (next < workItems.Count) {
				// OnComplete assigns rather than adds, so an earlier OnComplete on any item but
				// the last is replaced. For [a, b, c], a's completion plays b and b's plays c.
				workItems[i].OnComplete(() => {
					workItems[next].Play();
				});
			}
			
			// Every item is left paused; the caller must Play the returned first item to start the
			// chain.
			workItems[i].Pause();
		}
		
		// The first one need to play
		return workItems[0];
	}
	
	public static void RecordTap(int code)
	{
		Debug.Log ("RecordTap: " + code);
		Debug.Log ("_btnTapped: " + _btnTapped);

		// The previous tap time is kept before the field is overwritten so the gap can be
		// measured.
		float lastTapped = _lastTapped;
		_lastTapped = Time.realtimeSinceStartup;
		
		_btnTapped.Add (code);

		// A gap over 2 seconds restarts the record with just this code. Example: after a pause,
		// taps of 6 at 10 s, 11 s and 12.5 s give [6, 6, 6] and set Testing; a tap at 15 s resets
		// to [6].
		if (lastTapped + 2 < _lastTapped) {
			// if tapping interval > 2s, start from begining
			Debug.Log ("_btnTapped.Clear!");
			Debug.Log ("lastTapped: " + lastTapped);
			Debug.Log ("_lastTapped: " + _lastTapped);
			_btnTapped.Clear();
			_btnTapped.Add (code);
		} else {
			// The whole list must match, so an extra tap in the same run blocks a match until a
			// pause resets it.
			if (_btnTapped.SequenceEqual (_testTriggerTaps)) {
				Testing = true;
			}
		}
	}

	public static void AddTest(string name, Action action) {
		_tests [name] = action;
	}

	/// <summary>
	/// Uses immediate-mode GUI, so it has to be called from OnGUI every frame. Buttons fill rows
	/// 1..TestBtnRows-1 and then move to the next column. Row 0 is never used by tests.
	/// </summary>
	public static void TestAll()
	{
		if (!Testing)
			return;

		int row = 1;
		int col = 0;
		// Buttons follow the dictionary's key order, seven per column because row 0 is skipped.
		foreach (string key in _tests.Keys) {
			if (TestButton(row, col, key)) {
				_tests[key]();
			}
			row += 1;
			if (row >= TestBtnRows) {
				row = 1;
				col += 1;
			}
		}

		if (Helper.TestButton (TestBtnRows-1, TestBtnCols-1, "Close Test")) {
			Testing = false;
		}
	}

	public static void Assert(bool condition, string message = null)
	{
		if (!condition) {
			throw new Exception(message);
		}
	}

	public static string TimeText(int duration, bool fullDisplay = false) 
	{
		// Example: 3725 is 1 h 2 min 5 s, "01:02:05" in full; the short form drops hours unless
		// above 2, giving "02:05", while 10800 gives "03:00" as hours and minutes.
		if (duration < 0) {
			return string.Empty;
		}

		int hour = duration / 3600;
		int minute = (duration - hour * 3600) / 60;
		int second = duration - hour * 3600 - minute * 60;
		string hourText = hour >= 10 ? hour.ToString() : "0" + hour.ToString();
		string minuteText = minute >= 10 ? minute.ToString() : "0" + minute.ToString();
		string secondText = second >= 10 ? second.ToString() : "0" + second.ToString();
		if (fullDisplay) {
			return hourText + ':' + minuteText + ':' + secondText;
		} else {
			return hour > 2 ? hourText + ':' + minuteText : minuteText + ':' + secondText;
		}
	}

	public static void Delay(float time, Action action)
	{
		DOTween.Sequence()
			.AppendInterval(time)
			.OnComplete(() => 
			            {
				if (action != null) {
					action();
				}
			}).Play();
	}
	
	public static Sequence twNumber(Text label, long targetNumber, float duration, long? fromNumber = null)
	{
		Sequence animation = DOTween.Sequence();
		// The tween reads its start number from the label when it starts, after this callback, so
		// it counts up from fromNumber; without it, from the current text.
		if (fromNumber != null) {
			animation.AppendCallback(() => label.text = fromNumber.ToString());
		}
		animation.AppendInterval(0.1f);
		animation.Append(DOTween.To(() => label.text.ToInteger(), x => label.text = x.ToString(), targetNumber, duration));
		
		return animation;
	}

	public static Sequence twNumber(GameObject gameObject, long targetNumber, float duration, long? fromNumber = null)
	{
		Sequence animation = DOTween.Sequence();
		if (fromNumber != null) {
			animation.AppendCallback(() => gameObject.GetComponent<Text>().text = fromNumber.ToString());
		}
		Debug.Log ("text: " + gameObject.GetComponent<Text>().text);
		// The Text component is fetched again on every read and write.
		animation.Append(DOTween.To(() => gameObject.GetComponent<Text>().text.ToInteger(), x => {
			Debug.Log("destroyed on " + gameObject.name);
			gameObject.GetComponent<Text>().text = x.ToString();
		}, 
		                            targetNumber, duration));
		
		return animation;
	}
	
	public static Sequence twNumber(string gameObject, long targetNumber, float duration, long? fromNumber = null)
	{
		Sequence animation = DOTween.Sequence();
		// Looked up once, when the sequence is built.
		Text label = GameObject.Find (gameObject).GetComponent<Text>();
		if (fromNumber != null) {
			animation.AppendCallback(() => label.text = fromNumber.ToString());
		}
		animation.Append(DOTween.To(() => label.text.ToInteger(), x => label.text = x.ToString(), targetNumber, duration));
		
		return animation;
	}
	
	public static Sequence twThousandNumber(Text label, long targetNumber, float duration, long? fromNumber = null)
	{
		Sequence animation = DOTween.Sequence();
		if (fromNumber != null) {
			animation.AppendCallback(() => label.text = fromNumber.Value.ToThousandFormatString());
		}
		animation.Append(DOTween.To(()=> label.text.ParseThousandFormatToNumber(),
		                            x => label.text = x.ToThousandFormatString(),
		                            targetNumber, duration).SetId("number_rendering"));
		
		return animation;
	}

	public static bool TestButton(int row, int col, string label)
	{
		// Non-debug builds draw no test buttons, so TestAll shows nothing there.
		if (Debug.isDebugBuild == false)
			return false;

		// On a 1920 by 1080 screen a cell is 384 by 135 and the button 364 by 128, leaving a gap
		// between neighbours.
		int height = Screen.height / TestBtnRows;
		int width = Screen.width / TestBtnCols;
		int h = (int)(height*0.95f);
		int w = (int)(width*0.95f);
		return GUI.Button (
			new Rect (col * width, row * height, w, h), 
			label);
	}	
	
	public static void SetSortLayer(string gameObjectName, string layerName)
	{
		GameObject gameObject = GameObject.Find(gameObjectName);
		SpriteRenderer[] spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		foreach (SpriteRenderer renderer in spriteRenderers)
		{
			renderer.sortingLayerName = layerName;
		}
	}

	/// <summary>
	/// With interval 1 and times 3 the callback runs at 1, 2 and 3 seconds; -1 loops without end.
	/// </summary>
	public static Sequence OnTimer(Action callback, float interval = 1.0f, int times = -1) 
	{
		return DOTween.Sequence()
			.AppendInterval(interval)
			.AppendCallback(() => {
				callback();
			})
			.SetLoops(times);
	}

	public static IEnumerator WaitAndExcute(Action action, float waitTime = 1.0f)
	{
		// Runs the action at once, then every waitTime seconds until the coroutine is stopped.
		while (true) {
			action ();
			yield return new WaitForSeconds(waitTime);
		}
	}

	public static Sequence twDebug(string message, float time = 3f, bool showTiming = true) {
		Text debugText = GameObject.Find ("Debug").GetComponent<Text> ();
		Sequence seq = DOTween.Sequence ();
		seq.AppendCallback (() => debugText.text = message);
		seq.AppendInterval (time);
		seq.AppendCallback (() => debugText.text = string.Empty);
		if (showTiming) {
			// Inserted at time 0, so the timer counts alongside the message.
			seq.Insert (0, twDebugTiming (time));
		}
		return seq;
	}
	
	public static Sequence twDebugTiming(float time) {
		Text debugText = GameObject.Find ("DebugTime").GetComponent<Text> ();
		debugText.text = "0";
		Sequence seq = DOTween.Sequence ();
		seq.AppendInterval (time);
		// Joined with the interval, the label climbs from its parsed value to time over time
		// seconds.
		seq.Join (DOTween.To (() => (float)Convert.ToDouble(debugText.text), x => debugText.text = x.ToString(), time, time));
		return seq;
	}
	
	public static Sequence twDebugEvent(JsonData theEvent, string senderId=null) {
		return Helper.twDebug (theEvent["type"].ToString());
	}
	
	public static void DebugStringArray(string[] array, string name = "items") {
		string[] s_array = array.Select(x => x).ToArray();
		string result = string.Format(name + "==>" + string.Join(", ", s_array));
		Debug.Log(result);
	}
	
	public static void DebugIntArray(int[] array, string name = "items") {
		// Convert the array of ints to an array of strings
		string[] s_array = array.Select(x => x.ToString()).ToArray();
		string result = string.Format(name + "==>" + string.Join(", ", s_array));
		Debug.Log(result);
	}
}
