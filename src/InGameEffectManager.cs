/*
 * Runs the fight's effects through static calls that act on the last awakened instance: shaking
 * the versus bars, toggling the super-bar-full and super-line objects, tinting the environment
 * light, and slow motion. Every time-scale change goes through SetTimeScale, which also rescales
 * the physics step from the value taken on the first Awake. Slow motion drops the scale for a
 * while and then restores NormalTimeScale.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Fight effects: the versus bars shake on hits, slow motion on a crack, the super-bar-full and
/// super-line effects, the environment colour. Normal play runs at a time scale of 1.2, with the
/// physics step scaled to match.
/// </summary>
public class InGameEffectManager : MonoBehaviour
{
    public const float NormalTimeScale = 1.2f;

    /// <summary>
    /// The physics step before any change, taken once.
    /// </summary>
    public static float InitialFixedDeltaTime = 0.02f;
    /// <summary>
    /// Static, so the physics step is taken on the first Awake only; a later scene load would
    /// otherwise read a step already scaled by SetTimeScale.
    /// </summary>
    private static bool initialTaken;
    private static InGameEffectManager instance;

    public GameObject VersusBarUser;
    public GameObject VersusBarOpponent;
    public GameObject SuperBarFullEffectUser;
    public GameObject SuperBarFullEffectOpponent;
    public GameObject SuperLineEffect;
    public Light EnvironmentLight;
    public float SlowMotionScale = 0.3f;
    public float SlowMotionTime = 0.6f;

    void Awake()
    {
        instance = this;
        if (!initialTaken)
        {
            InitialFixedDeltaTime = Time.fixedDeltaTime;
            initialTaken = true;
        }
        SetTimeScale(NormalTimeScale);
        SuperBarFullEffectUser.SetActive(false);
        SuperBarFullEffectOpponent.SetActive(false);
        SuperLineEffect.SetActive(false);
    }

    static void SetTimeScale(float scale)
    {
        Time.timeScale = scale;
        // Keeps physics steps per real second fixed: with a 0.02 initial step, scale 1.2 gives
        // 0.02 and scale 0.3 gives 0.005, both 1/60 s of real time.
        Time.fixedDeltaTime = InitialFixedDeltaTime * scale / NormalTimeScale;
    }

    public static void shakeVersusBarOpponent()
    {
        iTween.ShakePosition(instance.VersusBarOpponent, new Vector3(0.02f, 0.02f, 0), 0.3f);
    }

    public static void shakeVersusBarUser()
    {
        iTween.ShakePosition(instance.VersusBarUser, new Vector3(0.02f, 0.02f, 0), 0.3f);
    }

    public static void shakeHardVersusBar()
    {
        iTween.ShakePosition(instance.VersusBarUser, new Vector3(0.05f, 0.05f, 0), 0.5f);
        iTween.ShakePosition(instance.VersusBarOpponent, new Vector3(0.05f, 0.05f, 0), 0.5f);
    }

    public static void setActiveSuperBarFullEffectUser(bool active)
    {
        instance.SuperBarFullEffectUser.SetActive(active);
    }

    public static void setActiveSuperBarFullEffectOpponent(bool active)
    {
        instance.SuperBarFullEffectOpponent.SetActive(active);
    }

    public static void startSlowMotionEffect()
    {
        instance.StartCoroutine(instance.SlowMotion());
    }

    IEnumerator SlowMotion()
    {
        SetTimeScale(SlowMotionScale);
        // The wait runs in scaled time, so at 0.3 the 0.6 s lasts 2 s of real time; overlapping
        // calls each restore the normal scale when their own wait ends.
        yield return new WaitForSeconds(SlowMotionTime);
        SetTimeScale(NormalTimeScale);
    }

    public static void makeSuperBonusLineEffect(float angle, float duration)
    {
        instance.SuperLineEffect.SetActive(true);
        instance.SuperLineEffect.transform.localRotation = Quaternion.Euler(0, 0, angle);
        // Dropping a pending stop restarts the timer, so an earlier call cannot hide a line that a
        // later call showed.
        instance.CancelInvoke("StopSuperLine");
        instance.Invoke("StopSuperLine", duration);
    }

    void StopSuperLine()
    {
        makeSuperBonusLineEffectStop();
    }

    public static void makeSuperBonusLineEffectStop()
    {
        instance.SuperLineEffect.SetActive(false);
    }

    public static void makeEnvironmentColor(Color color)
    {
        instance.EnvironmentLight.color = color;
    }
}
