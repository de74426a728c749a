/*
 * Static event hub for match, input, combo, super-bar, hit and camera events. Each Trigger method
 * raises its event only when it has subscribers. A lazily created single instance holds the
 * current GameState, which the application-open, scene-opened, round-started and round-over
 * triggers set. TriggerApplicationOpen creates that instance. GameStateCurrent and the other
 * state-setting triggers read it without creating it, so TriggerApplicationOpen or Initialize must
 * run before them.
 */
using UnityEngine;


public class GameEventManager
{
  #region Static Members

  public delegate void GameEvent ();
  /// <summary>
  /// Raised by TriggerRoundStarted.
  /// </summary>
  public static event GameEventManager.GameEvent MatchStarted;   //match start after the initial countdown


  /// <summary>
  /// Raised by TriggerRoundOver.
  /// </summary>
  public static event GameEventManager.GameEvent MatchEnd;
  public delegate void GameEventWithIntParameter (int parameter1);

  public delegate void GameEventWithFloatParameter (float parameter1);

  /// <summary>
  /// Raised by TriggerAssKick.
  /// </summary>
  public static event GameEventManager.GameEvent AssKick;  //execute when user/opponent get assfucked 

  #endregion

  private static GameEventManager instance;
  private GameEventManager.GameState gameState;

  /// <summary>
  /// Reads through the instance, so it fails before Initialize has run.
  /// </summary>
  public static GameEventManager.GameState GameStateCurrent {
    get {
      return GameEventManager.instance.gameState;
    }
  }

  /// <summary>
  /// Creates the instance only once; later calls keep the existing state.
  /// </summary>
  public static void Initialize ()
  {
    if (GameEventManager.instance == null)
      GameEventManager.instance = new GameEventManager ();
  }

  public static void TriggerApplicationOpen ()
  {
    GameEventManager.Initialize ();
    GameEventManager.instance.gameState = GameEventManager.GameState.ApplicationOpened;
  }

  public static void TriggerApplicationInPause (bool isInPause)
  {
    
  }

  public static event GameEventManager.GameEvent CameraFadeIn;

  public static void TriggerCameraFadeIn ()
  {
    if (GameEventManager.CameraFadeIn != null)
    {
      GameEventManager.CameraFadeIn ();
    }
  }

  public static event GameEventManager.GameEvent CameraFadeOut;

  public static void TriggerCameraFadeOut ()
  {
    if (GameEventManager.CameraFadeOut != null)
    {
      GameEventManager.CameraFadeOut ();
    }
  }

  /// <summary>
  /// Unlike TriggerApplicationOpen, this doesn't call Initialize first.
  /// </summary>
  public static void TriggerGameSceneOpened ()
  {
    GameEventManager.instance.gameState = GameEventManager.GameState.GameSceneLoaded;
  }

  /// <summary>
  /// The state is set before subscribers run, so handlers that read GameStateCurrent see
  /// GameRoundStarted.
  /// </summary>
  public static void TriggerRoundStarted ()
  {
    GameEventManager.instance.gameState = GameEventManager.GameState.GameRoundStarted;

    if (GameEventManager.MatchStarted != null)
    {
      GameEventManager.MatchStarted ();
    }
  }

  /// <summary>
  /// The state is set before subscribers run, so handlers that read GameStateCurrent see
  /// GameRoundOver.
  /// </summary>
  public static void TriggerRoundOver ()
  {
    GameEventManager.instance.gameState = GameEventManager.GameState.GameRoundOver;

    if (GameEventManager.MatchEnd != null)
    {
      GameEventManager.MatchEnd ();
    }
  }

  public static event GameEventManager.GameEvent ButtonClickedRestartGame;

  public static void TriggerButtonClickedRestartGame ()
  {
    if (GameEventManager.ButtonClickedRestartGame != null)
    {
      GameEventManager.ButtonClickedRestartGame ();
    }
  }


  public static event GameEventManager.GameEvent ComboTimeFinishedUser;

  public static void TriggerComboTimeFinishedUser ()
  {
    if (GameEventManager.ComboTimeFinishedUser != null)
    {
      GameEventManager.ComboTimeFinishedUser ();
    }
  }

  public static event GameEventManager.GameEvent ComboTimeFinishedOpponent;

