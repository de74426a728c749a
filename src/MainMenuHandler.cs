/*
 * Drives the game's main menu, moving between a start screen with login or play buttons, race
 * selection, egg selection and a login screen. Start wires every menu button to the one
 * ButtonClicked dispatcher, which changes state through GoToState or starts store, endless-mode
 * and login flows. GoToState and Update share CurrentStage, which the back button and the Escape
 * key both walk backwards. Panels slide by iTween, and each Open… helper keeps a bool so it only
 * tweens when the requested state differs from the current one.
 */
using UnityEngine;
using GameSparks.Api;
using GameSparks.Api.Messages;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;

public class MainMenuHandler : Singleton<MainMenuHandler>
{
	/// <summary>
	/// Static, so it survives scene reloads. Start clears it, so only the first menu visit, or a
	/// return from an endless game, stays on the start screen.
	/// </summary>
	public static bool FirstTimeMenu = true;
	public enum MenuStages { Start, RaceSelect, EggSelect, StoreGold, StoreEnergy, DailyGold, LogIn }
    public CharacterSelectionPanel CharacterSelectionRef;
	public MenuStages CurrentStage;  
    private MenuStages LastStage;
    public UnityEngine.GameObject InfoPanel;
    public UnityEngine.GameObject CharacterSelectionPanel;
    public UnityEngine.GameObject EggSelectionPanel;
    public UnityEngine.GameObject LoginButtons;
    public UnityEngine.GameObject PlayButtons;
    public UnityEngine.GameObject PlayPolePanel;
    private bool PlayPoleIsOpen = false;
    private const float PlayPoleOpenY = 0f;
    /// <summary>
    /// Local y values, so the pole sits 660 units below its open position when closed.
    /// </summary>
    private const float PlayPoleCloseY = -660;
    private const float BackButtonCloseY = -80;
    private const float BackButtonOpenY = 43;
    private bool BackButtonIsOpen = false;
    private const float FightButtonCloseY = -120;
    private const float FightButtonOpenY = 100;
    private bool FightButtonIsOpen = false;
    /// <summary>
    /// While true, OpenFightButtonPanel ignores every call and the fight button keeps its current
    /// position.
    /// </summary>
    public bool FightButtonLocked = false;

    public UIButton BackButton;
    public UIButton EveryplayButton;
    public UIButton FightButton;
    public UIButton SyritiaButton;
    public UIButton HelpButton;
    public UIButton InfoButton;
    public UIButton LanguageButton;
    public UIButton LeaderboardButton;
    public UIButton LoginFacebook;
    public UIButton LoginGuest;

    public UIButton SideMenuButton;
    public UnityEngine.GameObject SidePanel;
    public UIButton MusicButton;
    public UIButton SoundButton;

    private const float SidePanelOpenedX = 42;
    private const float SidePanelClosedX = -52;
    private bool SideBarOpen = false;

    public UnityEngine.Sprite[] MusicIcons;
    public UnityEngine.Sprite[] SoundIcons;

    public TopBarGuiHandler TopBarGuiHandlerRef;

    public UnityEngine.Sprite[] Languages;
    public UI2DSprite LanguageSprite;
    public static GameEventManager.GameEventSetEnable SetCoolDownActive;

    public UIButton PlayButton;
    public UIButton PlayEndless;
    public UnityEngine.GameObject PlayEndlessDisabled;
    public UnityEngine.GameObject EndlessPriceTag;
    public UnityEngine.GameObject EndlessFreeTag;
    /// <summary>
    /// Static, so the value carries across menu reloads. Start only ever sets it to true, and
    /// StartEndlessGame sets it back to false.
    /// </summary>
    public static bool EndlessIsFree { get; private set; }

