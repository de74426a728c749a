using UnityEngine;

/// <summary>
/// The fight HUD: the health, combo and super bars of both eggs, the rounds each side has won, and
/// the power button, which fires the player's super.
/// </summary>
public class MatchCountShowHandler : Singleton<MatchCountShowHandler>
{
    public ProfileBarController PlayerHealthBar;
    public ProfileBarController PlayerHealthBarRed;
    public ProfileBarController PlayerSuperBar;
    public ProfileBarController OpponentHealthBar;
    public ProfileBarController OpponentHealthBarRed;
    public ProfileBarController OpponentSuperBar;

    public UILabel PlayerWinsLabel;
    public UILabel OpponentWinsLabel;
    public UIButton PowerButton;

    void Start()
    {
        PlayerWinsLabel.text = Singleton<MatchManager>.Instance.Player1WinCount.ToString();
        OpponentWinsLabel.text = Singleton<MatchManager>.Instance.Player2WinCount.ToString();
        UIEventListener.Get(PowerButton.gameObject).onClick += PowerClicked;
    }

    new void OnDestroy()
    {
        UIEventListener.Get(PowerButton.gameObject).onClick -= PowerClicked;
    }

    void PowerClicked(GameObject go)
    {
        GameEventManager.TriggerSuperBarFinishUser();
    }
}
