using UnityEngine;

/// <summary>
/// The player's gold and energy, kept in the save, and the fighter chosen for the next match,
/// kept by its global index and never null.
/// </summary>
public class UserManager : Singleton<UserManager>
{
    public static event GameEventManager.GameEvent GoldCountChanged;

    private EggGuyData choosenEggGuy;

    public static int GoldCount
    {
        get { return CryptoPlayerPrefs.GetInt("GoldCount", 0); }
        set
        {
            CryptoPlayerPrefs.SetInt("GoldCount", value);
            if (GoldCountChanged != null)
            {
                GoldCountChanged();
            }
        }
    }

    public static int EnergyCount
    {
        get { return CryptoPlayerPrefs.GetInt("EnergyCount", 0); }
        set { CryptoPlayerPrefs.SetInt("EnergyCount", value); }
    }

    /// <summary>
    /// Restored from the save on first use, after EggTypeManager has linked the fighters; falls back
    /// to the first fighter of the first race, which is always bought.
    /// </summary>
    public EggGuyData ChoosenEggGuy
    {
        get
        {
            if (choosenEggGuy == null)
            {
                var all = Singleton<EggTypeManager>.Instance.ListOfAllEggsTotal;
                int saved = CryptoPlayerPrefs.GetInt("ChoosenEggGuy", 0);
                choosenEggGuy = all.Find(x => x.indexAll == saved) ?? all[0];
            }
            return choosenEggGuy;
        }
        set
        {
            choosenEggGuy = value;
            CryptoPlayerPrefs.SetInt("ChoosenEggGuy", value.indexAll);
            value.Race.LastChoosenGuyIndex = value.indexInRace;
        }
    }
}
