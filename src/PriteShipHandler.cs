using UnityEngine;

/// <summary>
/// The parrot's ship super power.
/// </summary>
public class PriteShipHandler : MonoBehaviour
{
    public event GameEventManager.GameEvent PowerFinished;

    public void Init(Rigidbody owner, float duration, bool isAI)
    {
    }
}
