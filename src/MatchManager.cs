using UnityEngine;

/// <summary>
/// Round and match flow: the winner of each round, the end of the match and its events, and the
/// counters the end screen reads.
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
    public int RoundCount = 1;

    public static float GetWinRatio()
    {
        return 0;
    }

    public void MatchEndCalculation()
    {
    }

    public void EndlessModeOpponentCracked()
    {
    }

    public bool DidUserWin()
    {
        return false;
    }
}
