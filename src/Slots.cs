/*
 * Drives a slot machine's reels from server spin data given as JSON. Spin starts every reel, and
 * SetResult hands each reel its final symbols and stops them in a staggered order. A counter in
 * SetupEvents waits for the expected number of reels to stop, then fires the finish events.
 * RenderSpin builds one DOTween sequence that plays the results, per-round wins, respins, wild
 * replacements, collections and the final win. The initial grid and each first spin's reel motion
 * are recorded so another Slots instance can replay them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using System.Linq;
using LitJson;
using MyExtension;
using DarkTonic.MasterAudio;

/// <summary>
/// Holds how many rows and columns a symbol covers; both default to 1 until the constructor sets
/// them.
/// </summary>
public class SymbolArea {
	public int rowSpan = 1;
	public int colSpan = 1;
	public SymbolArea(int rs, int cs) {
		this.rowSpan = rs;
		this.colSpan = cs;
	}
}

/// <summary>
/// Subclasses fill in the empty virtual hooks (before-result, respin, respin result, finish) that
/// RenderSpin calls at fixed points in its sequence.
/// </summary>
public abstract class Slots : MonoBehaviour {

	public UnityEvent onSpinFinished;
	public UnityEvent onReelStopped;
	public UnityEvent onceSpinFinished;
	public UnityEvent onRespinStarted;
	public UnityEvent onRespinFinished;

	public Reel[] reels;
	public Reel[] extraReels;
	public WinningRenderType winningRenderType;
	public RoundIndicator roundIndicator;
	public CollectionIndicator collectionIndicator;

	public Transform content;
	public float showY;
	public float stoppingInterval = 0.25f;
	public float stoppingDelay = 0.5f;
	public float hideY = -315f;
	protected bool canSkipLineRendering;
	private bool isResultSet;
	protected bool canSnap;
	private int snapped_at;

	public GameObject[] dimmers;

	[HideInInspector]
	public List<List<string>> _initialReocrd = new List<List<string>>();
	[HideInInspector]
	public List<ReelingRecord> _spinRecord = new List<ReelingRecord>();

	/// <summary>
	/// Copies the source's reels index by index, so the source needs at least as many reels as this
	/// instance.
	/// </summary>
	public void RenderInitial (Slots sourceSlots) {
		for (var i = 0; i < reels.Length; i++) {
			reels[i].RenderInitial(sourceSlots.reels[i].GetInitialData());
		}
	}

	/// <summary>
	/// Shows the recorded starting grid first, then after 1.5 seconds starts each reel's recorded
	/// motion.
	/// </summary>
	public void Replay (Slots sourceSlots) {
		for (var i = 0; i < reels.Length; i++) {
			reels[i].RenderInitial(sourceSlots._initialReocrd[i]);
		}
		Helper.Delay(1.5f, () => {
			for(var i = 0; i < reels.Length; i++) {
				reels[i].Replay(sourceSlots._spinRecord[i]);
			}
		});
	}

	public void Replay(JsonData data) {
	}

	/// <summary>
	/// Each entry is a [reel, cell] pair; for example [2, 1] runs the effect on cell 1 of reels[2].
	/// </summary>
	public void RenderCellEffect (JsonData positionsData, string effectName, float duration = 9999f) {
		for (var i = 0; i < positionsData.Count; i++) {
			var positionData = positionsData[i];
			var row = positionData[0].ToInteger();
			var col = positionData[1].ToInteger();
			reels[row].RenderCellEffect (col, effectName, duration);
		}
	}

	/// <summary>
	/// stoppedReels counts reel stops and is checked against reelsToStop in SetupEvents; both are
	/// reset by BeforeSpin and by Respin.
	/// </summary>
	protected int stoppedReels;
	protected int reelsToStop;
	protected JsonData spinData;
	protected int n_of_rounds;
	/// <summary>
	/// Rounds already played before this spin; it offsets the round indicator and blocks recording
	/// when it is not 0.
	/// </summary>
	protected int lastRounds = 0;

	/// <summary>
	/// With two rounds the order is: result, then for each round its collect, round win, respin, a
	/// 0.1 s gap and the respin-result hook, then replace-with-wild, the spin's collect, the win
	/// lines and the finish step.
	/// </summary>
	public virtual Sequence RenderSpin (JsonData spinData) {
		SetSpinData (spinData);
		var actions = RenderResult ();
		for (var i = 0; i < n_of_rounds; i++) {
			// C# for-loop variables are shared by every lambda, so without this copy each callback
			// would see the final value of i.
			var ii = i;
			AppendRenderIfCollect (actions, spinData["rounds"][ii]);
			actions.Append(RenderRoundWin (ii));
			actions.Append(RenderRespin (ii));
			actions.AppendInterval (0.1f);
			// The sequence itself is passed in so an override of RenderRespinResult can continue
			// it once its respin work is done.
			actions.AppendCallbackAndPause (() => {
				RenderRespinResult (ii, actions);
			});
		}
		if(Debug.isDebugBuild) {
			actions.AppendCallback (() => Debug.Log("=1="+Time.time));
		}
		AppendRenderIfReplace (actions, spinData);
		if(Debug.isDebugBuild) {
			actions.AppendCallback (() => Debug.Log("=2="+Time.time));
		}
		AppendRenderIfCollect (actions, spinData);
		if(Debug.isDebugBuild) {
			actions.AppendCallback (() => Debug.Log("=3="+Time.time));
		}
		AppendRenderIfWin (actions);
		if(Debug.isDebugBuild) {
			actions.AppendCallback (() => Debug.Log("=4="+Time.time));
		}
		actions.Append (RenderSpinFinish ());
		if(Debug.isDebugBuild) {
			actions.AppendCallback (() => Debug.Log("=5="+Time.time));
		}
		return actions;
	}

	/// <summary>
	/// Follows RenderSpin but puts the caller's steps after the rounds, leaves out the wild
	/// replacement and the timing logs, and logs the spin data first.
	/// </summary>
	public virtual Sequence RenderSpinWithInsersion (JsonData spinData, Sequence InsertSteps) {
		
		AppLog.Info("spinData ->" + spinData.ToJson());
		SetSpinData (spinData);
		Sequence actions = RenderResult ();
		for (int i = 0; i < n_of_rounds; i++) {
			int ii = i;
			AppendRenderIfCollect (actions, spinData ["rounds"] [ii]);
			actions.Append (RenderRoundWin (ii));
			actions.Append (RenderRespin (ii));
			actions.AppendInterval (0.1f);
			actions.AppendCallbackAndPause (() => {
				RenderRespinResult (ii, actions);
			});
		}
		actions.Append (InsertSteps);
		AppendRenderIfCollect (actions, spinData);
		AppendRenderIfWin (actions);
		actions.Append (RenderSpinFinish ());
		return actions;
	}

	/// <summary>
	/// Round data is read while the sequence is being built, but lastWin and the indicator change
	/// only when playback reaches these callbacks.
	/// </summary>
	protected virtual Sequence RenderRoundWin (int round) {

		var roundData = spinData["rounds"][round];
		Sequence actions = DOTween.Sequence();
		if (roundData.ContainsKey ("last_win")) {
			long winAmount = roundData ["last_win"].ToLong ();
			actions.AppendCallback (() => {
				LocalData.lastWin = winAmount;
			});
		}
		if (roundIndicator != null) {
			actions.AppendCallback (() => {
				// The indicator shows a running count; with lastRounds 3, round 0 is shown as 3.
				roundIndicator.Render (round + lastRounds);
			});
		}
		RenderRoundWinSymbols (actions, round);
		return actions;
	}

	protected void SetSpinData (JsonData spinData) {
		this.spinData = spinData;
		if(spinData.ContainsKey("rounds")) {
			// When there is no "rounds" key, the count is 0 and the round loops in RenderSpin do
			// nothing.
			n_of_rounds = spinData ["rounds"].Count;
		} else {
			n_of_rounds = 0;
		}
	}

	protected void AppendRenderIfCollect (Sequence actions, JsonData data) {
		if (data.ContainsKey ("collect")) {
			actions.Append (RenderCollect (data ["collect"]));
		}
	}

	protected void AppendRenderIfReplace (Sequence actions, JsonData data) {
		if (data.ContainsKey("replace_with_wild")) {
			actions.Append (RenderReplace (data ["replace_with_wild"]));
		}
	}

	/// <summary>
	/// Both values are read when the sequence is built, so the session's last_win must be current
	/// before RenderSpin is called.
	/// </summary>
	private void AppendRenderIfWin(Sequence actions) {
		if (spinData.ContainsKey ("lines") && spinData ["lines"].Count > 0) {
			actions.AppendCallback (() => {
				MasterAudio.FireCustomEvent ("coin_increase");
			});
			actions.AppendCallback (() => {
				RenderWinning (spinData ["lines"]);
			});
			actions.AppendInterval (1f);
		}

		long wholeWin = SingletonRecordData<GameSessionRecord>.GetLong ("last_win");
		if (wholeWin > 0) {
			actions.AppendCallback (() => {
				LocalData.lastWin = wholeWin;
			});
			actions.AppendInterval (0.1f);
		}
	}

	protected virtual void RenderRespinResult (int round, Sequence actions) {
	}

	protected virtual Sequence RenderSpinFinish () {
		return null;
	}

	/// <summary>
	/// Highlights every distinct winning cell of the round for one second, then forces the
	/// highlight tweens to finish.
	/// </summary>
	protected virtual void RenderRoundWinSymbols (Sequence actions, int round) {
		var roundData = spinData["rounds"][round];
		var lines = roundData["lines"];
		List<string> positions = lines.GetUniqePositions();
		actions.AppendCallback (() => {
			RenderWinningPositions (positions);
		});
		actions.AppendInterval (1f);
		actions.AppendCallback (() => {
			StopWinRendering ();
		});
	}

	protected virtual Sequence RenderRespin (int round) {
		return null;
	}

	/// <summary>
	/// Each [row, col] cell gets a floating copy of its current symbol, and its "row_col" key is
	/// added to allWinningPositions so later full-win renders include it. Cells with no symbol are
	/// skipped.
	/// </summary>
	protected Sequence RenderSticky (JsonData positionsData) {
		Sequence actions = DOTween.Sequence ();
		actions.AppendCallback (() => {
			MasterAudio.FireCustomEvent ("sticky");
			List<string> positions = new List<string>();
			for(var i = 0; i < positionsData.Count; i++) {
				var d = positionsData[i];
				var row = int.Parse(d[0].ToString());
				var col = int.Parse(d[1].ToString());

				var symbol = reels[row].GetSymbol(col);
				if(symbol == null) {
					Debug.Log("---");
					continue;
				}
				var symbolName = symbol.name;
				reels[row].PlaceFloatingSymbol(col, symbolName);
				var position = d[0].ToString() + "_" + d[1].ToString();
				allWinningPositions.Add(position);
				positions.Add(position);
			}
			RenderWinningPositions(positions);
		});
		actions.AppendInterval(1f);
		actions.AppendCallback (() => {
			StopWinRendering ();
		});
		return actions;
	}

	/// <summary>
	/// On playback the callback sets offsets and the result, which stops the reels. The rest of the
	/// sequence continues only through actions.Play, which runs 0.1 s after the reels report
	/// finished.
	/// </summary>
	protected Sequence RenderResult () {
		Sequence actions = DOTween.Sequence ();

		actions.Append (RenderBeforeResult ());
		actions.AppendCallbackAndPause (() => {
			if (spinData.ContainsKey ("offset")) {
				SetOffset (spinData ["offset"]);
			}
			SetResult (spinData ["result"]);
			OnceSpinFinished (() => {
				if(UnityEngine.Debug.isDebugBuild) {
					UnityEngine.Debug.Log("== slots finish spin =="+"|"+Time.time);
				}
				actions.Play();
			});
		});
		return actions;
	}

	protected virtual Sequence RenderBeforeResult () {
		return null;
	}

	/// <summary>
	/// Returns null for an empty list. The symbols are looked up at playback time in both reels and
	/// extraReels, so they reflect the grid after the reels stop.
	/// </summary>
	public Sequence RenderCollect(JsonData symbolsData) {
		List<Symbol> symbols;
		if(symbolsData.Count == 0) {
			return null;
		}
		Sequence actions = DOTween.Sequence ();
		actions.AppendCallback (() => {
			MasterAudio.FireCustomEvent ("collect");
		});
		actions.AppendCallback (() => {
			symbols = SlotsHelper.GetSymbols (symbolsData, reels, extraReels);
			foreach (Symbol s in symbols) {
				s.RenderCollect ();
			}
		});
		actions.AppendInterval (2f);

		if(collectionIndicator != null) {
			actions.AppendCallback (() => {
				collectionIndicator.Render(symbolsData.Count);
			});
		}
		return actions;
	}

	/// <summary>
	/// Returns null for an empty list; otherwise it plays the "replace" effect on each listed
	/// symbol and waits 2 seconds.
	/// </summary>
	public Sequence RenderReplace (JsonData symbolsData) {
		List<Symbol> symbols;
		if(symbolsData.Count == 0) {
			return null;
		}
		Sequence actions = DOTween.Sequence ();
		actions.AppendCallback (() => {
			MasterAudio.FireCustomEvent ("replace_wild");
			symbols = SlotsHelper.GetSymbols (symbolsData, reels, extraReels);
			for(var i = 0; i < symbols.Count; i++) {
				var s = symbols[i];
				s.RenderEffect ("replace");
			}
		});
		actions.AppendInterval (2f);
		return actions;
	}

	public virtual void DebugMove () {
		foreach (Reel r in reels) {
			r.Move ();
		}
	}

	public virtual void DebugMap () {
		foreach (Reel r in reels) {
			r.DebugMap ();
		}
	}

	public virtual void SetDebugActive (bool active) {
		foreach (Reel r in reels) {
			r.debugging = active;
		}
	}

	/// <summary>
	/// POPPING animates each distinct winning symbol, SHINNING draws frames on their cells, and any
	/// other type draws nothing.
	/// </summary>
	protected virtual void RenderWinning (JsonData linesData) {
		if (winningRenderType == WinningRenderType.POPPING) {
				List<Symbol> symbols = GetUniqeSymbols (linesData);
			foreach (Symbol s in symbols) {
				s.RenderWinning (999);
			}
		} else if (winningRenderType == WinningRenderType.SHINNING) {
			List<string> positions = linesData.GetUniqePositions ();
			RenderWinningPositions (positions);
		}
	}

	/// <summary>
	/// Both sets collect wins across the rounds of one spin and are emptied by BeforeSpin.
	/// </summary>
	protected HashSet<Symbol> allWinningSymbols = new HashSet<Symbol> ();
	protected HashSet<string> allWinningPositions = new HashSet<string> ();

	protected void RenderAllWinningSymbols () {
		StopWinRendering();
		MasterAudio.FireCustomEvent ("coin_increase");
		foreach (Symbol s in allWinningSymbols) {
			s.RenderWinning (999);
		}
	}

	protected virtual void RenderAllWinningPositions () {
		RenderWinningPositions (allWinningPositions.ToList ());
	}

	/// <summary>
	/// Position keys look like "2_3", which splits into reel 2 and cell 3.
	/// </summary>
	static readonly string[] Separator = new string[] {"_"};
	protected virtual void RenderWinningPositions (List<string> winningPositions) {
		MasterAudio.FireCustomEvent ("coin_increase");
		foreach (string p in winningPositions) {
			var strData = p.Split(Separator, StringSplitOptions.RemoveEmptyEntries);
			var row = int.Parse(strData[0]);
			var col = int.Parse(strData[1]);
			reels[row].RenderWinningFrame (col);
		}
	}

	/// <summary>
	/// The listener clears every listener on onceSpinFinished, including itself, so each callback
	/// runs at most once. The call is delayed by 0.1 s.
	/// </summary>
	public void OnceSpinFinished (System.Action callback) {
		onceSpinFinished.AddListener (delegate {
			onceSpinFinished.RemoveAllListeners ();
			Helper.Delay(0.1f, () => {
				callback ();
			});
		});
	}

	public virtual void Show (float time = 2) {
		content.DOLocalMoveY (showY, time);
	}

	public virtual void Hide (float time = 2) {
		if(content == null) {
			return;
		}
		// A zero time places the content at once instead of starting a 0-second tween.
		if(time == 0) {
			content.localPosition = new Vector3(content.localPosition.x, hideY, content.localPosition.z);
		} else {
			content.DOLocalMoveY (hideY, time);
		}
	}

	protected virtual void SetupPosition () {

	}

	/// <summary>
	/// Indicators found in the scene by these exact object names replace any values set in the
	/// inspector; if no object is found, the existing value is kept.
	/// </summary>
	void Awake () {
		SetupEvents ();
		SetupPosition ();
		RemoveDesignSample ();

		var roundIndicatorObj = GameObject.Find ("RoundIndicator");
		if (roundIndicatorObj != null) {
			roundIndicator = roundIndicatorObj.GetComponent<RoundIndicator> ();
		}

		var collectionIndicatorObj = GameObject.Find ("CollectionIndicator");
		if (collectionIndicatorObj != null) {
			collectionIndicator = collectionIndicatorObj.GetComponent<CollectionIndicator> ();
		}
	}

	/// <summary>
	/// When a spin starts five reels, the finish events fire on the fifth stop; after a respin of
	/// two reels they fire on the second.
	/// </summary>
	public virtual void SetupEvents () {
		foreach (Reel r in reels) {
			r.onSpinFinished.AddListener(delegate {
				onReelStopped.Invoke();
				this.stoppedReels ++;
				if(stoppedReels == reelsToStop) {
					RecordSpinReeling();
					onSpinFinished.Invoke();
					onRespinFinished.Invoke();
					onceSpinFinished.Invoke();
					MasterAudio.FireCustomEvent ("spin_finished");
				}
			});
		}
	}

	public void RecordInitial () {
		_initialReocrd.Clear ();
		for (var i = 0; i < reels.Length; i++) {
			_initialReocrd.Add (reels [i].GetInitialData ());
		}
	}

	/// <summary>
	/// Only a fresh spin (lastRounds 0) overwrites the record, so a replay shows the first spin and
	/// not a later round's.
	/// </summary>
	private void RecordSpinReeling () {
		if(lastRounds == 0) {
			_spinRecord.Clear();
			for (var i = 0; i < reels.Length; i++) {
				_spinRecord.Add(reels[i].recordToSave);
			}
		}
	}

	/// <summary>
	/// Hides every object tagged "Sample" when the scene starts.
	/// </summary>
	private void RemoveDesignSample () {
		var objs = GameObject.FindGameObjectsWithTag("Sample");
		foreach(GameObject obj in objs) {
			obj.SetActive(false);
		}
	}

	protected void SetDimmersActive (bool active) {
		if(dimmers == null) {
			return;
		}
		foreach(GameObject d in dimmers) {
			d.SetActive(active);
		}
	}

	/// <summary>
	/// Adds to the accumulated set rather than replacing it, so symbols from earlier calls in the
	/// same spin animate again.
	/// </summary>
	protected void RenderWinningSymbols (JsonData symbolsData) {
		List<Symbol> symbols = SlotsHelper.GetSymbols (symbolsData, reels, extraReels);
		foreach(Symbol s in symbols) {
			allWinningSymbols.Add(s);
		}
		RenderAllWinningSymbols ();
	}

	/// <summary>
	/// Expects all reels to stop. The round indicator is reset only on a fresh spin, so counting
	/// continues across rounds.
	/// </summary>
	protected virtual void BeforeSpin () {
		MasterAudio.FireCustomEvent ("spin_started"); 
		allWinningSymbols.Clear ();
		allWinningPositions.Clear ();
		SetDimmersActive (false);
		reelsToStop = reels.Length;
		this.stoppedReels = 0;
		if(roundIndicator != null && lastRounds == 0) {
			roundIndicator.Reset ();
		}
		if(collectionIndicator != null) {
			collectionIndicator.Reset ();
		}
		foreach (Reel r in reels) {
			r.ClearFloating ();
		}
		canSkipLineRendering = false;

		canSnap = false;
	}

	/// <summary>
	/// Gives one flag per reel starting at reel 0; more entries than reels would index past the
	/// array.
	/// </summary>
	private void SetOffset(JsonData offsetData) {
		for (var i = 0; i < offsetData.Count; i++) {
			reels [i].halfGridMore = offsetData [i].ToBool();
		}
	}

	/// <summary>
	/// Each row goes to the reel with the same index, so there must be at least one row per reel.
	/// Snapping is allowed as soon as the stop is scheduled.
	/// </summary>
	public void SetResult (List<List<string>> result) {
		for (var i = 0; i < reels.Length; i++) {
			reels[i].SetResult(result[i]);
		}
		Stop ();
		canSnap = true;
	}

	/// <summary>
	/// A non-zero lastRounds marks a later round, so the initial grid is not recorded again.
	/// </summary>
	public virtual void Spin (int lastRounds = 0) {
		if(lastRounds == 0) {
			RecordInitial();
		}
		this.lastRounds = lastRounds;
		BeforeSpin ();
		foreach (Reel r in reels) {
			r.Spin ();
		}
	}

	/// <summary>
	/// Stops are staggered by stoppingInterval unless a reel shares a non-null locker with the one
	/// before. With 0.5 and 0.25 and five reels, the stops fall at 0.5, 0.75, 1.0, 1.25 and 1.5 s;
	/// if reels 1 and 2 share a locker, at 0.5, 0.75, 0.75, 1.0 and 1.25 s.
	/// </summary>
	public virtual void Stop () {
		float delay = stoppingDelay;
		for (var i = 0; i < reels.Length; i++) {
			if(i >= 1) {
				if(reels[i].locker == null || reels[i].locker != reels[i-1].locker) {
					delay += stoppingInterval;
				}
			}
			var ii = i;
			Helper.Delay(delay, () => {
				// A reel with no result is skipped and never reports a stop, so the finish count
				// for that spin can fall short.
				if(reels[ii].result == null) {
					Debug.LogWarning("reel result null");
					return;
				}
				reels[ii].Stop();
				if(ii == reels.Length -1) {
					canSnap = true;
				}
			});
		}
	}

	/// <summary>
	/// Does nothing until a result has been set, so a snap cannot cut a spin short before the reels
	/// know where to land.
	/// </summary>
	public virtual void Snap () {
		if(canSnap) {
			foreach (Reel r in reels) {
				r.Snap ();
			}
		}
	}

	/// <summary>
	/// Completing tweens by these ids jumps any running highlight animations to their end.
	/// </summary>
	public virtual void StopWinRendering () {
		DOTween.Complete ("spin_rendering");
		DOTween.Complete ("symbol_rendering");
	}

	public JsonData InitialData {get;set;}

	/// <summary>
	/// Ends a spin by landing the reels on InitialData.
	/// </summary>
	public void AbortSpin () {
		UnityEngine.Debug.LogWarning("--AbortSpin--");
		Debug.Log("InitialData: " + this.InitialData);
		SetResult(this.InitialData);
	}

	/// <summary>
	/// Extra reels take the leading rows of the same result, so the result needs at least as many
	/// rows as the larger of the two reel counts.
	/// </summary>
	public virtual void RenderInitial (List<List<string>> result) {
		SetDimmersActive (false);
		for (var i = 0; i < reels.Length; i++) {
			reels[i].RenderInitial(result[i]);
		}
		for (var i = 0; i < extraReels.Length; i++) {
			extraReels[i].RenderInitial(result[i]);
		}
	}

	/// <summary>
	/// A null argument falls back to InitialData.
	/// </summary>
	public virtual void RenderInitial (JsonData resultData = null) {
		Debug.Log("InitialData: " + this.InitialData);
		if(resultData == null) {
			resultData = InitialData;
		}
		RenderInitial(JsonData2ListOfString(resultData));
	}

	/// <summary>
	/// Lines play one after another, each for 3 seconds, so n lines take 3n seconds.
	/// </summary>
	protected Sequence RenderRegularWin (JsonData linesData) {
		Sequence seq = DOTween.Sequence();
		for (var i = 0; i < linesData.Count; i++) {
			seq.Append(RenderLineWin (linesData[i]));
		}
		return seq;
	}

	public virtual void SetResult (JsonData result) {
		SetResult(JsonData2ListOfString(result));
	}

	/// <summary>
	/// Converts nested JSON arrays into string lists; [["A","B"],["C"]] becomes two lists of two
	/// and one items.
	/// </summary>
	protected List<List<string>> JsonData2ListOfString (JsonData data) {
		List<List<string>> res = new List<List<string>>();
		for (var i = 0; i < data.Count; i++) {
			List<string> row = new List<string>();
			for(var j = 0; j < data[i].Count; j++) {
				row.Add(data[i][j].ToString());
			}
			res.Add(row);
		}
		return res;
	}

	/// <summary>
	/// Only reels with a non-empty result row spin again, and reelsToStop is set to that count.
	/// With rows [], ["X"], [] one reel spins and its stop completes the respin.
	/// </summary>
	protected void Respin (JsonData result) {
		MasterAudio.FireCustomEvent ("respin_started"); 
		SetDimmersActive (true);
		canSnap = false;
		var count = 0;
		for (var i = 0; i < reels.Length; i ++) {
			if(result[i].Count == 0) {
				continue;
			}
			count ++;
			reels[i].Spin ();
		}
		reelsToStop = count;
		stoppedReels = 0;
		Debug.Log ("===Respin Started===");
		onRespinStarted.Invoke ();
	}

	public virtual Sequence RenderLineWin (JsonData lineData) {
		Sequence seq = DOTween.Sequence ();
		seq.AppendCallback(() => {
			List<Symbol> symbols = GetSymbols (lineData);
			foreach (Symbol s in symbols) {
				s.RenderWinning (999);
			}
		});
		seq.AppendInterval (3f);
		return seq;
	}

	public virtual Sequence RenderScatter(JsonData lineData) {
		Sequence seq = DOTween.Sequence ();
		seq.AppendCallback(() => {
			List<Symbol> symbols = GetSymbols (lineData);
			foreach (Symbol s in symbols) {
				s.RenderScatter (999);
			}
		});
		seq.AppendInterval (3f);
		return seq;
	}

	/// <summary>
	/// No extra reels are passed, so wins are looked up only on the main reels.
	/// </summary>
	protected List<Symbol> GetUniqeSymbols (JsonData linesData) {
		return SlotsHelper.GetUniqeSymbols (linesData, reels, null);
	}

	protected List<Symbol> GetSymbols (JsonData symbolsData) {
		return SlotsHelper.GetSymbols (symbolsData, reels, null);
	}

	/// <summary>
	/// The first argument picks the reel and the second the cell; a reel index of 5 is read as 4.
	/// </summary>
	public Symbol GetSymbol (int col, int row) {
		if (col.Equals (5)) {
			col = 4;
		}
		return reels[col].GetSymbol (row);
	}
}