    private void Start()
    {
        Application.targetFrameRate = 30;

        // Endless mode unlocks at level 20. Below that, the disabled placeholder is shown instead
        // of the real button.
        bool hasUnlockedEndless = ObjManager.CurrentLevel >= 20;
        PlayEndlessDisabled.SetActive(!hasUnlockedEndless);
        PlayEndless.gameObject.SetActive(hasUnlockedEndless);

        // is endless free
        if((StoreManager.GetNow() - StoreManager.GetDateFromEpoch(CryptoPlayerPrefs.GetLong("LastEndlessTime"))).TotalDays > 1)
            EndlessIsFree = true;

        EndlessPriceTag.SetActive(!EndlessIsFree);
        EndlessFreeTag.SetActive(EndlessIsFree);


        // language
        FacebookManager.LanguageChanged += SetLanguageIcon;

        // listeners
        UIEventListener.Get(SideMenuButton.gameObject).onClick += ButtonClicked;
        UIEventListener.Get(PlayButton.gameObject).onClick += ButtonClicked;
        UIEventListener.Get(PlayEndless.gameObject).onClick += ButtonClicked;

        UIEventListener.Get(LeaderboardButton.gameObject).onClick += ButtonClicked;
        UIEventListener.Get(LanguageButton.gameObject).onClick += ButtonClicked;

		UIEventListener.Get(SoundButton.gameObject).onClick += ButtonClicked;
		UIEventListener.Get(MusicButton.gameObject).onClick += ButtonClicked;

		UIEventListener.Get(EveryplayButton.gameObject).onClick += ButtonClicked;
		UIEventListener.Get(SyritiaButton.gameObject).onClick += ButtonClicked;

        UIEventListener.Get(InfoButton.gameObject).onClick += ButtonClicked;
        UIEventListener.Get(HelpButton.gameObject).onClick += ButtonClicked;

        UIEventListener.Get(BackButton.gameObject).onClick += ButtonClicked;
        UIEventListener.Get(FightButton.gameObject).onClick += ButtonClicked;

        UIEventListener.Get(LoginFacebook.gameObject).onClick += ButtonClicked;
        UIEventListener.Get(LoginGuest.gameObject).onClick += ButtonClicked;

     // This runs before the stage check below. The coroutine waits 0.3 s, so by then a jump to
     // RaceSelect has already changed CurrentStage and it skips raising the pole.
     StartCoroutine(FirstTimeObjectivesOpener());

		TutorialManager.TutorialInAction = false;
		// Coming back from a single-player match goes straight to race selection, while first
		// entry and endless returns stay on the start screen.
		if (FirstTimeMenu || MatchManager.CurrentGameMode == MatchManager.GameType.Endless )
		{
			FirstTimeMenu = false;
        }
		else Singleton<MainMenuHandler>.Instance.GoToState( MenuStages.RaceSelect );
        // Sets the icon once here, and after that on each LanguageChanged event.
        SetLanguageIcon();
    }

    private void OnDestroy()
    {
        // The static event would otherwise keep calling SetLanguageIcon on this destroyed menu and
        // its sprite.
        FacebookManager.LanguageChanged -= SetLanguageIcon;

        UIEventListener.Get(SideMenuButton.gameObject).onClick -= ButtonClicked;
        UIEventListener.Get(PlayButton.gameObject).onClick -= ButtonClicked;
        UIEventListener.Get(PlayEndless.gameObject).onClick -= ButtonClicked;

        UIEventListener.Get(LeaderboardButton.gameObject).onClick -= ButtonClicked;
        UIEventListener.Get(LanguageButton.gameObject).onClick -= ButtonClicked;

        UIEventListener.Get(SoundButton.gameObject).onClick -= ButtonClicked;
        UIEventListener.Get(MusicButton.gameObject).onClick -= ButtonClicked;

        UIEventListener.Get(EveryplayButton.gameObject).onClick -= ButtonClicked;
        UIEventListener.Get(SyritiaButton.gameObject).onClick -= ButtonClicked;

        UIEventListener.Get(InfoButton.gameObject).onClick -= ButtonClicked;
        UIEventListener.Get(HelpButton.gameObject).onClick -= ButtonClicked;

        UIEventListener.Get(BackButton.gameObject).onClick -= ButtonClicked;
        UIEventListener.Get(FightButton.gameObject).onClick -= ButtonClicked;

        UIEventListener.Get(LoginFacebook.gameObject).onClick -= ButtonClicked;
        UIEventListener.Get(LoginGuest.gameObject).onClick -= ButtonClicked;
    }

