/*
 * Builds and runs one match scene. The opponent and then the user egg are made from one base
 * prefab, dressed with their race's models, texture, mass and fly effect, and raised from below
 * with iTween while kinematic. After the rise, EggControlStart turns physics on, fires the
 * round-started event and sets GameInProgress. Update then counts the round clock down and ends
 * the match at zero; endless mode brings in further opponents through SpawnNewSurvivalEgg.
 */
using System;
using UnityEngine;

public class GameManager : Singleton<GameManager> {
	
	/// <summary>
	/// Static so other classes can read it; reset to false in Awake and set true in
	/// EggControlStart.
	/// </summary>
	public static bool GameInProgress = false;
	
	/// <summary>
	/// Seconds per round; Awake loads it into the countdown.
	/// </summary>
	public const float TIME_ROUND = 90;
	public const float timeDelayForCameraReadyAndStartGame = 1;
	
	float timeRemainig;
	/// <summary>
	/// Static access to the current instance's countdown.
	/// </summary>
	public static float TimeReaminingForEndOfRound{
		get{return Instance.timeRemainig;}
	}
	
	public GameObject EggAIComponentPref = null;
	public GameObject EggUserComponentPref = null;
	
	private Material materialEggOpponent = null;
	private Material materialEggUser = null;
	
	public GameObject EggBase;
	
	public GameObject EggObjectUser { get; private set; }
	public GameObject EggObjectOpponent { get; private set; }

	public EggController EggControllerUser { get; private set; }
	public EggController EggControllerOpponent { get; private set; }
	
	public Transform SpawnPoint1;
	public Transform SpawnPoint2;

	public Color SameEggOpponentColor;
	
	public SmoothFollow2D cameraScript;
	
	const float EggPopDuration = 2.5f;
	
	public GameObject versusCamera;

	/// <summary>
	/// Set by the first call to CheckFirstHit.
	/// </summary>
	bool FirstHitCounted;
	
	/// <summary>
	/// Frame rate is capped at 60 only on devices that are not low-end; the screen is kept awake
	/// during play.
	/// </summary>
	void Awake(){
		GameEventManager.TriggerApplicationOpen();
		if (!StoreManager.IsLowEndDevice()) {
		    Application.targetFrameRate = 60;
		}
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		timeRemainig = TIME_ROUND;
		GameInProgress = false;
    }
	
	// Use this for initialization
	void Start () {
		InitializeEggs();
	}
	
	void OnEnable(){
		GameEventManager.SetEnableVersusCamera += setEnableVersusCamera;
	}
	
	void OnDisable(){
		GameEventManager.SetEnableVersusCamera -= setEnableVersusCamera;
	}
	
	void setEnableVersusCamera(bool isEnable){
		versusCamera.SetActive(isEnable);
	}
	// Update is called once per frame
	void Update () {
		// The clock is paused in the tutorial and not used in endless mode.
		if(GameInProgress && !TutorialManager.TutorialInAction && MatchManager.CurrentGameMode != MatchManager.GameType.Endless){
			float time = timeRemainig - Time.deltaTime;
			// At zero or below, time is clamped to 0 and the match end is computed, again on each
			// frame while GameInProgress stays true.
			if(time > 0)
				timeRemainig = time;
			else{
				timeRemainig = 0;
				MatchManager.Instance.MatchEndCalculation();
			}
		}
	}

