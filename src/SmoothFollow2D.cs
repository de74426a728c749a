using UnityEngine;

/// <summary>
/// The fight camera, following both eggs.
/// </summary>
public class SmoothFollow2D : MonoBehaviour
{
    public float CameraReaction;
    public bool isMatchStarted;

    public static void StopFollowTarget()
    {
    }

    public static void StartFollowTarget()
    {
    }
}
