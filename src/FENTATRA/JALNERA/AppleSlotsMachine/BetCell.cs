/*
 * Controls one betting slot on the bet panel. It reads its index from its object name, shows the
 * multiplier of the symbol mapped to it, and turns clicks into LocalAppleSlotsData.AdjustBetConfig
 * calls. Through onSet listeners, bet_config refreshes the shown count, while new_bet sets the
 * button's interactability from the game status and switches the light off.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;

namespace FENTATRA.JALNERA.AppleSlotsMachine
{
	public class BetCell : MonoBehaviour
	{

		[SerializeField] GameObject betButton;
		[SerializeField] Text betCount;
		[SerializeField] Text payTable;
		[SerializeField] Image imgSymbol;
		[SerializeField] GameObject Light;

		int cellIndex;

		// Use this for initialization
		void Start ()
		{
			Initialize ();
			SetupUIHandlers ();
		}

		void Initialize ()
		{
			if (LocalAppleSlotsData.betConfigData == null) {
				LocalAppleSlotsData.LoadConfig ();
			}

			// Only the character at index 5 of the object name is read, so only indices 0 to 9
			// work; a '3' there gives cellIndex 3.
			cellIndex = int.Parse(name.Substring (5, 1));
			betCount.text = "00";
			// betConfigData maps this slot to a symbol key, and that symbol's pay value is shown
			// as a multiplier; a pay of 5 shows x5.
			payTable.text = string.Format ("x{0}", LocalAppleSlotsData.symbolConfigData[LocalAppleSlotsData.betConfigData[cellIndex].ToString()]["pay"].ToString());
			Light.SetActive (false);
		}

		void OnEnable ()
		{
			LocalAppleSlotsData.onSet ("bet_config").AddListener (RenderNumber);
			LocalAppleSlotsData.onSet ("new_bet").AddListener (ReRender);
            LocalAppleSlotsData.onSet("new_bet").AddListener (RestoreStatus);
		}

		void OnDisable ()
		{
			LocalAppleSlotsData.onSet ("bet_config").RemoveListener (RenderNumber);
			LocalAppleSlotsData.onSet ("new_bet").RemoveListener (ReRender);
			LocalAppleSlotsData.onSet ("new_bet").RemoveListener (RestoreStatus);
		}

		void SetupUIHandlers ()
		{
			betButton.GetComponent<FastClick>().OnFastClick.AddListener (delegate {
				// Bets change only between rounds and outside auto spin; a fast click passes true
				// to AdjustBetConfig and a normal click passes false.
				if (LocalAppleSlotsData.SysStatus != GameStatus.Running && !LocalData.isAutoSpin) {
					MasterAudio.FireCustomEvent("appslots_stop_play");
					MasterAudio.FireCustomEvent("bet_" + this.cellIndex);
					LocalAppleSlotsData.AdjustBetConfig(this.cellIndex, true);
				}
			});
			betButton.GetComponent<FastClick>().OnNomalClick.AddListener (delegate {
				if (LocalAppleSlotsData.SysStatus != GameStatus.Running && !LocalData.isAutoSpin) {
					MasterAudio.FireCustomEvent("appslots_stop_play");
					MasterAudio.FireCustomEvent("bet_" + this.cellIndex);
					LocalAppleSlotsData.AdjustBetConfig(this.cellIndex, false);
				}
			});
		}

		void ReRender ()
		{
			if (LocalAppleSlotsData.SysStatus == GameStatus.Running) {
				SetButtonsInteractable (false);
			} else {
				SetButtonsInteractable (true);
			}
		}

		void RenderNumber ()
		{
			// Pads to two digits, so a bet of 7 shows 07.
			betCount.text = string.Format ("{0:D2}", LocalAppleSlotsData.BetConfig [cellIndex]);
		}

		/// <summary>
		/// The returned Sequence only turns the light on when it plays; the light stays on until
		/// RestoreStatus runs on the next new_bet.
		/// </summary>
		public Sequence Shine (float size)
		{
			Sequence seq = DOTween.Sequence ();

			seq.AppendCallback (() => {
				Light.SetActive (true);
			});

			return seq;
		}

		public void SetButtonsInteractable (bool status)
		{
			betButton.GetComponent<Button>().interactable = status;
			if (status) {
				imgSymbol.color = new Color (1f, 1f, 1f, 1f);
			} else {
				// A disabled button dims the symbol to 60% grey at full opacity.
				imgSymbol.color = new Color (0.6f, 0.6f, 0.6f, 1f);
			}
		}

		public void RestoreStatus ()
		{
			Light.SetActive (false);
		}
	}
}
