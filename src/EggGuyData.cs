/*
 * Describes one egg fighter within a race and keeps its per-player state in encrypted prefs. Init
 * derives the tier and the Jump, Damage and Armor stats from the owning race. It must run after
 * Race and indexInRace are set, because the stats and the heat and purchase keys all read them.
 * Heat is stored as a fraction plus a timestamp. Reads decay it in whole energy steps, and writes
 * reset the timestamp and raise EggHeatChanged.
 */
using System;
using UnityEngine;

[Serializable]
public class EggGuyData {

    public GameEventManager.GameEvent EggHeatChanged;
    public int MinLvlRequared;
    private float MinsPerEnergy;
    public int Price;
    public Color TailEffectColor;
    public string TextureResourceName;
    /// <summary>
    /// Held as object and cast back in Race, so any value that is not an EggRaceData reads as null.
    /// </summary>
    private object _race;
    private Texture loadedImage;
    public int TierOverLoad = -1;

    public EggRaceData Race {
        get { return _race as EggRaceData; }
        set { _race = value; }
    }

    public int indexInRace { get; set; }

    public int indexAll { get; set; }

    public Texture EggTexture {
        get {
            // Loads on first access and caches the result; a failed load leaves null, so the next
            // access tries again.
            if (loadedImage == null) {
                loadedImage = Resources.Load<Texture>(TextureResourceName);
            }
            return loadedImage;
        }
    }

    public int Tier { get; private set; }

    public int Jump { get; private set; }

    public int Damage { get; private set; }

    public int Armor { get; private set; }

    public float HeatPerEnergy { get; private set; }

    public float CurrentHeat {
        get {
            // The fraction sits under the key plus "c" and its write time under the key plus "t".
            // Heat drops by HeatPerEnergy for each full MinsPerEnergy elapsed. With 3 energies
            // over 60 minutes, a stored 1.0 and 45 minutes passed give int(45/20)=2 steps, so 1 -
            // 2/3 ≈ 0.33.
            var key = "Engy" + Race.Index + "-" + indexInRace;
            var heat = Mathf.Clamp01(CryptoPlayerPrefs.GetFloat(key + "c", 0f));
            if (heat == 0f) {
                return 0f;
            }
            var savedTime = CryptoPlayerPrefs.GetInt(key + "t", 0);
            var elapsedMins = (StoreManager.GetIntFakeEpoch() - savedTime) / 60f;
            heat -= HeatPerEnergy * (int)(elapsedMins / MinsPerEnergy);
            if (heat <= 0f) {
                // Writing 0 through the setter stores zero with a fresh timestamp and raises
                // EggHeatChanged, so later reads take the early return above.
                CurrentHeat = 0f;
                return 0f;
            }
            return heat;
        }
        set {
            var key = "Engy" + Race.Index + "-" + indexInRace;
            // Each write restarts decay from now, and the stored value is clamped to 0..1.
            CryptoPlayerPrefs.SetInt(key + "t", StoreManager.GetIntFakeEpoch());
            CryptoPlayerPrefs.SetFloat(key + "c", Mathf.Clamp01(value));
            if (EggHeatChanged != null) {
                EggHeatChanged();
            }
        }
    }

    public bool isUnlocked {
        get {
            return ObjManager.CurrentLevel >= MinLvlRequared;
        }
    }

    public bool isBought {
        get { return EggTypeManager.DemoMode || CryptoPlayerPrefsX.GetBool("EggBought" + Race.Index + "-" + indexInRace, false); }
        set {
            CryptoPlayerPrefsX.SetBool("EggBought" + Race.Index + "-" + indexInRace, value);
            CryptoPlayerPrefs.Save();
        }
    }

    public bool isCool {
        // Cool means one more energy step still fits under full heat; with three energies, heat
        // must be below about 0.67.
        get { return CurrentHeat < 1f - HeatPerEnergy; }
    }

    public float GetRemainingMinsToCool() {
        var key = "Engy" + Race.Index + "-" + indexInRace;
        var heat = CryptoPlayerPrefs.GetFloat(key + "c", 0f);
        // Unlike CurrentHeat, this counts down linearly from the raw stored heat. Heat 0.5 over a
        // 60-minute fill needs 30 minutes, so 10 elapsed leaves 20. The result goes negative once
        // that time has passed.
        var minsForHeat = Race.MinutesNeededForFullFill * heat;
        var savedTime = CryptoPlayerPrefs.GetInt(key + "t", 0);
        var elapsedMins = (StoreManager.GetIntFakeEpoch() - savedTime) / 60f;
        return minsForHeat - elapsedMins;
    }

    public void Init() {
        if (TierOverLoad != -1) {
            Tier = TierOverLoad;
        } else {
            // Without an override, each race spans a block of five tiers. For race 2 the base is
            // 10: its first guy steps down to 9, guy 1 gets 11 and guy 3 gets 10+3+2=15. The first
            // guy of race 0 stays at 0.
            Tier = Race.Index * 5;
            if (indexInRace == 0) {
                if (Tier != 0) {
                    Tier--;
                }
            } else {
                Tier += indexInRace + (indexInRace >= 3 ? 2 : 0);
            }
        }

        Jump = (int)(GetTierMultiplier() * Race.Jump);
        Damage = (int)(GetTierMultiplier() * Race.Damage);
        Armor = (int)(GetTierMultiplier() * Race.Armor);
        // These two feed CurrentHeat, which divides by MinsPerEnergy, so heat reads need Init
        // first.
        HeatPerEnergy = 1f / Race.CoolEnergyCount;
        MinsPerEnergy = (float)Race.MinutesNeededForFullFill / Race.CoolEnergyCount;
    }

    public override string ToString() {
        return Race.RaceType + " No " + indexInRace;
    }

    private float GetTierMultiplier() {
        // Each tier adds ten percent: tier 9 gives 1.9, which turns a race Jump of 10 into 19.
        return 1f + Tier * 0.1f;
    }
}
