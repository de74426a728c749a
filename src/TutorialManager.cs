/*
 * Runs the loading screen. It spawns a persistent copy of the Managers prefab and decides whether
 * the tutorial must play. Once the loading arrow's animation time has passed, it either reveals a
 * button the player must tap or goes straight to the main menu. Tapping cancels any pending load,
 * fills the arrow and then loads the game scene when the tutorial is active.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour {
    /// <summary>
    /// Set by ShowInGameTutorial to force the tutorial regardless of the saved TutorialDone flag;
    /// nothing here clears it.
    /// </summary>
    static public bool FromInGameTutorial;

    public LoadingArrowMover ArrowMover;
    public UIButton ClickToButton;
    public UILabel ClickToLabel;
    public GameObject Managers;

    public static bool TutorialInAction = false;
    // Use this for initialization
    void Start () {
        startGame();
    }

    void startGame()
    {
        DontDestroyOnLoad(Instantiate(Managers));
        if (FromInGameTutorial)
        {
            TutorialInAction = true;
        }
        else
        {
            TutorialInAction = !CryptoPlayerPrefsX.GetBool("TutorialDone");
        }


        if (TutorialInAction)
        {
            ClickToButton.gameObject.SetActive(false);
        }

        Application.backgroundLoadingPriority = ThreadPriority.Low;

        if (TutorialInAction)
        {
            // The delay is Delay4 plus DurationOfOne, so the button or scene change waits until
            // the arrow animation ends.
            Invoke("LoadTutorialLevel", (ArrowMover.Delay4 + ArrowMover.DurationOfOne));
        }
        else
        {
            Invoke("LoadNextLevel", (ArrowMover.Delay4 + ArrowMover.DurationOfOne));
        }

        UIEventListener.Get(ClickToButton.gameObject).onClick += ButtonClicked;
    }

    void OnDestroy()
    {
        UIEventListener.Get(ClickToButton.gameObject).onClick -= ButtonClicked;
    }

    void LoadTutorialLevel()
    {
        ClickToLabel.gameObject.SetActive(true);
        ClickToButton.gameObject.SetActive(true);
    }

    void LoadNextLevel()
    {
        if (TutorialInAction)
        {
            Application.LoadLevel("GameScene01");
        }
        else
        {
            Application.LoadLevel("MainMenu01");
        }
    }

    static public void TutorialDone()
    {
        TutorialInAction = false;
        CryptoPlayerPrefsX.SetBool("TutorialDone", true);
    }

    static public void ShowInGameTutorial()
    {
        FromInGameTutorial = true;
        Application.LoadLevel("LoadingFromMenuToGame");
    }

    void ButtonClicked(GameObject go)
    {
        CancelInvoke();
        ArrowMover.JustFillIt();
        Invoke("LoadNextLevel",0.05f);

    }
}
