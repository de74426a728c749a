using UnityEngine;

/// <summary>
/// One penguin of the penguin super power.
/// </summary>
public class PenguenKamikazeHandler : MonoBehaviour
{
    public void RaiseFromEarth(Rigidbody owner, Vector3 startPos, float delay, bool ownerIsUser)
    {
    }

    public void DestroyMe()
    {
    }
}
