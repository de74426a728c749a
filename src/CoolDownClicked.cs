using UnityEngine;

/// <summary>
/// The menu's cool-down button: shown while the chosen fighter is hot, a click pays the race's
/// EnergyNeededToClean to clear the heat, or opens the energy shop for the shortfall.
/// </summary>
public class CoolDownClicked : MonoBehaviour
{
    public static event GameEventManager.GameEvent CoolDownHappened;

    public UIButton Button;
    public UILabel PriceLabel;

    void Awake()
    {
        Button.gameObject.SetActive(false);
        MainMenuHandler.SetCoolDownActive += Show;
        UIEventListener.Get(Button.gameObject).onClick += Clicked;
    }

    void OnDestroy()
    {
        MainMenuHandler.SetCoolDownActive -= Show;
        UIEventListener.Get(Button.gameObject).onClick -= Clicked;
    }

    void Show(bool show)
    {
        Button.gameObject.SetActive(show);
        PriceLabel.text = Singleton<UserManager>.Instance.ChoosenEggGuy.Race.EnergyNeededToClean.ToString();
    }

    void Clicked(GameObject go)
    {
        var guy = Singleton<UserManager>.Instance.ChoosenEggGuy;
        int cost = guy.Race.EnergyNeededToClean;
        if (UserManager.EnergyCount >= cost)
        {
            CoolDown(guy, cost);
        }
        else
        {
            Singleton<StoreHandler>.Instance.InitWithType(StoreManager.StoreItemObject.StoreItemType.EnergyPack, bought =>
            {
                // The purchase may fail or fall short, so the balance is checked again.
                if (bought && UserManager.EnergyCount >= cost)
                {
                    CoolDown(guy, cost);
                }
            }, cost - UserManager.EnergyCount);
        }
    }

    void CoolDown(EggGuyData guy, int cost)
    {
        UserManager.EnergyCount -= cost;
        guy.CurrentHeat = 0;
        if (CoolDownHappened != null)
        {
            CoolDownHappened();
        }
        MainMenuHandler.OpenCoolDownTap(false);
    }
}
