/*
 * Builds the egg catalogue from the EggRace array and handles gold purchases of single eggs and
 * whole races, store race packs and their refunds, and display models. Start gives every egg its
 * race, an index within the race and a global index, multiplies every price by ten, and marks the
 * first race and each race's first egg as owned. It then sorts the eggs by required level into
 * all, non-in-app and in-app lists. The buy methods check gold and may ask for confirmation;
 * without enough gold they open the gold store for the shortfall. Callbacks receive true only when
 * the purchase went through.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EggTypeManager : Singleton<EggTypeManager> 
{
	public static GameEventManager.GameEvent EggUnlocked = null;
    public static GameEventManager.GameEvent RaceUnlocked = null;

    public EggRaceData[] EggRace = null;
    /// <summary>
    /// Stride for global indices: egg j of race i gets i * MaxEggCountPerRace + j, so races stay
    /// apart only while each has at most this many eggs.
    /// </summary>
    public int MaxEggCountPerRace = 100;
	bool initDone = false;

	public static bool DemoMode = false;

    public List<EggGuyData> ListOfAllGameEggs {get; set;}
    public List<EggGuyData> ListOfAllPurchaseEggs {get; set;}
    public List<EggGuyData> ListOfAllEggsTotal {get; set;}

    // Setup Variables.
    void Start()
    {
        ListOfAllEggsTotal = new List<EggGuyData>(EggRace.Length);

        for (int i = 0; i < EggRace.Length; i++)
        {
            var race = EggRace[i];

            for (int j = 0; j < race.GuyList.Length; j++)
            {
                var guy = race.GuyList[j];
                guy.Race = race;
                guy.indexInRace = j;
                // Race 2, egg 5 with the default stride of 100 gives index 205.
                guy.indexAll = i * MaxEggCountPerRace + j;
                ListOfAllEggsTotal.Add(guy);
                // Changes the egg and race objects in place, so each further run over the same
                // objects multiplies the prices by ten again.
                guy.Price *= 10;

            }

            race.Price *= 10;
        }

        // The first race and, in the loop below, the first egg of every race start out owned; Init
        // runs on each egg only after ownership is set.
        EggRace[0].isBought = true;

        for (int i = 0; i < EggRace.Length; i++)
        {
            var race = EggRace[i];
            race.GuyList[0].isBought = true;
            
            foreach (var item in race.GuyList)
            {
                item.Init();
            }
        }


        // OrderBy is a stable sort, so eggs with equal MinLvlRequared keep race-then-index order,
        // and both filtered lists inherit that order.
        ListOfAllEggsTotal = ListOfAllEggsTotal.OrderBy(x => x.MinLvlRequared).ToList();
        ListOfAllGameEggs = ListOfAllEggsTotal.Where(x => !x.Race.InAppOnly).ToList();
        ListOfAllPurchaseEggs = ListOfAllEggsTotal.Where(x => x.Race.InAppOnly).ToList();

   
    }

    public void BuyEggCard(EggGuyData eggToBuy, bool ShowQuestion = true, System.Action<bool> callback = null)
    {
        // Check if they can afford it.
        if(UserManager.GoldCount >= eggToBuy.Price)
        {
            // Without the question the purchase happens at once; with it, the callback waits for
            // the player's answer and passes it on, false when they decline.
            if(!ShowQuestion)
            {
                HandleBuyNowEgg (eggToBuy);
                
                if (callback != null)
                    callback.Invoke(true);

            }else
                Singleton<YesNoHandle>.Instance.AskBuyCardQuestion(eggToBuy, delegate (bool obj) 
                {
                    if(obj)
                    {
                        HandleBuyNowEgg (eggToBuy);
                    }
                    if (callback != null)
                        callback.Invoke(obj);
                });

        }else
        {
            // Not enough gold opens the gold-pack store for the missing amount, so a price of 500
            // with 320 gold asks for 180, and the callback gets false right away.
            Singleton<StoreHandler>.Instance.InitWithType(StoreManager.StoreItemObject.StoreItemType.GoldPack,
                null,eggToBuy.Price - UserManager.GoldCount);

            if (callback != null)
                callback.Invoke(false);
        }
    }

    private void HandleBuyNowEgg(EggGuyData eggToBuy)
    {
        Singleton<AnalyticsManager>.Instance.SendEggPurchase(eggToBuy);
        eggToBuy.isBought = true;
        
        // Buying an egg also selects it, and the gold is taken after the analytics event has been
        // sent.
        Singleton<UserManager>.Instance.ChoosenEggGuy = eggToBuy;
        UserManager.GoldCount -= eggToBuy.Price;
        if(EggUnlocked !=  null)
            EggUnlocked.Invoke();
    }

    public void BuyEggRace(EggRaceData Race, bool ShowQuestion = true, System.Action<bool> callback = null)
    {
        // Check if they can afford it.
        if(UserManager.GoldCount >= Race.Price)
        {
            
            
            if(!ShowQuestion)
            {
                HandleBuyNowRace (Race);
                
                if (callback != null)
                    callback.Invoke(true);
                
            }else
                Singleton<YesNoHandle>.Instance.AskBuyRaceQuestion(Race, delegate (bool obj) 
                {
                    if(obj)
                    {
                        HandleBuyNowRace (Race);
                    }
                    if (callback != null)
                        callback.Invoke(obj);
                });
            
        }else
        {
            Singleton<StoreHandler>.Instance.InitWithType(StoreManager.StoreItemObject.StoreItemType.GoldPack,
                                                          null , Race.Price - UserManager.GoldCount);
            
            if (callback != null)
                callback.Invoke(false);
        }
    }

    public void HandleBuyNowRace(EggRaceData Race)
    {
        Race.isBought = true;

        UserManager.GoldCount -= Race.Price;
        // A race bought with gold starts on its first egg; that egg is not marked bought here
        // because Start already owns each race's first egg.
        Race.LastChoosenGuyIndex = 0;
        Singleton<UserManager>.Instance.ChoosenEggGuy = Race.GuyList[0];

        if (RaceUnlocked != null)
            RaceUnlocked.Invoke();
    }

    public void HandleRacePackBuy(string StoreID)
    {
        // Finds the race by its store product ID; an unknown ID is logged and ignored.
        var el = EggRace.FirstOrDefault (x => x.RacePackStoreID == StoreID);
        if (el == null)
        {
            Debug.LogError("HandleRacePackBuy has wrong ID " + StoreID);
            return;
        }
        
        el.isBought = true;
        
        foreach (var item in el.GuyList)
        {
            item.isBought = true;
        }

        // Unlike a gold race purchase, a pack selects the race's last egg.
        Singleton<UserManager>.Instance.ChoosenEggGuy = el.GuyList[el.GuyList.Length - 1];
    }
    
    public void HandleRacePackRefund(string StoreID)
    {
        var el = EggRace.FirstOrDefault (x => x.RacePackStoreID == StoreID);
        if (el == null)
        {
            Debug.LogError("HandleRacePackBuy has wrong ID " + StoreID);
            return;
        }
        
        // A refund revokes the race and every egg in it, including the first egg Start owned, and
        // does not change the selected egg.
        el.isBought = false;
        
        foreach (var item in el.GuyList)
        {
            item.isBought = false;
        }
    }
    
    public static GameObject CreateShowEggInstance(EggGuyData guyType)
    {
        // Clones the race's full model and puts this egg's texture on every MeshRenderer;
        // r.material gives each renderer its own material copy, so the shared material is
        // untouched.
        var obj = (GameObject)Instantiate(guyType.Race.ModelFull);
        
        var renerers = obj.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer r in renerers)
            r.material.mainTexture = guyType.EggTexture;
        
        // Removes colliders on the root object only; colliders on children stay.
        foreach (var coll in obj.GetComponents<Collider>())
            Destroy (coll);
        
        
        return obj;
    }

    public static EggGuyData GetSelectedEggOfRace(EggRaceData EggRace)
    {
        // A negative index falls back to the first egg, so -1 returns GuyList[0].
        if (EggRace.LastChoosenGuyIndex < 0)
            return EggRace.GuyList[0];
        return EggRace.GuyList[EggRace.LastChoosenGuyIndex];
    }

    public static EggRaceData GetRaceFromType(RaceTypes type)
    {
        return System.Array.Find(Singleton<EggTypeManager>.Instance.EggRace, x => x.RaceType == type);
    }

    public static EggRaceData GetHighestRaceForLevel(int level)
    {
        // ListOfAllGameEggs is sorted by level, so FindLast finds the highest-level non-in-app egg
        // allowed at this level and returns its race; below every egg's requirement FindLast gives
        // null and reading .Race throws.
        return Singleton<EggTypeManager>.Instance.ListOfAllGameEggs.FindLast(x => x.MinLvlRequared <= level).Race;
    }

    void OnLevelWasLoaded(int levelNo)
    {
        // Only the MainMenu01 scene starts the preload, after a 0.7 second delay.
        if(Application.loadedLevelName == "MainMenu01")
            Invoke("PreLoadRaceImages", 0.7f);
    }

    ResourceRequest _req;
    
    void PreLoadRaceImages()
    {

        foreach (var race in EggRace)
        {
            // Starts async loads of each race's profile image and, for unlocked races, every egg
            // texture; _req holds only the latest request.
            _req = Resources.LoadAsync(race.RaceProfileImageName);
            if(race.isUnlocked)
                foreach (var egg in race.GuyList)
                {
                    _req = Resources.LoadAsync(egg.TextureResourceName);
                }
        }

    }
}
