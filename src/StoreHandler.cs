using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The shop panel: a card per gold or energy item (sponsored ones while available), or the race
/// pack card for a race; the missing amount the caller gave; and the please-wait overlay shown
/// while billing answers. A card's click buys its item through StoreManager with the caller's
/// callback.
/// </summary>
public class StoreHandler : Singleton<StoreHandler>
{
    public CoinFlyAnimator GoldFlyPref;
    public CoinFlyAnimator EnergyFlyPref;
    public Color GoldFontColor;
    public Color EnergyFontColor;

    public GameObject ShopPanel;
    public GameObject PleaseWaitPanel;
    public UILabel MissingLabel;
    public UIButton CloseButton;
    public StoreCardInterface[] Cards;
    public RacePackHandler RacePackCard;

    private Action<bool> onDone;

    void Start()
    {
        ShopPanel.SetActive(false);
        PleaseWaitPanel.SetActive(false);
        GoldFlyPref.CreatePool();
        EnergyFlyPref.CreatePool();
        UIEventListener.Get(CloseButton.gameObject).onClick += CloseClicked;
        foreach (var card in Cards)
        {
            UIEventListener.Get(card.gameObject).onClick += CardClicked;
        }
        UIEventListener.Get(RacePackCard.gameObject).onClick += CardClicked;
    }

    public static void OpenPleaseWait(bool open = true)
    {
        Instance.PleaseWaitPanel.SetActive(open);
    }

    /// <summary>
    /// Hides the shop only: a purchase that is still with billing answers its caller later.
    /// </summary>
    public void CloseTheShop()
    {
        ShopPanel.SetActive(false);
    }

    public void InitWithType(StoreManager.StoreItemObject.StoreItemType type, Action<bool> onDone = null, int missingAmount = 0)
    {
        this.onDone = onDone;
        var store = Singleton<StoreManager>.Instance;
        var items = type == StoreManager.StoreItemObject.StoreItemType.GoldPack ? store.StoreGoldItems
            : type == StoreManager.StoreItemObject.StoreItemType.EnergyPack ? store.StoreEnergyItems
            : store.Products.FindAll(x => x.Type == type);
        var shown = items.Where(x => x.Sponsor == StoreManager.StoreItemObject.SponsorType.None || x.Available).ToList();
        var color = type == StoreManager.StoreItemObject.StoreItemType.EnergyPack ? EnergyFontColor : GoldFontColor;
        for (int i = 0; i < Cards.Length; i++)
        {
            Cards[i].gameObject.SetActive(i < shown.Count);
            if (i < shown.Count)
            {
                Cards[i].ShowItem(shown[i], color);
            }
        }
        RacePackCard.gameObject.SetActive(false);
        MissingLabel.gameObject.SetActive(missingAmount > 0);
        MissingLabel.text = missingAmount.ToString();
        ShopPanel.SetActive(true);
    }

    public void InitWithRacePack(EggRaceData race, Action<bool> onDone)
    {
        this.onDone = onDone;
        foreach (var card in Cards)
        {
            card.gameObject.SetActive(false);
        }
        MissingLabel.gameObject.SetActive(false);
        RacePackCard.gameObject.SetActive(true);
        RacePackCard.InitWithRace(race);
        ShopPanel.SetActive(true);
    }

    void CardClicked(GameObject go)
    {
        var item = go.GetComponent<StoreCardInterface>().StoreItemInside;
        var answer = onDone;
        onDone = null;
        Singleton<StoreManager>.Instance.BuyItem(item, answer);
    }

    void CloseClicked(GameObject go)
    {
        CloseTheShop();
        var answer = onDone;
        onDone = null;
        if (answer != null)
        {
            answer(false);
        }
    }
}
