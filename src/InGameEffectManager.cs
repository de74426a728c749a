using UnityEngine;

/// <summary>
/// Fight effects: versus-bar shakes, slow motion, super-power effects and the time scale.
/// </summary>
public class InGameEffectManager : MonoBehaviour
{
    public static float InitialFixedDeltaTime = 0.02f;

    public static void shakeVersusBarOpponent()
    {
    }

    public static void shakeVersusBarUser()
    {
    }

    public static void shakeHardVersusBar()
    {
    }

    public static void setActiveSuperBarFullEffectUser(bool active)
    {
    }

    public static void setActiveSuperBarFullEffectOpponent(bool active)
    {
    }

    public static void startSlowMotionEffect()
    {
    }

    public static void makeSuperBonusLineEffect(float angle, float duration)
    {
    }

    public static void makeSuperBonusLineEffectStop()
    {
    }

    public static void makeEnvironmentColor(Color color)
    {
    }
}
