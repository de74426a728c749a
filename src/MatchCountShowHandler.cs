using UnityEngine;

/// <summary>
/// Holds the fight HUD's bars.
/// </summary>
public class MatchCountShowHandler : Singleton<MatchCountShowHandler>
{
    public ProfileBarController PlayerHealthBar;
    public ProfileBarController PlayerHealthBarRed;
    public ProfileBarController PlayerSuperBar;
    public ProfileBarController OpponentHealthBar;
    public ProfileBarController OpponentHealthBarRed;
    public ProfileBarController OpponentSuperBar;
}
