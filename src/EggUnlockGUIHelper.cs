/*
 * Shows a popup after an objective completes when a race or egg has just become unlockable, and
 * offers to buy it. CheckAndAwardUnlocks picks at most one item per call, ShowRaceUnlock or
 * ShowEggUnlock fills the card, PopThisCard scales it in, and FadeInDone slides the buttons in. A
 * click goes to OkClicked, which buys through PurchaseHandler or closes directly; AfterPurchase
 * scales the card out, and FadeOutDone hides it and runs the stored callback. InsideIsRace,
 * CanBuyEgg, RaceInside and EggInside carry the chosen item between these steps, so they must be
 * set before the popup opens.
 */
using UnityEngine;
using System;
using ObjectiveType = ObjectiveHolder.ObjectiveGroupType;

public class EggUnlockGUIHelper : MonoBehaviour
{
    public EggCardHandler EggCard;
    public TweenPosition BuyNowButtonTween;
    public TweenPosition LaterButtonTween;
    public UILabel Text;
    public GameObject EggUnlockParent;
    public GameObject RaceCard;
    public UITexture RaceTexture;
    public UILabel RacePriceLabel;
    public UILabel BuyNowLabel;

    private EggGuyData EggInside;
    private EggRaceData RaceInside;
    /// <summary>
    /// Kept until the popup closes so that FadeOutDone can run it; it is run directly only when
    /// nothing qualifies.
    /// </summary>
    private System.Action CallBack;
    private bool InsideIsRace;
    private bool CanBuyEgg;

    void Start()
    {
        UIEventListener.Get(BuyNowButtonTween.gameObject).onClick += OkClicked;
        UIEventListener.Get(LaterButtonTween.gameObject).onClick += OkClicked;
    }
    void OnDestroy()
    {
        UIEventListener.Get(BuyNowButtonTween.gameObject).onClick -= OkClicked;
        UIEventListener.Get(LaterButtonTween.gameObject).onClick -= OkClicked;
    }

    public void CheckAndAwardUnlocks(ObjectiveHolder obj, System.Action callback)
    {
        CallBack = callback;
        int currentLevel = ObjManager.CurrentLevel;
        // Daily objectives widen the window to the two levels below. At level 10, items needing
        // level 8, 9 or 10 qualify; for other objectives only items needing exactly 10 do.
        int MinToCheckSpan = currentLevel - (obj.ObjectiveType == ObjectiveType.Daily ? 2 : 0);

        //First check races
        foreach (EggRaceData ERace in Singleton<EggTypeManager>.Instance.EggRace)
        {
            // Each race is tested before its own eggs. The first match returns, so at most one
            // popup appears per call.
            if (ERace.MinLvlRequared <= currentLevel && ERace.MinLvlRequared >= MinToCheckSpan && !ERace.isBought)
            {
                ShowRaceUnlock(ERace);
                Singleton<GameCenterManager>.Instance.SendRaceUnlockAchievement(ERace);
                return;
            }
            //Now Check for eggs
            foreach (EggGuyData EGuy in ERace.GuyList)
            {
                // Eggs are checked even when their race is not owned; ShowEggUnlock then shows the
                // egg without offering to buy it.
                if (EGuy.MinLvlRequared <= currentLevel && EGuy.MinLvlRequared >= MinToCheckSpan
                 && !EGuy.isBought)
                {
                    ShowEggUnlock(EGuy);
                    return;
                }
            }
        }

        // Nothing qualified and no popup will call FadeOutDone, so the caller's continuation runs
        // here.
        if (callback != null)
            callback();
    }

    private void ShowRaceUnlock(EggRaceData race)
    {
        // CanBuyEgg keeps its previous value, but every check that reads it ORs it with
        // InsideIsRace, so a race popup always offers buying.
        InsideIsRace = true;
        RaceInside = race;
        string OpenBuyButt = "\n\n" + Localization.Get("Do You want to buy?");
        Text.text = string.Format(Localization.Get("You've Unlocked {0} Race"), Localization.Get(race.RaceType.ToString())) + OpenBuyButt;
        RacePriceLabel.text = race.Price.ToString();
        EggCard.gameObject.SetActive(false);
        RaceCard.SetActive(true);

        RaceTexture.mainTexture = race.RaceProfileImage;
        PopThisCard();
        // Analytics reports the race through its first egg.
        Singleton<AnalyticsManager>.Instance.SendEggUnlock(race.GuyList[0]);
    }

