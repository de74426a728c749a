/*
 * Runs the end-of-match result panel. Start attaches one ButtonClicked handler to five buttons and
 * subscribes ShowEndGameScreen to MatchManager.GameEnded, and OnDestroy removes both. When a match
 * ends, ShowEndGameScreen shows the panel and starts one of two coroutines. Each coroutine reveals
 * reward lines one at a time: it counts each line up with IncreaseLabelWithEffect while the total
 * counts up in parallel, credits the sum to UserManager.GoldCount and animates 16 flying coins. It
 * then shows the navigation buttons and either rewards an objective or shows an ad. EnergyNeeded,
 * set from the egg's heat, makes the next fight cost energy.
 */
using UnityEngine;
using System.Collections;

public class EndGameGuiHandler : MonoBehaviour
{
	public UILabel 			CollectedLabel;
	public UILabel 			CollectedPriceLabel;
	public UILabel 			ComboLabel;
	public UILabel 			ComboPriceLabel;
	public UITexture 		EggPicture;
	public GameObject 		EndGamePanel;
	public UILabel 			FirstHitLabel;
	public UILabel 			FirstHitPriceLabel;
	public UISprite 		GoldPieceSprite;
	public TweenPosition 	MainMenuButton;
	public TweenPosition 	NextFightButton;
	public UILabel 			PerfectLabel;
	public UILabel 			PerfectPriceLabel;
	public UITexture 		RacePicture;
	public UILabel 			TotalLabel;
	public UILabel 			TotalPriceLabel;
	public UILabel 			WinLabel;
	public UILabel 			WinPriceLabel;
	public UILabel			EndlessModeLabel;
	public UILabel			EndlessModeAmonthLabel;



	/// <summary>
	/// Time each count-up is asked to fit into; IncreaseLabelWithEffect's step clamping can stretch
	/// or shorten it.
	/// </summary>
	private const float GoldCountDuration = 0.5f;
	/// <summary>
	/// Pause used in place of a count-up when a reward line is zero, so each line still gets its
	/// own beat.
	/// </summary>
	private const float DelayBetween = 0.3f;

	private void Start()
	{
		// All five buttons share ButtonClicked, which works out which one was pressed by comparing
		// GameObjects.
		UIEventListener.Get(EveryplayButton.gameObject).onClick += ButtonClicked;
		UIEventListener.Get(FacebookButton.gameObject).onClick 	+= ButtonClicked;
		UIEventListener.Get(TwitterButton.gameObject).onClick	+= ButtonClicked;
		UIEventListener.Get(MainMenuButton.gameObject).onClick 	+= ButtonClicked;
		UIEventListener.Get(NextFightButton.gameObject).onClick += ButtonClicked;

		MatchManager.GameEnded += ShowEndGameScreen;

		// Pool that both reward coroutines spawn their flying coins from.
		ObjectPoolExtensions.CreatePool<CoinFlyAnimator>(Singleton<StoreHandler>.Instance.GoldFlyPref);

		EnergyNeededToCoolLabel.text = Singleton<UserManager>.Instance.ChoosenEggGuy.Race.EnergyNeededToClean.ToString();
	}

	private void OnDestroy()
	{
		UIEventListener.Get(EveryplayButton.gameObject).onClick -= ButtonClicked;
		UIEventListener.Get(FacebookButton.gameObject).onClick 	-= ButtonClicked;
		UIEventListener.Get(TwitterButton.gameObject).onClick	-= ButtonClicked;
		UIEventListener.Get(MainMenuButton.gameObject).onClick 	-= ButtonClicked;
		UIEventListener.Get(NextFightButton.gameObject).onClick -= ButtonClicked;

		MatchManager.GameEnded -= ShowEndGameScreen;
	}