  public static void TriggerComboTimeFinishedOpponent ()
  {
    if (GameEventManager.ComboTimeFinishedOpponent != null)
    {
      GameEventManager.ComboTimeFinishedOpponent ();
    }
  }

  /// <summary>
  /// Carries the user's super-bar fill amount to subscribers.
  /// </summary>
  public static event GameEventManager.GameEventWithFloatParameter SuperBarFillUser;

  public static void TriggerSuperBarFillUser (float percent)
  {
    if (GameEventManager.SuperBarFillUser != null)
    {
      GameEventManager.SuperBarFillUser (percent);
    }
  }

  public static event GameEventManager.GameEvent SuperBarFinishUser;

  public static void TriggerSuperBarFinishUser ()
  {
    // Unlike the opponent version, the user's super-bar finish is raised only while GameManager
    // reports a game in progress.
    if (GameEventManager.SuperBarFinishUser != null && GameManager.GameInProgress)
    {
      GameEventManager.SuperBarFinishUser ();
    }   
  }

  public static event GameEventManager.GameEventWithFloatParameter SuperBarFillOpponent;

  public static void TriggerSuperBarFillOpponent (float percent)
  {
    if (GameEventManager.SuperBarFillOpponent != null)
    {
      GameEventManager.SuperBarFillOpponent (percent);
    }
  }

  public static event GameEventManager.GameEvent SuperBarFinishOpponent;

  public static void TriggerSuperBarFinishOpponent ()
  {
    if (GameEventManager.SuperBarFinishOpponent != null)
    {
      GameEventManager.SuperBarFinishOpponent ();
    }
  }


  /// <summary>
  /// Raised by TriggerJumpClicked.
  /// </summary>
  public static event GameEventManager.GameEvent ButtonJumpClicked;


  public static event GameEventManager.GameEventWithFloatParameter HitToOpponent;

  public static void TriggerHitToOpponent (float damage)
  {
    if (GameEventManager.HitToOpponent != null)
    {
      GameEventManager.HitToOpponent (damage);
    }
  }

  public static event GameEventManager.GameEventWithFloatParameter HitToUser;

  public static void TriggerHitToUser (float damage)
  {
    if (GameEventManager.HitToUser != null)
    {
      GameEventManager.HitToUser (damage);
    }
  }

  /// <summary>
  /// Delegate for events that switch something on or off, such as the versus camera.
  /// </summary>
  public delegate void GameEventSetEnable (bool isEnable);

  public static event GameEventSetEnable SetEnableVersusCamera;

  public static void TriggerSetEnableVersusCamera (bool isEnable)
  {
    if (GameEventManager.SetEnableVersusCamera != null)
    {
      GameEventManager.SetEnableVersusCamera (isEnable);
    }
  }


  public static event GameEventManager.GameEvent ButtonLeftWalkClicked;

  public static event GameEventManager.GameEvent ButtonRightWalkClicked;

  public static void TriggerJumpClicked ()
  {
    if (GameEventManager.ButtonJumpClicked != null)
    {
      GameEventManager.ButtonJumpClicked ();
    }
  }

  public static void TriggerLeftButtonClicked ()
  {
    if (GameEventManager.ButtonLeftWalkClicked != null)
    {
      GameEventManager.ButtonLeftWalkClicked ();
    }
  }

  public static void TriggerRightButtonClicked ()
  {
    if (GameEventManager.ButtonRightWalkClicked != null)
    {
      GameEventManager.ButtonRightWalkClicked ();
    }
  }

  /// <summary>
  /// The perfect-hit counter in MatchManager is increased even when the event has no subscribers.
  /// </summary>
  public static void TriggerAssKick ()
  {
    if (AssKick != null)
    {
      AssKick ();
    }
    MatchManager.PerfectHitCount++;
  }

  /// <summary>
  /// Within this class the state is set to ApplicationOpened, GameSceneLoaded, GameRoundStarted and
  /// GameRoundOver.
  /// </summary>
  public enum GameState
  {
    ApplicationOpened,
    StartMenu,
    GameLoading,
    GameSceneLoaded,
    GameRoundStarted,
    GameRoundOver,
    GameOverUserWin,
    GameOverUserLoose,
    GameInBackground,
    GameInPause
  }
}
