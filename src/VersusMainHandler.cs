using System.Collections;
using UnityEngine;

/// <summary>
/// The versus screen, shown by the menu's fight button or, in the fight scene, by the next fight.
/// It stops the music, asks the game server for opponents, runs the search through the names of the
/// opponent list, takes the opponent, shows both fighters, then loads the fight scene.
/// </summary>
public class VersusMainHandler : MonoBehaviour
{
    public UILabel SearchLabel;
    public UILabel PlayerNameLabel;
    public UILabel OpponentNameLabel;
    public UITexture PlayerPicture;
    public UITexture OpponentPicture;
    public EggCardHandler PlayerCard;
    public EggCardHandler OpponentCard;

    public float SearchTime = 2f;
    public float SearchStep = 0.1f;
    public float ShowTime = 2f;

    void OnEnable()
    {
        Singleton<MusicManager>.Instance.StopMusicForVersus();
        Singleton<OpponentManager>.Instance.StartOpponentPull();
        StartCoroutine(Search());
    }

    IEnumerator Search()
    {
        var opponents = Singleton<OpponentManager>.Instance;
        PlayerNameLabel.text = FacebookManager.FullName;
        PlayerPicture.mainTexture = FacebookManager.ProfilePic;
        PlayerCard.InitWithEgg(Singleton<UserManager>.Instance.ChoosenEggGuy);
        OpponentCard.gameObject.SetActive(false);
        OpponentNameLabel.text = string.Empty;

        for (float searched = 0; searched < SearchTime; searched += SearchStep)
        {
            SearchLabel.text = opponents.GetPlayerToShowOnly().FullName;
            yield return new WaitForSeconds(SearchStep);
        }

        opponents.SelectRandomOpponent();
        var opponent = opponents.CurrentOpponent;
        SearchLabel.text = string.Empty;
        OpponentNameLabel.text = opponent.FullName;
        OpponentPicture.mainTexture = opponent.ProfilePic;
        OpponentCard.gameObject.SetActive(true);
        OpponentCard.InitWithEgg(opponent.OpponentEggGuy, true);

        yield return new WaitForSeconds(ShowTime);
        Application.LoadLevel("GameScene01");
    }
}