    private void SetLanguageIcon()
    {
        // Index 0 is the English icon, and any other language uses index 1.
        LanguageSprite.sprite2D = Languages[FacebookManager.LanguageToUse == SystemLanguage.English ? 0 : 1];
    }

    private IEnumerator FirstTimeObjectivesOpener()
    {
        // Only one of the two button sets is active: login choices or play choices.
        LoginButtons.SetActive(FacebookManager.ShouldShowLoginScreen);
        PlayButtons.SetActive(!FacebookManager.ShouldShowLoginScreen);

        yield return new WaitForSeconds(.3f);

        if (CurrentStage == MenuStages.Start)
        {
            // Raising the pole is skipped if a state change has already moved the menu off Start
            // during the 0.3 s wait.
            OpenPlayPolePanel(true, .5f);
			if(!FacebookManager.ShouldShowLoginScreen)
			{
				yield return new WaitForSeconds(.7f);
				TopBarGuiHandlerRef.ShakeObjectiveTap();
			}
        }
    }

    private IEnumerator PlayAfterLoginSequence()
    {
        // The pole is lowered first so the button sets are swapped out of view, then raised again.
        OpenPlayPolePanel(false, .5f);
        yield return new WaitForSeconds(.5f);
        LoginButtons.SetActive(false);
        PlayButtons.SetActive(true);
        // The play buttons are the Start stage, also after Back led to LogIn.
        CurrentStage = MenuStages.Start;

        OpenPlayPolePanel(true, .5f);
        yield return new WaitForSeconds(.7f);
        // Opens the objectives tab over one second, once the pole has been up for 0.7 s.
        OpenObjectivesTab(true, 1);
    }

    private IEnumerator BackToLoginSequence()
    {
        OpenPlayPolePanel(false, .5f);
        yield return new WaitForSeconds(.5f);
        LoginButtons.SetActive(true);
        PlayButtons.SetActive(false);

        OpenPlayPolePanel(true, .5f);
    }

