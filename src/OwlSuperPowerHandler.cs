using System;
using UnityEngine;

/// <summary>
/// The owl's power: unseen, the owl strikes the other egg every StrikeInterval seconds until the
/// power's duration is over or the round ends. The super-power controller ends the power on its own
/// timer, so onFinished is left to it and the power stops once.
/// </summary>
public class OwlSuperPowerHandler : MonoBehaviour
{
    public float StrikeDamage = 4f;
    public float StrikeInterval = 1.5f;

    private EggController target;
    private float endTime;
    private float nextStrike;

    public void Init(EggController owner, EggController opponent, float duration, Action onFinished)
    {
        target = opponent;
        endTime = Time.time + duration;
        nextStrike = Time.time + StrikeInterval;
    }

    void Update()
    {
        if (Time.time >= endTime || target == null || !GameManager.GameInProgress)
        {
            Destroy(gameObject);
            return;
        }
        if (Time.time >= nextStrike)
        {
            nextStrike = Time.time + StrikeInterval;
            target.healthReduce(new EggController.HealthReductionMessage(StrikeDamage, target.transform.position));
        }
    }
}
