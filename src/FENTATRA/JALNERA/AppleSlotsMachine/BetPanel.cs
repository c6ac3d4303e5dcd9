/*
 * Wires the bet panel's controls to the shared slot state in LocalAppleSlotsData, and passes
 * per-button calls on to the BetCell on each bet button. Start hooks up the decrease and increase
 * buttons and both click kinds of the bet-all button. A bet-all press acts only when no spin is
 * running and auto spin is off; it then fires two audio events and adjusts every bet slot.
 */
using System.Collections.Generic;
using MyExtension;
using UnityEngine;
using UnityEngine.UI;

namespace FENTATRA.JALNERA.AppleSlotsMachine
{
    public class BetPanel : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> betButton;
	[SerializeField]
	private Button btnBetAll;
	[SerializeField]
   	private Button btnBetLevelIncrease;
   	[SerializeField]
   	private Button btnBetLevelDecrease;
    void Start()
    {
        Initialize();
        SetupUIHandlers();
    }
	
	 void Initialize()
    {
    }

    void SetupUIHandlers()
    {
       
       gameObject.SetButton("BetBox/DecreaseBet", LocalAppleSlotsData.DecreaseBetLevel);
        gameObject.SetButton("BetBox/IncreaseBet", LocalAppleSlotsData.IncreaseBetLevel);
        // A fast click passes true, so each slot stops at 99; a normal click passes false and
        // wraps past 99 to 0.
        btnBetAll.GetComponent<FastClick>().OnFastClick.AddListener(()=>{
		if (LocalAppleSlotsData.SysStatus != GameStatus.Running && (!LocalData.isAutoSpin))
                        {
						DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("appslots_stop_play",Vector3.zero,true);
						DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("bet_all",Vector3.zero,true);
                            LocalAppleSlotsData.AdjustAllBetConfig(true);
                        }
	});
        btnBetAll.GetComponent<FastClick>().OnNomalClick.AddListener(()=>{
		if (LocalAppleSlotsData.SysStatus != GameStatus.Running && (!LocalData.isAutoSpin))
                        {
						DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("appslots_stop_play",Vector3.zero,true);
						DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("bet_all",Vector3.zero,true);
                            LocalAppleSlotsData.AdjustAllBetConfig(false);
                        }
	});
		
    }
    public  void RestoreStatus()
    {
        for (int i=0; i<betButton.Count; i++)
        {
            betButton[i].GetComponent<BetCell>().RestoreStatus();
        }
    }

    /// <summary>
    /// index must be below betButton.Count; the cell's tween sequence is returned so the caller can
    /// chain it.
    /// </summary>
    public DG.Tweening.Sequence Shine(int index, float size)
    {
        return betButton[index].GetComponent<BetCell>().Shine(size);
    }
}
}
