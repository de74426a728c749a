using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Switches emission for the ParticleSystems on this object and its children.
/// </summary>
public class FlyEffectParticle : FlyEffectHelper 
{
	ParticleSystem[] particles; 

	// Use this for initialization
	void Awake () {
		List<ParticleSystem> list = new List<ParticleSystem>(GetComponents<ParticleSystem>());
		// GetComponentsInChildren includes this object too, so its own systems are listed twice.
		list.AddRange(GetComponentsInChildren<ParticleSystem>());
		particles = list.ToArray();
	}
	
	public override void StartEffect()
	{
		if(StoreManager.IsLowEndDevice())
		{
			return;
		}
		foreach(var particle in particles)
		{
			particle.enableEmission = true;
			particle.Play();
		}
	}
	
	public override void StopEffect()
	{
		// Guards against StopEffect being called before Awake has filled the array.
		if(particles != null)
		foreach(var particle in particles)
		{
			particle.enableEmission = false;
		}
	}
}