    /// <summary>
    /// Expects the base to have children Models/Full, Models/Broken and FlyEffect.
    /// </summary>
    void AssignEggToEggBase (GameObject eggBase, EggGuyData eggGuy) {
        Transform eggFull = eggBase.transform.FindChild("Models/Full");
        Transform eggBroken = eggBase.transform.FindChild("Models/Broken");
        Transform flyEffect = eggBase.transform.FindChild("FlyEffect");
        
		GameObject eggFullModel = Instantiate(eggGuy.Race.ModelFull);
		eggFullModel.transform.parent = eggFull.transform;
		eggFullModel.transform.localPosition = Vector3.zero;
		eggFullModel.transform.localRotation = Quaternion.identity;
		eggFullModel.transform.localScale = Vector3.one;
	
		MeshRenderer meshToCrack = eggFullModel.GetComponentInChildren<MeshRenderer>();
		// The first MeshRenderer in the full model is both the mesh that cracks and the transform
		// the controller uses for material changes.
		eggFull.GetComponent<EggCrackHandler>().MeshToCrack = meshToCrack;
		
		EggController eggController = eggBase.GetComponent<EggController>();
		eggController.transformEggForMaterial = meshToCrack.transform;
	
		//Assign textures
		meshToCrack.materials[0].mainTexture = eggGuy.EggTexture;
		
		//Set new broken model
		GameObject eggBrokenModel = Instantiate(eggGuy.Race.ModelBreaking);
		eggBrokenModel.transform.parent = eggBroken.transform;
		eggBrokenModel.transform.localPosition = Vector3.zero;
		eggBrokenModel.transform.localRotation = Quaternion.identity;
		eggBrokenModel.transform.localScale = Vector3.one;
		
		// Add Texture to all pieces
		MeshRenderer[] meshesToTexture = eggBrokenModel.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer meshToTexture in meshesToTexture)
			meshToTexture.material.mainTexture = eggGuy.EggTexture;
		
		// The broken model stays hidden until the egg cracks.
		eggBroken.gameObject.SetActive(false);
		
		eggBase.GetComponent<Rigidbody>().mass = eggGuy.Race.Weight;
		eggController.SelectedEgg = eggGuy;
		
