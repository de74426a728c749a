using UnityEngine;

/// <summary>
/// The menu's fighter panel: one card per fighter of the chosen race. A bought fighter is chosen
/// with a click, an unlocked one is bought with gold and then chosen, a locked one stays locked.
/// Choosing frees the fight button, which opens while the fighter's heat is below 1.
/// </summary>
public class ManuEggCreationHelper : MonoBehaviour
{
    public EggCardHandler EggCardPref;
    private EggCardHandler[] EggCards = new EggCardHandler[0];

    void OnDestroy()
    {
        foreach (var card in EggCards)
        {
            UIEventListener.Get(card.Button.gameObject).onClick -= CardClicked;
        }
    }

    /// <summary>
    /// shownEggModel is the model of the race's last chosen fighter, or null when none was chosen.
    /// </summary>
    public void InitWithRace(EggRaceData race, GameObject shownEggModel)
    {
        // Each race gets new cards from the prefab, so nothing of the previous race's cards carries over.
        foreach (var card in EggCards)
        {
            Destroy(card.gameObject);
        }
        EggCards = new EggCardHandler[race.GuyList.Length];
        for (int i = 0; i < EggCards.Length; i++)
        {
            var card = EggCards[i] = Instantiate(EggCardPref);
            card.name = "EggCard" + i;
            card.transform.SetParent(transform, false);
            UIEventListener.Get(card.Button.gameObject).onClick += CardClicked;
            card.EggCardIndex = i;
            card.InitWithEgg(race.GuyList[i]);
            card.StartComeInFromBelowAnimation();
        }

        if (shownEggModel != null)
        {
            Choose(race.GuyList[race.LastChoosenGuyIndex]);
        }
    }

    void CardClicked(GameObject go)
    {
        var card = System.Array.Find(EggCards, x => x.Button.gameObject == go);
        var guy = card.EggGuyInside;
        if (guy.isBought)
        {
            Choose(guy);
        }
        else if (guy.isUnlocked)
        {
            Singleton<EggTypeManager>.Instance.BuyEggCard(guy, true, bought =>
            {
                if (bought)
                {
                    card.EggBuyAnimation();
                    Choose(guy);
                }
            });
        }
    }

    void Choose(EggGuyData guy)
    {
        Singleton<UserManager>.Instance.ChoosenEggGuy = guy;
        Singleton<MainMenuHandler>.Instance.FightButtonLocked = false;
        MainMenuHandler.OpenCoolDownTap(guy.CurrentHeat > 0f);
    }
}
