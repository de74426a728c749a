using UnityEngine;

/// <summary>
/// The fighter selection panel of the menu.
/// </summary>
public class ManuEggCreationHelper : MonoBehaviour
{
    public void InitWithRace(EggRaceData race, GameObject shownEggModel)
    {
    }
}
