using UnityEngine;

/// <summary>
/// The top bar: the player's gold, energy and level, the objectives tab with the three current
/// objectives and a skip button for each, the level-up card shown when an objective completes,
/// and the targets that flying coins and energy head for.
/// </summary>
public class TopBarGuiHandler : MonoBehaviour
{
    public static Transform GoldFlyEndPos;
    public static Transform EnergyFlyEndPos;

    public Transform GoldFlyEndPosL;
    public Transform EnergyFlyEndPosL;

    public UILabel GoldLabel;
    public UILabel EnergyLabel;
    public UILabel LevelLabel;
    public GameObject ObjectivesTab;
    public UILabel[] ObjectiveLabels;
    public UIButton[] SkipButtons;
    public MissionCardFiller MissionCard;

    /// <summary>
    /// Local y of the objectives tab when open and when closed.
    /// </summary>
    public float ObjectivesOpenY = -120;
    public float ObjectivesClosedY = 0;

    private bool objectivesOpen;

    void Awake()
    {
        GoldFlyEndPos = GoldFlyEndPosL;
        EnergyFlyEndPos = EnergyFlyEndPosL;
    }

    void Start()
    {
        ObjManager.LevelComplete += ShowLevelUp;
        foreach (var button in SkipButtons)
        {
            UIEventListener.Get(button.gameObject).onClick += SkipClicked;
        }
    }

    void OnDestroy()
    {
        ObjManager.LevelComplete -= ShowLevelUp;
    }

    void ShowLevelUp(ObjectiveHolder completed)
    {
        MissionCard.gameObject.SetActive(true);
        MissionCard.PlayLevelUpSequence(completed, this);
    }

    /// <summary>
    /// Buys the objective skip for the objective beside the button.
    /// </summary>
    void SkipClicked(GameObject go)
    {
        int index = System.Array.FindIndex(SkipButtons, x => x.gameObject == go);
        var store = Singleton<StoreManager>.Instance;
        var skip = store.ObjectiveSkipItem;
        skip.Holder = Singleton<ObjManager>.Instance.CurrentObjectiveList[index];
        store.BuyItem(skip);
    }

    void Update()
    {
        GoldLabel.text = UserManager.GoldCount.ToString();
        EnergyLabel.text = UserManager.EnergyCount.ToString();
        LevelLabel.text = ObjManager.CurrentLevel.ToString();

        var objectives = Singleton<ObjManager>.Instance.CurrentObjectiveList;
        for (int i = 0; i < ObjectiveLabels.Length; i++)
        {
            var obj = objectives != null && i < objectives.Length ? objectives[i] : null;
            ObjectiveLabels[i].gameObject.SetActive(obj != null);
            if (obj == null)
            {
                continue;
            }
            string text = obj.GetFormatedDescription() + " " + Singleton<ObjManager>.Instance.GetObjectiveComplitionRateText(obj);
            if (obj.ObjectiveType == ObjectiveHolder.ObjectiveGroupType.Daily)
            {
                text += " " + Singleton<ObjManager>.Instance.TimeRemainingForNextDaily();
            }
            ObjectiveLabels[i].text = text;
        }
    }

    public void OpenObjectivesTab(bool open, float time)
    {
        if (objectivesOpen == open)
        {
            return;
        }
        objectivesOpen = open;
        Vector3 pos = ObjectivesTab.transform.localPosition;
        pos.y = open ? ObjectivesOpenY : ObjectivesClosedY;
        iTween.MoveTo(ObjectivesTab, iTween.Hash("position", pos, "islocal", true, "time", time));
    }

    public void ShakeObjectiveTap()
    {
        iTween.ShakePosition(ObjectivesTab, new Vector3(0.02f, 0.02f, 0), 0.5f);
    }
}