    /// <summary>
    /// A single handler for all menu buttons, picked by comparing the clicked object with each
    /// button's GameObject.
    /// </summary>
    private void ButtonClicked(UnityEngine.GameObject go)
    {
        // side menu
        if (go == SideMenuButton.gameObject)
        {
            OpenSideTab(!SideBarOpen);
			OpenObjectivesTab(false);
			// Credited only when the click opened the side bar, not when it closed it.
			if(SideBarOpen)
				AnalyticsManager.AddCredit("Button:SideBar", null);
        }

		// play button
		else if (go == PlayButton.gameObject)
		{
            MatchManager.CurrentGameMode = MatchManager.GameType.Single;
			GoToState( MenuStages.RaceSelect);
			AnalyticsManager.AddCredit("Button:PlayButton", null);
			return;
		}

        // play endless
        else if (go == PlayEndless.gameObject)
        {
            // The cost is three energy. With fewer than three, the energy store opens instead of
            // the question.
            if (EndlessIsFree)
            {
                StartCoroutine(StartEndlessGame());
            }
            else if (UserManager.EnergyCount < 3)
            {
                Singleton<StoreHandler>.Instance.InitWithType(StoreManager.StoreItemObject.StoreItemType.EnergyPack);
            }
            else
            {
                Singleton<YesNoHandle>.Instance.AskQuestion(Localization.Get("EndlessModeQuestion"), (bool obj) =>
                {
                    if (obj)
                    {
                        // Energy is taken as soon as the player confirms, before the 1.3 s coin
                        // effect and the stage change.
                        UserManager.EnergyCount -= 3;
                        StartCoroutine(StartEndlessGame(true));
                    }
                }, null, 0, false);
                Singleton<YesNoHandle>.Instance.SetPrice(3);
            }
        }

		// Info button
		else if (go == InfoButton.gameObject)
		{
			InfoPanel.SetActive(true);
			AnalyticsManager.AddCredit("Button:InfoButton", null);
		}

		// sound button
		else if (go == SoundButton.gameObject)
		{
            Singleton<MusicManager>.Instance.SetSoundOn(!Singleton<MusicManager>.Instance.IsSoundOn);

            // Logs the value after the toggle, that is, the new sound setting.
            AnalyticsManager.AddCredit("Button:SoundButton", new Dictionary<string, object>() { { "IsSoundOn", Singleton<MusicManager>.Instance.IsSoundOn } });
        }

		// music button
		else if (go == MusicButton.gameObject)
		{
            Singleton<MusicManager>.Instance.SetMusicOn(!Singleton<MusicManager>.Instance.IsMusicOn);

            AnalyticsManager.AddCredit("Button:MusicButton", new Dictionary<string, object>() { { "IsMusicOn", Singleton<MusicManager>.Instance.IsMusicOn } });
        }

		// everyplay button
		else if (go == EveryplayButton.gameObject)
		{
			Everyplay.Show();
			AnalyticsManager.AddCredit("Button:EveryplayButton", null);
		}

		// syritia button
		else if (go == SyritiaButton.gameObject)
		{
			AnalyticsManager.AddCredit("Button:SyritiaButton", null);
			Application.OpenURL("itms-apps://itunes.apple.com/artist/id461558902");
		}

        // language button
        else if (go == LanguageButton.gameObject)
        {
            // Switches between English and Turkish only. Any other current language becomes
            // English.
            FacebookManager.LanguageToUse = FacebookManager.LanguageToUse == SystemLanguage.English ? SystemLanguage.Turkish : SystemLanguage.English;
        }

		// leaderboard button
		else if (go == LeaderboardButton.gameObject)
		{
			AnalyticsManager.AddCredit("Button:LeaderboardButton", null);
			Singleton<GameCenterManager>.Instance.OpenHighestLeaderboard();
		}

		// back button
		else if (go == BackButton.gameObject)
		{
			// Back steps EggSelect to RaceSelect to Start to LogIn. In the LogIn stage the back
			// button is hidden and a click does nothing.
			if (CurrentStage == MenuStages.EggSelect)
			{
				GoToState(MenuStages.RaceSelect);
			}
            else if (CurrentStage == MenuStages.RaceSelect)
            {
                GoToState(MenuStages.Start);
            }
            else if (CurrentStage == MenuStages.Start)
            {
                GoToState(MenuStages.LogIn);
            }

		}

		// fight button
		else if (go == FightButton.gameObject)
		{
            FightSearcherLink.VersusHandle.gameObject.SetActive(true);
            // Invoke finds the method by its string name, so renaming DestroySelf silently stops
            // the menu from being destroyed one second later.
            Invoke("DestroySelf", 1);
            AnalyticsManager.AddCredit("Button:FightButton", null);
        }

		// help button
		else if (go == HelpButton.gameObject)
		{
			TutorialManager.ShowInGameTutorial();
			AnalyticsManager.AddCredit("Button:HelpTutorial", null);
		}

        // login buttons
        else if (go == LoginFacebook.gameObject)
        {
            Singleton<FacebookManager>.Instance.LoginWithFacebook();
            // The pole animation starts right away, without waiting for the Facebook login result.
            StartCoroutine(PlayAfterLoginSequence()); 
        }

        else if (go == LoginGuest.gameObject)
        {
            StartCoroutine(PlayAfterLoginSequence());
        }
	}

