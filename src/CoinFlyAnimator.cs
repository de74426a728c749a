using UnityEngine;

/// <summary>
/// A coin or energy icon flying between two points of the interface.
/// </summary>
public class CoinFlyAnimator : MonoBehaviour
{
    public void FlyTo(Vector3 from, Vector3 to, UIWidget refWidget, float scaleFrom = 1f, float scaleTo = 1f)
    {
    }
}
