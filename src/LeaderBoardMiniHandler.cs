/*
 * Shows a small leaderboard badge on the main menu. The badge slides in when there is rank text to
 * display, and clicking it opens the leaderboard. UpdateText runs when the ranking changes, when
 * the language changes, and once two seconds after Start.
 */
using System;
using UnityEngine;

public class LeaderBoardMiniHandler : MonoBehaviour
{
    public UISprite GoldenIcon;
    private bool LeaderBoardIsOpen;
    public UILabel LeaderBoardLabel;

    /// <summary>
    /// These are local y positions: 45 when closed and -61 when open.
    /// </summary>
    private int ClosePos = 45;
    private int OpenPos = -61;

    private void OnClick()
    {
        Singleton<GameCenterManager>.Instance.OpenHighestLeaderboard();
    }

    public void OpenMultiButtonPanel(bool open, float time = 1f)
    {
        // The guard stops a new tween from starting when the state is already the requested one.
        if (this.LeaderBoardIsOpen != open)
        {
            this.LeaderBoardIsOpen = open;
            Vector3 localPosition = base.transform.localPosition;
            localPosition.y = open ? ((float)this.OpenPos) : ((float)this.ClosePos);
            iTween.MoveTo(base.gameObject, iTween.Hash(new object[] { "position", localPosition, "islocal", true, "time", time }));
        }
    }

    private void Start()
    {
        GameCenterManager.RankingChanged += new GameEventManager.GameEvent(this.UpdateText);
        FacebookManager.LanguageChanged += new FacebookManager.EventHandler(this.UpdateText);
        // Invoke looks the method up by name, so this string must match UpdateText.
        base.Invoke("UpdateText", 2f);
    }

    private void OnDestroy()
    {
        GameCenterManager.RankingChanged -= new GameEventManager.GameEvent(this.UpdateText);
        FacebookManager.LanguageChanged -= new FacebookManager.EventHandler(this.UpdateText);
    }

    private void UpdateText()
    {
        // Outside the MainMenu01 scene, or before the ranking is ready, the label and position are
        // left unchanged.
        if (GameCenterManager.RankingReady && (Application.loadedLevelName == "MainMenu01"))
        {
            this.LeaderBoardLabel.text = Singleton<GameCenterManager>.Instance.GetFormatedHighestRank();
            // An empty rank string slides the badge closed.
            this.OpenMultiButtonPanel(this.LeaderBoardLabel.text != string.Empty, 1f);
            Color color = this.GoldenIcon.color;
            // The icon fades with rank: rank 1 gives 500/500 = 1, rank 251 gives 0.5, and rank 501
            // or worse gives 0.
            color.a = Mathf.Clamp01(((float)(501 - Singleton<GameCenterManager>.Instance.HighestRank)) / 500f);
            this.GoldenIcon.color = color;
        }
    }
}
