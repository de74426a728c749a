using UnityEngine;

/// <summary>
/// Hit chains in a fight. Each hit extends its side's chain and fills the hitter's super bar; a
/// chain ends when no hit follows within ComboTime, which lets the hit egg's red bar catch up. The
/// longest chain of the player's hits is the match's MaxCombo.
/// </summary>
public class InGameComboManager : MonoBehaviour
{
    public static event GameEventManager.GameEvent HeadBlock;

    public float ComboTime = 1.5f;
    public float SuperFillPerHit = 0.1f;

    private static InGameComboManager instance;
    private static int userChain;
    private static int opponentChain;
    private static float userChainEnd;
    private static float opponentChainEnd;

    void Awake()
    {
        instance = this;
        userChain = 0;
        opponentChain = 0;
    }

    void Update()
    {
        if (userChain > 0 && Time.time > userChainEnd)
        {
            userChain = 0;
            GameEventManager.TriggerComboTimeFinishedOpponent();
        }
        if (opponentChain > 0 && Time.time > opponentChainEnd)
        {
            opponentChain = 0;
            GameEventManager.TriggerComboTimeFinishedUser();
        }
    }

    public static void hitByUser()
    {
        userChain++;
        MatchManager.MaxCombo = Mathf.Max(MatchManager.MaxCombo, userChain);
        userChainEnd = Time.time + instance.ComboTime;
        GameEventManager.TriggerSuperBarFillUser(instance.SuperFillPerHit);
    }

    public static void hitByOpponent()
    {
        opponentChain++;
        opponentChainEnd = Time.time + instance.ComboTime;
        GameEventManager.TriggerSuperBarFillOpponent(instance.SuperFillPerHit);
    }

    public static void hitHeadBlock()
    {
        if (HeadBlock != null)
        {
            HeadBlock();
        }
        FightTextController.Instance.ShowHeadBlock();
    }
}
