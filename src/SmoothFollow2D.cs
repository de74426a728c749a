using UnityEngine;

/// <summary>
/// The fight camera: once the match has started it follows the middle of the two eggs, reacting at
/// CameraReaction. A super power can hold it still for a while.
/// </summary>
public class SmoothFollow2D : MonoBehaviour
{
    public float CameraReaction;
    public bool isMatchStarted;

    /// <summary>
    /// The camera never goes below this height, so the ground stays in view.
    /// </summary>
    public float MinHeight = 2f;

    private static bool following = true;

    void Awake()
    {
        following = true;
    }

    public static void StopFollowTarget()
    {
        following = false;
    }

    public static void StartFollowTarget()
    {
        following = true;
    }

    void LateUpdate()
    {
        if (!following || !isMatchStarted)
        {
            return;
        }
        var user = GameManager.Instance.EggObjectUser;
        var opponent = GameManager.Instance.EggObjectOpponent;
        if (user == null || opponent == null)
        {
            return;
        }
        Vector3 middle = (user.transform.position + opponent.transform.position) / 2f;
        Vector3 target = new Vector3(middle.x, Mathf.Max(MinHeight, middle.y), transform.position.z);
        transform.position = Vector3.Lerp(transform.position, target, CameraReaction * Time.deltaTime * 5f);
    }
}
