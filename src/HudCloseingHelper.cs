/*
 * Shows HudComonent when a match starts and hides it when the match ends, using GameEventManager
 * events subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
public class HudCloseingHelper : Singleton<HudCloseingHelper>
{

	public GameObject HudComonent;
	// Use this for initialization
	private void Start ()
	{
		GameEventManager.MatchStarted 	+= HandleMatchStarted;
		GameEventManager.MatchEnd 		+= HandleMatchEnd;
	}

	private void HandleMatchEnd()
	{
		HudComonent.SetActive(false);
	}

	private void HandleMatchStarted()
	{
		HudComonent.SetActive(true);
	}

	private void OnDestroy()
	{
		GameEventManager.MatchStarted 	-= HandleMatchStarted;
		GameEventManager.MatchEnd 		-= HandleMatchEnd;
	}
}