    IEnumerator StartEndlessGame(bool withCoinFlyEffects = false)
    {
        if (withCoinFlyEffects)
        {
            // Starts three coins at 0, 0.1 and 0.2 s through name-based Invoke calls. The 1.3 s
            // wait lets them land before the stage changes.
            for (int i = 0; i < 3; i++)
            {
                Invoke("SendFlyingCoin", i * .1f);
            }
            yield return new WaitForSeconds(1.3f);
        }

        // Records the current epoch time, so Start's one-day check makes the next run free only
        // after more than 24 hours.
        CryptoPlayerPrefs.SetLong("LastEndlessTime", Singleton<StoreManager>.Instance.GetEpochTime());
        EndlessIsFree = false;
        EndlessPriceTag.SetActive(!EndlessIsFree);
        EndlessFreeTag.SetActive(EndlessIsFree);

        MatchManager.CurrentGameMode = MatchManager.GameType.Endless;
        GoToState(MenuStages.RaceSelect);
        AnalyticsManager.AddCredit("Button:PlayEndless", null);
    }

    void SendFlyingCoin()
    {
        // Moves the spawn point 3 units toward the camera and jitters it slightly, so the three
        // coins don't overlap.
        var from = PlayEndless.transform.position + Vector3.back * 3;
        from.x += Random.Range(-0.2f, 0.2f);
        from.y += Random.Range(-0.04f, 0.04f);
        Singleton<StoreHandler>.Instance.EnergyFlyPref.Spawn().FlyTo(TopBarGuiHandler.EnergyFlyEndPos.position, from, PlayEndless.GetComponentInChildren<UILabel>());
    }

