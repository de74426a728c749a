/*
 * At start, fills the fight HUD's two avatars: the player's from Facebook data, and the opponent's
 * from the current opponent or, in endless mode, from icon 6 and a localized name.
 */
using UnityEngine;

public class FightAvatarHandler : MonoBehaviour
{
	public UITexture AvatarOpponent;
	public UITexture AvatarUs;

	public UILabel LabelOpponent;
	public UILabel LabelUs;
	// Use this for initialization
	private void Start ()
	{
		AvatarUs.mainTexture = FacebookManager.ProfilePic;
		LabelUs.text = FacebookManager.FullName;
		OpponentHolder CurrentOpponent = Singleton<OpponentManager>.Instance.CurrentOpponent;
		if(MatchManager.CurrentGameMode == MatchManager.GameType.Endless)
		{
			AvatarOpponent.mainTexture = Singleton<OpponentManager>.Instance.OfflineOpponentIcons[6];
			LabelOpponent.text = Localization.Get("EndlessProfileName");
		}
		else
		{
			AvatarOpponent.mainTexture = CurrentOpponent.ProfilePic;
			LabelOpponent.text = CurrentOpponent.FirstName;
		}

	}
}
