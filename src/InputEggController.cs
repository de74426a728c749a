using UnityEngine;

/// <summary>
/// The player's touches on the user egg.
/// </summary>
public class InputEggController : MonoBehaviour
{
    public enum EggControlType
    {
        Tap,
        SwipeAndKick
    }

    public static InputEggController instance;

    public static bool ControllerIsPaused { get; set; }

    public EggControlType CurrentControl;
}
