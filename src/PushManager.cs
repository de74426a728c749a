/*
 * Schedules reminder notifications when the app is paused and rewards a returning player. On pause
 * it checks for a heated egg, the daily mission and endless mode, and the come-back reminder,
 * passing each message and fire time to SetLocalPush. The come-back check stores its fire time in
 * CryptoPlayerPrefs. When the main menu loads after that time, a flag is set and 10000 gold is
 * granted once. Message variants rotate through six localized keys using counters kept in prefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class PushManager : Singleton<PushManager>
{
    private void Start()
    {
        Prime31.EtceteraAndroid.askForReview(7, 60, 42, "Rate us", Localization.Get("askReview"), false);
        ClearNotifications();
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneLoaded;
    }

    private void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneLoaded;
    }

    private void SceneLoaded(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.LoadSceneMode arg1)
    {
        // Only the main menu checks the reward. The ComeBSent flag makes it a one-time grant and
        // also stops further come-back pushes.
        if (arg0.name == "MainMenu01")
        {
            if (!CryptoPlayerPrefs.HasKey("ComeBSent"))
            {
                if (CryptoPlayerPrefs.HasKey("ComePushDate"))
                {
                    // The stored value is the DateTime ticks written by CheckForComeBackPush.
                    var dat = new DateTime(CryptoPlayerPrefs.GetLong("ComePushDate", 0));
                    if (dat < DateTime.Now)
                    {
                        CryptoPlayerPrefsX.SetBool("ComeBSent", true);
                        UserManager.GoldCount += 10000;
                    }
                }
            }
        }
    }

    void ClearNotifications()
    {
        print("Clearing notifications");
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            ClearNotifications();
            CheckForHeatedEggsPush();
            CheckForDailyPush();
            CheckForComeBackPush();
        }
    }

    private void CheckForHeatedEggsPush()
    {
        List<EggGuyData> all = Singleton<EggTypeManager>.Instance.ListOfAllEggsTotal;
        // Walks from the end and schedules a push only for the first bought egg whose heat is
        // exactly 1.
        for (int i = all.Count - 1; i >= 0; i--)
        {
            EggGuyData egg = all[i];
            if (egg.isBought && egg.CurrentHeat == 1)
            {
                SetEggCoolPush(egg);
                return;
            }
        }
    }

    private void CheckForDailyPush()
    {
        // A missing first objective or a completed daily gets a push for when the next daily is
        // ready.
        if (Singleton<ObjManager>.Instance.CurrentObjectiveList[0] == null
            || Singleton<ObjManager>.Instance.CurrentObjectiveList[0].Type == ObjManager.ObjTypes.DailyComplete)
        {
            SetNewDailyMissionPush(Singleton<ObjManager>.Instance.DailyToTime);
        }
        if (!MainMenuHandler.EndlessIsFree)
        {
            // Endless mode is reminded one day after the last run, read as an epoch value.
            DateTime endlessTime = StoreManager.GetDateFromEpoch(CryptoPlayerPrefs.GetLong("LastEndlessTime", 0)).AddDays(1);
            SetEndlessPush(endlessTime);
        }
    }

    private void CheckForComeBackPush()
    {
        if (!CryptoPlayerPrefs.HasKey("ComeBSent"))
        {
            // Rescheduled on every pause until the reward is claimed, so the date stays seven days
            // past the latest pause.
            DateTime time = DateTime.Now.AddDays(7);
            SetLocalPush(string.Format(Localization.Get("ComeBackPush"), Localization.Get(Singleton<UserManager>.Instance.ChoosenEggGuy.Race.RaceType.ToString())), time, "Collect 10000");
            CryptoPlayerPrefs.SetLong("ComePushDate", time.Ticks);
        }
    }

    public void SetEggCoolPush(EggGuyData EggToCool)
    {
        DateTime time = DateTime.Now.AddMinutes(EggToCool.Race.MinutesNeededForFullFill);
        // Cycles eggReadyPush0 to 5: the counter is taken mod 6 and the next value saved, so a
        // stored 6 reads as 0.
        int set = CryptoPlayerPrefs.GetInt("LastEggP", 0) % 6;
        SetLocalPush(string.Format(Localization.Get("eggReadyPush" + set), Localization.Get(EggToCool.Race.RaceType.ToString())), time);
        CryptoPlayerPrefs.SetInt("LastEggP", set + 1);
    }

    public void SetNewDailyMissionPush(DateTime dateToFire)
    {
        int set = CryptoPlayerPrefs.GetInt("LastDailyP", 0) % 6;
        SetLocalPush(Localization.Get("dailyMissionPush" + set), dateToFire);
        CryptoPlayerPrefs.SetInt("LastDailyP", set + 1);
        CryptoPlayerPrefs.Save();
    }

    public void SetEndlessPush(DateTime dateToFire)
    {
        int set = CryptoPlayerPrefs.GetInt("endlessPush", 0) % 6;
        SetLocalPush(Localization.Get("endlessPush" + set), dateToFire);
        CryptoPlayerPrefs.SetInt("endlessPush", set + 1);
        CryptoPlayerPrefs.Save();
    }

    public void SetLocalPush(string Body, DateTime PushTime, string alert= "Fight")
    {
        // Times less than three minutes ahead are skipped, including times already past.
        if ((PushTime - DateTime.Now).TotalSeconds < 180)
            return;
        print("SettingLocalPush " + Body + " to: " + PushTime);
    }
}
