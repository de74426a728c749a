using UnityEngine;

/// <summary>
/// The top bar: gold, energy, level and the objectives tab; the fly targets for coins and energy.
/// </summary>
public class TopBarGuiHandler : MonoBehaviour
{
    public static Transform GoldFlyEndPos;
    public static Transform EnergyFlyEndPos;

    public Transform GoldFlyEndPosL;
    public Transform EnergyFlyEndPosL;

    void Awake()
    {
        GoldFlyEndPos = GoldFlyEndPosL;
        EnergyFlyEndPos = EnergyFlyEndPosL;
    }

    public void OpenObjectivesTab(bool open, float time)
    {
    }

    public void ShakeObjectiveTap()
    {
    }
}
