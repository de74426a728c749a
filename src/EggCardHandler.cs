/*
 * Shows one fighter card. It picks a background and item groups for the bought, purchasable or
 * locked state, spawns the egg model with a crack overlay whose alpha follows heat, and fills stat
 * bars plus a cool-down countdown. InitWithEgg sets everything up. CheckHeat then reschedules
 * itself for the moment the next heat unit should cool, while FillHeatBarLabel ticks the countdown
 * every second. When heat falls to zero it plays a cleanup effect, flying coins and a spin, then
 * clears the cracks. OnEnable and OnDisable hook level-up and cool-down events, and OnDisable
 * cancels all pending invokes.
 */
using UnityEngine;

public class EggCardHandler : MonoBehaviour
{
    private string backGroundBuy = "01CardBuy";
    private string backGroundClear = "01CardClear";
    private string backGroundLocked = "01CardLocked";

    public UISprite ArmorBar;
    public UILabel ArmorLabel;
    public UISprite BackGround;
    public UIButton Button;
    public GameObject[] BuyItemList;
    public Transform CleanUpEffectPref;
    public AudioClip CleanUpSoundFX;
    public GameObject[] ClearItemList;
    /// <summary>
    /// Second material of the egg mesh; its alpha is set to the heat value, so 0 hides the cracks.
    /// </summary>
    private Material CrackEggMaterial;
    public UISprite DamageBar;
    public UILabel DamageLabel;
    public int EggCardIndex;
    public UI2DSprite HeatBar;
    public UILabel HeatLabel;
    public UISprite JumpBar;
    public UILabel JumpLabel;
    public UILabel LevelNeededLabel;
    private bool Locked;
    public GameObject[] LockedItemList;
    public GameObject ModelPlace;
    public UILabel PricaLabel;
    private GameObject eggModelInstance;
    /// <summary>
    /// Heat seen on the previous CheckHeat call, used to detect the drop to zero.
    /// </summary>
    private float lastHeat;
    /// <summary>
    /// Counts down by one on each FillHeatBarLabel tick and is recomputed only while heat is above
    /// zero.
    /// </summary>
    private int totalSecondsToCoolDown;
    /// <summary>
    /// Opponent cards show a random heat and ignore every later CheckHeat call.
    /// </summary>
    private bool isOpponentCard;
    public EggGuyData EggGuyInside { get; set; }

    private void OnEnable()
    {
        ObjManager.LevelChanged += ResetForLevelUp;
        CoolDownClicked.CoolDownHappened += CheckHeat;
        // Before InitWithEgg has run, EggGuyInside is null and this returns at once.
        CheckHeat();
    }

    private void OnDisable()
    {
        ObjManager.LevelChanged -= ResetForLevelUp;
        CoolDownClicked.CoolDownHappened -= CheckHeat;
        CancelInvoke();
    }

    /// <summary>
    /// A card shown as locked switches to its buy look once a level change unlocks the fighter.
    /// </summary>
    private void ResetForLevelUp()
    {
        if (Locked && EggGuyInside.isUnlocked)
        {
            Locked = false;
            EggUnlockAnimation();
        }
    }

