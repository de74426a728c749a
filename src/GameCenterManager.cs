/*
 * Connects the player to the leaderboard and achievement service and keeps the player's rank on
 * each of five leaderboards. Start activates the Play Games platform and authenticates the player.
 * Only a successful sign-in wires the gold, level and match-end events to score reports and loads
 * every board's rank one after another. Each successful report reloads that board's rank. The
 * ScoreLoading flag allows one rank load at a time. GetFormatedHighestRank picks the board with
 * the best rank and records it, and OpenHighestLeaderboard later opens that board.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

//To track the leaderboard
public class GameCenterManager : Singleton<GameCenterManager>
{
  private const string LocalPlayerLeaderboard = "YOUR_LEADERBOARD_ID_LOCAL_PLAYER";
  private const string LevelLeaderboard = "YOUR_LEADERBOARD_ID_LEVEL";
  private const string MostWinLeaderboard = "YOUR_LEADERBOARD_ID_MOST_WINS";
  private const string EndlessLeaderboard = "YOUR_LEADERBOARD_ID_ENDLESS";
  private const string WealtiestJailbreak = "YOUR_LEADERBOARD_ID_WEALTH";
  /// <summary>
  /// Wealth leaderboard ID in use; Start may replace it, so it is a field rather than a constant.
  /// </summary>
  private string WealtiestLeaderboard = "YOUR_LEADERBOARD_ID_WEALTH";
  private ILeaderboard LocalPlayerLeader;
  private ILeaderboard WealthLeader;
  private ILeaderboard LevelLeader;
  private ILeaderboard MostWinLeader;
  private ILeaderboard EndlessLeader;
  /// <summary>
  /// Ranks start at int.MaxValue, meaning "no rank yet", so an unranked board loses every less-than
  /// comparison in GetFormatedHighestRank.
  /// </summary>
  private int LocalPlayerScore = int.MaxValue;
  private int WealthScore = int.MaxValue;
  private int LevelScore = int.MaxValue;
  private int MostWinScore = int.MaxValue;
  private int EndlessScore = int.MaxValue;
  /// <summary>
  /// Set by SendRankingUpdate; until then OpenHighestLeaderboard shows the generic leaderboard
  /// screen.
  /// </summary>
  public static bool RankingReady = false;
  string highestLeaderBoard;
  /// <summary>
  /// True while a LoadScores request is pending; LoadScoreFromLeaderboard drops any call made
  /// during that time.
  /// </summary>
  bool ScoreLoading = false;
  List<string> OpponentIDSAll;
  public int HighestRank { get; private set; }

  public static GameEventManager.GameEvent RankingChanged = null;

  void Start ()
  {
    // The jailbreak ID must be chosen before the wealth board is created and before
    // GetLeaderboardFromId compares against it.
    if (StoreManager.IsJailBroken)
    {
      WealtiestLeaderboard = WealtiestJailbreak;
    }
    // Default board for OpenHighestLeaderboard until GetFormatedHighestRank picks one.
    highestLeaderBoard = MostWinLeaderboard;
		
    PlayGamesPlatform.DebugLogEnabled = true;
    PlayGamesPlatform.Activate ();
    Social.localUser.Authenticate ((bool success) => {
      if (success) { 
        Debug.Log ("Authentication successful");
        string userInfo = "Username: " + Social.localUser.userName + 
          "\nUser ID: " + Social.localUser.id +
          "\nIsUnderage: " + Social.localUser.underage;
        Debug.Log (userInfo);
        InitLeaderBoardSending ();
      }
      else { Debug.Log ("Authentication failed"); }
    });
  }

  void InitLeaderBoardSending ()
  {
    UserManager.GoldCountChanged += () => {
      ReportScore (WealtiestLeaderboard, UserManager.GoldCount);
    };
    ObjManager.LevelChanged += () => {
      ReportScore (LevelLeaderboard, ObjManager.CurrentLevel);
    };
    MatchManager.GameEnded += GameEndHandler;
    // Reads the saved unique-opponent IDs into a list.
    OpponentIDSAll = new List<string> (CryptoPlayerPrefsX.GetStringArray ("UniqueOpponentsAll"));
    InitLeaderBoard (ref LocalPlayerLeader, LocalPlayerLeaderboard);
    InitLeaderBoard (ref WealthLeader, WealtiestLeaderboard);
    InitLeaderBoard (ref LevelLeader, LevelLeaderboard);
    InitLeaderBoard (ref MostWinLeader, MostWinLeaderboard);
    InitLeaderBoard (ref EndlessLeader, EndlessLeaderboard);
    // Only the endless board is ranked over a week; OpenHighestLeaderboard opens it with the same
    // scope.
    EndlessLeader.timeScope = TimeScope.Week;
    // Loads are nested through callbacks because a load started while another is pending would be
    // dropped. Passing false skips the per-board ranking event, so SendRankingUpdate fires once
    // after the fifth board loads.
    LoadScoreFromLeaderboard (LocalPlayerLeader, false, () => {
      LoadScoreFromLeaderboard (WealthLeader, false, () => {
        LoadScoreFromLeaderboard (LevelLeader, false, () => {
          LoadScoreFromLeaderboard (MostWinLeader, false, () => {
            LoadScoreFromLeaderboard (EndlessLeader, false, () => {
              SendRankingUpdate ();
            });
          });
        });
      });
    });
  }

  /// <summary>
  /// Passed by ref so the matching field is assigned; if the platform returns null, that field
  /// stays null and no ID or scope is set.
  /// </summary>
  void InitLeaderBoard (ref ILeaderboard leader, string ID)
  {
    leader = Social.CreateLeaderboard ();
    if (leader == null)
    {
      return;
    }

    leader.id = ID;
    leader.userScope = UserScope.Global;
    leader.timeScope = TimeScope.AllTime;
  }

  /// <summary>
  /// After the platform accepts the score, the board's rank is reloaded with the GUI update on, so
  /// listeners hear about the new rank.
  /// </summary>
  void ReportScore (string ID, long score)
  {
    Social.ReportScore (score, ID, (bool obj) => {
      if (obj)
      {
        
        ILeaderboard localScore = GetLeaderboardFromId (ID);
        if (localScore != null)
        {
          LoadScoreFromLeaderboard (localScore);
        }
      }
      else
      {
        print ("Problem at sending score of " + ID);
      }
    });
  }

  ILeaderboard GetLeaderboardFromId (string ID)
  {
    
    // The wealth ID is a non-constant field, so it can't be a case label and is checked before the
    // switch. Unknown IDs return null.
    if (ID == WealtiestLeaderboard)
    {
      return WealthLeader;
    }
    switch (ID)
    {
      case LocalPlayerLeaderboard:
        return LocalPlayerLeader;
                
      case LevelLeaderboard:
        return LevelLeader;
                
      case MostWinLeaderboard:
        return MostWinLeader;
                
      case EndlessLeaderboard:
        return EndlessLeader;
                
      default:
        return null;
    }
  }

  /// <summary>
  /// Stores the local user's rank in the field matching leader.id. Ranks of 0 or below leave the
  /// stored rank as it was and raise no event. A call made while another load is pending returns at
  /// once and its callback never runs.
  /// </summary>
  void LoadScoreFromLeaderboard (ILeaderboard leader, bool UpdateGUI = true, System.Action callback = null)
  {
    if (ScoreLoading)
    {
      return;
    }
		
    ScoreLoading = true;
    leader.LoadScores ((bool obj2) => {
      if (obj2)
      {
        if (leader.localUserScore.rank > 0)
        {
          if (leader.id == LocalPlayerLeaderboard)
          {
            LocalPlayerScore = leader.localUserScore.rank;
          }
          else if (leader.id == WealtiestLeaderboard)
          {
            WealthScore = leader.localUserScore.rank;
          }
          else if (leader.id == LevelLeaderboard)
          {
            LevelScore = leader.localUserScore.rank;
          }
          else if (leader.id == MostWinLeaderboard)
          {
            MostWinScore = leader.localUserScore.rank;
          }
          else if (leader.id == EndlessLeaderboard)
          {
            EndlessScore = leader.localUserScore.rank;
          }
          if (UpdateGUI)
          {
            SendRankingUpdate ();
          }
        }
      }
      else
      {
        print ("Problem at loadingScores of " + leader.id);
      }
      // The flag is cleared before the callback runs, so the next load in the chain started by
      // that callback isn't blocked.
      ScoreLoading = false;
      if (callback != null)
        callback ();
    });
  }

  public void SendEndlessScore (int Kills)
  {
    // The achievement below is sent even when the endless board was never created.
    if (EndlessLeader != null)
    {
      ReportScore (EndlessLeaderboard, Kills);
    }
    SendCrackCountAchivement (Kills);
  }

  public void SendRaceUnlockAchievement (EggRaceData Race)
  {
    string gameCenterAchivementID = string.Empty;
    // Race types other than these four leave the ID empty, and nothing is reported.
    switch (Race.RaceType)
    {
      case RaceTypes.Duck:
        gameCenterAchivementID = "YOUR_ACHIEVEMENT_ID_DUCK";
        break;
      case RaceTypes.Chameleon:
        gameCenterAchivementID = "YOUR_ACHIEVEMENT_ID_CHAMELEON";
        break;
      case RaceTypes.Parrot:
        gameCenterAchivementID = "YOUR_ACHIEVEMENT_ID_PARROT";
        break;
      case RaceTypes.Penguin:
        gameCenterAchivementID = "YOUR_ACHIEVEMENT_ID_PENGUIN";
        break;
    }
    if (gameCenterAchivementID != string.Empty)
    {
      IAchievement newAchieve = Social.CreateAchievement ();
      newAchieve.id = gameCenterAchivementID;
      newAchieve.percentCompleted = 100f;
      newAchieve.ReportProgress (null);
    }
  }

  public void SendCrackCountAchivement (int killCount)
  {
    // Progress is kills out of 100 on the 0-100 scale, e.g. 37 kills gives 37 percent; the existing
    // achievement is updated if found, otherwise a new one is reported.
    string gameCenterAchivementID = "YOUR_ACHIEVEMENT_ID_CRACK_COUNT";

    // The return inside the loop exits the callback after the first matching achievement, so no
    // second one is created.
    Social.LoadAchievements ((IAchievement[] obj) => {
      foreach (IAchievement ach in obj)
      {
        if (ach.id == gameCenterAchivementID)
        {
          ach.percentCompleted = killCount;
          ach.ReportProgress (null);
          return;
        }
      }
      IAchievement newAchieve = Social.CreateAchievement ();
      newAchieve.id = gameCenterAchivementID;
      newAchieve.percentCompleted = killCount;
      newAchieve.ReportProgress (null);
    });
  }

  void GameEndHandler ()
  {
    if (MatchManager.LastWinnerWasUser)
    {
      // The win total is stored locally and increased before reporting, so each reported score is
      // the running total, e.g. a stored 4 becomes 5.
      int TotalWins = CryptoPlayerPrefs.GetInt ("TotalWins", 0) + 1;
      CryptoPlayerPrefs.SetInt ("TotalWins", TotalWins);
      ReportScore (MostWinLeaderboard, TotalWins);
    }
  }

  /// <summary>
  /// Marks rankings as ready and notifies subscribers; the log line leaves out the endless rank.
  /// </summary>
  void SendRankingUpdate ()
  {
    RankingReady = true;
    if (RankingChanged != null)
      RankingChanged ();
    print (
            "Leaderboards unique : " + (LocalPlayerScore)
            + " - wealth : " + (WealthScore)
            + " - level : " + (LevelScore)
            + " - mostwins : " + (MostWinScore));
  }

  /// <summary>
  /// A lower rank number is better. Boards are tried in the order most wins, level, local player,
  /// wealth, endless, each needing a strictly lower rank than every board after it, so ties go to
  /// the later board. For example, most wins 12 and level 3 with the others unranked gives the
  /// level text with 3. If every board is unranked, it returns an empty string. It also records the
  /// chosen board for OpenHighestLeaderboard.
  /// </summary>
  public string GetFormatedHighestRank ()
  {
    if (MostWinScore < LevelScore &&
      MostWinScore < WealthScore &&
      MostWinScore < LocalPlayerScore &&
      MostWinScore < EndlessScore)
    {
      highestLeaderBoard = MostWinLeaderboard;
      HighestRank = MostWinScore;
      return string.Format (Localization.Get ("MostWinRank"), MostWinScore);
    }
    if (LevelScore < WealthScore &&
      LevelScore < LocalPlayerScore &&
      LevelScore < EndlessScore)
    {
      highestLeaderBoard = LevelLeaderboard;
      HighestRank = LevelScore;
      return string.Format (Localization.Get ("LevelRank"), LevelScore);
    }
    if (LocalPlayerScore < WealthScore &&
      LocalPlayerScore < EndlessScore)
    {
      highestLeaderBoard = LocalPlayerLeaderboard;
      HighestRank = LocalPlayerScore;
      return string.Format (Localization.Get ("LocalPlayerRank"), LocalPlayerScore);
    }
    if (WealthScore < EndlessScore)
    {
      highestLeaderBoard = WealtiestLeaderboard;
      HighestRank = WealthScore;
      return string.Format (Localization.Get ("WealthRank"), WealthScore);
    }
    if (EndlessScore != int.MaxValue)
    {
      highestLeaderBoard = EndlessLeaderboard;
      HighestRank = EndlessScore;
      return string.Format (Localization.Get ("EndlessRank"), EndlessScore);
    }
    return string.Empty;
  }

  public void OpenHighestLeaderboard ()
  {
    if (RankingReady)
    {
      // The endless board opens with its weekly scope, matching how its rank was loaded.
      if (highestLeaderBoard == EndlessLeaderboard)
        GameCenterPlatform.ShowLeaderboardUI (highestLeaderBoard, TimeScope.Week);
      else
        GameCenterPlatform.ShowLeaderboardUI (highestLeaderBoard, TimeScope.AllTime);
    }
    else
    {
      Social.ShowLeaderboardUI ();
    }
  }
}
