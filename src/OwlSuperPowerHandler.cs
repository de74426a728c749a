using System;
using UnityEngine;

/// <summary>
/// The owl's super power.
/// </summary>
public class OwlSuperPowerHandler : MonoBehaviour
{
    public void Init(EggController owner, EggController opponent, float duration, Action onFinished)
    {
    }
}
