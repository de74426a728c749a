using UnityEngine;

/// <summary>
/// The player's touches, on the user egg: a new touch makes the egg jump toward its side of the
/// screen, and the next one kicks toward the touch (EggController reads the touch for the kick).
/// Touches on the pause and power buttons are not for the egg.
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

    /// <summary>
    /// Screen height in pixels, from the top, that the HUD's buttons take.
    /// </summary>
    public float HudHeight = 110f;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (ControllerIsPaused || !GameManager.GameInProgress)
        {
            return;
        }
        foreach (var touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began && touch.position.y < Screen.height - HudHeight)
            {
                GameManager.Instance.EggControllerUser.makeJumpForDiveKick(touch.position.x * 2 / Screen.width - 1);
                return;
            }
        }
    }
}
