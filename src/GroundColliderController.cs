/*
 * Plays ground particles at the contact point when something lands on this collider, and again on
 * each contact frame while a body slides faster than 2 units per second. The hay effect is
 * optional; only objects tagged Egg also trigger the map's ground hit effect.
 */
using UnityEngine;

public class GroundColliderController : MonoBehaviour {
    public ParticleSystem effectGroundHitByEggHay;
    public ParticleSystem effectGroundHitByEggSmoke;

    void OnCollisionEnter(Collision collision) {
        Vector3 pos = collision.contacts[0].point;
        // Particles are placed at the contact's x and y with z fixed at 4.
        this.effectGroundHitByEggSmoke.transform.position = new Vector3(pos.x, pos.y, 4);
        this.effectGroundHitByEggSmoke.Play();

        if (this.effectGroundHitByEggHay != null) {
            this.effectGroundHitByEggHay.transform.position = new Vector3(pos.x, pos.y, 4);
            this.effectGroundHitByEggHay.Play();
        }

        if(collision.gameObject.CompareTag("Egg"))
			Singleton<MapMainHandler>.Instance.PlayGroundHitEffect(pos);
    }

    void OnCollisionStay(Collision collision) {
        // Only bodies with a Rigidbody have a speed to check.
        if (collision.rigidbody != null) {
            if (collision.rigidbody.velocity.magnitude > 2) {
                Vector3 pos = collision.contacts[0].point;
                this.effectGroundHitByEggSmoke.transform.position = new Vector3(pos.x, pos.y, 4);
                this.effectGroundHitByEggSmoke.Play();

                if (this.effectGroundHitByEggHay != null) {
                    this.effectGroundHitByEggHay.transform.position = new Vector3(pos.x, pos.y, 4);
                    this.effectGroundHitByEggHay.Play();
                }
            }
        }
    }
}
