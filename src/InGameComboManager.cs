using UnityEngine;

/// <summary>
/// Hit chains in a fight, the head-block event and the combo timers.
/// </summary>
public class InGameComboManager : MonoBehaviour
{
    public static event GameEventManager.GameEvent HeadBlock;

    public static void hitByUser()
    {
    }

    public static void hitByOpponent()
    {
    }

    public static void hitHeadBlock()
    {
    }
}
