/*
 * Tracks the app-open count, the first-open date and total play time in CryptoPlayerPrefs, and
 * sends Unity Analytics custom events for matches, objectives, purchases and eggs. Start loads the
 * saved counters first and then subscribes the handlers to match, objective and store events, so
 * the StoreManager singleton must exist by then. Play time is a saved total plus the seconds since
 * the last checkpoint. OnApplicationPause folds those seconds into the total, moves the checkpoint
 * and saves.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
    static int NumberOfAppOpen;
    public DateTime FirstOpenDate;

    /// <summary>
    /// Time.time at the last pause checkpoint; it stays zero until the first pause, so the first
    /// segment counts from app start.
    /// </summary>
    private float _TimeThisSeassionLoged;

    public long TotalGamePlay
    {
        get
        {
            // Saved total plus the unsaved part of this session; with 500 logged seconds, a
            // checkpoint at 100 and Time.time at 160, it gives 560.
            return _TotalGamePlayLogged + (long)(Time.time - _TimeThisSeassionLoged);   
        }
    }

    public int TotalDaysInGame
    {
        get 
        {
            // Whole days since first open, truncated, so 1.9 days gives 1.
            return (int)(DateTime.Now - FirstOpenDate).TotalDays;
        }
    }
    
    private long _TotalGamePlayLogged;

    void Start()
    {
        // The open counter is read, incremented and written back each time Start runs.
        NumberOfAppOpen = CryptoPlayerPrefs.GetInt("NumberOfAppOpen", 0) + 1;
        CryptoPlayerPrefs.SetInt("NumberOfAppOpen", NumberOfAppOpen);

        if(!CryptoPlayerPrefs.HasKey("FirstOpenDate"))
        {
            CryptoPlayerPrefs.SetLong("FirstOpenDate", DateTime.Now.Ticks);
            FirstOpenDate = DateTime.Now;

        }else
        {
            FirstOpenDate = new DateTime(CryptoPlayerPrefs.GetLong("FirstOpenDate", 0));
        }   
        _TotalGamePlayLogged = CryptoPlayerPrefs.GetLong("GamePlayTime", 0);
        
        GetHooks();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            // Adds the seconds since the last checkpoint and then moves the checkpoint to now, so
            // the same stretch is not counted again by the next pause or by TotalGamePlay.
            _TotalGamePlayLogged += (long)(Time.time - _TimeThisSeassionLoged);
            _TimeThisSeassionLoged = Time.time;
            CryptoPlayerPrefs.SetLong("GamePlayTime", _TotalGamePlayLogged);
            CryptoPlayerPrefs.Save();
           
        }
    }
    public static  void AddCredit(string key, Dictionary<string, object> parameters = null)
    {
        Analytics.CustomEvent(key, parameters);
    }
    public static  void AddCredit(string key, string valueName, object value)
    {
        Analytics.CustomEvent(key, new Dictionary<string, object>{{valueName, value}});
    }
    
    void GetHooks()
    {
        MatchManager.GameStarted +=  () => AddCredit("MatchStarted");
        MatchManager.GameEnded +=  HandleGameEnd;

        ObjManager.LevelComplete += HandleLevelComplete;
        ObjManager.ObjSkipped    += HandleObjSkipped;
        
        Singleton<StoreManager>.Instance.PurchaseComplete += HandlePurchaseComplete;
    }

    private void HandleObjSkipped(ObjectiveHolder level)
    {
        // Rounds up to a multiple of 20, e.g. level 45 gives 60.
        int lvlrange = Mathf.CeilToInt((float)level.LevelStarted / 20)*20;
        // Subtracts ObjectiveStartTime from the TotalGamePlay seconds and truncates to whole
        // minutes; 4000 minus 3700 gives 300, which becomes 5.
        int minstocomplete = (int)(TotalGamePlay - level.ObjectiveStartTime) /60;
        
        string eventname =  "ObjSkip:" + level.Type;
        AddCredit(eventname, new Dictionary<string, object> { { "levelrange",lvlrange },{"MinsToComplete",minstocomplete}});
    }

    private void HandleLevelComplete(ObjectiveHolder level)
    {
        // Uses the same level bucketing and minute count as HandleObjSkipped, under an ObjComplete
        // event name.
        int lvlrange = Mathf.CeilToInt((float)level.LevelStarted / 20)*20;
        int minstocomplete = (int)(TotalGamePlay - level.ObjectiveStartTime) /60;
        string eventname =  "ObjComplete:" + level.Type;
        AddCredit(eventname, new Dictionary<string, object> { { "levelrange",lvlrange },{"MinsToComplete",minstocomplete}});
    }
    void HandleGameEnd()
    {
 
 
        // SuperFinish and PerfectFinish are checked separately, so one match can send both events
        // before MatchEnded.
        if (MatchManager.Instance.SuperFinish)
        {
            AddCredit("SuperFinish");
        }
        
        if (MatchManager.Instance.PerfectFinish)
        {
            AddCredit("PerfectFinish");
        }

        AddCredit("MatchEnded", "DidWin", MatchManager.Instance.DidUserWin());

        int value = Singleton<GameManager>.Instance.EggControllerUser.SuperPowerController.SuperPowerUseCount;
        AddCredit("SuperPowerUsePerMatch", "PowerUsePerMatch", value);
        AddCredit("EggUsedOnMatch", "EggIndex", Singleton<UserManager>.Instance.ChoosenEggGuy.indexAll);
    }

    void HandlePurchaseComplete(StoreManager.StoreItemObject StoreItem)
    {
        // Only store items with the Everyplay sponsor type are reported; other purchases send
        // nothing from here.
        if(StoreItem.Sponsor == StoreManager.StoreItemObject.SponsorType.Everyplay)
        {
            AddCredit("EveryPlayRewardGained");
        }
    }

    public void SendEggUnlock(EggGuyData egg)
    {
        // The egg's global index is part of the event name, so each egg gets its own event;
        // Session is the open count that Start saved.
        string eventname = "EggUnlock:"+egg.indexAll;
        AddCredit(eventname, new Dictionary<string, object> 
        { 
            { "TotalDaysInGame", TotalDaysInGame}, 
            { "Session", CryptoPlayerPrefs.GetInt("NumberOfAppOpen", 0)}
        });

    }
     
   public void SendEggPurchase(EggGuyData egg)
    {
        string eventname = "EggBought:" + egg.indexAll;
        AddCredit(eventname, new Dictionary<string, object> 
        { 
            { "TotalDaysInGame", TotalDaysInGame}, 
            { "Session", CryptoPlayerPrefs.GetInt("NumberOfAppOpen", 0)}
        });
    }

}
