/*
 * Holds the slot machine's shared static state: the game status, eight per-button bet amounts, the
 * wheel position and tables loaded from the events JSON. Other components subscribe through onSet,
 * which creates a named UnityEvent on first use. The SysStatus and NewBet setters raise sys_status
 * and new_bet, and bet changes raise bet_config. Init must run before any bet or spin, since it
 * fills BetConfig with zeros and loads the tables. Spin charges the coins, sends the bets to the
 * server and plays the returned events.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using BestHTTP;
using MyExtension;
namespace FENTATRA.JALNERA.AppleSlotsMachine{
public static class LocalAppleSlotsData
{
	/// <summary>
	/// Number of wheel cells; MoveOneStep wraps CurrentPos at this count and LoadConfig reads this
	/// many wheel entries.
	/// </summary>
	public const int CELL_COUNT = 24;
   	/// <summary>
   	/// Number of bet slots; BetConfigSum, Paytable and the betpanel lookups are indexed up to this
   	/// count.
   	/// </summary>
   	public const int BET_BUTTON_COUNT = 8;
    
    #region Event Map

    static Dictionary<string, UnityEvent> EventMap = new Dictionary<string, UnityEvent>();

    #endregion
    
    

    
    #region SysStatus
    static GameStatus sysStatus;

    #endregion

    
    /// <summary>
    /// True once a bet has changed since the last spin; while it is false, the next adjustment
    /// clears all slots first.
    /// </summary>
    static bool _NewBet;
    #region BetConfig

    public static List<long> BetConfig = new List<long>();
   

    
    public static List<int> Paytable = new List<int>();
    public static JsonData cellConfigData;
    public static JsonData betConfigData;
    public static JsonData symbolConfigData;
    public static JsonData configData;
   
    
    public static List<string> CellSymbolTable = new List<string>();
    public static List<string> ScoreTypeTable = new List<string>();
    #endregion

    public static int Target = 0;
    public static int CurrentPos = 0;
    public static int LightCount = 0;
    public static int WaitingSteps = 0;
  
    
    #region Event Def

    /// <summary>
    /// Any key works; the first lookup creates an empty event, so listeners can subscribe before
    /// anything fires it.
    /// </summary>
    public static UnityEvent onSet(string key)
    {
        if (!EventMap.ContainsKey(key))
        {
            EventMap[key] = new UnityEvent();
        }
        return EventMap[key];
    }

    #endregion

    #region SysStatus
    
    public static GameStatus SysStatus
    {
        get
        {
            return sysStatus;
        }
        set
        {
            sysStatus = value;
            onSet("sys_status").Invoke();
        }
    }
	#endregion
    #region Bet Ratio

    /// <summary>
    /// Integer division of the current level's BetsMap entry by 100, for example 250 gives 2.
    /// </summary>
    public static long BetRatio
    {
        get
        {
            return AppData.BetsMap[LocalData.betLevel] / 100;

        }
    }
    /// <summary>
    /// Total cost of a spin, for example ratio 2 with slots summing to 15 costs 30.
    /// </summary>
    public static long Bet
    {
        get
        {
            return BetRatio * BetConfigSum;
        }
    }


    
    public static bool NewBet
    {
        get { return _NewBet; }
        // Fires new_bet only on a change to true, so repeated adjustments after a spin raise it
        // once; setting false is silent.
        set {
            if (_NewBet != value)
            {
                _NewBet = value;
                if (_NewBet)
                {
                    onSet("new_bet").Invoke();
                }
            }
        }
    }
#endregion
    /// <summary>
    /// Advances one cell, wrapping from 23 back to 0, and raises LightCount up to a cap of 5.
    /// </summary>
    public static void MoveOneStep()
    {
        CurrentPos++;
        if (CurrentPos > LocalAppleSlotsData.CELL_COUNT - 1)
        {
            CurrentPos = 0;
        }
        if (LocalAppleSlotsData.LightCount < 5)
        {
            LocalAppleSlotsData.LightCount++;
        }
    }
    public static void Init()
    {
        SysStatus = GameStatus.WaitForCoin;
        BetConfig.Clear();
        for (var i = 0; i < BET_BUTTON_COUNT; i++)
        {
            BetConfig.Add(0);
        }
        LocalData.isAutoSpin = false;
        LocalData.lastWin = 0;
        LoadConfig();
    }




    

    #region BetConfig
    static long BetConfigSum
    {
        get
        {
            long sum = 0;
            for (int i = 0; i < BET_BUTTON_COUNT; i++)
            {
                sum += BetConfig[i];
            }
            return sum;
        }
    }
    
    /// <summary>
    /// Ignored while a spin runs or auto spin is on; DecreaseBetLevel and both bet adjusters use
    /// the same guard.
    /// </summary>
    public static void IncreaseBetLevel()
    {
        if (LocalAppleSlotsData.SysStatus != GameStatus.Running && !LocalData.isAutoSpin)
        {
			
            LocalData.IncreaseBet();
        }
    }
    public static void DecreaseBetLevel()
    {
		if (LocalAppleSlotsData.SysStatus != GameStatus.Running && !LocalData.isAutoSpin)
        {
			
            LocalData.DecreaseBet();
        }
		
    }
     /// <summary>
     /// If no new bet is pending, every slot is zeroed first, so the first press after a spin
     /// leaves a bet of 1 on that slot. After that, normal clicks cycle 0 to 99 and back to 0,
     /// while fast clicks hold at 99.
     /// </summary>
     public static void AdjustBetConfig(int betIndex, bool fastFlag)
    {
		if (LocalAppleSlotsData.SysStatus == GameStatus.Running || LocalData.isAutoSpin)
		{
			return;
		}
        if (!NewBet)
        {
            for (int i = 0; i < BetConfig.Count; i++)
            {
                BetConfig[i] = 0;
            }
        }
		
		if (!fastFlag)
        {
            BetConfig[betIndex] = BetConfig[betIndex] >= 99 ? 0 : BetConfig[betIndex] + 1;
        }
        else
        {
            BetConfig[betIndex] = BetConfig[betIndex] >= 99 ? 99 : BetConfig[betIndex] + 1;
        }
		NewBet = true;
        onSet("bet_config").Invoke();
    }
    /// <summary>
    /// After the first slot NewBet is already true, so the old bet is cleared at most once and each
    /// slot then gains one.
    /// </summary>
    public static void AdjustAllBetConfig(bool fastFlag)
    {
		if (LocalAppleSlotsData.SysStatus == GameStatus.Running || LocalData.isAutoSpin)
		{
			return;
		}
        for (int i = 0; i < BET_BUTTON_COUNT; i++)
        {
            AdjustBetConfig(i,fastFlag);
        }
    }
    #endregion
    
    /// <summary>
    /// Bet is read before NewBet is reset, and the status becomes Running before the request goes
    /// out. On success the events play only if rendererMap is set and the reply has events;
    /// onRenderFinised runs when that workflow completes.
    /// </summary>
    public static void Spin(Action onRenderFinised = null,Action <string, JsonData> onFailure = null)
    {
        LocalData.coin -= Bet;
        LocalData.lastWin = 0;
        NewBet = false;
        if (Debug.isDebugBuild) UnityEngine.Debug.Log("localappedata.spin");
        var param = new Dictionary<string, string>();
        for (int i=0;i<BetConfig.Count;i++)
        {
            // Keys run a0 to a7, one per slot, followed by bet_ratio.
            param[string.Format("a{0}", i)] = BetConfig[i].ToString();
        }
        param["bet_ratio"] = BetRatio.ToString();
        SysStatus = GameStatus.Running; 
        AppData.NewRequest(GameSessionData.RoomType + "/spin", HTTPMethods.Put, param, (data) =>
        {
            
            if (GameSessionData.rendererMap != null && data.ContainsKey("events"))
            {
                if (Debug.isDebugBuild) UnityEngine.Debug.Log("===>data: " + data.ToJson());
                var wf = Workflow.Create(data["events"], GameSessionData.rendererMap, "spin_ok","main_screen");
                wf.OnComplete.AddListener(() =>
                {
                    if (onRenderFinised != null)
                    {
                        onRenderFinised();
                    }
                });
                wf.Play(true);
            }
        }, onFailure);
    }


    /// <summary>
    /// Expects config.betpanel, config.wheel and config.symbols; each betpanel entry names a symbol
    /// whose pay value fills Paytable in slot order.
    /// </summary>
    public static void LoadConfig()
    {
        configData = Helper.LoadJsonFile("events");
       
        betConfigData = configData["config"]["betpanel"];
        cellConfigData = configData["config"]["wheel"];
        symbolConfigData = configData["config"]["symbols"];
        
        CellSymbolTable.Clear();
        ScoreTypeTable.Clear();
        for (int i = 0; i < CELL_COUNT; i++)
        {
            CellSymbolTable.Add(cellConfigData[i]["symbol"].ToString());
            ScoreTypeTable.Add((cellConfigData[i]["size"].ToString()));
        }
        
        Paytable.Clear();
        for (int i = 0; i < BET_BUTTON_COUNT; i++)
        {
            Paytable.Add(Int32.Parse(symbolConfigData[betConfigData[i].ToString()]["pay"].ToString()));
        }
    }

}
}
