using UnityEngine;

/// <summary>
/// One penguin of the penguin power: after its delay it rises out of the ground at its start place,
/// then flies at the other egg and hits it once, or falls away after LifeTime. A duck that hits it
/// destroys it.
/// </summary>
public class PenguenKamikazeHandler : MonoBehaviour
{
    public float Damage = 3f;
    public float RiseTime = 0.5f;
    public float Speed = 12f;
    public float HitDistance = 1.3f;
    public float LifeTime = 4f;

    private Rigidbody ownerBody;
    private Vector3 startPos;
    private float riseStart;
    private bool ownerIsUser;

    public void RaiseFromEarth(Rigidbody owner, Vector3 startPos, float delay, bool ownerIsUser)
    {
        ownerBody = owner;
        this.startPos = startPos;
        this.ownerIsUser = ownerIsUser;
        riseStart = Time.time + delay;
        transform.position = startPos + Vector3.down * 3;
    }

    void Update()
    {
        if (ownerBody == null || !GameManager.GameInProgress || Time.time > riseStart + LifeTime)
        {
            DestroyMe();
            return;
        }
        if (Time.time < riseStart)
        {
            return;
        }
        if (Time.time < riseStart + RiseTime)
        {
            transform.position = Vector3.Lerp(startPos + Vector3.down * 3, startPos, (Time.time - riseStart) / RiseTime);
            return;
        }
        var target = ownerIsUser ? GameManager.Instance.EggControllerOpponent : GameManager.Instance.EggControllerUser;
        Vector3 toTarget = target.transform.position - transform.position;
        if (toTarget.magnitude <= HitDistance)
        {
            target.healthReduce(new EggController.HealthReductionMessage(Damage, transform.position));
            DestroyMe();
            return;
        }
        transform.position = transform.position + toTarget.normalized * Speed * Time.deltaTime;
    }

    public void DestroyMe()
    {
        this.Recycle();
    }
}