    public void InitWithEgg(EggGuyData eggGuy,bool OpponentCard = false)
    {
        isOpponentCard = OpponentCard;
        EggGuyInside = eggGuy;
        // A card shown again with another fighter drops the locked look of the last one.
        Locked = false;
        foreach (var t in LockedItemList)
        {
            t.SetActive(false);
        }
        // Opponent cards always get the bought look, whatever their purchase state.
        if (eggGuy.isBought || OpponentCard)
        {
            foreach (var t in ClearItemList)
            {
                t.SetActive(true);
            }
            BackGround.spriteName = backGroundClear;
            ModelPlace.transform.localRotation = Quaternion.Euler(0, 180, 0);
        }
        else if (eggGuy.isUnlocked)
        {
            ModelPlace.transform.localRotation = Quaternion.Euler(0, 180, 0);
            foreach (var t in BuyItemList)
            {
                t.SetActive(true);
            }
            foreach (var t in ClearItemList)
            {
                t.SetActive(false);
            }
            BackGround.spriteName = backGroundBuy;
        }
        else
        {
            Locked = true;
            foreach (var t in LockedItemList)
            {
                t.SetActive(true);
            }
            foreach (var t in ClearItemList)
            {
                t.SetActive(false);
            }
            ModelPlace.transform.localRotation = Quaternion.Euler(0, 0, 0);
            BackGround.spriteName = backGroundLocked;
            LevelNeededLabel.text = string.Format(Localization.Get("NeedLevel"), eggGuy.MinLvlRequared);
        }

        // Children are removed from the last one backwards, so the indices still to be visited
        // stay valid while objects are destroyed.
        for (var i = ModelPlace.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(ModelPlace.transform.GetChild(i).gameObject);
        }

        eggModelInstance = EggTypeManager.CreateShowEggInstance(eggGuy);
        eggModelInstance.transform.parent = ModelPlace.transform;
        eggModelInstance.transform.localPosition = new Vector3(0, eggGuy.Race.YAdjustmentInCard, 0);
        eggModelInstance.transform.localScale = Vector3.one;
        eggModelInstance.transform.localRotation = Quaternion.identity;

        // Expects the crack mesh two levels down in the spawned model.
        var modelToEdit =
            eggModelInstance.transform.GetChild(0).GetChild(0).gameObject;
        modelToEdit.layer = 12;
        CrackEggMaterial = modelToEdit.GetComponent<MeshRenderer>().materials[1];
        ChangeCrackAlphaTo(eggGuy.CurrentHeat);
        // A random offset makes the crack pattern differ from card to card.
        CrackEggMaterial.mainTextureOffset = new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f));
        // Stats are on a 0 to 100 scale, so a Jump of 45 fills 0.45 of the bar.
        JumpBar.fillAmount = (eggGuy.Jump)/100f;
        DamageBar.fillAmount = (eggGuy.Damage)/100f;
        ArmorBar.fillAmount = (eggGuy.Armor)/100f;
        JumpLabel.text = eggGuy.Jump.ToString();
        DamageLabel.text = eggGuy.Damage.ToString();
        ArmorLabel.text = eggGuy.Armor.ToString();
        if (OpponentCard)
        {
            // The int overload of Random.Range excludes its maximum. With CoolEnergyCount 4 this
            // gives 0, 0.25, 0.5 or 0.75, never a full bar.
            HeatBar.fillAmount = Random.Range(0, eggGuy.Race.CoolEnergyCount)/(float)eggGuy.Race.CoolEnergyCount;
            HeatLabel.text = string.Empty;
            ChangeCrackAlphaTo(HeatBar.fillAmount);
        }
        else
        {
            CheckHeat();
        }
        PricaLabel.text = eggGuy.Price.ToString();
    }

   public void CheckHeat()
    {
        // An opponent card keeps the random heat it was shown with.
        if (EggGuyInside == null || isOpponentCard)
        {
            return;
        }
        float cuurentHeat = EggGuyInside.CurrentHeat;
        HeatBar.fillAmount = cuurentHeat;
        if (cuurentHeat > 0f)
        {
            totalSecondsToCoolDown = (int)(EggGuyInside.GetRemainingMinsToCool()*60f);
            // Example: 60 minutes for a full fill and 4 energy units give 15 minutes per unit.
            var timeForAUnitToCool = EggGuyInside.Race.MinutesNeededForFullFill/(float) EggGuyInside.Race.CoolEnergyCount;
            // Minutes until the next unit cools, used to schedule the next CheckHeat; the half-second
            // margin makes sure the heat has dropped by then.
            float restTime = (totalSecondsToCoolDown/60f)%timeForAUnitToCool;
            FillHeatBarLabel();
            // With 40 minutes left and 15-minute units, restTime is 40 % 15 = 10 minutes, so the
            // next check runs in 600.5 seconds.
            Invoke("CheckHeat", restTime*60f + 0.5f);
            // Cancelled first, so repeated checks never stack several once-a-second label timers.
            CancelInvoke("FillHeatBarLabel");
            InvokeRepeating("FillHeatBarLabel", 1, 1);
        }
        else
        {
            CancelInvoke("FillHeatBarLabel");
            HeatLabel.text = string.Empty;
        }
        // Fires only on the call where heat goes from above zero to exactly zero.
        if (lastHeat > cuurentHeat && cuurentHeat == 0f)
        {
            var transform1 = ObjectPoolExtensions.Spawn(CleanUpEffectPref, eggModelInstance.transform.position);
            transform1.transform.parent = eggModelInstance.transform.parent;
            transform1.GetComponent<RenderQueueModifier>().m_target = BackGround;
            // At this point the countdown holds whatever was left from the last positive check.
            // Coins fly only if more than one second remained, one per EnergyNeededToClean and 0.1
            // seconds apart.
            if (totalSecondsToCoolDown > 1)
            {
                for (var i = 0; i < EggGuyInside.Race.EnergyNeededToClean; i++)
                {
                    Invoke("SendFlyingCoin", i*0.1f);
                }
            }
            // The spin starts at 1 second and the cracks clear at 3 seconds.
            Invoke("RotateEggForClean", 1.0f);
            Invoke("CleanTheEgg", 3.0f);
        }
        lastHeat = cuurentHeat;
    }

    private void SendFlyingCoin()
    {
        var flyObj =
            ObjectPoolExtensions.Spawn(Singleton<StoreHandler>.Instance.EnergyFlyPref);
        flyObj.FlyTo(TopBarGuiHandler.EnergyFlyEndPos.position,
            this.eggModelInstance.transform.position + Vector3.back*3f, HeatBar, 0.07f, 1f/7f);
    }

    private void RotateEggForClean()
    {
        AudioSource.PlayClipAtPoint(CleanUpSoundFX, Vector3.zero);
        RotateEgg(4f, true);
    }

    private void CleanTheEgg()
    {
        ChangeCrackAlphaTo(0f);
    }

    private void ChangeCrackAlphaTo(float alpha)
    {
        CrackEggMaterial.color = new Color(1, 1, 1, alpha);
    }

    private void FillHeatBarLabel()
    {
        // Example: 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as "01:02:05".
        int hours = totalSecondsToCoolDown/3600;
        int minutes = (totalSecondsToCoolDown / 60)-(60*hours);
        int seconds = totalSecondsToCoolDown - (hours * 60*60) - (minutes*60);
        HeatLabel.text = hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
        // Decremented after display, so the first tick shows the full remaining time.
        totalSecondsToCoolDown--;
    }

    public void StartComeInFromBelowAnimation()
    {
        GetComponent<TweenPosition>().enabled = true;
        // Locked fighters do not spin as the card slides in.
        if (EggGuyInside.isUnlocked || EggGuyInside.isBought)
        {
            iTween.RotateBy(eggModelInstance, new Vector3(0, 8, 0),2f);
        }
    }

    public void EggBuyAnimation()
    {
        foreach (var t in BuyItemList)
        {
            t.SetActive(false);
        }
        foreach (var t in ClearItemList)
        {
            t.SetActive(true);
        }
        BackGround.spriteName = backGroundClear;
    }

    public void EggUnlockAnimation()
    {
        foreach (var t in LockedItemList)
        {
            t.SetActive(false);
        }
        foreach (var t in BuyItemList)
        {
            t.SetActive(true);
        }
        BackGround.spriteName = backGroundBuy;
        iTween.RotateBy(eggModelInstance, new Vector3(0, 8.5f, 0), 2f);
    }
    
    public void RotateEgg(float time,bool userEase = false)
    {
        // iTween RotateBy takes amounts in full turns, so a 4-second call spins the egg 16 times.
        iTween.RotateBy(eggModelInstance, iTween.Hash("amount", new Vector3(0, time*4f, 0), "time", time,
            "easetype", userEase ? iTween.EaseType.easeInOutCirc : iTween.EaseType.linear));
    }
    
    public void TweenDone()
    {
        Button.enabled = true;
    }
}
