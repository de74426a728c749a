using UnityEngine;

/// <summary>
/// A coin out of a cracked opponent: the player's egg collects it by touching it, and it counts
/// into the match's collected gold.
/// </summary>
public class CollectableCoin : MonoBehaviour
{
    public int Value = 1;

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject == GameManager.Instance.EggObjectUser)
        {
            MatchManager.CollectedGold += Value;
            Destroy(gameObject);
        }
    }
}