	void Update()
	{
		// Escape mirrors the back button for the first two stages. On the start screen it asks
		// whether to quit, and in LogIn or the store stages it does nothing.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(CurrentStage == MenuStages.EggSelect)
			{
				GoToState(MenuStages.RaceSelect);
			}
			else if(CurrentStage == MenuStages.RaceSelect)
			{
				GoToState(MenuStages.Start);
			}
			else if(CurrentStage == MenuStages.Start)
			{
                Singleton<YesNoHandle>.Instance.AskQuestion(Localization.Get("QuitGame"), (bool obj) => { if (obj) Application.Quit(); });
			}
		}
	}

    void DestroySelf()
    {
        Destroy(gameObject);
    }
	
	/// <summary>
	/// Runs the animations for the target stage, then records the previous stage. LastStage must be
	/// set before CurrentStage is overwritten.
	/// </summary>
	public void GoToState(MenuStages stage)
	{
		switch(stage)
		{
			case MenuStages.Start:
                CharacterSelectionPanel.SetActive(false);
                EggSelectionPanel.SetActive(false);
                OpenPlayPolePanel(true, .5f);
                OpenFightButtonPanel(false, .5f);
                TopBarGuiHandlerRef.ShakeObjectiveTap();
                HelpButton.gameObject.SetActive(true);

                // The back button shows on the start screen only when no Facebook session is
                // active, so only guests can go back to the login screen.
                OpenBackButtonPanel(!Facebook.Unity.FB.IsLoggedIn, .5f);

                break;

			case MenuStages.RaceSelect:
                OpenSideTab(false, 1);				
				OpenObjectivesTab(false);
                OpenPlayPolePanel(false, .5f);
                OpenBackButtonPanel(true, .5f);
                // The character selection is reset before its panel is shown, on every entry to
                // race selection.
                CharacterSelectionRef.Reset();
                CharacterSelectionPanel.SetActive(true);
                EggSelectionPanel.SetActive(false);
                OpenFightButtonPanel(false, .5f);
                HelpButton.gameObject.SetActive(false);
            break;

			// Only adjusts the back button and closes the tabs. It leaves the character and egg
			// panels as they are.
			case MenuStages.EggSelect:
                OpenBackButtonPanel(true, .5f);
				OpenSideTab(false, 1);				
				OpenObjectivesTab(false);
				break;

            case MenuStages.LogIn:
                OpenBackButtonPanel(false, .5f);
                // This coroutine lowers the pole, swaps in the login buttons and raises it again
                // over about 0.5 s.
                StartCoroutine(BackToLoginSequence());
                OpenObjectivesTab(false);

                break;
		}
		LastStage = CurrentStage;
		CurrentStage = stage;		
	}

    /// <summary>
    /// Raises the fight button only when the chosen egg character's heat is below 1, and lowers it
    /// otherwise, unless FightButtonLocked holds it.
    /// </summary>
    public static void OpenCoolDownTap(bool isOpen)
    {
        if (SetCoolDownActive != null)
            SetCoolDownActive(isOpen);
        Singleton<MainMenuHandler>.Instance.OpenFightButtonPanel(Singleton<UserManager>.Instance.ChoosenEggGuy.CurrentHeat < 1, .5f);
    }

    void OpenSideTab(bool open, float time = 1)
    {
        // Returning early keeps the 180° button rotation matched to the panel, because every real
        // change flips it exactly once.
        if (SideBarOpen == open) return;
        SideBarOpen = open;
        Vector3 pos = SidePanel.transform.localPosition;
        pos.x = open ? SidePanelOpenedX : SidePanelClosedX;
        iTween.MoveTo(SidePanel, iTween.Hash("position",pos, "islocal", true, "time", time));
        iTween.RotateAdd(SideMenuButton.gameObject, new Vector3(0, 0, 180), .5f);
    }
	
	public void OpenObjectivesTab(bool open, float time = 1)
    {
        TopBarGuiHandlerRef.OpenObjectivesTab(open, time);
    }

    private IEnumerator OpenObjectivesWithDelay(float delay = 1)
    {
        yield return new WaitForSeconds(delay);
        if (CurrentStage == MenuStages.Start) TopBarGuiHandlerRef.ShakeObjectiveTap();
    }

    void OpenPlayPolePanel(bool open, float time = .5f)
    {
        // Returning early avoids restarting a tween when the pole is already moving to, or resting
        // at, the requested position.
        if (PlayPoleIsOpen == open) return;
        PlayPoleIsOpen = open;
        Vector3 pos = PlayPolePanel.transform.localPosition;
        pos.y = open ? PlayPoleOpenY : PlayPoleCloseY;
        iTween.MoveTo(PlayPolePanel, iTween.Hash("position", pos, "islocal", true, "time", time));
    }

    void OpenBackButtonPanel(bool open, float time = .5f)
    {
        if (BackButtonIsOpen == open) return;
        BackButtonIsOpen = open;
        Vector3 pos = BackButton.transform.localPosition;
        pos.y = open ? BackButtonOpenY : BackButtonCloseY;
        iTween.MoveTo(BackButton.gameObject, iTween.Hash("position", pos, "islocal", true, "time", time));
    }

    public void OpenFightButtonPanel(bool open, float time = .5f)
    {
        // The lock check applies to both directions, so a locked button can be neither opened nor
        // closed.
        if (FightButtonIsOpen == open || FightButtonLocked) return;
        FightButtonIsOpen = open;
        Vector3 pos = FightButton.transform.localPosition;
        pos.y = open ? FightButtonOpenY : FightButtonCloseY;
        iTween.MoveTo(FightButton.gameObject, iTween.Hash("position", pos, "islocal", true, "time", time));
        if (open)
        {
            // A shake loop starts on each real opening and keeps running while FightButtonIsOpen
            // stays true.
            StartCoroutine(ShakeFightButton());
        }
    }

    IEnumerator ShakeFightButton()
    {
        // The wait grows by one second per shake, so shakes come 2, 5 and 9 seconds after opening,
        // and so on.
        float shakeDuration = 2;
        while (FightButtonIsOpen)
        {
            yield return new WaitForSeconds(shakeDuration);
            shakeDuration++;
            iTween.ShakePosition(FightButton.gameObject, new Vector3(0.01f, 0.01f, 0), .5f);
        }
    }
}
