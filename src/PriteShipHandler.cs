using UnityEngine;

/// <summary>
/// The parrot's pirate ship: while it sails, its cannon shoots the other egg, on each of the
/// player's taps or, for the AI, every ShotInterval seconds. After the power's duration it raises
/// PowerFinished once and sinks.
/// </summary>
public class PriteShipHandler : MonoBehaviour
{
    public event GameEventManager.GameEvent PowerFinished;

    public float ShotDamage = 3f;
    public float ShotInterval = 1f;

    private Rigidbody ownerBody;
    private bool isAI;
    private float endTime;
    private float nextShot;

    public void Init(Rigidbody owner, float duration, bool isAI)
    {
        ownerBody = owner;
        this.isAI = isAI;
        endTime = Time.time + duration;
        nextShot = Time.time + ShotInterval;
    }

    void Update()
    {
        if (ownerBody == null)
        {
            Destroy(gameObject);
            return;
        }
        if (Time.time >= endTime)
        {
            if (PowerFinished != null)
            {
                PowerFinished();
            }
            Destroy(gameObject);
            return;
        }
        bool fire = isAI ? Time.time >= nextShot : Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
        if (fire && Time.time >= nextShot - ShotInterval / 2)
        {
            nextShot = Time.time + ShotInterval;
            var owner = ownerBody.GetComponent<EggController>();
            var target = owner.isUserEgg ? GameManager.Instance.EggControllerOpponent : GameManager.Instance.EggControllerUser;
            target.healthReduce(new EggController.HealthReductionMessage(ShotDamage, target.transform.position));
        }
    }
}
