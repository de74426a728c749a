/*
 * Shows Unity Ads full-screen ads of two kinds. One is a plain video ad after every other ended
 * match, which players who have bought something do not see. The other is a rewarded ad that
 * credits gold or energy only when watched to the end. Start subscribes HandleGameEnded to
 * MatchManager.GameEnded so it can count matches, and ShowEndGameAd reads that count to decide
 * whether to show an ad.
 */
#pragma warning disable //CS0618

using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : Singleton<AdManager>
{
    public static int SocialShareRate = 3;
    private const int VideoAdRate = 2;
    private string GameId = "YOUR_UNITY_ADS_GAME_ID";
    private int MatchCount = 0;
    private bool isInterstitialLoading = false;

    StoreManager.StoreItemObject itemToGift = null;

    public bool EveryPlayAvailable
    {
        get
        {
            return Advertisement.IsReady();
        }   
    }

    void Start()
    {
        MatchManager.GameEnded += HandleGameEnded;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        print("OnApplicationPause is called");
    }

    public void ShowEndGameAd()
    {
        // MatchCount starts at 0 and rises by one per ended game, so with VideoAdRate 2 an ad is
        // tried at counts 0, 2, 4 and so on; after three ended games the count is 3 and nothing
        // shows.
        if (MatchCount % VideoAdRate == 0)
        {
            ShowVideoAd();
        }
    }

    void HandleGameEnded()
    {
        MatchCount++;
    }

    #region Video Ads
    public static bool VideoAdAvailable()
    {
        return Singleton<AdManager>.Instance.EveryPlayAvailable;
    }
    
    public static void ShowVideoAd()
    {
        // Players with StoreManager.HasBoughtSomething set are skipped before readiness is even
        // checked, and the result of a shown ad is only logged.
        if (StoreManager.HasBoughtSomething)
            return;

        if(Advertisement.IsReady())
        {
            ShowOptions o = new ShowOptions();
            o.resultCallback = (result) =>
            {
                Debug.Log(result.ToString());
            };
            Advertisement.Show(null, o);
        }
    }
    #endregion

    public void ShowAddForItem(StoreManager.StoreItemObject item)
    {
        if (Advertisement.IsReady())
        {
            var o = new ShowOptions();
            o.resultCallback = (result) =>
            {
                // Only a fully watched ad pays out; a skipped or failed result grants nothing, and
                // any item type other than GoldPack adds its Amonth to energy.
                if (result == ShowResult.Finished)
                {
                    if (item.Type == StoreManager.StoreItemObject.StoreItemType.GoldPack)
                        UserManager.GoldCount += item.Amonth;
                    else
                        UserManager.EnergyCount += item.Amonth;
                }
            };
            Advertisement.Show(null, o);
        }
    }
}
