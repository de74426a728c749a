/*
 * Holds one race's shared settings, the EggGuyData entries in it, and the player's saved purchase
 * and last-picked guy for that race. EggGuyData.Init scales its stats, fill time and fixed energy
 * count into per-guy values, and Index keys every prefs entry the race saves.
 */
using System;
using UnityEngine;

[Serializable]
public class EggRaceData {

    public int Armor;
    public int Damage;
    public int Jump;
    public int EnergyNeededToClean;
    public GameObject FlyEffect;
    public EggGuyData[] GuyList;

    public bool InAppOnly;
    public int Index;
    public int MinLvlRequared;
    public int MinutesNeededForFullFill;
    public GameObject ModelBreaking;
    public GameObject ModelFull;
    public int Price;
    public string RacePackStoreID;
    public string RaceProfileImageName;
    public RaceTypes RaceType;
    public AudioClip[] SoundList;
    public float Weight;
    public float YAdjustmentInCard;
    private int lastPlayedAttackSound;
    private Texture loadedImage;

    /// <summary>
    /// Fixed at three; EggGuyData divides both full heat and the fill time by it.
    /// </summary>
    public int CoolEnergyCount {
        get { return 3; }
    }

    public Texture RaceProfileImage {
        get {
            if (loadedImage == null) {
                loadedImage = Resources.Load<Texture>(RaceProfileImageName);
            }
            return loadedImage;
        }
    }

    public bool isUnlocked {
        get {
            return ObjManager.CurrentLevel >= MinLvlRequared;
        }
    }

    public bool isBought {
        // Demo mode reports every race as bought without reading prefs, and the setter saves right
        // away.
        get { return EggTypeManager.DemoMode || CryptoPlayerPrefsX.GetBool("RaceBought" + Index, false); }
        set {
            CryptoPlayerPrefsX.SetBool("RaceBought" + Index, value);
            CryptoPlayerPrefs.Save();
        }
    }

    public int LastChoosenGuyIndex {
        // Defaults to guy 0, and the setter writes without an explicit save.
        get { return CryptoPlayerPrefs.GetInt("RaceLastEggI" + Index, 0); }
        set { CryptoPlayerPrefs.SetInt("RaceLastEggI" + Index, value); }
    }

    public AudioClip GetAttackSound() {
        // Cycles through SoundList in turn, wrapping the index before the read, so three clips
        // play 0, 1, 2, 0. The list must hold at least one clip.
        if (lastPlayedAttackSound >= SoundList.Length) {
            lastPlayedAttackSound = 0;
        }
        return SoundList[lastPlayedAttackSound++];
    }
}
