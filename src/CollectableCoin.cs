using UnityEngine;

/// <summary>
/// A coin out of a cracked opponent: the player's egg collects it by touching it, and it counts
/// into the match's collected gold. Uncollected coins vanish after LifeTime seconds.
/// </summary>
public class CollectableCoin : MonoBehaviour
{
    public int Value = 1;
    public float LifeTime = 8f;

    void OnEnable()
    {
        Invoke("Vanish", LifeTime);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject == GameManager.Instance.EggObjectUser)
        {
            MatchManager.CollectedGold += Value;
            CancelInvoke();
            Destroy(gameObject);
        }
    }

    void Vanish()
    {
        Destroy(gameObject);
    }
}