	public void ShowEndGameScreen()
	{
		Singleton<MusicManager>.Instance.PlayEndGameMusic();
		// True only when CurrentHeat is exactly 1; ButtonClicked and GiveGoldForEndlessMode both
		// read it later.
		EnergyNeeded = Singleton<UserManager>.Instance.ChoosenEggGuy.CurrentHeat == 1;

		EndGamePanel.SetActive(true);
		Singleton<GameManager>.Instance.EggControllerUser.SuperPowerController.FrozenFromPower = true;
		if(EveryplayHelper.IsSupported)
		{
			Thumbnail.mainTexture = Singleton<MapMainHandler>.Instance.MapThumbnail;
		}
		else
		{
			EveryplayButton.gameObject.SetActive(false);
		}

		// A win sets RacePicture and a loss sets EggPicture, so the two outcomes fill different
		// textures.
		if (MatchManager.Instance.DidUserWin())
		{
			RacePicture.mainTexture = Singleton<UserManager>.Instance.ChoosenEggGuy.Race.RaceProfileImage;
		}
		else
		{
			EggPicture.mainTexture = Resources.Load<Texture>("GO_CrackedEgg");
		}

		if (MatchManager.CurrentGameMode == MatchManager.GameType.Endless)
		{
			StartCoroutine(GiveGoldForEndlessMode());
		}
		else
		{
			StartCoroutine(GiveGoldWithShinyEffects());
		}

		if (EnergyNeeded)
		{
			EnergyNeededGroup.SetActive(true);
		}
	}

	private void ButtonClicked(GameObject go)
	{
		if (go == EveryplayButton.gameObject)
		{
			Everyplay.PlayLastRecording();
			// The 100 gold is given once: the reward group is visible on the first press and is
			// hidden straight after, so later presses pay nothing.
			if (EveryplayRewardGroup.activeSelf)
			{
				UserManager.GoldCount += 100;
			}
			EveryplayRewardGroup.SetActive(false);
			AnalyticsManager.AddCredit("Button:EndGame:EveryplayButton");
		}
		else if (go == FacebookButton.gameObject)
		{
			Singleton<FacebookManager>.Instance.SharePostOnFacebook();
			AnalyticsManager.AddCredit("Button:EndGame:FacebookButton");
		}
		else if (go == TwitterButton.gameObject)
		{
			Singleton<FacebookManager>.Instance.SharePostOnTwitter();
			AnalyticsManager.AddCredit("Button:EndGame:TwitterButton");
		}
		else if (go == MainMenuButton.gameObject)
		{
			MainMenuButton.enabled = false;
			Application.LoadLevel("MainMenu01");
		}
		else if (go == NextFightButton.gameObject)
		{
			// If the player has enough energy, the cost is paid, heat goes to 0 and the next match
			// starts. Otherwise the energy store opens for the shortfall (cost 5, energy 2 asks
			// for 3) and the method returns; the callback checks energy again and continues only
			// on success.
			if (EnergyNeeded)
			{
				if(UserManager.EnergyCount >= Singleton<UserManager>.Instance.ChoosenEggGuy.Race.EnergyNeededToClean)
				{
					UserManager.EnergyCount -= Singleton<UserManager>.Instance.ChoosenEggGuy.Race.EnergyNeededToClean;
					Singleton<UserManager>.Instance.ChoosenEggGuy.CurrentHeat = 0;
				}
				else
				{
					Singleton<StoreHandler>.Instance.InitWithType(StoreManager.StoreItemObject.StoreItemType.EnergyPack,
					                                              (obj) => {
						if (obj && UserManager.EnergyCount >= Singleton<UserManager>.Instance.ChoosenEggGuy.Race.EnergyNeededToClean)
						{
							UserManager.EnergyCount -= Singleton<UserManager>.Instance.ChoosenEggGuy.Race.EnergyNeededToClean;
							Singleton<UserManager>.Instance.ChoosenEggGuy.CurrentHeat = 0;
							GoToNextMatch();
						}
					}, Singleton<UserManager>.Instance.ChoosenEggGuy.Race.EnergyNeededToClean - UserManager.EnergyCount);

					return;
				}
			}
			GoToNextMatch();
		}
	}

