using UnityEngine;

/// <summary>
/// The opponent's AI, inside every opponent egg: it jumps toward the player's egg and kicks while
/// airborne (EggController aims the kick), more often the higher its difficulty, and fires its
/// super when its bar is full. It waits during the tutorial.
/// </summary>
public class EggAIDiveKick : MonoBehaviour
{
    public float Difficulty;

    /// <summary>
    /// Seconds between jumps at difficulty 0; each point of difficulty takes off a second.
    /// </summary>
    public float SlowestJumpInterval = 2.5f;

    /// <summary>
    /// The kick comes once the egg falls from the side of the player's egg, or at the latest this
    /// long after the jump.
    /// </summary>
    public float LatestKick = 1.2f;

    private EggController egg;
    private float nextJumpTime;
    private float kickTime = -1;

    void Start()
    {
        egg = GetComponentInParent<EggController>();
        if (MatchManager.CurrentGameMode != MatchManager.GameType.Endless && !TutorialManager.TutorialInAction)
        {
            Difficulty = Singleton<OpponentManager>.Instance.CurrentOpponent.Difficulty;
        }
        nextJumpTime = Time.time + NextInterval();
    }

    float NextInterval()
    {
        return Mathf.Max(0.6f, SlowestJumpInterval - Difficulty) * Random.Range(0.7f, 1.3f);
    }

    void Update()
    {
        if (TutorialManager.TutorialInAction || !GameManager.GameInProgress || egg.Health <= 0)
        {
            return;
        }
        if (egg.SuperComboFillPercent >= 1f)
        {
            GameEventManager.TriggerSuperBarFinishOpponent();
        }
        var user = GameManager.Instance.EggObjectUser.transform.position;
        if (kickTime > 0)
        {
            Vector3 toUser = user - transform.position;
            bool fromTheSide = GetComponentInParent<Rigidbody>().velocity.y < 0 && Mathf.Abs(toUser.x) >= Mathf.Abs(toUser.y);
            if (fromTheSide || Time.time >= kickTime)
            {
                kickTime = -1;
                egg.makeJumpForDiveKick();
            }
        }
        if (Time.time >= nextJumpTime)
        {
            nextJumpTime = Time.time + NextInterval();
            // A positive value tilts the jump toward world -x, as a tap on the right of the (mirrored) screen does.
            float toward = Mathf.Clamp((transform.position.x - user.x) / 6f, -1f, 1f);
            egg.makeJumpForDiveKick(toward);
            kickTime = Time.time + LatestKick;
        }
    }
}
