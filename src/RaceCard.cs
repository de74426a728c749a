using UnityEngine;

/// <summary>
/// One race's card on the menu's race strip: the race's name, picture and state (bought, price in
/// gold, store price, level needed) and the model of its last chosen fighter. A click selects the
/// race. Cards are pooled, so Init puts a card back together as it first was.
/// </summary>
public class RaceCard : MonoBehaviour
{
    public EggRaceData EggRace;
    public int raceIndex;
    public DragPanelScaler DragPanelScalerRef;
    public SnapPanel SnapPanelRef;
    public UIDragScrollView UIDragScrollViewRef;
    public Transform selfTranform;
    public Transform eggCardPortrait;
    public Transform eggCardParent;
    public Transform card3CharacterPhoto;
    public Transform card2CharacterName;
    public Transform EggGuyCardLoadingPlace;
    public bool OnEggGuySelectMode;

    public UILabel NameLabel;
    public UITexture RaceProfile;
    public UILabel PriceLabel;
    public UILabel LevelNeededLabel;

    private Transform[] movingParts;
    private Vector3[] startPositions;
    private Vector3[] startScales;
    private Quaternion[] startRotations;

    void Awake()
    {
        // The selection screen tweens these parts away; their first places are kept to restore them.
        movingParts = new[] { eggCardPortrait, eggCardParent, card3CharacterPhoto, card2CharacterName };
        startPositions = new Vector3[movingParts.Length];
        startScales = new Vector3[movingParts.Length];
        startRotations = new Quaternion[movingParts.Length];
        for (int i = 0; i < movingParts.Length; i++)
        {
            startPositions[i] = movingParts[i].localPosition;
            startScales[i] = movingParts[i].localScale;
            startRotations[i] = movingParts[i].localRotation;
        }
    }

    public void Init()
    {
        name = EggRace.RaceType + "Card";
        OnEggGuySelectMode = false;
        for (int i = 0; i < movingParts.Length; i++)
        {
            iTween.Stop(movingParts[i].gameObject);
            movingParts[i].localPosition = startPositions[i];
            movingParts[i].localScale = startScales[i];
            movingParts[i].localRotation = startRotations[i];
        }
        GetComponent<Collider>().enabled = true;
        DragPanelScalerRef.enabled = true;
        NameLabel.text = Localization.Get(EggRace.RaceType.ToString());
        RaceProfile.mainTexture = EggRace.RaceProfileImage;
        ResetCard();
    }

    /// <summary>
    /// Redraws the race's state and its fighter model, e.g. after the race is bought.
    /// </summary>
    public void ResetCard()
    {
        bool showPrice = !EggRace.isBought && EggRace.isUnlocked;
        PriceLabel.gameObject.SetActive(showPrice);
        LevelNeededLabel.gameObject.SetActive(!EggRace.isBought && !EggRace.isUnlocked);
        if (showPrice)
        {
            PriceLabel.text = EggRace.InAppOnly
                ? Singleton<StoreManager>.Instance.GetObjectForRace(EggRace.RaceType).GetFormatedPrice()
                : EggRace.Price.ToString();
        }
        LevelNeededLabel.text = string.Format(Localization.Get("NeedLevel"), EggRace.MinLvlRequared);

        for (int i = EggGuyCardLoadingPlace.childCount - 1; i >= 0; i--)
        {
            Destroy(EggGuyCardLoadingPlace.GetChild(i).gameObject);
            EggGuyCardLoadingPlace.GetChild(i).parent = null;
        }
        var model = EggTypeManager.CreateShowEggInstance(EggTypeManager.GetSelectedEggOfRace(EggRace));
        model.transform.parent = EggGuyCardLoadingPlace;
        model.transform.localPosition = new Vector3(0, EggRace.YAdjustmentInCard, 0);
        model.transform.localRotation = Quaternion.Euler(0, 180, 0);
        model.transform.localScale = Vector3.one;
    }

    void OnClick()
    {
        if (!OnEggGuySelectMode)
        {
            Singleton<MainMenuHandler>.Instance.CharacterSelectionRef.SelectCharacter(raceIndex);
        }
    }
}