	private void GoToNextMatch()
	{
		NextFightButton.enabled = false;
		Singleton<FightSceenGUISummoner>.Instance.SummonFightSearcher();
		// Invoke finds DimLights by name, so that method must stay on this component; the light
		// dims 0.8 s after the searcher appears.
		Invoke("DimLights", 0.8f);
	}

	private void DimLights()
	{
		GameObject.Find("11 Directional light").GetComponent<Light>().intensity = 0.21f;
	}


	private IEnumerator GiveGoldWithShinyEffects()
	{
		// Every reward line is multiplied by this value: 3 normally, or 6 with the coin doubler.
		int multiplier = 3;
		if (StoreManager.HasCoinDubler)	
		{
			multiplier *= 2;
		}

		int TotalReward = 0;
		int reward;

		WinLabel.enabled = true;
		WinPriceLabel.enabled = true;
		reward = MatchManager.Instance.DidUserWin() ? 100 : 0;
		reward *= multiplier;
		TotalReward += reward;
		if (reward  != 0)
		{
			// The total label is started without waiting and counts from the old total to the new
			// one while the line's own label is awaited; for example, after a win with the doubler
			// it counts from 0 to 600.
			StartCoroutine(IncreaseLabelWithEffect(TotalPriceLabel, TotalReward, GoldCountDuration, TotalReward - reward));
			yield return StartCoroutine(IncreaseLabelWithEffect(WinPriceLabel, reward, GoldCountDuration, 0));
		}
		else
		{
			yield return new WaitForSeconds(DelayBetween);
		}

		FirstHitLabel.enabled = true;
		FirstHitPriceLabel.enabled = true;
		// Example: 2 first hits with the doubler give 20*2*6 = 240, so the total counts from 600
		// to 840.
		reward = 20 * MatchManager.FirstHitCount;
		reward *= multiplier;
		TotalReward += reward;
		if (reward != 0)
		{
			StartCoroutine(IncreaseLabelWithEffect(TotalPriceLabel, TotalReward, GoldCountDuration, TotalReward - reward));
			yield return StartCoroutine(IncreaseLabelWithEffect(FirstHitPriceLabel, reward, GoldCountDuration, 0));
		}
		else
		{
			yield return new WaitForSeconds(DelayBetween);
		}

		ComboLabel.enabled = true;
		ComboPriceLabel.enabled = true;
		// The combo reward grows with the square of the best combo: MaxCombo 4 gives 16*3 = 48
		// without the doubler.
		reward = MatchManager.MaxCombo * MatchManager.MaxCombo;
		reward *= multiplier;
		TotalReward += reward;
		if (reward != 0)
		{
			StartCoroutine(IncreaseLabelWithEffect(TotalPriceLabel, TotalReward, GoldCountDuration, TotalReward - reward));
			yield return StartCoroutine(IncreaseLabelWithEffect(ComboPriceLabel, reward, GoldCountDuration, 0));
		}
		else
		{
			yield return new WaitForSeconds(DelayBetween);
		}

		PerfectLabel.enabled = true;
		PerfectPriceLabel.enabled = true;
		reward = 5 * MatchManager.PerfectHitCount;
		reward *= multiplier;
		TotalReward += reward;
		if (reward != 0)
		{
			StartCoroutine(IncreaseLabelWithEffect(TotalPriceLabel, TotalReward, GoldCountDuration, TotalReward - reward));
			yield return StartCoroutine(IncreaseLabelWithEffect(PerfectPriceLabel, reward, GoldCountDuration, 0));
		}
		else
		{
			yield return new WaitForSeconds(DelayBetween);
		}

		CollectedLabel.enabled = true;
		CollectedPriceLabel.enabled = true;
		reward = MatchManager.CollectedGold;
		reward *= multiplier;
		TotalReward += reward;

		if (reward != 0)
		{
			StartCoroutine(IncreaseLabelWithEffect(TotalPriceLabel, TotalReward, GoldCountDuration, TotalReward - reward));
			yield return StartCoroutine(IncreaseLabelWithEffect(CollectedPriceLabel, reward, GoldCountDuration, 0));
		}
		else
		{
			yield return new WaitForSeconds(DelayBetween);
		}

		//give gold
		if (TotalReward != 0)
		{
			// Gold is credited in full before the coins fly; the 16 coins launched 0.12 s apart
			// are only visual.
			UserManager.GoldCount += TotalReward;
			int flyAmonth = 16;
			for (int i = 0; i < flyAmonth;++i)
			{
				CoinFlyAnimator anim = ObjectPoolExtensions.Spawn<CoinFlyAnimator>(Singleton<StoreHandler>.Instance.GoldFlyPref);
				anim.FlyTo(GoldPieceSprite.transform.position, TopBarGuiHandler.GoldFlyEndPos.position, GoldPieceSprite, 1.9f, 1f);
				yield return new WaitForSeconds(0.12f);
			}

			// A running lifetime sum of earned coins is kept under "CollectXCoins" and grows only
			// when the reward is nonzero.
			CryptoPlayerPrefs.SetInt("CollectXCoins", CryptoPlayerPrefs.GetInt("CollectXCoins", 0) + TotalReward);
		}
		else
		{
			// No count-up ran, so the total label is set directly.
			TotalPriceLabel.text = "0";
		}

		//show buttons
		if (ObjManager.CurrentLevel > 1)
		{
			NextFightButton.gameObject.SetActive(true);
		}
		MainMenuButton.gameObject.SetActive(true);

		//show Add
		yield return null;
		// If no objective reward is given, the end-game ad is shown instead.
		if (!Singleton<ObjManager>.Instance.CheckAndRewardObjectiveCompletion())
		{
			Singleton<AdManager>.Instance.ShowEndGameAd();
		}


	}

