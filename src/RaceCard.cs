using UnityEngine;

/// <summary>
/// One race's card on the menu's race strip.
/// </summary>
public class RaceCard : MonoBehaviour
{
    public EggRaceData EggRace;
    public int raceIndex;
    public DragPanelScaler DragPanelScalerRef;
    public SnapPanel SnapPanelRef;
    public UIDragScrollView UIDragScrollViewRef;
    public Transform selfTranform;
    public GameObject eggCardPortrait;
    public GameObject eggCardParent;
    public GameObject card3CharacterPhoto;
    public GameObject card2CharacterName;
    public Transform EggGuyCardLoadingPlace;
    public bool OnEggGuySelectMode;

    public void Init()
    {
    }

    public void ResetCard()
    {
    }
}
