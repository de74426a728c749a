/*
 * Pauses a running match and asks whether to leave. A pause starts from a press on this object,
 * from Escape/back, or from the application being paused. Time is slowed to 0.002 rather than
 * stopped. The dialog callback restores speed 1.2 and resumes recording whatever the answer. On
 * yes it either summons a fight searcher (tutorial not started in game) or stops recording and
 * loads the main menu.
 */
using UnityEngine;


public class ExitToMainMenuHelper : Singleton<ExitToMainMenuHelper>
{
	private bool isPaused;
	float FixedTimeBefore;
	private void OnPress(bool isDown)
	{
		if(isDown && GameManager.GameInProgress)
		{
			PauseGame();
		}
	}

    private void PauseGame()
    {
	
		if(!MatchManager.isGameEnd)
		{
			isPaused = true;
			Everyplay.PauseRecording();
			// Tutorial state is captured at pause time, so the callback uses that value even if it
			// changes later.
			bool InTutorial = TutorialManager.TutorialInAction;
			Time.timeScale = 0.002f;
			// Physics steps scale with timeScale relative to 1.2, so at speed 1.2 fixedDeltaTime
			// equals its initial value.
			Time.fixedDeltaTime = InGameEffectManager.InitialFixedDeltaTime * Time.timeScale / 1.2f;
			Singleton<YesNoHandle>.Instance.AskExitGameQuestion((obj) =>
			                                                    {
				Time.timeScale = 1.2f;
				Time.fixedDeltaTime = InGameEffectManager.InitialFixedDeltaTime * Time.timeScale / 1.2f;
				Everyplay.ResumeRecording();
				isPaused = false;
				if(obj)
				{
					if(InTutorial && !TutorialManager.FromInGameTutorial)
					{
						Singleton<FightSceenGUISummoner>.Instance.SummonFightSearcher();
						Invoke("DimLights", 0.8f);
					}
					else
					{
						Everyplay.StopRecording();
						Application.LoadLevel("MainMenu01");
					}
				}
			});

			if(TutorialManager.TutorialInAction)
			{
				Singleton<UITutorialHelper>.Instance.MenuPressed();
			}
		}
    }

    private void OnApplicationPause(bool pauseStatus)
    {
		if(pauseStatus && GameManager.GameInProgress && !isPaused)
		{
			PauseGame();
		}
    }

	void Update()
	{
		if(!isPaused && GameManager.GameInProgress && Input.GetKeyDown(KeyCode.Escape))                                                                                                    
		{
			PauseGame();
		}
	}

	void DimLights()
	{
		GameObject.Find("11 Directional light").GetComponent<Light>().intensity = 0.21f;
	}
}
