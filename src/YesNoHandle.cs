using System;
using UnityEngine;

/// <summary>
/// The modal yes/no dialog.
/// </summary>
public class YesNoHandle : Singleton<YesNoHandle>
{
    public void AskBuyCardQuestion(EggGuyData egg, Action<bool> answer)
    {
    }

    public void AskBuyRaceQuestion(EggRaceData race, Action<bool> answer)
    {
    }

    public void AskExitGameQuestion(Action<bool> answer)
    {
    }

    public void AskQuestion(string text, Action<bool> answer, Texture icon = null, int price = 0, bool priceIsGold = true)
    {
    }

    public void SetPrice(int price)
    {
    }
}
