/*
 * Keeps three active objectives, persists them in CryptoPlayerPrefs and turns game events into
 * progress counters. Slot 0 is always drawn from the daily pool and slots 1 and 2 from the regular
 * pool. Start trims the pools, loads the three slots, then subscribes the handlers. Handlers raise
 * counters stored under keys built from the objective type name, or from a prefix plus a race.
 * CheckAndRewardObjectiveCompletion compares each counter with its target, pays out, replaces the
 * objective and raises the player level. A timer swaps in a new daily objective at 17:00 local
 * time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class ObjManager : Singleton<ObjManager>
{
	/// <summary>
	/// Each name doubles as the prefs key of its default progress counter, and the value is stored
	/// as an int under "objType" plus the slot index. Renaming an entry orphans stored progress;
	/// reordering changes which objective a saved slot loads.
	/// </summary>
	public enum ObjTypes
	{
		WinFight, FightXTimesTotal, WinFightForDays, FightWithRace, UnlockRace, ShareOnEveryPlay, ShareOnFacebook, ShareOnTwitter, 
		FightLocalFight, FightAgainstOtherPeople, WinXFightsInARow, WintWithSuperpower, WinPerfectMatch, 
		CollectXCoins, MakeXHeadBlocksInTotal, MakeXAssKickInTotal, WinAFightWithChickenToX, UnlockAllEggsOfARace, 
		UseSuperPower, WinWithLessHeathThanX, WinUnderXSeconds, WinWithoutGettingHitBySuper, FightAgainstStrongerRace,
		WinWithoutUsingSuper, WinWithoutHeadBlock, WinWithoutAssKick, LoseRoundToOpponentWithXHealth, DontDealDamageForXSeconds, AirTime,
		DailyComplete
	}
	
	
	/// <summary>
	/// Pool for slots 1 and 2; DailyObjectiveList is the pool for slot 0.
	/// </summary>
	public ObjectiveHolder[] ObjectiveList;
	public ObjectiveHolder[] DailyObjectiveList;
	/// <summary>
	/// The three live slots, created in Init; entries are the pools' own instances, not copies.
	/// </summary>
	public ObjectiveHolder[] CurrentObjectiveList;
	/// <summary>
	/// Placeholder held in slot 0 after its daily objective is completed, until the next daily is
	/// issued.
	/// </summary>
	public ObjectiveHolder DailyCompleteObj;

	public static event GameEventManager.GameEvent LevelChanged;
	public static event GameEventManager.GameEvent MissionDataChanged;
	public delegate void LevelCompleteEvent(ObjectiveHolder CompletedObj);
	public static event LevelCompleteEvent LevelComplete;
	public static event LevelCompleteEvent ObjSkipped;

	private List<string> OpponentIDS;

	/// <summary>
	/// Defaults to 1 when nothing is stored; the setter raises LevelChanged before saving.
	/// </summary>
	public static int CurrentLevel
	{
		get
		{
			return CryptoPlayerPrefs.GetInt("Level", 1);
		}
		set
		{
			CryptoPlayerPrefs.SetInt("Level", value);
			if (LevelChanged != null)
				LevelChanged();
			CryptoPlayerPrefs.Save();
		}
	}

	/// <summary>
	/// RemoveImpossibleMissions must run before Init, because loading and choosing objectives read
	/// the filtered pools. InitDaily is deferred by one second instead of running here.
	/// </summary>
	void Start()
	{
		RemoveImpossibleMissions();
		Init();

		Invoke("InitDaily", 1);

		MatchManager.GameEnded += GameEndHandler;
		MatchManager.RoundEnded += HandleRoundEnded;

		EveryplayHelper.VideoUploadComplete += HandleVideoUploadComplete;

		FacebookManager.FacebookShared += HandleFacebookShared;
		FacebookManager.TwitterShared += HandleTwitterShared;

		InGameComboManager.HeadBlock += HandleHeadBlock;
		GameEventManager.AssKick += HandleAssKick;

		GameEventManager.SuperBarFinishUser += HandleSuperBarFinishUser;

		EggTypeManager.RaceUnlocked += CheckAndRewardObjectiveCompletionHelper;
		EggTypeManager.EggUnlocked += CheckAndRewardObjectiveCompletionHelper;

		FacebookManager.LanguageChanged += UpdateMissionCards;

		MatchManager.PerfectWin += HandlePerfectWin;
		MatchManager.SuperWin += HandleSuperWin;

		UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneLoaded; 
	}

	void OnDestroy () {
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneLoaded; 
	}

	/// <summary>
	/// Rewards earned in a match are paid out here, one second after the main menu loads, unless it
	/// is the first menu visit.
	/// </summary>
	void SceneLoaded(Scene arg0, UnityEngine.SceneManagement.LoadSceneMode arg1) {
		if(arg0.name == "MainMenu01" && MainMenuHandler.FirstTimeMenu == false)
			Invoke("CheckAndRewardObjectiveCompletion", 1);
	}

	/// <summary>
	/// Resuming re-runs InitDaily, so a 17:00 boundary passed while paused still issues a new daily
	/// and the timer is rescheduled.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus == false)
			InitDaily();
	}

	void RemoveImpossibleMissions()
	{
		ObjectiveList = Array.FindAll(ObjectiveList, x=>x.Type != ObjManager.ObjTypes.FightLocalFight && x.Type != ObjManager.ObjTypes.FightAgainstOtherPeople);
		DailyObjectiveList = Array.FindAll(DailyObjectiveList, x=>x.Type != ObjManager.ObjTypes.FightLocalFight && x.Type != ObjManager.ObjTypes.FightAgainstOtherPeople);
	}
		
	/// <summary>
	/// Shows the remaining count, at least 1. Example: target 10 and counter 7 give "(3 left)"; a
	/// counter of 12 gives "(1 left)". UnlockRace shows nothing.
	/// </summary>
	public string GetObjectiveComplitionRateText(ObjectiveHolder obj)
	{
		if(obj == null)
		{
			Debug.LogError("GetObjectiveComplitionRateText obj is null");
			return string.Empty;
		}

		int currentValue = 1;
		switch(obj.Type)
		{
			default:
				currentValue =  Mathf.Max(1, GetObjectiveFullValue(obj) - GetObjectiveCurrentValue(obj));
				break;

			case ObjManager.ObjTypes.UnlockRace:
				return String.Empty;
		}

		return string.Format(Localization.Get("({0} left)"), currentValue);
	}

	/// <summary>
	/// Matches by reference and does nothing if obj is not active. A skipped objective is still
	/// completed, so it pays its reward and raises the level like a real completion.
	/// </summary>
	public void SkipObjective(ObjectiveHolder obj)
	{
		for(int i = 0; i < CurrentObjectiveList.Length; i++)
			if(CurrentObjectiveList[i] == obj)
		{
			if(ObjSkipped != null)
				ObjSkipped(CurrentObjectiveList[i]);

			CompleteObjective(i);
			return;
		}
	}

	void CheckAndRewardObjectiveCompletionHelper()
	{
		CheckAndRewardObjectiveCompletion();
	}

	/// <summary>
	/// A null slot is reloaded before use, and the DailyComplete placeholder is skipped. Only the
	/// first objective whose counter reaches its target is completed, because the loop breaks, so
	/// at most one reward is paid per call. MissionDataChanged is raised whether or not anything
	/// was paid.
	/// </summary>
	public bool CheckAndRewardObjectiveCompletion()
	{
		bool gaveReward = false;
		if(CurrentObjectiveList == null)
		{
			Debug.LogError("Objective list is null at CheckAndRewardObjectiveCompletion");
			return false;
		}

		for(int i = 0; i < CurrentObjectiveList.Length; i++)
		{
			if(CurrentObjectiveList[i] == null)
			{
				Debug.LogError("Objective list at " + i + " is null at CheckAndRewardObjectiveCompletion");
				LoadCurrentObjective(i);
			}

			if(CurrentObjectiveList[i].Type == ObjManager.ObjTypes.DailyComplete)
				continue;

			var curentValue = GetObjectiveCurrentValue(CurrentObjectiveList[i]);
			if(curentValue >=  GetObjectiveFullValue(CurrentObjectiveList[i]))
			{
				CompleteObjective(i);
				gaveReward = true;
				break;
			}
		}

		if(MissionDataChanged != null)
			MissionDataChanged();

		return gaveReward;
	}

	/// <summary>
	/// Gold rewards also feed the CollectXCoins counter, so a payout can advance a coin objective.
	/// LevelComplete fires while the finished objective is still in its slot. The level is raised
	/// last, so the replacement is filtered by MinLevel and stamped with the level before the
	/// increase.
	/// </summary>
	void CompleteObjective(int index)
	{
		if(CurrentObjectiveList[index].RewardType == ObjectiveHolder.RewardTypes.Gold)
		{
			UserManager.GoldCount += CurrentObjectiveList[index].Reward;
			CryptoPlayerPrefs.SetInt("CollectXCoins", CryptoPlayerPrefs.GetInt("CollectXCoins", 0) + CurrentObjectiveList[index].Reward);
		}
		else
			UserManager.EnergyCount += CurrentObjectiveList[index].Reward;

		// Based on the group type, not the slot: a Daily objective grants 3 levels, any other 1.
		int levelToGive = CurrentObjectiveList[index].ObjectiveType == ObjectiveHolder.ObjectiveGroupType.Daily ? 3 : 1;

		if(LevelComplete != null)
			LevelComplete(CurrentObjectiveList[index]);

		if(index != 0)
			SetNewObjective(index);
		else
			SetDailyComplete();

		CurrentLevel += levelToGive;
	}

	/// <summary>
	/// The round-based types fall through to return 1: value1 holds their per-round threshold, so a
	/// single qualifying round completes them. UnlockAllEggsOfARace needs every egg of the race.
	/// </summary>
	int GetObjectiveFullValue(ObjectiveHolder Obj)
	{
		switch(Obj.Type)
		{
			case ObjTypes.WinWithLessHeathThanX:
			case ObjTypes.WinUnderXSeconds: 
			case ObjTypes.LoseRoundToOpponentWithXHealth:
			case ObjTypes.DontDealDamageForXSeconds:
			case ObjTypes.AirTime:

			case ObjTypes.UnlockRace:
				return 1;

			case ObjTypes.UnlockAllEggsOfARace:
				return EggTypeManager.GetRaceFromType(Obj.eggRaceValue).GuyList.Length;

			default:
				return Obj.value1;
		}
	}

	/// <summary>
	/// Race-bound types read counters keyed by prefix plus race, the unlock types read live unlock
	/// state, and the rest read the counter named after the type.
	/// </summary>
	int GetObjectiveCurrentValue(ObjectiveHolder Obj)
	{
		switch(Obj.Type)
		{
			case ObjManager.ObjTypes.FightWithRace:
				return GetFightWithRace(Obj.eggRaceValue);

			case ObjManager.ObjTypes.UnlockRace:
				return EggTypeManager.GetRaceFromType(Obj.eggRaceValue).isUnlocked ? 1 : 0;

			case ObjManager.ObjTypes.WinAFightWithChickenToX:
				return GetFightWithChickenToRace(Obj.eggRaceValue);

			case ObjManager.ObjTypes.UnlockAllEggsOfARace:
				return EggTypeManager.GetRaceFromType(Obj.eggRaceValue).GuyList.Count(x=>x.isBought);

			default:
				return CryptoPlayerPrefs.GetInt(Obj.Type.ToString(), 0);
		}
	}

	/// <summary>
	/// Must write the same keys GetObjectiveCurrentValue reads, or a new objective would start with
	/// old progress.
	/// </summary>
	void ResetObjectiveValue(ObjectiveHolder Obj)
	{
		switch(Obj.Type)
		{
			case ObjManager.ObjTypes.FightWithRace:
				CryptoPlayerPrefs.SetInt("FigWR" + Obj.eggRaceValue, 0);
				break;

			case ObjManager.ObjTypes.WinAFightWithChickenToX:
				CryptoPlayerPrefs.SetInt("WChic" + Obj.eggRaceValue, 0);
				break;

			default:
				CryptoPlayerPrefs.SetInt(Obj.Type.ToString(), 0);
				break;
		}
	}

	public void UpdateMissionCards()
	{
		if(MissionDataChanged != null)
			MissionDataChanged();
	}

	public int GetFightWithRace(RaceTypes race)
	{
		return CryptoPlayerPrefs.GetInt("FigWR" + race, 0);
	}

	public int GetFightWithChickenToRace(RaceTypes race)
	{
		return CryptoPlayerPrefs.GetInt("WChic" + race, 0);
	}

	void IncreaseIntInPrefs(string key)
	{
		CryptoPlayerPrefs.SetInt(key, CryptoPlayerPrefs.GetInt(key, 0) + 1);
	}

	/// <summary>
	/// When slot 0 holds this type, only fights with the daily objective's race count. Otherwise
	/// any race counts. Daily and regular objectives of one type share a single counter.
	/// </summary>
	void CheckRaceAndIncrease(ObjTypes type)
	{
		if(CurrentObjectiveList[0].Type != type || CurrentObjectiveList[0].eggRaceValue == UserManager.Instance.ChoosenEggGuy.Race.RaceType)
			IncreaseIntInPrefs(type.ToString());
	}

	/// <summary>
	/// Same check as CheckRaceAndIncrease. Unity runs a started coroutine's body up to its first
	/// yield during StartCoroutine, so the increment happens immediately.
	/// </summary>
	IEnumerator CheckRaceAndIncreaseAsync(ObjTypes type)
	{
		if(CurrentObjectiveList[0].Type != type || CurrentObjectiveList[0].eggRaceValue == UserManager.Instance.ChoosenEggGuy.Race.RaceType)
			IncreaseIntInPrefs(type.ToString());
		yield break;
	}

	/// <summary>
	/// Only raises counters and pays nothing; payout waits for the next completion check. Tutorial
	/// and endless games are ignored. Fight counts per race and in total rise on wins and losses
	/// alike.
	/// </summary>
	void GameEndHandler()
	{
		if(TutorialManager.TutorialInAction || MatchManager.CurrentGameMode == MatchManager.GameType.Endless)
			return;

		if(MatchManager.Instance.DidUserWin())
		{
			CheckRaceAndIncrease(ObjTypes.WinFight);

			var LastWonFightTime = StoreManager.GetDateFromEpoch(CryptoPlayerPrefs.GetLong("LastWinTime", 0));
			// Whole days since the last counted win. Example: 30 hours gives 1 and extends the
			// streak; 50 hours gives 2 and restarts it at 1. A same-day win (0) changes neither
			// the streak nor LastWinTime. With no stored time the epoch start is used, so the
			// first win starts the streak.
			int DayDifference = (int)(StoreManager.GetNow() - LastWonFightTime).TotalDays;

			print("Win for days " + DayDifference);

			if(DayDifference > 1)
			{
				CryptoPlayerPrefs.SetInt("WinFightForDays", 1);
				CryptoPlayerPrefs.SetLong("LastWinTime", Singleton<StoreManager>.Instance.GetEpochTime());
			}
			else if(DayDifference == 1)
			{
				IncreaseIntInPrefs("WinFightForDays");
				CryptoPlayerPrefs.SetLong("LastWinTime", Singleton<StoreManager>.Instance.GetEpochTime());
			}


			CheckRaceAndIncrease(ObjTypes.WinXFightsInARow);

			if(UserManager.Instance.ChoosenEggGuy.Race.RaceType == RaceTypes.Chicken)
				IncreaseIntInPrefs("WChic" + OpponentManager.Instance.CurrentOpponent.OpponentEggGuy.Race.RaceType);

			// A lower race Index than the opponent's counts as fighting a stronger race.
			if(UserManager.Instance.ChoosenEggGuy.Race.Index < OpponentManager.Instance.CurrentOpponent.OpponentEggGuy.Race.Index)
				IncreaseIntInPrefs("FightAgainstStrongerRace");
		}
		else
		{
			// A loss always clears the streak, whatever the race.
			CryptoPlayerPrefs.SetInt("WinXFightsInARow", 0);
		}

		IncreaseIntInPrefs("FigWR" + UserManager.Instance.ChoosenEggGuy.Race.RaceType);
		IncreaseIntInPrefs("FightXTimesTotal");
	}

	/// <summary>
	/// Only counts round-based types that are active in some slot, using each slot's value1 as the
	/// threshold. Example: MaxHealth 100 and value1 25 count a win at health below 25.
	/// DontDealDamageForXSeconds and AirTime count whoever wins the round.
	/// </summary>
	void HandleRoundEnded ()
	{
		if(TutorialManager.TutorialInAction || MatchManager.CurrentGameMode == MatchManager.GameType.Endless)
			return;
		
		EggController MyEgg = GameManager.Instance.EggControllerUser;
		foreach (var obj in CurrentObjectiveList) {
			if(MatchManager.LastWinnerWasUser)
			{
				if(obj.Type == ObjTypes.WinWithLessHeathThanX)
				{
					if(MyEgg.Health < MyEgg.MaxHealth * obj.value1 / 100f)
						CheckRaceAndIncrease(ObjTypes.WinWithLessHeathThanX);
				}
				else if(obj.Type == ObjTypes.WinUnderXSeconds)
				{
					// Elapsed time is 90 minus the seconds remaining. Example: 70 remaining gives
					// 20 elapsed, which counts when value1 is 30.
					if(90f - GameManager.TimeReaminingForEndOfRound < obj.value1)
						CheckRaceAndIncrease(ObjTypes.WinUnderXSeconds);
				}
				else if(obj.Type == ObjTypes.WinWithoutGettingHitBySuper)
				{
					if(MyEgg.GotHitBySuper == false)
						CheckRaceAndIncrease(ObjTypes.WinWithoutGettingHitBySuper);
				}
				else if(obj.Type == ObjTypes.WinWithoutUsingSuper)
				{
					// Unlike the other checks here, this one counts any race.
					if(MyEgg.UsedSuperPower == false)
						IncreaseIntInPrefs("WinWithoutUsingSuper");
				}
				else if(obj.Type == ObjTypes.WinWithoutHeadBlock)
				{
					if(MyEgg.HeadBlockUsed == false)
						CheckRaceAndIncrease(ObjTypes.WinWithoutHeadBlock);
				}
				else if(obj.Type == ObjTypes.WinWithoutAssKick)
				{
					if(MyEgg.AssKickUsed == false)
						CheckRaceAndIncrease(ObjTypes.WinWithoutAssKick);
				}
			}
			else
			{
				if(obj.Type == ObjTypes.LoseRoundToOpponentWithXHealth)
					if(MatchManager.LastWinnerWasUser  == false)
						if(GameManager.Instance.EggControllerOpponent.Health < GameManager.Instance.EggControllerOpponent.MaxHealth * obj.value1 / 100f)
							CheckRaceAndIncrease(ObjTypes.LoseRoundToOpponentWithXHealth);
			}

			if(obj.Type == ObjTypes.DontDealDamageForXSeconds)
			{
				if(MyEgg.FirstHitGameTime > obj.value1)
					IncreaseIntInPrefs("DontDealDamageForXSeconds");
			}
			else if(obj.Type == ObjTypes.AirTime)
			{
				if(MyEgg.MaxAirTime >= obj.value1)
					IncreaseIntInPrefs("AirTime");
			}

		}
	}

	/// <summary>
	/// Share handlers raise their counter and check completion immediately, unlike the match
	/// handlers.
	/// </summary>
	void HandleVideoUploadComplete()
	{
		IncreaseIntInPrefs("ShareOnEveryPlay");
		CheckAndRewardObjectiveCompletion();
	}

	void HandleTwitterShared()
	{
		IncreaseIntInPrefs("ShareOnTwitter");
		CheckAndRewardObjectiveCompletion();
	}

	void HandleFacebookShared()
	{
		IncreaseIntInPrefs("ShareOnFacebook");
		CheckAndRewardObjectiveCompletion();
	}

	void HandleHeadBlock()
	{
		if(TutorialManager.TutorialInAction || MatchManager.CurrentGameMode == MatchManager.GameType.Endless)
			return;		
		
		StartCoroutine(CheckRaceAndIncreaseAsync(ObjTypes.MakeXHeadBlocksInTotal));
	}

	void HandleAssKick()
	{
		if(TutorialManager.TutorialInAction || MatchManager.CurrentGameMode == MatchManager.GameType.Endless)
			return;

		StartCoroutine(CheckRaceAndIncreaseAsync(ObjTypes.MakeXAssKickInTotal));
	}

	/// <summary>
	/// Counts without the tutorial or endless guard and without a race check;
	/// HandleSuperBarFinishUser behaves the same.
	/// </summary>
	void HandlePerfectWin()
	{
		IncreaseIntInPrefs("WinPerfectMatch");
	}

	void HandleSuperWin()
	{
		CheckRaceAndIncrease(ObjTypes.WintWithSuperpower);
	}

	void HandleSuperBarFinishUser()
	{
		IncreaseIntInPrefs("UseSuperPower");
	}


	/// <summary>
	/// Slots load in order 0, 1, 2, and each new pick excludes the types already placed in earlier
	/// slots.
	/// </summary>
	void Init()
	{
		CurrentObjectiveList = new ObjectiveHolder[3];
		LoadCurrentObjective(0);
		LoadCurrentObjective(1);
		LoadCurrentObjective(2);

		OpponentIDS = new List<string>(CryptoPlayerPrefsX.GetStringArray("UniqueOpponents"));
	}

	/// <summary>
	/// Only type, level and start time are stored; value1 and the daily race are recomputed from
	/// LevelStarted when the slot is loaded.
	/// </summary>
	void SaveCurrentObjective(int index)
	{
		if(CurrentObjectiveList[index] == null)
			return;

		CryptoPlayerPrefs.SetInt("objType" + index, (int)CurrentObjectiveList[index].Type);
		CryptoPlayerPrefs.SetInt("objLevel" + index, CurrentObjectiveList[index].LevelStarted);
		CryptoPlayerPrefs.SetLong("objTime" + index, CurrentObjectiveList[index].ObjectiveStartTime);
	}

	/// <summary>
	/// A stored DailyComplete restores the placeholder in slot 0, but makes any other slot pick
	/// afresh. A type missing from the slot's pool, for example one trimmed in Start, also triggers
	/// a fresh pick. Loading never resets progress counters.
	/// </summary>
	void LoadCurrentObjective(int index)
	{

		if(CryptoPlayerPrefs.HasKey("objType" + index))
		{
			ObjTypes ObjectiveType = (ObjTypes)CryptoPlayerPrefs.GetInt("objType" + index, 0);

			if(ObjectiveType == ObjTypes.DailyComplete)
			{
				if(index == 0)
					CurrentObjectiveList[0] = DailyCompleteObj;
				else
					SetNewObjective(index);
				return;
			}

			CurrentObjectiveList[index] = (index == 0 ? DailyObjectiveList : ObjectiveList).FirstOrDefault(x=>x.Type == ObjectiveType);

			if(CurrentObjectiveList[index] == null)
				SetNewObjective(index);
			else
			{
				CurrentObjectiveList[index].LevelStarted = CryptoPlayerPrefs.GetInt("objLevel" + index, 0);
				CurrentObjectiveList[index].ObjectiveStartTime = CryptoPlayerPrefs.GetLong("objTime" + index, 0);

				SetObjectiveValues(index);
			}
		}
		else
			SetNewObjective(index);
	}

	ObjectiveHolder GetObjectiveByType(ObjTypes type)
	{
		return Array.Find(ObjectiveList, x => x.Type == type);
	}

	/// <summary>
	/// Replaces one slot. The candidates are entries with MinLevel at or below the level whose type
	/// is not in any slot. The slot being replaced still holds the old objective, so that objective
	/// cannot be drawn again immediately. With no candidates it logs and leaves the slot unchanged.
	/// </summary>
	void SetNewObjective(int index)
	{
		if(index == 0)
			CryptoPlayerPrefs.SetLong("DailyGivenTime", DateTime.Now.Ticks);

		var possibleObjectives = (index == 0 ? DailyObjectiveList : ObjectiveList).Where
			(x=>x.MinLevel <= CurrentLevel);
		
		ObjectiveHolder[] possibleObjectiveArray = null;

		if(CurrentObjectiveList == null || CurrentObjectiveList.Length == 0)
			possibleObjectiveArray = possibleObjectives.ToArray();
		else
		{
			var comparer = new GenericEqualityComparer<ObjectiveHolder>((a, b) => a != null && b != null && a.Type == b.Type);
			possibleObjectiveArray = possibleObjectives.Except(CurrentObjectiveList, comparer).ToArray();
		}

		if(possibleObjectiveArray.Length == 0)
		{
			Debug.LogError("GetNewObjective is left with zero objectives for " + index + " posible was " + possibleObjectives.Count() + " currenlvl: " + CurrentLevel + " currenobjective was " + CurrentObjectiveList);
			return;
		}

		var chosenObjective = possibleObjectiveArray[UnityEngine.Random.Range(0, possibleObjectiveArray.Length)];

		if(CurrentObjectiveList.Any(x=>x != null && (x.Type == ObjTypes.FightLocalFight || x.Type == ObjTypes.FightAgainstOtherPeople)))
			if(chosenObjective.Type == ObjTypes.FightLocalFight || chosenObjective.Type == ObjTypes.FightAgainstOtherPeople)
		{
			SetNewObjective(index);
			return;
		}

		// These writes land on the shared pool entry, which is what the slot now references.
		chosenObjective.LevelStarted = CurrentLevel;
		chosenObjective.ObjectiveStartTime = AnalyticsManager.Instance.TotalGamePlay;
		CurrentObjectiveList[index] = chosenObjective;
		SaveCurrentObjective(index);

		// At level 1 a FightXTimesTotal target is forced to 1 in place of the formula.
		if(CurrentLevel < 2 && chosenObjective.Type == ObjTypes.FightXTimesTotal)
			chosenObjective.value1 = 1;
		else
			SetObjectiveValues(index);
		// Progress restarts from zero for every newly chosen objective.
		ResetObjectiveValue(chosenObjective);
	}

	/// <summary>
	/// Saving DailyComplete keeps slot 0 finished across restarts until the next daily.
	/// </summary>
	void SetDailyComplete()
	{
		CurrentObjectiveList[0] = DailyCompleteObj;
		SaveCurrentObjective(0);
	}

	/// <summary>
	/// Cancelling first keeps repeated calls, such as on resume, from stacking timers. A catch-up
	/// daily is issued when the last one predates the most recent 17:00. Example: at 10:00 the
	/// cutoff is yesterday 17:00, so a daily given yesterday at 15:00 is replaced. With no stored
	/// time, ticks 0 also triggers one.
	/// </summary>
	void InitDaily()
	{
		SetToTime();
		var differenceSeconds = DailyToTime - DateTime.Now;
		CancelInvoke("SetNewDaily");
		InvokeRepeating("SetNewDaily", (float)differenceSeconds.TotalSeconds, 86400);


		var LastDailyTime = new DateTime(CryptoPlayerPrefs.GetLong("DailyGivenTime", 0));
		
		if(DailyToTime.AddDays(-1) > LastDailyTime)
			SetNewDaily();
	}

	/// <summary>
	/// Overwrites slot 0 even if its daily was not finished.
	/// </summary>
	void SetNewDaily()
	{
		SetToTime();
		SetNewObjective(0);
	}

	public DateTime DailyToTime
	{
		get;
		private set;
	}

	/// <summary>
	/// Hours 0–16 target today's 17:00; from 17:00 on, tomorrow's. When the timer fires at 17:00,
	/// the next target is therefore a day later.
	/// </summary>
	void SetToTime()
	{
		var now = DateTime.Now;

		DailyToTime = new DateTime(now.Year, now.Month, now.Day, 17, 00, 00);

		if(now.Hour > 16)
			DailyToTime = DailyToTime.AddDays(1);
	}

	/// <summary>
	/// The target is ValueConst shifted by LevelStarted/ValueDivider and then clamped. Example for
	/// WinWithLessHeathThanX: const 50, divider 2 and level 21 give 50-10=40; level 93 gives 4,
	/// raised to 5. CollectXCoins: const 500, divider 10 and level 27 give 500+20*10=700. Slot 0
	/// also takes the highest race available at its start level.
	/// </summary>
	void SetObjectiveValues(int index)
	{
		switch(CurrentObjectiveList[index].Type)
		{
			case ObjTypes.WinWithLessHeathThanX:
				CurrentObjectiveList[index].value1 = RoundToFive(Mathf.Max(5, (int)CurrentObjectiveList[index].ValueConst - (int)(CurrentObjectiveList[index].LevelStarted / CurrentObjectiveList[index].ValueDivider)));
				break;
			case ObjTypes.WinUnderXSeconds:
				CurrentObjectiveList[index].value1 = Mathf.Max(20, (int)CurrentObjectiveList[index].ValueConst - (int)(CurrentObjectiveList[index].LevelStarted / CurrentObjectiveList[index].ValueDivider));
				break;
			case ObjTypes.LoseRoundToOpponentWithXHealth:
				CurrentObjectiveList[index].value1 = RoundToFive(Mathf.Max(5, (int)CurrentObjectiveList[index].ValueConst - (int)(CurrentObjectiveList[index].LevelStarted / CurrentObjectiveList[index].ValueDivider)));
				break;
			case ObjTypes.DontDealDamageForXSeconds:
			case ObjTypes.AirTime:
				CurrentObjectiveList[index].value1 = Mathf.Min(60, (int)CurrentObjectiveList[index].ValueConst + (int)(CurrentObjectiveList[index].LevelStarted / CurrentObjectiveList[index].ValueDivider));
				break;
			case ObjTypes.CollectXCoins:
				CurrentObjectiveList[index].value1 = (int)CurrentObjectiveList[index].ValueConst + (int)(RoundDownToTen(CurrentObjectiveList[index].LevelStarted) * CurrentObjectiveList[index].ValueDivider);
				break;
			default:
				CurrentObjectiveList[index].value1 = (int)CurrentObjectiveList[index].ValueConst + (int)(CurrentObjectiveList[index].LevelStarted / CurrentObjectiveList[index].ValueDivider);
				break;
		}

		if(index == 0)
			CurrentObjectiveList[index].eggRaceValue = EggTypeManager.GetHighestRaceForLevel(CurrentObjectiveList[index].LevelStarted).RaceType;
	}

	/// <summary>
	/// Rounds up: 42 gives 45, 40 stays 40.
	/// </summary>
	int RoundToFive(int input)
	{
		return Mathf.CeilToInt(input / 5f) * 5;
	}

	/// <summary>
	/// Rounds down: 27 gives 20.
	/// </summary>
	int RoundDownToTen(int input)
	{
		return Mathf.FloorToInt(input / 10f) * 10;
	}

	/// <summary>
	/// Shows the hours, minutes and seconds components only; the target is at most one day ahead.
	/// </summary>
	public string TimeRemainingForNextDaily()
	{
		TimeSpan differenceSeconds = DailyToTime - DateTime.Now;
		return string.Format("{0:D2}:{1:D2}:{2:D2}",  differenceSeconds.Hours, differenceSeconds.Minutes, differenceSeconds.Seconds);
	}
}
