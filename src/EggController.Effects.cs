/*
 * Declares the egg's health-change event hook and its fly-effect helper.
 */
using UnityEngine;


public partial class EggController
{
    public GameEventManager.GameEvent HealthChanged;
    public FlyEffectHelper FlyEffect;
}
