using System;
using UnityEngine;

/// <summary>
/// The modal yes/no dialog. Each question is answered once: true for Yes, false for No.
/// </summary>
public class YesNoHandle : Singleton<YesNoHandle>
{
    public GameObject Dialog;
    public UILabel QuestionLabel;
    public UITexture Icon;
    public GameObject PriceGroup;
    public UILabel PriceLabel;
    public UIButton YesButton;
    public UIButton NoButton;

    private Action<bool> pendingAnswer;

    void Start()
    {
        Dialog.SetActive(false);
        UIEventListener.Get(YesButton.gameObject).onClick += ButtonClicked;
        UIEventListener.Get(NoButton.gameObject).onClick += ButtonClicked;
    }

    public void AskBuyCardQuestion(EggGuyData egg, Action<bool> answer)
    {
        AskQuestion(Localization.Get("Do You want to buy?"), answer, egg.EggTexture, egg.Price, true);
    }

    public void AskBuyRaceQuestion(EggRaceData race, Action<bool> answer)
    {
        AskQuestion(Localization.Get("Do You want to buy?"), answer, race.RaceProfileImage, race.Price, true);
    }

    public void AskExitGameQuestion(Action<bool> answer)
    {
        AskQuestion(Localization.Get("QuitGame"), answer);
    }

    /// <summary>
    /// Shows the question with an optional picture and price; the price is in gold unless
    /// priceIsGold is false, when it is in energy.
    /// </summary>
    public void AskQuestion(string text, Action<bool> answer, Texture icon = null, int price = 0, bool priceIsGold = true)
    {
        pendingAnswer = answer;
        QuestionLabel.text = text;
        Icon.mainTexture = icon;
        Icon.gameObject.SetActive(icon != null);
        SetPrice(price, priceIsGold);
        Dialog.SetActive(true);
    }

    public void SetPrice(int price)
    {
        SetPrice(price, false);
    }

    void SetPrice(int price, bool priceIsGold)
    {
        PriceGroup.SetActive(price > 0);
        PriceLabel.text = price + (priceIsGold ? " gold" : " energy");
    }

    void ButtonClicked(GameObject go)
    {
        Dialog.SetActive(false);
        var answer = pendingAnswer;
        pendingAnswer = null;
        if (answer != null)
        {
            answer(go == YesButton.gameObject);
        }
    }
}
