/*
 * A pooled duck projectile that drops onto a target point, damages the first opposing egg it
 * touches and then explodes and returns itself to the pool. PlayAnimationOnTouch launches it and
 * records the launching egg, and OnCollisionEnter later reads that egg, so the launch call must
 * come first. The fly and explosion particle instances are static: the first duck to need one
 * spawns it, and every duck after that moves and replays it. A static hit counter shared by all
 * ducks caps how many hits deal damage.
 */
using UnityEngine;

public class DuckTargetObject : MonoBehaviour
{
	/// <summary>
	/// Cap on the shared NumberOfEggsHit; once it is reached, egg hits still explode the duck and
	/// count for combos but deal no damage.
	/// </summary>
	private const int 	MaxDamage = 15;

	public static  int 	NumberOfEggsHit;

	public  	  float Damage;	
	/// <summary>
	/// Rigidbody of the launching egg, used to ignore hits on itself and to decide which side gets
	/// credit for a hit.
	/// </summary>
	private Rigidbody AllMighty;
	public 		  ParticleSystem ExplodeEffect;
	public        AudioClip ExplodeSound;

	private static ParticleSystem ExplodeEffectInstance;

	public AudioClip[] 	FlySound;
	public 		  ParticleSystem TargetEffect;
	
	private   static ParticleSystem TargetEffectInstance = null;
	private Rigidbody rigidBody;
	private AudioSource audioSource;
	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		rigidBody = GetComponent<Rigidbody>();
	}

	public void PlayAnimationOnTouch(Vector3 target, Rigidbody creator)
	{
		AllMighty = creator;

		// Starts 15 units above the target so the downward force drops it onto that point.
		transform.position = target + Vector3.up * 15;

		if(TargetEffectInstance == null)
		{
			TargetEffectInstance = ObjectPoolExtensions.Spawn<ParticleSystem>(TargetEffect);
		}

		TargetEffectInstance.transform.position = target;
		TargetEffectInstance.Play();

		// Rotation is reset on every launch, so a reused duck starts upright before the spin
		// torque is applied.
		rigidBody.rotation = Quaternion.identity;
		rigidBody.AddTorque(0, 0, 5);
		rigidBody.AddForce(0, -50, 0);

    	// The int overload of Random.Range excludes its maximum, so any clip index from 0 to
    	// Length-1 can be picked.
    	audioSource.clip = FlySound[Random.Range(0, FlySound.Length)];
    	audioSource.pitch = Random.Range(0.7f, 1.0f);
    	audioSource.Play();
	}

	void OnCollisionEnter(Collision collision)
	{
		if(collision.transform.tag == "Egg" && collision.rigidbody != AllMighty)
		{
			// Example: at 14 hits this hit raises the count to 15 and deals damage; at 15 the
			// damage is skipped.
			if(NumberOfEggsHit < MaxDamage)
			{
				NumberOfEggsHit++;
				collision.rigidbody.transform.GetComponent<EggController>().healthReduce(
					new EggController.HealthReductionMessage(Damage, collision.contacts[0].point));
			}
			
			// Credit goes to the side that launched the duck, not the side that was hit.
			if(AllMighty.GetComponent<EggController>().isUserEgg)
			{
				InGameEffectManager.shakeVersusBarOpponent();
				InGameComboManager.hitByUser();
			}
			else
			{
				InGameEffectManager.shakeVersusBarUser();
				InGameComboManager.hitByOpponent();
			}

			DestroyMe();
		}
		else if(collision.transform.tag == "Ground" || collision.transform.tag == "Border")
		{
			DestroyMe();
		}
		else if(collision.transform.tag == "SuperPowerEgg")
		{
			// A SuperPowerEgg hit destroys the kamikaze, but the duck is not destroyed here and
			// keeps flying.
			PenguenKamikazeHandler kamikaze = collision.transform.GetComponent<PenguenKamikazeHandler>();
			if (kamikaze != null)
			{
				kamikaze.DestroyMe();
			}
		}
	}


	public void DestroyMe()
	{
		NGUITools.PlaySound(ExplodeSound, 1f, Random.Range(0.5f, 1f));
		if(ExplodeEffectInstance == null)
		{
			ExplodeEffectInstance = ObjectPoolExtensions.Spawn<ParticleSystem>(ExplodeEffect);
		}
		ExplodeEffectInstance.transform.position = transform.position;
		ExplodeEffectInstance.Play();
		ObjectPoolExtensions.Recycle<DuckTargetObject>(this);
	}

}