		//Add fly effect particle to the base so that we can reach from everywhere
		GameObject FlyEffect = Instantiate(eggGuy.Race.FlyEffect);
		// The effect prefab's own position is kept as its local offset under the FlyEffect node.
		Vector3 tempv13 = FlyEffect.transform.position;
		FlyEffect.transform.parent = flyEffect;
		FlyEffect.transform.localPosition = tempv13;
		eggController.FlyEffect = FlyEffect.GetComponent<FlyEffectHelper>();
	}
	
	void InitializeEggs(){
		// With randomSpawn false the user always starts at SpawnPoint1 and the opponent at
		// SpawnPoint2.
		bool randomSpawn = false;

		EggGuyData eggGuyInRace = OpponentManager.Instance.CurrentOpponent.OpponentEggGuy;
		// Tutorial and endless matches use the first egg in the list as opponent; the tutorial
		// user gets the egg at index 4.
		if(TutorialManager.TutorialInAction || MatchManager.CurrentGameMode == MatchManager.GameType.Endless)
			eggGuyInRace = EggTypeManager.Instance.ListOfAllGameEggs[0];
		SpawnOpponent(eggGuyInRace);
		//Spawn User Egg
		EggObjectUser = (GameObject)Instantiate(EggBase,(randomSpawn)?SpawnPoint2.position:SpawnPoint1.position,Quaternion.identity);
		EggObjectUser.name = "Egg Player";
		EggControllerUser = EggObjectUser.GetComponent<EggController>();
		EggControllerUser.isUserEgg = true;
		
		//Add User Component to User Egg GameObject
		GameObject AIC = Instantiate(EggUserComponentPref) as GameObject;
		AIC.transform.parent = EggObjectUser.transform;
		
		eggGuyInRace = UserManager.Instance.ChoosenEggGuy;
		if(TutorialManager.TutorialInAction)
			eggGuyInRace = EggTypeManager.Instance.ListOfAllGameEggs[4];
		
		AssignEggToEggBase(EggObjectUser, eggGuyInRace);
		
		// Kept kinematic so gravity does not fight the rise tween.
		EggObjectUser.GetComponent<Rigidbody>().isKinematic = true;
		// Rises from 6 units below, after a 1 s delay, over 2.5 s.
		iTween.MoveFrom(EggObjectUser,
		                iTween.Hash("position", EggObjectUser.transform.position - new Vector3(0, 6, 0),
		                            "easetype", "easeOutCubic",
		                            "time", EggPopDuration,
		                            "delay", timeDelayForCameraReadyAndStartGame));
		
		// 2.5 + 1 = 3.5 s, the moment the rise tween ends.
		Invoke("EggControlStart",EggPopDuration + 1);
	}
	
	/// <summary>
	/// Each call replaces the opponent object and controller references with the new egg.
	/// </summary>
	void SpawnOpponent(EggGuyData guyInRace){
		bool randomSpawn = false;
		EggObjectOpponent = Instantiate(EggBase,(randomSpawn)?SpawnPoint1.position:SpawnPoint2.position,Quaternion.identity) as GameObject;
		EggObjectOpponent.name = "Egg Opponent";
		EggControllerOpponent = EggObjectOpponent.GetComponent<EggController>();
		EggControllerOpponent.isUserEgg = false;
		
		//Add AI Component to Egg GameObject
		GameObject AIC = Instantiate(EggAIComponentPref) as GameObject;
		AIC.transform.parent = EggObjectOpponent.transform;
		AIC.transform.localPosition = Vector3.zero;
		
		AssignEggToEggBase(EggObjectOpponent, guyInRace);
		
		// Tints the opponent when both players use the same egg, so the two can be told apart; the
		// tutorial's user egg is another one.
		if(guyInRace == UserManager.Instance.ChoosenEggGuy && !TutorialManager.TutorialInAction){
			MeshRenderer MRFullModel = EggControllerOpponent.EggFullObject.GetComponentInChildren<MeshRenderer>();
			MRFullModel.materials[0].color = SameEggOpponentColor;
		}
		
		EggObjectOpponent.GetComponent<Rigidbody>().isKinematic = true;
		iTween.MoveFrom(EggObjectOpponent,
		                iTween.Hash("position", EggObjectOpponent.transform.position - new Vector3(0, 6, 0),
		                            "easetype", "easeOutCubic",
		                            "time", EggPopDuration,
		                            "delay", timeDelayForCameraReadyAndStartGame));
	}
	
	void EggControlStart () {
        // If either egg is gone the match cannot start, so the main menu is loaded.
        if (EggObjectUser == null || EggObjectOpponent == null) {
            Debug.LogError("EggControlStart has null eggs");
            Application.LoadLevel("MainMenu01");
            return;
        }
        else {
            EggObjectOpponent.GetComponent<Rigidbody>().isKinematic = false;
            EggObjectOpponent.GetComponent<Rigidbody>().useGravity = true;

            EggObjectUser.GetComponent<Rigidbody>().isKinematic = false;
            EggObjectUser.GetComponent<Rigidbody>().useGravity = true;

            cameraScript.isMatchStarted = true;

            // The round-started event fires before GameInProgress is set.
            GameEventManager.TriggerRoundStarted();
            GameInProgress = true;
        }
    }
	
	public void SpawnNewSurvivalEgg(int index){
		// Caps the pool at the last egg whose minimum level is within 20 of the current level; at
		// level 5 the limit is 25.
		int eggHighLimit = ObjManager.CurrentLevel + 20;
		int maxEggUsed = EggTypeManager.Instance.ListOfAllEggsTotal.FindLastIndex( x => x.MinLvlRequared <= eggHighLimit);
		
		// Adding 1 includes that last egg, as the int Range excludes its upper bound.
		SpawnOpponent(EggTypeManager.Instance.ListOfAllEggsTotal[UnityEngine.Random.Range(0,maxEggUsed+1)]);
		// Released 3.5 s later, when its rise tween ends.
		Invoke("ReleaseOpponentEgg", EggPopDuration + timeDelayForCameraReadyAndStartGame);
		EggControllerOpponent.eggRotateController.MakeTornodoEffect();

		Singleton<MapMainHandler>.Instance.PlayEggRiseEffect();
	}
	
	void ReleaseOpponentEgg(){
		EggObjectOpponent.GetComponent<Rigidbody>().isKinematic = false;
	}
	
	/// <summary>
	/// Returns true only on the first call; the First Crack text and the counter change only if
	/// that first hit was the user's.
	/// </summary>
	public bool CheckFirstHit (bool isUser) {
		if(!FirstHitCounted)
		{
			FirstHitCounted = true;
			//display text FIRST CRACK
			if(isUser){
				FightTextController.Instance.ShowFirstCrack(isUser);
				MatchManager.FirstHitCount++;
			}
				
			return true;
		}
		
		return false;
	}
}
