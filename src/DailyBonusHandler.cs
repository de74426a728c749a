/*
 * Shows the daily bonus panel whenever StoreManager raises DailyGoldAvailable, lighting one slot
 * for each day reached, and hides it again when the close button is pressed. Closing also tells
 * StoreManager that the bonus is done. The static DailyIsOpen flag mirrors whether the panel is
 * showing.
 */
using UnityEngine;

public class DailyBonusHandler : MonoBehaviour
{
    public static bool DailyIsOpen;
    public UISprite[] Backgrounds;
    public GameObject[] BonusInfo;
    public GameObject BonusPanel;
    public UIButton CloseButton;
    public UILabel[] DayText;
    public TweenScale[] TweenList;

    private void Start()
    {
        StoreManager.DailyGoldAvailable += HandleDailyGoldAvailable;
        UIEventListener.Get(CloseButton.gameObject).onClick += HandleCloseButton;
    }

    
    /// <summary>
    /// Unhooks the static event, so it stops calling into this destroyed handler.
    /// </summary>
    private void OnDestroy()
    {
        StoreManager.DailyGoldAvailable -= HandleDailyGoldAvailable;
        UIEventListener.Get(CloseButton.gameObject).onClick -= HandleCloseButton;
    }

    private void HandleCloseButton(GameObject go)
    {
        CloseBonus();
    }

    /// <summary>
    /// parameter1 is the number of days reached, expected from 1 to 5. Slots below it are lit, the
    /// rest are dimmed. For example, 3 lights slots 0 to 2 and plays the tween of slot 2.
    /// </summary>
    private void HandleDailyGoldAvailable(int parameter1)
    {
        DailyIsOpen = true;
        BonusPanel.SetActive(true);
        for (var i = 0; i < 5; i++)
        {
            if (i < parameter1)
            {
                Backgrounds[i].color = Color.white;
                BonusInfo[i].SetActive(true);
                DayText[i].color = Color.black;
            }
            else
            {
                BonusInfo[i].SetActive(false);
                DayText[i].color = Color.white;
            }
        }
        
        TweenList[parameter1 - 1].PlayForward();
    }

    private void CloseBonus()
    {
        DailyIsOpen = false;
        BonusPanel.SetActive(false);
        Singleton<StoreManager>.Instance.SendDailyBonusDoneEvent();
    }
}
