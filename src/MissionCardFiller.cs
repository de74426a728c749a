/*
 * Animates the card shown when an objective is completed. PlayLevelUpSequence stores the objective
 * and the top bar, which every later step uses. The coroutine then fills the card, moves and
 * scales it into view, flies reward icons to the top bar, and asks EggUnlockGUIHelper for an
 * unlock. The OK button appears only when that unlock step calls back. Clicking OK runs
 * ClosingSequence, which reverses the animations, hides the card, reopens the objectives tab, and
 * shows an ad only when no further objective completion was rewarded.
 */
using System.Collections;
using UnityEngine;
using RewardType = ObjectiveHolder.RewardTypes;
using ObjectiveType = ObjectiveHolder.ObjectiveGroupType;

public class MissionCardFiller : MonoBehaviour
{
    /// <summary>
    /// These are local y positions: off screen when closed (CloseY) and in view when open (OpenY).
    /// </summary>
    private float CloseY = 468f;
    public UILabel AchievedLabel;
    public UILabel AwardAmonthLabel;
    public UILabel AwardLabel;
    public UISprite AwardTexture;
    public TweenColor BackGroundColorTween;
    public UISprite BackGroundMain;
    public UISprite BackGroundTop;
    public Color BlueColor;
    private const float Speed = 0.5f;
    private float OpenY = -32.2f;
    public EggUnlockGUIHelper EggUnlockHelper;
    public Color GreenColor;
    public UILabel MainLabel;
    private ObjectiveHolder ObjInside;
    public TweenPosition OkButtonTween;
    private float ScaleTo = 1.4f;
    private TopBarGuiHandler TopBar;

    private void FillWithObjective()
    {
        this.MainLabel.text = this.ObjInside.GetFormatedDescription();
        // Any reward other than Gold is shown as energy.
        this.AwardTexture.spriteName = (this.ObjInside.RewardType == RewardType.Gold) ? "01IconCoin" : "01IconEnergy";
        this.AwardLabel.color = (this.ObjInside.RewardType == RewardType.Gold) ? Singleton<StoreHandler>.Instance.GoldFontColor : Singleton<StoreHandler>.Instance.EnergyFontColor;
        this.AwardAmonthLabel.color = (this.ObjInside.RewardType == RewardType.Gold) ? Singleton<StoreHandler>.Instance.GoldFontColor : Singleton<StoreHandler>.Instance.EnergyFontColor;
        this.AwardAmonthLabel.text = this.ObjInside.Reward.ToString();
        // Daily objectives are green; all other objectives are blue.
        this.BackGroundMain.color = (this.ObjInside.ObjectiveType == ObjectiveType.Daily) ? this.GreenColor : this.BlueColor;
        this.BackGroundTop.color = (this.ObjInside.ObjectiveType == ObjectiveType.Daily) ? this.GreenColor : this.BlueColor;
    }

    private void OkClicked(GameObject go)
    {
        base.StartCoroutine(this.ClosingSequence());
    }

    private void OnDestroy()
    {
        UIEventListener.Get(this.OkButtonTween.gameObject).onClick -= new UIEventListener.VoidDelegate(this.OkClicked);
    }

    public void PlayLevelUpSequence(ObjectiveHolder finishedLevel, TopBarGuiHandler TopBarHandler)
    {
        this.ObjInside = finishedLevel;
        this.TopBar = TopBarHandler;
        base.StartCoroutine(this.PlayLevelUpSequenceHelper());
    }

    private void Start()
    {
        UIEventListener.Get(this.OkButtonTween.gameObject).onClick += new UIEventListener.VoidDelegate(this.OkClicked);
    }

    private IEnumerator ClosingSequence()
    {
        Vector3 newPos = base.transform.localPosition;
        newPos.y = this.CloseY;
        iTween.MoveTo(base.gameObject, iTween.Hash(new object[] { "position", newPos, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInCubic }));
        iTween.ScaleTo(base.gameObject, iTween.Hash(new object[] { "scale", Vector3.one, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic }));
        iTween.ScaleTo(this.AchievedLabel.gameObject, iTween.Hash(new object[] { "scale", Vector3.zero, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo }));
        this.BackGroundColorTween.PlayReverse();
        this.OkButtonTween.PlayReverse();
        // The 0.5 second wait matches the tween times, so the card is hidden only after it has
        // moved away.
        yield return new WaitForSeconds(0.5f);
        base.gameObject.SetActive(false);
        this.TopBar.OpenObjectivesTab(true, 1f);
        // The ad is shown only when this call returns false.
        if (!Singleton<ObjManager>.Instance.CheckAndRewardObjectiveCompletion())
        {
            Singleton<AdManager>.Instance.ShowEndGameAd();
        }
    }

    private IEnumerator PlayLevelUpSequenceHelper()
    {
        // OK stays hidden until the unlock step finishes, so the card cannot be closed during the
        // reward animation.
        this.OkButtonTween.gameObject.SetActive(false);
        this.TopBar.OpenObjectivesTab(false, 1f);
        this.FillWithObjective();
        Vector3 newPos = base.transform.localPosition;
        newPos.y = this.OpenY;
        iTween.MoveTo(base.gameObject, iTween.Hash(new object[] { "position", newPos, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic }));
        iTween.ScaleTo(base.gameObject, iTween.Hash(new object[] { "scale", new Vector3(this.ScaleTo, this.ScaleTo, this.ScaleTo), "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInCubic }));
        this.AchievedLabel.transform.localScale = Vector3.zero;
        // The delay matches the card's 0.5 second move, so the label pops after the card arrives.
        iTween.ScaleTo(this.AchievedLabel.gameObject, iTween.Hash(new object[] { "scale", Vector3.one, "islocal", true, "time", 0.5f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutElastic }));
        yield return new WaitForSeconds(0.5f);

        // The icon count is the reward divided by 100 (integer division), clamped to 10 through
        // 20. A reward of 500 gives 5, raised to 10; 1500 gives 15; 5000 gives 20.
        int flyAmonth = Mathf.Clamp(this.ObjInside.Reward / 100, 10, 20);
        float coinScaleFrom = 1.3f;
        for (int i = 0; i < flyAmonth; i++)
        {
            if (this.ObjInside.RewardType == RewardType.Gold)
            {
                Singleton<StoreHandler>.Instance.GoldFlyPref.Spawn<CoinFlyAnimator>().FlyTo(this.AwardTexture.transform.position, this.TopBar.GoldFlyEndPosL.position, this.AwardTexture, coinScaleFrom, 1f);
            }
            else
            {
                Singleton<StoreHandler>.Instance.EnergyFlyPref.Spawn<CoinFlyAnimator>().FlyTo(this.AwardTexture.transform.position, this.TopBar.EnergyFlyEndPosL.position, this.AwardTexture, coinScaleFrom, 1f);
            }
            // The icons leave 0.12 seconds apart, so ten icons take about 1.2 seconds.
            yield return new WaitForSeconds(0.12f);
        }
        yield return new WaitForSeconds(0.5f);
        // The callback runs at once when nothing unlocks, or otherwise after the unlock popup
        // closes.
        this.EggUnlockHelper.CheckAndAwardUnlocks(this.ObjInside, delegate {
            this.OkButtonTween.gameObject.SetActive(true);
            this.OkButtonTween.PlayForward();
        });
    }
}
