using UnityEngine;

/// <summary>
/// The menu's cool-down button, which cleans a hot fighter with energy.
/// </summary>
public class CoolDownClicked : MonoBehaviour
{
    public static event GameEventManager.GameEvent CoolDownHappened;
}
