/*
 * Base class for fly effects; both hooks do nothing unless a subclass overrides them.
 */
using UnityEngine;
public class FlyEffectHelper : MonoBehaviour 
{
	public virtual void StartEffect()
	{
	}

	public virtual void StopEffect()
	{
	}
}