    private void ShowEggUnlock(EggGuyData egg)
    {
        InsideIsRace = false;
        // An egg can be bought only if its race is owned; otherwise the text says to buy the race
        // and only an Ok button appears.
        CanBuyEgg = egg.Race.isBought;


        EggInside = egg;
        string OpenBuyButt = "\n\n" + Localization.Get("Do You want to buy?");
        Text.text = string.Format(Localization.Get("You've Unlocked a {0} Egg"), Localization.Get(egg.Race.RaceType.ToString())) + (CanBuyEgg ? OpenBuyButt : "\n\n" + string.Format(Localization.Get("Buy {0} race to buy this egg!"), Localization.Get(egg.Race.RaceType.ToString())));
        EggCard.gameObject.SetActive(true);
        RaceCard.SetActive(false);

        EggCard.InitWithEgg(egg, false);
        PopThisCard();
        Singleton<AnalyticsManager>.Instance.SendEggUnlock(egg);

    }

    private void PopThisCard()
    {
        EggUnlockParent.SetActive(true);
        // Starting from zero scale makes the card grow to 1.6 over half a second. iTween calls
        // FadeInDone by name on this object when it finishes, so that method name must stay as it
        // is.
        EggUnlockParent.transform.localScale = Vector3.zero;
        float ScaleTo = 1.6f;
        iTween.ScaleTo(EggUnlockParent, iTween.Hash("scale", Vector3.one * ScaleTo, "islocal", true, "time", 0.5f
           , "easetype", iTween.EaseType.easeOutCubic, "onComplete", "FadeInDone", "onCompleteTarget", gameObject));
    }

    private void FadeInDone()
    {
        LaterButtonTween.delay = 0.2f;
        // The Later button is only shown when a purchase is offered.
        LaterButtonTween.gameObject.SetActive(CanBuyEgg || InsideIsRace);
        if (CanBuyEgg || InsideIsRace)
        {

            // The tween is reset to its start before playing, so the button slides in again each
            // time the popup opens.
            LaterButtonTween.transform.position = LaterButtonTween.from;
            LaterButtonTween.PlayForward();
        }
        BuyNowLabel.text = Localization.Get(CanBuyEgg || InsideIsRace ? "Buy Now" : "Ok");
        BuyNowButtonTween.transform.position = BuyNowButtonTween.from;
        BuyNowButtonTween.PlayForward();
    }

    private void OkClicked(GameObject go)
    {
        // The Later button, or the single Ok button of an egg that cannot be bought, closes the
        // popup without buying.
        if ((CanBuyEgg || InsideIsRace) && go == BuyNowButtonTween.gameObject)
        {
            if (InsideIsRace)
                //buy race and use it
                Singleton<EggTypeManager>.Instance.BuyEggRace(RaceInside, false, PurchaseHandler);
            else
                Singleton<EggTypeManager>.Instance.BuyEggCard(EggInside, false, PurchaseHandler);
        }
        else
            AfterPurchase();
    }

    private void PurchaseHandler(bool isBought)
    {
        // A failed purchase leaves the popup open, so the player can try again or choose Later.
        if (isBought)
        {
            // A newly bought race also becomes the chosen egg, using its first egg.
            if (InsideIsRace)
                Singleton<UserManager>.Instance.ChoosenEggGuy = RaceInside.GuyList[0];

            AfterPurchase();
        }
    }

    private void AfterPurchase()
    {

        BuyNowButtonTween.PlayReverse();
        // The delay is cleared so that both buttons leave together rather than the Later button
        // lagging.
        LaterButtonTween.delay = 0;
        LaterButtonTween.PlayReverse();
        // FadeOutDone is called by name when the scale-out ends.
        iTween.ScaleTo(EggUnlockParent, iTween.Hash("scale", Vector3.zero, "islocal", true, "time", 0.5f
           , "easetype", iTween.EaseType.easeOutCubic, "onComplete", "FadeOutDone", "onCompleteTarget", gameObject));
    }

    private void FadeOutDone()
    {
        EggUnlockParent.SetActive(false);
        if (CallBack != null)
            CallBack();

    }

}
