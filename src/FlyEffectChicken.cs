/*
 * Turns its whole GameObject on as the fly effect, except on low-end devices, and off to stop it.
 */
using UnityEngine;
public class FlyEffectChicken : FlyEffectHelper 
{
	public override void StartEffect()
	{
		if(StoreManager.IsLowEndDevice())
		{
			return;
		}
		gameObject.SetActive(true);
	}
	
	public override void StopEffect()
	{
		gameObject.SetActive(false);
	}
}
