using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Round and match flow. A match is best of three rounds and each round is a load of the fight
/// scene, so the match state lives here, on the Managers prefab. A round ends once: the cracked egg
/// loses, or on time-out the lower share of health loses (a tie is the user's loss). Two round
/// wins end the match.
/// </summary>
public class MatchManager : Singleton<MatchManager>
{
    public enum GameType
    {
        Single,
        Endless
    }

    public static GameType CurrentGameMode { get; set; }

    public static event GameEventManager.GameEvent GameStarted;
    public static event GameEventManager.GameEvent GameEnded;
    public static event GameEventManager.GameEvent RoundEnded;
    public static event GameEventManager.GameEvent PerfectWin;
    public static event GameEventManager.GameEvent SuperWin;

    public static int FirstHitCount;
    public static int PerfectHitCount;
    public static int MaxCombo;
    public static int CollectedGold;
    public static int[] EndlessCrackCounts = new int[8];
    public static int EndlessTotalEggCount;
    public static bool isGameEnd;
    public static bool LastWinnerWasUser;

    public bool SuperFinish;
    public bool PerfectFinish;
    public int Player1WinCount;
    public int Player2WinCount;
    public int RoundCount = 1;

    /// <summary>
    /// Seconds from the decision of a round to the next round's load, and to the end of the match.
    /// </summary>
    public float NextRoundDelay = 4f;
    public float MatchEndDelay = 3f;
    public float EndlessEggDelay = 2f;

    private bool nextRoundPending;
    private bool lastRoundWasSuper;
    private bool lastRoundWasPerfect;

    void Start()
    {
        SceneManager.sceneLoaded += SceneLoaded;
    }

    new void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneLoaded;
    }

    void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "GameScene01")
        {
            // Leaving the fight drops a pending round or match end.
            CancelInvoke();
            nextRoundPending = false;
            return;
        }
        if (nextRoundPending)
        {
            nextRoundPending = false;
            return;
        }
        StartMatch();
    }

    void StartMatch()
    {
        FirstHitCount = 0;
        PerfectHitCount = 0;
        MaxCombo = 0;
        CollectedGold = 0;
        EndlessCrackCounts = new int[8];
        EndlessTotalEggCount = 0;
        isGameEnd = false;
        RoundCount = 1;
        Player1WinCount = 0;
        Player2WinCount = 0;
        SuperFinish = false;
        PerfectFinish = false;
        if (TutorialManager.TutorialInAction)
        {
            return;
        }
        if (GameStarted != null)
        {
            GameStarted();
        }
        EveryplayHelper.StartRecording();
    }

    /// <summary>
    /// Wins over all matches played; a player with no match yet counts as even.
    /// </summary>
    public static float GetWinRatio()
    {
        int wins = CryptoPlayerPrefs.GetInt("MatchWins", 0);
        int played = wins + CryptoPlayerPrefs.GetInt("MatchLosses", 0);
        return played == 0 ? 0.5f : (float)wins / played;
    }

    /// <summary>
    /// Decides the round after a crack or the time-out. Only the first call of a round counts:
    /// it stops the round, so later calls in the same round do nothing.
    /// </summary>
    public void MatchEndCalculation()
    {
        if (!GameManager.GameInProgress)
        {
            return;
        }
        GameManager.GameInProgress = false;

        var user = GameManager.Instance.EggControllerUser;
        var opponent = GameManager.Instance.EggControllerOpponent;
        bool crack = user.Health <= 0 || opponent.Health <= 0;
        if (crack)
        {
            FightTextController.Instance.ShowKo();
        }
        else
        {
            FightTextController.Instance.ShowTimeout();
        }

        if (CurrentGameMode == GameType.Endless)
        {
            // Only the user's crack reaches here in endless: the run is over.
            LastWinnerWasUser = false;
            Singleton<GameCenterManager>.Instance.SendEndlessScore(EndlessTotalEggCount);
            EndRound();
            isGameEnd = true;
            Invoke("FinishMatch", MatchEndDelay);
            return;
        }

        bool userWon = crack
            ? opponent.Health <= 0 && user.Health > 0
            : user.Health / user.MaxHealth > opponent.Health / opponent.MaxHealth;
        LastWinnerWasUser = userWon;
        if (userWon)
        {
            Player1WinCount++;
        }
        else
        {
            Player2WinCount++;
        }
        lastRoundWasPerfect = userWon && user.Health >= user.MaxHealth;
        lastRoundWasSuper = userWon && crack && EggSuperPowerController.PowerActive && EggSuperPowerController.LastPowerWasUser;
        EndRound();

        if (Player1WinCount >= 2 || Player2WinCount >= 2)
        {
            isGameEnd = true;
            Invoke("FinishMatch", MatchEndDelay);
        }
        else
        {
            GameEventManager.TriggerCameraFadeOut();
            Invoke("LoadNextRound", NextRoundDelay);
        }
    }

    void EndRound()
    {
        if (RoundEnded != null)
        {
            RoundEnded();
        }
        GameEventManager.TriggerRoundOver();
    }

    void LoadNextRound()
    {
        RoundCount++;
        nextRoundPending = true;
        Application.LoadLevel("GameScene01");
    }

    void FinishMatch()
    {
        if (CurrentGameMode != GameType.Endless)
        {
            bool userWon = DidUserWin();
            PerfectFinish = userWon && lastRoundWasPerfect;
            SuperFinish = userWon && lastRoundWasSuper;
            string key = userWon ? "MatchWins" : "MatchLosses";
            CryptoPlayerPrefs.SetInt(key, CryptoPlayerPrefs.GetInt(key, 0) + 1);
            if (PerfectFinish && PerfectWin != null)
            {
                PerfectWin();
            }
            if (SuperFinish && SuperWin != null)
            {
                SuperWin();
            }
        }
        // Every finished match heats the fighter by one energy unit.
        var guy = Singleton<UserManager>.Instance.ChoosenEggGuy;
        guy.CurrentHeat += guy.HeatPerEnergy;
        Singleton<FightSceenGUISummoner>.Instance.SummonTopBar();
        EveryplayHelper.TakeThumbnail();
        if (GameEnded != null)
        {
            GameEnded();
        }
    }

    /// <summary>
    /// An endless opponent cracked: it counts by its race, and a new egg rises after a moment.
    /// </summary>
    public void EndlessModeOpponentCracked()
    {
        var cracked = GameManager.Instance.EggControllerOpponent;
        EndlessCrackCounts[cracked.SelectedEgg.Race.Index]++;
        EndlessTotalEggCount++;
        Invoke("SpawnNextEndlessEgg", EndlessEggDelay);
    }

    void SpawnNextEndlessEgg()
    {
        GameManager.Instance.SpawnNewSurvivalEgg(EndlessTotalEggCount);
    }

    public bool DidUserWin()
    {
        return CurrentGameMode != GameType.Endless && Player1WinCount > Player2WinCount;
    }
}
