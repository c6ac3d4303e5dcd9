/*
 * Runs one round on a ring of cells. Spin checks the bet and the coins, then starts an open-ended
 * waiting animation in which MoveOneStep and OnStepFinished re-arm each other while spinning is
 * true. It then sends the request through LocalAppleSlotsData.Spin, or with Localdebug replays the
 * events from the bundled JSON through a Workflow. Response events reach RenderSpin, RenderLuck
 * and RenderWin by the keys registered in SetupRendererMap, and each builds a tagged DOTween
 * Sequence. RenderSpin and RenderShot move LocalAppleSlotsData.CurrentPos while they build, so the
 * model position runs ahead of the screen, and the shared tween ids let the lobby button and
 * OnError stop a round midway.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DarkTonic.MasterAudio;
using MyExtension;

using DG.Tweening;

namespace FENTATRA.JALNERA.AppleSlotsMachine
{
	public class AppleSlots : MonoBehaviour
	{
		// enums
		enum Directions
		{
			CCW = 0,
			CW
		}

		// SerializeField variables
		[SerializeField] TextAsset dataFile;
		[SerializeField] Text txtSpin;
		[SerializeField] Text txtAutoSpin;
		[SerializeField] Text txtLastWin;

		[SerializeField] Button btnToSpin;
		[SerializeField] Button btnToStopAuto;
		[SerializeField] Button btnToLobby;

		[SerializeField] GameObject BetPanel;
		[SerializeField] GameObject BtnStart;

		/// <summary>
		/// These are sound thresholds in steps: the looping spinning sound starts only after
		/// StartStepCount steps, the spin-end cue fires EndStepCount steps before the last step,
		/// and the spinning sound repeats every SpinningIntervalCount steps.
		/// </summary>
		[SerializeField] int StartStepCount = 30;
		[SerializeField] int EndStepCount = 32;
		[SerializeField] int SpinningIntervalCount = 6;
		/// <summary>
		/// This is the minimum number of steps RenderSpin walks before it lands; RenderSpin rounds
		/// it up to whole laps and then offsets it to the target.
		/// </summary>
		[SerializeField] int RunSteps = 200;

		[SerializeField] bool Localdebug = false;

		private LitJson.JsonData data;
		List<GameObject> cells = new List<GameObject>();
		List<int> PayTable = new List<int>();

		private Cell testCell = null;
		private bool one_step_finished = false;

		/// <summary>
		/// The waiting phase in RenderStep and the final run in RenderSpin share this counter, so
		/// the spinning-sound cadence carries straight over; StartSpinning resets it.
		/// </summary>
		private int spinningCounter = 0;

		/// <summary>
		/// StartSpinning sets this, and it is cleared when the RenderSpin sequence starts or on
		/// error; OnStepFinished schedules another waiting step only while it is true.
		/// </summary>
		private bool spinning = false;

		void Awake()
		{
			// The JSON is parsed once; it supplies server_name here and the recorded events that
			// Spin replays in Localdebug mode.
			data = JsonMapper.ToObject (dataFile.text);

            if (!SingletonRecordData<AccountRecord>.Ready)
            {
                DevLoader.Load("game", data["server_name"].ToString());
            }
        }

		protected virtual void SetupRendererMap ()
		{
			// Each key is the path of an event under the spin_ok response; the local handlers each
			// return a Sequence built from that event's data.
			GameSessionData.rendererMap ["spin_ok/spin"] = this.RenderSpin;
			GameSessionData.rendererMap ["spin_ok/luck"] = this.RenderLuck;
			GameSessionData.rendererMap ["spin_ok/win"] = this.RenderWin;
			GameSessionData.rendererMap ["spin_ok/level_up"] = LevelUp.RenderEvent;
			GameSessionData.rendererMap ["spin_ok/ad"] = CommonView.RenderAd;
		}

		// Use this for initialization
		void Start ()
		{
			// Initialize must fill cells before any handler can call Spin, and the renderer map
			// must be in place before a spin response arrives.
			Initialize ();
			SetupUIHandlers ();
			SetupRendererMap ();
		}

		void Initialize ()
		{
			MasterAudio.FireCustomEvent ("appslots_entrance", Vector3.zero);

			LocalAppleSlotsData.Init ();
			LocalData.isAutoSpin = false;
			btnToLobby.interactable = true;

			//get cells
			cells.Clear ();
			for (int i = 0; i < LocalAppleSlotsData.CELL_COUNT; i++) {
				// Cells are found by scene name, so the scene needs objects named Cell (0) to Cell
				// (CELL_COUNT-1); the list index equals the ring position.
				cells.Add (GameObject.Find (string.Format ("Cell ({0})", i)));
			}
			testCell = cells [0].GetComponent<Cell> ();

			InitLayout();
		}

		void SetupUIHandlers ()
		{
			//Button event add listener for toLobby button.
			btnToLobby.onClick.AddListener(delegate {
				//Kill all tweenes before leave
				DOTween.Kill ("appleslots_render_win", false);
				DOTween.Kill ("appleslots_render_luck", false);
				DOTween.Kill ("appleslots_render_spin", false);
				DOTween.Kill ("appleslots_render_step", false);
				DOTween.Kill ("appleslots_auto_spin", false);
				// After the tagged tweens are killed without completion, every other running tween
				// is forced to its end without callbacks, so nothing scheduled here fires after
				// the Lobby load.
				DOTween.CompleteAll (false);
				MasterAudio.FireCustomEvent ("appslots_stop_play");
				SceneManager.LoadScene("Lobby");
			});

			gameObject.SetButton("BetPanel/Spin/BtnSpin",Spin);
			gameObject.SetButton("TestButton",TestButtonClick);

			//Button event add listener for toStopAuto button.
			btnToStopAuto.onClick.AddListener(delegate {
				LocalData.isAutoSpin = false;
			});

			//Set long tap handler for BtnStart object
			TapAndHoldDetector tapDetector = BtnStart.GetComponent<TapAndHoldDetector>();
			// The long-press hook is optional: without a TapAndHoldDetector on BtnStart, holding
			// cannot start auto spin.
			if (tapDetector != null) {
				tapDetector.OnLongHold.AddListener(ChangeToAutoSpin);
			}

		}

		void OnEnable()
		{
			// These listeners are added in OnEnable and removed in OnDisable, so a disabled
			// machine stops reacting to shared data changes.
			LocalAppleSlotsData.onSet ("sys_status").AddListener (RenderChange);
			LocalData.onSet("is_auto_spin").AddListener(RenderSpinButton);
		}

		void OnDisable()
		{
			LocalAppleSlotsData.onSet ("sys_status").RemoveListener (RenderChange);
			LocalData.onSet("is_auto_spin").RemoveListener(RenderSpinButton);
		}

		void RenderChange()
		{

		}

		void InitLayout()
		{
			if (LocalAppleSlotsData.cellConfigData == null) {
				LocalAppleSlotsData.LoadConfig ();
			}

			for (int i = 0; i < cells.Count; i++) {
				// cellConfigData must hold at least as many entries as there are cells, indexed by
				// ring position.
				cells [i].GetComponent<Cell> ().InitCell (LocalAppleSlotsData.cellConfigData [i]);
			}

		}

		void TryAutoSpin()
		{
			// This is the success callback of LocalAppleSlotsData.Spin; with auto spin on, the
			// next Spin is scheduled 2 s later under an id that the lobby and test buttons kill.
			if (LocalData.isAutoSpin) {
				var seq = DOTween.Sequence();
				seq.AppendInterval(2f);
				seq.OnComplete(Spin);
				seq.SetId("appleslots_auto_spin");
				if (Debug.isDebugBuild) {
					Debug.Log("Try auto spin");
				}
			}
		}

		void ChangeToAutoSpin()
		{
			if (Debug.isDebugBuild) {
				Debug.Log("long tap detected");
			}
			LocalData.isAutoSpin = true;
			Spin ();
		}

		/// <summary>
		/// Returns a step duration in seconds that speeds up, holds, then slows down. Steps 0 to 15
		/// take 0.3/(step+1), so 0.3 at step 0 and about 0.019 at step 15. Middle steps take 0.02.
		/// The last 15 take 0.3/(TotalSteps-step), so with TotalSteps 218, step 210 takes 0.3/8 =
		/// 0.0375 and the final step takes 0.3.
		/// </summary>
		float CaculateStepTime(int TotalSteps, int CurrentStep)
		{
			if (CurrentStep <= 15) {
				return (0.3f / (CurrentStep+1));
			}
			if (CurrentStep > 15 && CurrentStep < (TotalSteps-15)) {
				return (0.02f);
			}
			return (0.3f / (TotalSteps-CurrentStep));
		}

		/// <summary>
		/// Walks CurrentPos one cell at a time toward TargetPos in the given direction, wrapping at
		/// both ends. Each passed cell gets a 0.03 s shine and every other one a shot sound; the
		/// target gets a lasting shine and the end sound. CurrentPos changes at build time, so the
		/// next call starts from this target, and the method returns null when already on it.
		/// </summary>
		Sequence RenderShot(int TargetPos, Directions Dir)
		{
			int i = 0;
			Sequence seq = DOTween.Sequence();

			if (TargetPos == LocalAppleSlotsData.CurrentPos) {
				return null;
			}
			while (LocalAppleSlotsData.CurrentPos != TargetPos) {

				if (Dir == Directions.CW) {
					LocalAppleSlotsData.CurrentPos ++;
					if (LocalAppleSlotsData.CurrentPos > cells.Count-1) {
						LocalAppleSlotsData.CurrentPos = 0;
					}
				} else {
					LocalAppleSlotsData.CurrentPos --;
					if (LocalAppleSlotsData.CurrentPos < 0) {
						LocalAppleSlotsData.CurrentPos = cells.Count-1;
					}
				}

				Cell cell = cells [LocalAppleSlotsData.CurrentPos].GetComponent<Cell> ();

				if (LocalAppleSlotsData.CurrentPos == TargetPos) {
					seq.AppendCallback (() => {
						cell.IsShinning = true;
					});

					seq.Append(cell.Shine (0.03f, true));
					seq.AppendCallback(()=>{MasterAudio.FireCustomEvent ("appslots_shot_end");});
				} else {
					seq.Append(cell.Shine (0.03f, false));
					if (i % 2 == 0){
						seq.AppendCallback (() => {MasterAudio.FireCustomEvent ("appslots_shot");});
					}
				}

				i++;
			}

			return seq;
		}

		public Sequence RenderLuck(JsonData data)
		{
			if (Debug.isDebugBuild) {
				Debug.Log("Render Luck");
			}

			Sequence seq = DOTween.Sequence();
			seq.AppendCallback(()=>{MasterAudio.FireCustomEvent ("appslots_lucky1");});
			seq.AppendInterval (0.5f);
			seq.AppendCallback(()=>{MasterAudio.FireCustomEvent ("appslots_lucky2");});
			seq.AppendInterval (1);
			if (data ["result"] != null && data["result"].Count > 0) {
				for (int i = 0; i < data["result"].Count; i++) {
					// Each result entry is a cell position parsed from its string form; even
					// indices shoot clockwise and odd ones counter-clockwise.
					seq.Append (RenderShot (int.Parse (data ["result"] [i].ToString ()), (i % 2 == 0) ? Directions.CW : Directions.CCW));
					seq.AppendInterval (1.0f);
				}
			} else {
				seq.AppendCallback(()=>{MasterAudio.FireCustomEvent ("appslots_unlucky");});
			}

			seq.SetId("appleslots_render_luck");

			return seq;
		}

		void PlayStartSound()
		{
			// Random.Range with ints excludes the upper bound, so this picks appslots_start_1 to
			// appslots_start_8.
			int i = Random.Range (1, 9);
			string SoundName = string.Format ("appslots_start_{0}", i);
			MasterAudio.FireCustomEvent (SoundName);
		}

		void PlayWinSound()
		{
			// The upper bound is excluded, so this picks appslots_win_1 to appslots_win_11.
			int i = Random.Range (1, 12);
			string SoundName = string.Format ("appslots_win_{0}", i);
			MasterAudio.FireCustomEvent (SoundName);
		}

		public Sequence RenderWin (JsonData data)
		{
			if (Debug.isDebugBuild) {
				Debug.Log("Render Score");
			}

			Sequence seq = DOTween.Sequence ();
			JsonData symbols = data ["symbols"];

			if (Debug.isDebugBuild) {
				Debug.Log("Play Win");
			}
			// The win sound plays only for a nonzero payout; the symbol shines and the status
			// reset below run either way.
			if (data ["last_win"].ToLong () != 0) {
				seq.AppendCallback (() => {PlayWinSound();});
			}

			for (int i=0; i < symbols.Count; i++) {
				// Symbol shines are appended in order, so they play one after another before the
				// payout is recorded.
				seq.Append (BetPanel.GetComponent<BetPanel>().Shine (int.Parse (symbols [i].ToString ()), 1.2f));
			}

			seq.AppendCallback (() => {
				LocalData.lastWin = data["last_win"].ToLong();
			});
			if (Debug.isDebugBuild) {
				Debug.Log("Win");
			}
			// The status change and the account reload are appended after every shine, so they
			// happen only once the whole win animation has played.
			seq.AppendCallback (() => {LocalAppleSlotsData.SysStatus = GameStatus.WaitForCoin;});
			seq.AppendCallback (LocalData.LoadAccount);

			seq.SetId("appleslots_render_win");

			return seq;
		}

		public Sequence RenderSpin (JsonData data)
		{
			btnToLobby.interactable = true;
			// This stops the waiting loop: killing without completion skips OnStepFinished, so
			// MoveOneStep is not scheduled again.
			DOTween.Kill ("move_one_step", false);
			Sequence seq = DOTween.Sequence ();

			seq.AppendCallback (() => {spinning = false;});
			seq.AppendInterval (0.2f);

			int target = int.Parse (data ["position"].ToString ());
			int RunStep = RunSteps;
			// RunSteps is rounded up so that RunStep + CurrentPos is a whole number of laps, then
			// target is added, so the walk ends exactly on target. With 24 cells, RunSteps 200,
			// CurrentPos 5 and target 7: (200+5)%24 = 13, so RunStep becomes 211 and then 218, and
			// 5+218 = 223 is 7 mod 24. A sum that is already a whole lap gets a full extra lap.
			RunStep += LocalAppleSlotsData.CELL_COUNT-((RunStep + LocalAppleSlotsData.CurrentPos) % LocalAppleSlotsData.CELL_COUNT);
			RunStep += target;

			for (int i = 0; i < RunStep; i++) {
				// The lit trail grows by one cell per step, up to 5, during the first 6 steps.
				// From step RunStep-14 it shrinks by one per step, down to 1.
				if (LocalAppleSlotsData.LightCount < 5 && i < 6) {
					LocalAppleSlotsData.LightCount ++;
				}
				if (i > RunStep-15 && LocalAppleSlotsData.LightCount > 1) {
					LocalAppleSlotsData.LightCount --;
				}
				LocalAppleSlotsData.CurrentPos ++;
				if (LocalAppleSlotsData.CurrentPos > cells.Count - 1) {
					LocalAppleSlotsData.CurrentPos = 0;
				}
				//step in
				// The tail is LightCount cells behind the head, wrapped onto the 24-cell ring.
				// Adding 24 first keeps the value from going negative.
				int tailPos = LocalAppleSlotsData.CurrentPos + LocalAppleSlotsData.CELL_COUNT - LocalAppleSlotsData.LightCount;
				tailPos = tailPos % LocalAppleSlotsData.CELL_COUNT;

				int headPos = LocalAppleSlotsData.CurrentPos;
				// Adding WaitingSteps continues the speed curve from where the waiting animation
				// stopped, so the run does not restart at the slow 0.3 s opening step.
				float steptime = CaculateStepTime (RunStep+LocalAppleSlotsData.WaitingSteps, i+LocalAppleSlotsData.WaitingSteps);
				seq.Append (RenderStep (headPos, tailPos, steptime, false));

				// The start sound plays here only if no waiting step ran. Middle steps get a
				// spinning sound every SpinningIntervalCount steps, then the spin-end cue plays
				// EndStepCount steps before the end and a ding on the last step.
				if (i + LocalAppleSlotsData.WaitingSteps == 0) {
					seq.AppendCallback (() => {PlayStartSound();});
				} else if (i + LocalAppleSlotsData.WaitingSteps > StartStepCount && i < RunStep-EndStepCount) {
					if (spinningCounter == 0){
						seq.AppendCallback (() => {MasterAudio.FireCustomEvent ("appslots_spinning");});
					}
					spinningCounter ++;
					if (spinningCounter >= SpinningIntervalCount){
						spinningCounter = 0;
					}
				} else if (i == RunStep-EndStepCount) {
					seq.AppendCallback (()=>{MasterAudio.FireCustomEvent ("appslots_spinend");});
				} else if (i == RunStep-1) {
					seq.AppendCallback (()=>{MasterAudio.FireCustomEvent ("appslots_ding");});
				}
			}
			seq.AppendCallback (() => {
				// The landing cell stays lit as the round's result.
				cells [LocalAppleSlotsData.CurrentPos].GetComponent<Cell> ().IsShinning = true;
			});
			seq.AppendCallback (() => {
				LocalAppleSlotsData.CurrentPos = target;
			});

			seq.SetId("appleslots_render_spin");

			return seq;
		}

		void StartSpinning ()
		{
			if (Debug.isDebugBuild) {
				Debug.Log("--StartSpinning: --"+spinning);
			}
			btnToLobby.interactable = false;
			one_step_finished = false;
			spinning = true;
			// WaitingSteps counts the steps before the response; resetting it restarts the speed
			// curve and the start sound for this round.
			LocalAppleSlotsData.WaitingSteps = 0;
			spinningCounter = 0;
			MoveOneStep ();
		}

		void MoveOneStep ()
		{
			if (Debug.isDebugBuild) {
				Debug.Log("--MoveOneStep: --"+spinning);
			}
			float animationTime;

			one_step_finished = false;
			LocalAppleSlotsData.MoveOneStep ();
			// The huge total keeps waiting steps out of the slow-down branch, so they speed up and
			// then hold at 0.02 s until RenderSpin takes over.
			animationTime = CaculateStepTime (100000000, LocalAppleSlotsData.WaitingSteps);

			// The tail is LightCount cells behind the head on the ring, using the same formula as
			// RenderSpin.
			int tailPos = (LocalAppleSlotsData.CurrentPos + LocalAppleSlotsData.CELL_COUNT - LocalAppleSlotsData.LightCount) % LocalAppleSlotsData.CELL_COUNT;
			RenderStep (LocalAppleSlotsData.CurrentPos, tailPos, animationTime, true)
				.OnComplete (OnStepFinished)
					.SetId("move_one_step");
		}

		/// <summary>
		/// Lights the head, darkens the tail and the cell just behind it, then waits stepTime. The
		/// second darkened cell covers steps where LightCount dropped by one, which moves the tail
		/// forward by two. In waiting mode it also picks the sound cue and counts the step in
		/// WaitingSteps, and the cells are captured when the step is built.
		/// </summary>
		Sequence RenderStep(int head, int tail, float stepTime, bool waiting)
		{
			Sequence seq = DOTween.Sequence ();

			Cell HeadCell = cells [head].GetComponent<Cell> ();
			Cell TailCell = cells [tail].GetComponent<Cell> ();
			Cell TailCell2 = cells [(tail+LocalAppleSlotsData.CELL_COUNT-1) % LocalAppleSlotsData.CELL_COUNT].GetComponent<Cell> ();
			if (waiting) {
				if (LocalAppleSlotsData.WaitingSteps == 0) {
					seq.AppendCallback (() => {PlayStartSound();});
				} else if (LocalAppleSlotsData.WaitingSteps > StartStepCount) {
					if (spinningCounter == 0){
						seq.AppendCallback (() => {MasterAudio.FireCustomEvent ("appslots_spinning");});
					}
					spinningCounter ++;
					if (spinningCounter >= SpinningIntervalCount){
						spinningCounter = 0;
					}
				}
				LocalAppleSlotsData.WaitingSteps ++;
			}

			seq.AppendCallback (() => {
				HeadCell.Show (true);
				TailCell.Show (false);
				TailCell2.Show (false);
			});
			seq.AppendInterval (stepTime);
			seq.SetId("appleslots_render_step");

			return seq;
		}

		void OnStepFinished ()
		{
			if (Debug.isDebugBuild) {
				Debug.Log("--spinning: --"+spinning);
			}
			one_step_finished = true;
			// While spinning is true, each finished step immediately schedules the next, until
			// RenderSpin kills the loop or OnError clears the flag.
			if (spinning) {
				MoveOneStep ();
			}
		}

		void Spin ()
		{
			if (LocalAppleSlotsData.SysStatus == GameStatus.Running) {
				if (Debug.isDebugBuild) {
					Debug.Log("Already in spinning");
				}
				return;
			}
			if (Debug.isDebugBuild) {
				Debug.Log("controller.spin");
			}
			// Every cell's highlight from the previous round is cleared before the bet checks, so
			// even a refused spin resets the board.
			for (int i = 0; i < cells.Count; i++) {
				cells [i].GetComponent<Cell> ().IsShinning = false;
				cells [i].GetComponent<Cell> ().Show (false);
			}

			BetPanel.GetComponent<BetPanel> ().RestoreStatus();

			// A refused spin also turns auto spin off, which ends the auto-spin chain.
			if (LocalAppleSlotsData.Bet <= 0) {
				LocalData.isAutoSpin = false;
				MyMessageBox.Show(I2.Loc.ScriptLocalization.Get("bet_first"),I2.Loc.ScriptLocalization.Get("no_bet"));
				return;
			}

			if (LocalData.coin < (LocalAppleSlotsData.Bet)) {
				LocalData.isAutoSpin = false;
				MyMessageBox.Show(I2.Loc.ScriptLocalization.Get("out_of_coins_desc"),I2.Loc.ScriptLocalization.Get("out_of_coins"));
				return;
			}

			MasterAudio.FireCustomEvent ("appslots_stop_play");
			MasterAudio.FireCustomEvent ("spin_started");
			// The waiting animation starts before the request is sent, so the ring keeps moving
			// while the response is awaited.
			StartSpinning ();


			if (Localdebug) {
				var renderingData = data ["events"];
				var flow = Workflow.Create (renderingData, GameSessionData.rendererMap, "spin_ok", "main_screen");

				flow.Play (true);
			} else {
				// TryAutoSpin runs on success and chains the next round when auto spin is on;
				// OnError undoes the waiting state.
				LocalAppleSlotsData.Spin (TryAutoSpin, OnError);
			}
		}

		void OnError(string error, JsonData errorData)
		{
			// Clearing spinning ends the waiting loop, and the status and lobby button are
			// restored so the player can retry or leave.
			spinning = false;
			LocalAppleSlotsData.SysStatus = GameStatus.WaitForCoin;
			btnToLobby.interactable = true;
			//Kill all tweenes
			DOTween.Kill ("appleslots_render_win", false);
			DOTween.Kill ("appleslots_render_luck", false);
			DOTween.Kill ("appleslots_render_spin", false);
			DOTween.Kill ("appleslots_render_step", false);
			DOTween.CompleteAll (false);
			MasterAudio.FireCustomEvent ("appslots_stop_play");
			LocalData.Load ();
			for (int i = 0; i < cells.Count; i ++) {
				// Each cell restores its own display state.
				cells[i].GetComponent<Cell>().RestoreStatus();
			}
			ErrorHandler.Show (error, errorData);
		}

		public void TestButtonClick()
		{
			DOTween.Kill ("appleslots_auto_spin", false);
			DOTween.CompleteAll (false);
			MasterAudio.FireCustomEvent ("appslots_stop_play");
			SceneManager.LoadSceneAsync ("TestPad");
		}

		/// <summary>
		/// Runs whenever is_auto_spin changes: it re-applies the localized labels and shows exactly
		/// one of the spin and stop-auto buttons.
		/// </summary>
		void RenderSpinButton()
		{
			txtSpin.text = I2.Loc.ScriptLocalization.Get("spin");
			txtAutoSpin.text = I2.Loc.ScriptLocalization.Get("auto");
			var isAutoSpin = LocalData.isAutoSpin;
			if (Debug.isDebugBuild) {
				Debug.Log("LocalData.isAutoSpin: " + isAutoSpin);
			}
			btnToSpin.gameObject.SetActive(!isAutoSpin);
			btnToStopAuto.gameObject.SetActive(isAutoSpin);
		}
	}
}