	private IEnumerator GiveGoldForEndlessMode()
	{
		// Endless mode starts from a base multiplier of 1, or 2 with the coin doubler.
		int multiplier = 1;
		if (StoreManager.HasCoinDubler)	
		{
			multiplier *= 2;
		}

		int TotalReward = 0;
		int reward;

		EndlessModeLabel.enabled 
		= EndlessModeAmonthLabel.enabled = true;

		EndlessModeLabel.text = string.Empty;
		EndlessModeAmonthLabel.text = string.Empty;

		// One text line per entry; line i is labelled with EggRace[i], so both arrays must line up
		// by index.
		for(int i = 0; i < MatchManager.EndlessCrackCounts.Length; i++)
		{
			if(i != 0)
			{
				EndlessModeLabel.text += "\n";
				EndlessModeAmonthLabel.text += "\n";
			}
			EndlessModeLabel.text += Localization.Get(Singleton<EggTypeManager>.Instance.EggRace[i].RaceType.ToString()) + " x " + MatchManager.EndlessCrackCounts[i];
			// The rate rises by 20 per index (60, 80, 100, ...); for example, i=2 with 3 cracks
			// and the doubler gives 100*2*3 = 600.
			reward = (60 + (20 * i)) * multiplier * MatchManager.EndlessCrackCounts[i];
			EndlessModeAmonthLabel.text += reward.ToString();

			TotalReward += reward;
			
			if (reward  != 0)
			{
				StartCoroutine(IncreaseLabelWithEffect(TotalPriceLabel, TotalReward, GoldCountDuration, TotalReward - reward));
				yield return StartCoroutine(IncreaseLabelWithEffect(WinPriceLabel, reward, GoldCountDuration, 0));
			}
			else
			{
				yield return new WaitForSeconds(DelayBetween);
			}
		}

		if(TotalReward != 0)
		{
			EndlessModeLabel.text += "\n" + Localization.Get("EndlessBonus");
			EndlessModeAmonthLabel.text += "\n%" + MatchManager.EndlessTotalEggCount;
			
			// The bonus is a percentage equal to EndlessTotalEggCount, and integer division
			// truncates it: a total of 850 with 7 eggs gives 5950/100 = 59.
			reward = (TotalReward * MatchManager.EndlessTotalEggCount) /100;
			TotalReward += reward;
			
			if (reward != 0)
			{
				StartCoroutine(IncreaseLabelWithEffect(TotalPriceLabel, TotalReward, GoldCountDuration, TotalReward - reward));
				yield return StartCoroutine(IncreaseLabelWithEffect(WinPriceLabel, reward, GoldCountDuration, 0));
			}
			else
			{
				yield return new WaitForSeconds(DelayBetween);
			}
		}

		//give gold
		if (TotalReward != 0)
		{
			UserManager.GoldCount += TotalReward;
			int flyAmonth = 16;
			for (int i = 0; i < flyAmonth;++i)
			{
				CoinFlyAnimator anim = ObjectPoolExtensions.Spawn<CoinFlyAnimator>(Singleton<StoreHandler>.Instance.GoldFlyPref);
				anim.FlyTo(GoldPieceSprite.transform.position, TopBarGuiHandler.GoldFlyEndPos.position, GoldPieceSprite, 1.9f, 1f);
				yield return new WaitForSeconds(0.12f);
			}
		}
		else
		{
			TotalPriceLabel.text = "0";
		}

		//show buttons
		EnergyNeededToCoolLabel.text = (3 + (EnergyNeeded ? Singleton<UserManager>.Instance.ChoosenEggGuy.Race.EnergyNeededToClean : 0)).ToString();
		EnergyNeededGroup.SetActive(true);

		// Unlike the normal mode, endless always shows the next fight button, whatever the level.
		NextFightButton.gameObject.SetActive(true);
		MainMenuButton.gameObject.SetActive(true);

		//show Add
		yield return null;
		if (!Singleton<ObjManager>.Instance.CheckAndRewardObjectiveCompletion())
		{
			Singleton<AdManager>.Instance.ShowEndGameAd();
		}

	}

