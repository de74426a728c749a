using System;
using UnityEngine;

/// <summary>
/// The shop panel: gold and energy packs, race packs, and the please-wait overlay.
/// </summary>
public class StoreHandler : Singleton<StoreHandler>
{
    public CoinFlyAnimator GoldFlyPref;
    public CoinFlyAnimator EnergyFlyPref;
    public Color GoldFontColor;
    public Color EnergyFontColor;

    public static void OpenPleaseWait(bool open = true)
    {
    }

    public void CloseTheShop()
    {
    }

    public void InitWithType(StoreManager.StoreItemObject.StoreItemType type, Action<bool> onDone = null, int missingAmount = 0)
    {
    }

    public void InitWithRacePack(EggRaceData race, Action<bool> onDone)
    {
    }
}
