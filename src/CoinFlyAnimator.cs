using UnityEngine;

/// <summary>
/// A coin or energy icon flying between two points of the interface: it starts at scaleFrom, shrinks
/// or grows to scaleTo on the way, draws over the given widget, and goes back to its pool on arrival.
/// </summary>
public class CoinFlyAnimator : MonoBehaviour
{
    public float FlyTime = 0.8f;

    public void FlyTo(Vector3 from, Vector3 to, UIWidget refWidget, float scaleFrom = 1f, float scaleTo = 1f)
    {
        transform.position = from;
        transform.localScale = Vector3.one * scaleFrom;
        var queue = GetComponent<RenderQueueModifier>();
        if (queue != null)
        {
            queue.m_target = refWidget;
        }
        iTween.MoveTo(gameObject, iTween.Hash("position", to, "time", FlyTime, "easetype", iTween.EaseType.easeInCubic,
            "onComplete", "Arrived", "onCompleteTarget", gameObject));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * scaleTo, "time", FlyTime));
    }

    void Arrived()
    {
        this.Recycle();
    }
}
