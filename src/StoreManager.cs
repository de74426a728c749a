/*
 * Manages in-app purchases and daily login rewards. On start it records build info, initialises
 * the Unibill billing layer and, once that is ready, links each locally configured store item to
 * its billing product by id and subscribes to purchase, failure and refund events. BuyItem either
 * starts a real store purchase, keeping the caller's callback and promotion flag in fields until
 * the billing events arrive, or hands sponsored items to the ad or social managers. The completion
 * and refund handlers grant or take back gold, energy, race unlocks and flags. The first load of
 * the main menu starts a coroutine that pays a five-step daily streak bonus using the epoch-time
 * helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class StoreManager : Singleton<StoreManager> {
    public delegate void EventHandler();

    public delegate void PurchaseCompleteHandler(StoreItemObject StoreItem);

    /// <summary>
    /// Factor applied to gold and energy pack amounts when the purchase was started with promotion
    /// active.
    /// </summary>
    public const float PromotionMultiplier = 0.5f;

    /// <summary>
    /// Set in Start from the native check. On a jailbroken device HasBoughtSomething always reads
    /// false, and completed purchases show a video ad and send no analytics.
    /// </summary>
    public static bool IsJailBroken;
    public static bool StoreInitComplate;

    /// <summary>
    /// True only on the run that first writes the FirstBuild key, and CheckDailyGold then skips the
    /// bonus and just reports completion.
    /// </summary>
    public static bool FirstLunch = false;

    /// <summary>
    /// Callback from BuyItem for store purchases. The success or failure handler invokes it once
    /// and then clears it, so a later event cannot fire it again.
    /// </summary>
    private Action<bool> Callback;
    /// <summary>
    /// Makes the daily gold check run only once for the lifetime of this object, even when
    /// MainMenu01 loads again.
    /// </summary>
    private bool GoldChecked;

    public List<StoreItemObject> Products;

    /// <summary>
    /// Set by BuyItem and read on completion to scale gold and energy grants. It is cleared at the
    /// end of HandleStoreItemPurchaseComplete.
    /// </summary>
    private bool Promotion;

    public List<StoreItemObject> StoreEnergyItems;

    public List<StoreItemObject> StoreGoldItems;

    private StoreItemObject StoreItemInProgress;

    /// <summary>
    /// Bonus Gold Event
    /// </summary>
    public static event GameEventManager.GameEventWithIntParameter DailyGoldAvailable;

    private static string BUILD_NO {
        get { return "1.1.0"; }
    }

    public static bool HasBoughtSomething {
        // Reads true only when the stored flag is set, the device is not jailbroken and the
        // Facebook tester check is false. The setter writes only the stored flag.
        get { return !IsJailBroken && CryptoPlayerPrefsX.GetBool("HasBoughtSomething") && !FacebookManager.isTester(); }
        private set { CryptoPlayerPrefsX.SetBool("HasBoughtSomething", value); }
    }

    public static bool HasCoinDubler {
        get { return CryptoPlayerPrefsX.GetBool("HasCoinDubler"); }
        private set { CryptoPlayerPrefsX.SetBool("HasCoinDubler", value); }
    }

    public StoreItemObject ObjectiveSkipItem {
        // Returns the first ObjectiveSkip item in Products, or null if there is none.
        get { return Products.Find(x => x.Type == StoreItemObject.StoreItemType.ObjectiveSkip); }
    }

    public event EventHandler StoreReady;
    public event EventHandler DailyBonusCheckComplete;
    public event PurchaseCompleteHandler PurchaseComplete;

    // Use this for initialization
    private void Start() {
        print("Build No " + BUILD_NO);

        CryptoPlayerPrefs.SetString("Build", BUILD_NO);

        // A missing FirstBuild key marks the first launch. The key then keeps the build the app
        // first ran on, so later launches leave FirstLunch false.
        if (!CryptoPlayerPrefs.HasKey("FirstBuild")) {
            FirstLunch = true;
            CryptoPlayerPrefs.SetString("FirstBuild", BUILD_NO);
        }

        // The ready handler is attached before Initialise so that a readiness report raised during
        // initialisation still reaches it.
        Unibiller.onBillerReady += onInitialised;
        Unibiller.Initialise();
        IsJailBroken = OBJCPlugin.IsJailbroken();

        if (IsJailBroken) {
            print("Device is JAILBROKEN");
        }

        SceneManager.sceneLoaded += SceneLoaded;
    }

    private void OnDestroy() {
        SceneManager.sceneLoaded -= SceneLoaded;
    }

    private void SceneLoaded(Scene arg0, LoadSceneMode arg1) {
        // Only the first MainMenu01 load starts the bonus check; other scenes and later loads are
        // ignored.
        if (!GoldChecked && arg0.name == "MainMenu01") {
            GoldChecked = true;
            StartCoroutine(CheckDailyGold());
        }
    }

    /// <summary>
    /// For any state other than CRITICAL_ERROR, items are linked, the purchase handlers are
    /// attached and StoreReady is raised. On a critical error none of this happens and
    /// StoreInitComplate stays false.
    /// </summary>
    private void onInitialised(UnibillState result) {
        if (result != UnibillState.CRITICAL_ERROR) {
            MatchReceivedProductsWithLocal(StoreGoldItems);
            MatchReceivedProductsWithLocal(StoreEnergyItems);
            MatchReceivedProductsWithLocal(Products);
            Unibiller.onPurchaseComplete += purchaseSuccessfulEvent;
            Unibiller.onPurchaseFailed += purchaseFailedEvent;
            Unibiller.onPurchaseRefunded += HandleonPurchaseRefunded;
            StoreInitComplate = true;

            if (StoreReady != null) {
                StoreReady();
            }
        }
    }

    /// <summary>
    /// Pairs each local item with the first billing product whose Id equals its AppleId. Items with
    /// no match keep a null UnibillItem, which BuyItem treats as a failed purchase.
    /// </summary>
    private void MatchReceivedProductsWithLocal(List<StoreItemObject> ItemList) {
        foreach (var storagePackItem in ItemList) {
            foreach (PurchasableItem purchasableItem in Unibiller.AllPurchasableItems) {
                if (storagePackItem.AppleId == purchasableItem.Id) {
                    storagePackItem.UnibillItem = purchasableItem;
                    break;
                }
            }
        }
    }

    public void RestorePurchases() {
        Unibiller.restoreTransactions();
    }

    private void ShowPopUpMessage(string title, string message) {
        Prime31.EtceteraAndroid.showAlert(title, message, Localization.Get("Ok"));
    }


    /// <summary>
    /// Store items (Sponsor None) start a billing purchase and wait for purchaseSuccessfulEvent or
    /// purchaseFailedEvent to run the callback. Sponsored items go to the ad or social manager and
    /// get callback(true) at once, before any ad or share has finished.
    /// </summary>
    public void BuyItem(StoreItemObject storeItem, Action<bool> callback = null, bool promotionActive = false) {
        Promotion = promotionActive;
        StoreItemInProgress = storeItem;

        if (storeItem.Sponsor == StoreItemObject.SponsorType.None) {
            // An item with no linked billing product shows the failure popup and returns without
            // calling or storing the callback.
            if (storeItem.UnibillItem == null) {
                ShowPopUpMessage(Localization.Get("PurchaseFailTitle"), Localization.Get("PurchaseFailMessage"));
                return;
            }

            StoreHandler.OpenPleaseWait();
            Callback = callback;

            print("Item Buy is called for " + storeItem.AppleId);
            Unibiller.initiatePurchase(storeItem.UnibillItem, string.Empty);

            Singleton<StoreHandler>.Instance.CloseTheShop();
        }
        else if (storeItem.Sponsor == StoreItemObject.SponsorType.Everyplay) {
            Singleton<AdManager>.Instance.ShowAddForItem(storeItem);
        }
        else if (storeItem.Sponsor == StoreItemObject.SponsorType.Facebook) {
            // Without a Facebook login this call only starts the login; the social buy is not made
            // in the same call.
            if (!FB.IsLoggedIn)
                Singleton<FacebookManager>.Instance.LoginWithFacebook();
            else
                Singleton<FacebookManager>.Instance.MakeASocialBuy(storeItem);
        }
        else if (storeItem.Sponsor == StoreItemObject.SponsorType.FacebookFriend) {
            if (!FB.IsLoggedIn)
                Singleton<FacebookManager>.Instance.LoginWithFacebook();
            else
                Singleton<FacebookManager>.Instance.MakeASocialBuy(storeItem);
        }
        else if (storeItem.Sponsor == StoreItemObject.SponsorType.Twitter) {
            Singleton<FacebookManager>.Instance.MakeASocialBuy(storeItem);
        }


        if (storeItem.Sponsor != StoreItemObject.SponsorType.None) {
            if (callback != null) {
                callback(true);
            }
        }
    }

    private void purchaseSuccessfulEvent(PurchasableItem obj) {
        StoreHandler.OpenPleaseWait(false);
        // Maps the billing id back to a local item. An unknown id logs an error and grants
        // nothing, and no success popup is shown.
        StoreItemObject storeItem = FindObjectFromAppleId(obj.Id);

        if (storeItem == null) {
            Debug.LogError("Product id in inn app purchase is wrong :" + obj.Id);
            return;
        }

        HandleStoreItemPurchaseComplete(storeItem);
        ShowPopUpMessage(Localization.Get("PurchaseSuccessTitle"), Localization.Get("PurchaseSuccessMessage"));
    }

    /// <summary>
    /// Reverses what HandleStoreItemPurchaseComplete granted for each type. Counts drop by the full
    /// Amonth, an ObjectiveSkip refund lowers the current level by one, and HasBoughtSomething is
    /// left as it is.
    /// </summary>
    private void HandleonPurchaseRefunded(PurchasableItem obj) {
        StoreItemObject storeItem = FindObjectFromAppleId(obj.Id);
        if (storeItem == null) {
            Debug.LogError("Product id in HandleonPurchaseRefunded is wrong :" + obj.Id);
            return;
        }
        switch (storeItem.Type) {
            case StoreItemObject.StoreItemType.EnergyPack:
                UserManager.EnergyCount -= storeItem.Amonth;
                break;
            case StoreItemObject.StoreItemType.GoldPack:
                UserManager.GoldCount -= storeItem.Amonth;
                break;
            case StoreItemObject.StoreItemType.ObjectiveSkip:
                ObjManager.CurrentLevel--;
                break;
            case StoreItemObject.StoreItemType.OwlUnlock:
                // First throws InvalidOperationException when EggRace has no entry for that race.
                Singleton<EggTypeManager>.Instance.EggRace.First(x => x.RaceType == RaceTypes.Owl).isBought = false;
                break;
            case StoreItemObject.StoreItemType.SnakeUnlock:
                Singleton<EggTypeManager>.Instance.EggRace.First(x => x.RaceType == RaceTypes.Snake).isBought = false;
                break;
            case StoreItemObject.StoreItemType.EagleUnlock:
                Singleton<EggTypeManager>.Instance.EggRace.First(x => x.RaceType == RaceTypes.Eagle).isBought = false;
                break;
            case StoreItemObject.StoreItemType.CoinDubler:
                HasCoinDubler = false;
                break;
            case StoreItemObject.StoreItemType.RacePack:
                Singleton<EggTypeManager>.Instance.HandleRacePackRefund(obj.Id);
                break;
        }
    }

    /// <summary>
    /// Closes the wait dialog, shows the failure popup and reports false to the pending callback
    /// once.
    /// </summary>
    private void purchaseFailedEvent(Unibill.PurchaseFailedEvent obj) {
        Debug.Log("purchaseFailedEvent: " + obj.Message);

        StoreHandler.OpenPleaseWait(false);

        ShowPopUpMessage(Localization.Get("PurchaseFailTitle"), Localization.Get("PurchaseFailMessage"));

        if (Callback != null) {
            Callback(false);
            Callback = null;
        }

        AnalyticsManager.AddCredit("BuyItem:Failed:" + obj.PurchasedItem);
    }

    private void purchaseCancelledEvent(PurchasableItem obj) {
        Debug.Log("purchaseCancelledEvent: " + obj.Id);
        StoreHandler.OpenPleaseWait(false);

        if (Callback != null) {
            Callback(false);
            Callback = null;
        }


        AnalyticsManager.AddCredit("BuyItem:Cancelled:" + obj.Id);
    }


    /// <summary>
    /// Applies the item's reward first. It then sets the purchased flag or shows the jailbreak ad,
    /// raises PurchaseComplete, calls the one-shot callback and sends analytics. Promotion is reset
    /// last so the next purchase starts without it.
    /// </summary>
    private void HandleStoreItemPurchaseComplete(StoreItemObject storeItem) {
        if (storeItem.Type == StoreItemObject.StoreItemType.GoldPack) {
            if (Promotion) {
                // With promotion, an Amonth of 1000 adds 500 gold. The cast truncates, so an
                // amount of 5 adds 2.
                UserManager.GoldCount += (int) (storeItem.Amonth*PromotionMultiplier);
            }
            else {
                UserManager.GoldCount += storeItem.Amonth;
            }
        }
        else if (storeItem.Type == StoreItemObject.StoreItemType.EnergyPack) {
            if (Promotion) {
                UserManager.EnergyCount += (int) (storeItem.Amonth*PromotionMultiplier);
            }
            else {
                UserManager.EnergyCount += storeItem.Amonth;
            }
        }
        else if (storeItem.Type == StoreItemObject.StoreItemType.ObjectiveSkip) {
            // Holder should be the ObjectiveHolder the item was created for; the as-cast passes
            // null for anything else.
            Singleton<ObjManager>.Instance.SkipObjective(storeItem.Holder as ObjectiveHolder);
        }
        else if (storeItem.Type == StoreItemObject.StoreItemType.OwlUnlock) {
            Singleton<EggTypeManager>.Instance.HandleBuyNowRace(
                Singleton<EggTypeManager>.Instance.EggRace.First(x => (x.RaceType == RaceTypes.Owl)));
        }
        else if (storeItem.Type == StoreItemObject.StoreItemType.SnakeUnlock) {
            Singleton<EggTypeManager>.Instance.HandleBuyNowRace(
                Singleton<EggTypeManager>.Instance.EggRace.First(x => x.RaceType == RaceTypes.Snake));
        }
        else if (storeItem.Type == StoreItemObject.StoreItemType.EagleUnlock) {
            Singleton<EggTypeManager>.Instance.HandleBuyNowRace(
                Singleton<EggTypeManager>.Instance.EggRace.First(x => x.RaceType == RaceTypes.Eagle));
        }
        else if (storeItem.Type == StoreItemObject.StoreItemType.CoinDubler) {
            HasCoinDubler = true;
        }
        else if (storeItem.Type == StoreItemObject.StoreItemType.RacePack) {
            // Race packs are passed to EggTypeManager by their store id rather than by race.
            Singleton<EggTypeManager>.Instance.HandleRacePackBuy(storeItem.AppleId);
        }

        if (!IsJailBroken) {
            HasBoughtSomething = true;
        }
        else {
            AdManager.ShowVideoAd();
        }

        if (PurchaseComplete != null) {
            PurchaseComplete(storeItem);
        }

        if (Callback != null) {
            Callback(true);
            Callback = null;
        }

        if (!IsJailBroken) {
            AnalyticsManager.AddCredit("BuyItem:Complete:" + storeItem.AppleId);
        }


        Promotion = false;
    }

    public static bool HasItemFromIOS(StoreItemObject item) {
        return true;
    }

    public static bool IsLowEndDevice() {
        // systemMemorySize is in megabytes, so a device reporting under 900 MB counts as low end.
        return SystemInfo.systemMemorySize < 900;
    }


    #region StoreItemObject

    /// <summary>
    /// Serializable so item lists can be set up in the Unity inspector. Holder and UnibillItem are
    /// properties, which Unity does not serialise, so they are filled at runtime.
    /// </summary>
    [Serializable]
    public class StoreItemObject {
        public enum SponsorType {
            None,
            Everyplay,
            Facebook,
            FacebookFriend,
            Twitter,
        }

        public enum StoreItemType {
            GoldPack,
            EnergyPack,
            ObjectiveSkip,
            OwlUnlock,
            CoinDubler,
            RacePack,
            SnakeUnlock,
            EagleUnlock,
        }

        /// <summary>
        /// Quantity of gold or energy granted for packs; a refund subtracts the same value.
        /// </summary>
        public int Amonth;
        /// <summary>
        /// Billing product id, used to link UnibillItem and to find the item when purchase or
        /// refund events arrive.
        /// </summary>
        public string AppleId;
        public string ImageSpriteName;
        /// <summary>
        /// Fallback price shown by GetFormatedPrice when no localised store price is available.
        /// </summary>
        public float PriceUnity;
        public SponsorType Sponsor;

        public StoreItemType Type;


        /// <summary>
        /// For benefit of object holder property
        /// for not to lost connection between store object
        /// and objective holder when its purchased
        /// while obje being generated 
        /// </summary>
        public object Holder { get; set; }

        public PurchasableItem UnibillItem { get; set; }

        /// <summary>
        /// Everyplay items are available when a video ad can be shown, social items once their
        /// reshare wait has run out, and all others always. The setter does not read the assigned
        /// value; it stamps the current epoch time for the item's social sponsor, which starts a
        /// new wait.
        /// </summary>
        public bool Available {
            get {
                if (Sponsor == SponsorType.Everyplay) {
                    return AdManager.VideoAdAvailable();
                }
                if (Sponsor == SponsorType.Twitter || Sponsor == SponsorType.Facebook || Sponsor == SponsorType.FacebookFriend) {
                    return DaysLeftForReshare.TotalDays <= 0;
                }

                return true;
            }
            set {
                if (Sponsor == SponsorType.Twitter) {
                    CryptoPlayerPrefs.SetLong("TwitterBonusTime", Singleton<StoreManager>.Instance.GetEpochTime());
                }
                else  if (Sponsor == SponsorType.Facebook) {
                    CryptoPlayerPrefs.SetLong("FacebookBonusTime", Singleton<StoreManager>.Instance.GetEpochTime());
                }
                else if (Sponsor == SponsorType.FacebookFriend) {
                    CryptoPlayerPrefs.SetLong("FacebookFriendBonusTime", Singleton<StoreManager>.Instance.GetEpochTime());

                }
            }
        }

        /// <summary>
        /// Time until this social item can be used again: stored share time plus SocialShareRate
        /// days, minus now. With a rate of 3, a share 2.5 days ago leaves about 0.5 days, so
        /// Available is false; a share 4 days ago gives −1 day, so it is true. Other sponsors get a
        /// zero span.
        /// </summary>
        public TimeSpan DaysLeftForReshare {
            get {

                if (Sponsor == SponsorType.Twitter) {
                   return GetDateFromEpoch(CryptoPlayerPrefs.GetLong("TwitterBonusTime"))
                        .AddDays(AdManager.SocialShareRate)
                        .Subtract(GetNow());
                }
                if (Sponsor == SponsorType.Facebook) {
                    return GetDateFromEpoch(CryptoPlayerPrefs.GetLong("FacebookBonusTime"))
                        .AddDays(AdManager.SocialShareRate)
                        .Subtract(GetNow());
                }
                if (Sponsor == SponsorType.FacebookFriend) {
                    return GetDateFromEpoch(CryptoPlayerPrefs.GetLong("FacebookFriendBonusTime"))
                        .AddDays(AdManager.SocialShareRate)
                        .Subtract(GetNow());
                }
                return new TimeSpan();
            }
        }

        /// <summary>
        /// With no localised store price, the price falls back to PriceUnity minus 0.01, so a
        /// PriceUnity of 1 shows "$ 0.99". Otherwise it uses the store's localised price with "₺"
        /// replaced by "TL".
        /// </summary>
        public string GetFormatedPrice() {
            if ((UnibillItem == null) || (string.IsNullOrEmpty(UnibillItem.localizedPriceString))) {
                return "$ " + (PriceUnity - 0.01);
            }
            return UnibillItem.localizedPriceString.Replace("₺", "TL");
        }
    }

    #endregion

    #region Gold bonus

    /// <summary>
    /// Waits one second after the menu loads, then counts whole days since LastBonusTime. On the
    /// same day only DailyBonusCheckComplete is raised. After exactly one day the streak grows by
    /// one; a longer gap restarts it at 1. The new time and streak are saved, DailyGoldAvailable is
    /// raised and the reward is paid; DailyBonusCheckComplete is not raised on this path.
    /// </summary>
    private IEnumerator CheckDailyGold() {
        yield return new WaitForSeconds(1f);
        if (FirstLunch) {
			SendDailyBonusDoneEvent();
            yield break;
        }

        var LastDay = GetDateFromEpoch(CryptoPlayerPrefs.GetLong("LastBonusTime", 0));
        // The cast truncates, so 1.9 days counts as 1 and 23 hours counts as 0.
        var dayCount = (int) (GetNow().Subtract(LastDay)).TotalDays;
        if (dayCount > 0) {
            var BonusLenght = 1;
            if (dayCount == 1) {
                BonusLenght = CryptoPlayerPrefs.GetInt("BonusLenght", 0) + 1;
            }
            // For example, a saved streak of 5 and a login one day later gives 6, which wraps to 1
            // and pays 1000 gold again.
            if (BonusLenght > 5) {
                BonusLenght = 1;
            }
            CryptoPlayerPrefs.SetLong("LastBonusTime", GetEpochTime());
            CryptoPlayerPrefs.SetInt("BonusLenght", BonusLenght);

            if (DailyGoldAvailable != null) DailyGoldAvailable((int) BonusLenght);

            switch (BonusLenght) {
                case 1:
                    UserManager.GoldCount += 1000;
                    break;
                case 2:
                    UserManager.GoldCount += 2500;
                    break;
                case 3:
                    UserManager.EnergyCount += 5;
                    break;
                case 4:
                    UserManager.GoldCount += 7500;
                    break;
                case 5:
                    UserManager.EnergyCount += 10;
                    break;
            }
        }
        else {
			SendDailyBonusDoneEvent();
        }
    }

	public void SendDailyBonusDoneEvent()
	{
        if (DailyBonusCheckComplete != null)
        {
            DailyBonusCheckComplete();
        }
	}

    /// <summary>
    /// Whole seconds between the Unix epoch, converted to local time, and DateTime.Now; the cast
    /// drops the fraction.
    /// </summary>
    public long GetEpochTime() {
        var unixTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
        var unixTimeStampInDays = (DateTime.Now - unixTime);
        return (long) unixTimeStampInDays.TotalSeconds;
    }

    /// <summary>
    /// Converts stored seconds back to a local DateTime plus one hour. GetNow adds the same hour,
    /// so differences between the two, as in CheckDailyGold and DaysLeftForReshare, are not
    /// affected by it.
    /// </summary>
    public static DateTime GetDateFromEpoch(long epochToParse) {
        var unixTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();
        return unixTime.AddSeconds(epochToParse).AddHours(1);
    }

    /// <summary>
    /// Current time rebuilt through GetEpochTime in whole seconds, so it compares the same way as
    /// dates from GetDateFromEpoch. It needs the StoreManager instance to exist.
    /// </summary>
    public static DateTime GetNow() {
        var unixTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();

        return unixTime.AddSeconds(Singleton<StoreManager>.Instance.GetEpochTime()).AddHours(1);
    }

    /// <summary>
    /// Seconds elapsed since a fixed reference day, measured with GetNow and so including its added
    /// hour; the int cast limits the range.
    /// </summary>
    public static int GetIntFakeEpoch() {
        var unixTime = new DateTime(2014, 4, 15, 0, 0, 0, 0).ToLocalTime();
        var unixTimeStampInDays = (GetNow() - unixTime);
        return (int) unixTimeStampInDays.TotalSeconds;
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Searches gold items, then energy items, then Products, and returns the first AppleId match.
    /// A duplicate id in a later list is never returned, and an unknown id gives null.
    /// </summary>
    public StoreItemObject FindObjectFromAppleId(string productId) {
        foreach (StoreItemObject item in StoreGoldItems) {
            if (item.AppleId == productId) {
                return item;
            }
        }

        foreach (StoreItemObject item in StoreEnergyItems) {
            if (item.AppleId == productId) {
                return item;
            }
        }

        foreach (StoreItemObject item in Products) {
            if (item.AppleId == productId) {
                return item;
            }
        }

        return null;
    }


    /// <summary>
    /// Only Owl, Snake and Eagle map to unlock products; any other race, or a missing product,
    /// gives null.
    /// </summary>
    public StoreItemObject GetObjectForRace(RaceTypes Race) {
		var prod = Products;
        switch (Race) {
            case RaceTypes.Owl:
                return prod.Find(x => x.Type == StoreItemObject.StoreItemType.OwlUnlock);
            case RaceTypes.Snake:
                return prod.Find(x => x.Type == StoreItemObject.StoreItemType.SnakeUnlock);
            case RaceTypes.Eagle:
                return prod.Find(x => x.Type == StoreItemObject.StoreItemType.EagleUnlock);
        }
        return null;
    }


    public StoreItemObject GetProductByType(StoreItemObject.StoreItemType itemType) {
        return Products.Find(x => x.Type == itemType);
    }

    /// <summary>
    /// Matches the race's RacePackStoreID against AppleId, giving null if no product has that id.
    /// </summary>
    public StoreItemObject GetRacePackForRace(EggRaceData Race) {
        return Products.Find(x => x.AppleId == Race.RacePackStoreID);
    }


    private void Log(object txt) {
        print(txt);
    }

    #endregion
}