	/// <summary>
	/// Steps the label from startingValue to ToAmonth. The wait per step is MaxDuration/diff
	/// clamped to 0.033–0.1 s, and the step size is (diff/MaxDuration)*wait, never below 1.
	/// Example: diff 600 over 0.5 s waits 0.033 s per step and adds 39.6 per step; diff 10 waits
	/// 0.05 s per step and adds 1.
	/// </summary>
	private IEnumerator IncreaseLabelWithEffect(UILabel label, int ToAmonth, float MaxDuration = 1, int startingValue = 0)
	{
		int diff = ToAmonth - startingValue;
		float TimeBetween = Mathf.Clamp(MaxDuration / diff, 0.033f, 0.1f);
		float currentValue = startingValue;
		float DiffPerInterval = (diff / MaxDuration) * TimeBetween;
		if (DiffPerInterval < 1)
		{
			DiffPerInterval = 1;
		}

		// When ToAmonth is not above startingValue the loop is skipped and only the final text is
		// written.
		while (currentValue < ToAmonth)
		{
			currentValue += DiffPerInterval;
			label.text = ((int)currentValue).ToString();
			yield return new WaitForSeconds(TimeBetween);
		}

		// Writes the exact target, since float steps can overshoot it.
		label.text = ToAmonth.ToString();
	}
	private bool EnergyNeeded;
	public GameObject EnergyNeededGroup;
	public UILabel EnergyNeededToCoolLabel;

	public UIButton EveryplayButton;
	public GameObject EveryplayRewardGroup;
	public UIButton FacebookButton;
	public UIButton TwitterButton;
	public UITexture Thumbnail;
}
