using System;
using UnityEngine;

/// <summary>
/// The owl's power: unseen, the owl strikes the other egg every StrikeInterval seconds until the
/// power's duration is over (the super-power controller ends the power on its own timer). If the
/// round ends first, the handler stops early and says so through onFinished.
/// </summary>
public class OwlSuperPowerHandler : MonoBehaviour
{
    public float StrikeDamage = 4f;
    public float StrikeInterval = 1.5f;

    private EggController target;
    private Action onFinished;
    private float endTime;
    private float nextStrike;

    public void Init(EggController owner, EggController opponent, float duration, Action onFinished)
    {
        target = opponent;
        this.onFinished = onFinished;
        endTime = Time.time + duration;
        nextStrike = Time.time + StrikeInterval;
    }

    void Update()
    {
        if (Time.time >= endTime)
        {
            Destroy(gameObject);
            return;
        }
        if (target == null || !GameManager.GameInProgress)
        {
            Destroy(gameObject);
            if (onFinished != null)
            {
                onFinished();
            }
            return;
        }
        if (Time.time >= nextStrike)
        {
            nextStrike = Time.time + StrikeInterval;
            target.healthReduce(new EggController.HealthReductionMessage(StrikeDamage, target.transform.position));
        }
    }
}
