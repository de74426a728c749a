/*
 * Builds a horizontally scrolling row of race cards, one per entry in EggTypeManager's EggRace
 * list, placed CellWidth apart under GridForCards, and springs the panel to centre a chosen race.
 * Selecting a card opens the fighter selection for a bought race, starts a purchase for an
 * unlocked one, or opens a race pack offer for a locked one. Opening the selection hides the other
 * cards and pushes them onto CardStack, leaving only the chosen card in characterCards. Reset
 * rebuilds the row and takes cards from that stack before spawning new ones from the prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterSelectionPanel : MonoBehaviour
{
    public const float CellWidth = 600f;

    public const int NumberOfCards = 8;
    public RaceCard CardPrefab;

    public UIGrid GridForCards;
    private RaceCard[] characterCards;
    /// <summary>
    /// Pool of hidden cards that SummonEggCard pops before it spawns anything new.
    /// </summary>
    private readonly Stack<RaceCard> CardStack = new Stack<RaceCard>(8);
    public Transform eggSelectionPanel;
    /// <summary>
    /// Stays -1 until a race is opened; while it is -1, Reset centres on the race of the user's
    /// chosen fighter instead.
    /// </summary>
    private int LastShownRace = -1;
    public UIScrollView scrollViewScript;
    public SpringPanel springPanel;

    public UIPanel uipanel;

    private RaceCard SummonEggCard()
    {
        if (CardStack.Count != 0)
        {
            return CardStack.Pop();
        }
        return CardPrefab.Spawn();
    }

    /// <summary>
    /// Fills slots 0 to EggRace.Length-1 of characterCards, which Reset allocates with
    /// NumberOfCards slots just before this call. Index i is the race index, the cell index for
    /// both the drag scaler and the snap panel, and the x slot of the card.
    /// </summary>
    private void CreateCharacterCards()
    {
        for (var i = 0; i < Singleton<EggTypeManager>.Instance.EggRace.Length; i++)
        {
            var introSlideData = Singleton<EggTypeManager>.Instance.EggRace[i];
            var raceCard = SummonEggCard();
            var raceCardGameObject = raceCard.gameObject;
            raceCardGameObject.SetActive(true);
            raceCard.EggRace = introSlideData;
            raceCard.raceIndex = i;
            raceCard.Init();
            raceCard.DragPanelScalerRef.currentCellIndex = i;
            raceCard.SnapPanelRef.currentCellIndex = i;
            // The -70 offset is the same one Reset adds to the spring target, so snapping and the
            // initial centring agree.
            raceCard.SnapPanelRef.SetSnapPanel(springPanel, CellWidth, -70f);
            raceCard.UIDragScrollViewRef.scrollView = scrollViewScript;
            raceCardGameObject.transform.parent = GridForCards.transform;
            raceCardGameObject.transform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
            // For example, race 2 sits at x = 2*600 = 1200 inside the grid.
            raceCardGameObject.transform.localPosition = new Vector3(CellWidth*i, 0, 0);

            characterCards[i] = raceCard;
        }
    }


    /// <summary>
    /// Rebuilds the row from scratch. After a selection only the chosen card is left, and its
    /// layout was changed by the selection tweens, so it is destroyed. A full row goes back to the
    /// stack for reuse.
    /// </summary>
    public void Reset()
    {
        if (characterCards != null)
        {
            if (characterCards.Length == 1)
            {
                Destroy(characterCards[0].gameObject);
            }
            else
            {
                foreach (RaceCard t in characterCards)
                {
                   CardStack.Push(t); 
                }
            }
        }
        characterCards = new RaceCard[NumberOfCards];
        CreateCharacterCards();
        transform.localPosition = new Vector3(CellWidth, 0, 0);
        uipanel.clipOffset = new Vector2(0f, 0f);
        // Example: race 2 gives a spring target x of -2*600-70 = -1270, which brings the card at x
        // 1200 into the centre.
        var lastShownRace = LastShownRace >= 0 ? LastShownRace : Singleton<UserManager>.Instance.ChoosenEggGuy.Race.Index;
        springPanel.target = new Vector3(-1*lastShownRace*CellWidth - 70f, springPanel.target.y, springPanel.target.z);
        springPanel.strength = 3f;
        springPanel.enabled = true;
        scrollViewScript.enabled = true; 
    }

    /// <summary>
    /// Bought races open at once. Unlocked races are bought first, through the store for
    /// in-app-only races or with EggTypeManager otherwise. Locked races show a pack offer.
    /// </summary>
    public void SelectCharacter(int indexOfSelectedCharacter)
    {
        var race = Singleton<EggTypeManager>.Instance.EggRace[indexOfSelectedCharacter];
        if (race.isBought)
        {
            OpenEggGuySelectionScreen(indexOfSelectedCharacter, race);
        }
        else if (race.isUnlocked)
        {
            if (race.InAppOnly)
            {
                Singleton<StoreManager>.Instance.BuyItem(Singleton<StoreManager>.Instance.GetObjectForRace(race.RaceType),
                    obj =>
                    {
                        // On a failed purchase the row is left exactly as it was.
                        if (obj)
                        {
                            characterCards[indexOfSelectedCharacter].ResetCard();
                            OpenEggGuySelectionScreen(indexOfSelectedCharacter, race);
                        }
                    }, false);
            }
            else
            {
                Singleton<EggTypeManager>.Instance.BuyEggRace(race, true, obj =>
                {
                    if (obj)
                    {
                        // The card is reset before the selection opens, so it shows its bought
                        // state.
                        characterCards[indexOfSelectedCharacter].ResetCard();
                        OpenEggGuySelectionScreen(indexOfSelectedCharacter, race);
                    }
                });
            }
        }
        else
        {
        Singleton<StoreHandler>.Instance.InitWithRacePack(race,obj =>
                {
                    if (obj)
                    {
                        // A bought pack can change several races at once, so the whole row is
                        // rebuilt.
                        Reset();
                    }
                });

        }
    }

    
    private void OpenEggGuySelectionScreen(int indexOfSelectedCharacter,EggRaceData race)
    {
        // After an earlier selection characterCards holds a single card, so a row index can exceed
        // its length.
        if(indexOfSelectedCharacter>= characterCards.Length)
        {
            Debug.LogError("OpenEggGuySelectionScreen has high index "+indexOfSelectedCharacter+" for array "+characterCards.Length);
            return;
        }
        
        // Scrolling, drag scaling and the spring are all switched off so that none of them moves
        // the card while the tweens below run.
        scrollViewScript.enabled = false;
        var dragPanelScale = characterCards[indexOfSelectedCharacter].selfTranform.GetComponent<DragPanelScaler>();
        dragPanelScale.enabled = false;
        springPanel.enabled = false;
        var raceCard = characterCards[indexOfSelectedCharacter];
        raceCard.transform.position = Vector3.zero;
        raceCard.transform.localScale = Vector3.one;
        
        iTween.MoveTo(raceCard.eggCardPortrait.gameObject, iTween.Hash("x", -750, "islocal", true, "time", 1f));
        iTween.MoveTo(raceCard.eggCardParent.gameObject, iTween.Hash("x", -370, "y", 50, "islocal", true, "time", 1f));
        iTween.ScaleTo(raceCard.eggCardParent.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 1f);
        iTween.MoveTo(raceCard.card3CharacterPhoto.gameObject, iTween.Hash("x", 75, "y", -1f, "islocal", true, "time", 1f));
        iTween.MoveTo(raceCard.card2CharacterName.gameObject, iTween.Hash("y", 76, "islocal", true, "time", 1f));
        iTween.RotateTo(raceCard.card3CharacterPhoto.gameObject, iTween.Hash("z", 15, "islocal", true, "time", 1f));
        
        eggSelectionPanel.gameObject.SetActive(true);
        GameObject eggGuy = null;
        // A race with an earlier choice has that fighter's model as the first child of
        // EggGuyCardLoadingPlace, which is handed to the helper. Without one, null is passed.
        if (race.LastChoosenGuyIndex >= 0)
        {
            eggGuy = raceCard.EggGuyCardLoadingPlace.transform.GetChild(0).gameObject;
        }
        eggSelectionPanel.GetComponent<ManuEggCreationHelper>().InitWithRace(race, eggGuy);

        // Every other card is hidden and pooled, so Reset can reuse it.
        for (var i = 0; i < characterCards.Length; i++)
        {
            if (i != indexOfSelectedCharacter)
            {
                characterCards[i].gameObject.SetActive(false);
                CardStack.Push(characterCards[i]);
            }
        }

        raceCard.GetComponent<Collider>().enabled = false;
        // From here on, characterCards has length 1. That is what makes Reset destroy this card
        // instead of pooling it.
        characterCards = new RaceCard[1];
        characterCards[0] = raceCard;
        LastShownRace = indexOfSelectedCharacter;
        raceCard.OnEggGuySelectMode = true;
        // With no fighter chosen yet for this race, the fight button is locked.
        if (race.LastChoosenGuyIndex >= 0)
        {
            Singleton<UserManager>.Instance.ChoosenEggGuy = race.GuyList[race.LastChoosenGuyIndex];
        }
        else
        {
            Singleton<MainMenuHandler>.Instance.FightButtonLocked = true;
        }
        Singleton<MainMenuHandler>.Instance.GoToState(MainMenuHandler.MenuStages.EggSelect);
    }
}
