/*
 * Runs each egg's race-specific super power during a match. StartSuperPower switches on the
 * selected race to one of eight Play routines, and any other race falls back to the chicken power.
 * Each routine sets shared flags (the static PowerActive, PowerImmunityOn, FrozenFromPower),
 * changes physics or visuals, and schedules its own stop through Invoke, a coroutine or a handler
 * event. There is one instance per egg, and each one looks up the other as
 * opponentSuperController, so a power can also set the opponent's LostAIMode, swap its material or
 * freeze it in the air. Update drives the duck and snake powers every frame, from touches for the
 * user egg and from random aiming scaled by AIDiff for the AI egg. Start must run first: it
 * creates the pools, subscribes to round end and begins the async load of the prefab that the
 * parrot, owl and penguin routines later instantiate from loadedResource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EggSuperPowerController : MonoBehaviour
{
    /// <summary>
    /// Seconds until EndEaglePower clears the eagle flags.
    /// </summary>
    public const float EagleDuration = 7f;

    /// <summary>
    /// Upward force added once at the start of each snake strike.
    /// </summary>
    private const float SnakeHitKick = 1800f;
    private const float FlyDuration = 0.25f;
    /// <summary>
    /// Used as a speed, not a force: HitWithSnake assigns it straight to rigidbody.velocity,
    /// pointing down, once SnakeDownTime has passed.
    /// </summary>
    private const float SnakeDownPullForce = 700f;
    private const float SnakeDownTime = 0.25f;
    /// <summary>
    /// Mass the egg has during the snake power, restored from SnakeStartMass afterwards. The
    /// penguin power also uses it as the 0.3 second step between the values passed to each fighter.
    /// </summary>
    private const float SnakeHitMass = 0.3f;

    private const int NumberOfKamikazeFighters = 6;
    /// <summary>
    /// Raised by the PowerActive setter on every assignment. Because the flag is static, both eggs
    /// share one match-wide "a power is running" state.
    /// </summary>
    public static GameEventManager.GameEventSetEnable PowerActivation;
    private static bool _powerActive;
    public Transform DizzyPref;
    private Transform DizzyTrasform;
    public bool FrozenFromDizzy;
    public bool FrozenFromPower;
    public bool FrozenInAir;
    public bool LostAIMode;
    public bool PowerImmunityOn;
    public Transform ShielfPref;
    private Transform ShielfPrefInstance;
    public bool ShildEffectOn;
    public bool SuperSpeedPossible;
    public EggController eggController;
    private GameObject lastActivePower;
    private EggSuperPowerController opponentSuperController;
    private Material tempMaterialHolder;
    private MeshRenderer tempMeshHolder;

#region Special serialized parameters and variables
	/// <summary>
	/// -7 marks that the difficulty has not been read yet. PlaySuperPowerHelper replaces it once,
	/// and the AI formulas below use it to narrow random ranges as it grows.
	/// </summary>
	private float AIDiff = -7f;
	
	/// <summary>
	/// Static, so both controllers see which race and which side fired most recently.
	/// IsOwnerOfSuper and GetHitByOpponent read it.
	/// </summary>
	public  static RaceTypes LastPowerType;
	public  static bool LastPowerWasUser;
	public bool JumpEffectsActive = true;
	
	private Rigidbody rigidbody;
	private AudioSource audioSource;
	/// <summary>
	/// Async request started in PreLoadEffects. It stays null for races with no prefab to load.
	/// </summary>
	private ResourceRequest loadedResource;	

	public bool EaglePowerActive;

	public TweenPosition SnakePowerImagePref;
	public bool SnakePowerActive;
	private float SnakeStartMass;
	/// <summary>
	/// Set when the 5 second snake window runs out during a strike, so SnakePowerUpdate ends the
	/// power once that strike lands instead of cutting it off mid-air.
	/// </summary>
	private bool SnakePowerIsEnding;
	public AudioClip[] SnakePowerSounds;
	private int LastSnakeSoundPlayed;
	/// <summary>
	/// True from the start of a strike until the egg falls back below y -11. While it is set, no
	/// new strike can begin.
	/// </summary>
	private bool SnakeHitting;
	
	public string OwlHandlerResourceName;
	public Material OwlMaterial;
	public Transform EyePatchPref;
	private Transform EyePatchPrefInstance;
	private float OwlPowerDuration = 10f; 

	public string ParrotShipResourceName;
	private PriteShipHandler PriteHandler;
	public float ParrotPowerDuration = 10f;

	public string PenguenKamikazeResourceName;

	/// <summary>
	/// Static and spawned only once, so both eggs share one flock and turn it on or off through
	/// emit.
	/// </summary>
	private static ParticleEmitter FlockOfBirdsInstance;
	/// <summary>
	/// Time after which the next duck target may be placed. It throttles both user touches and AI
	/// shots.
	/// </summary>
	private float AIShootTime;
	private bool DuckPowerActive;
	public AudioClip DuckSoundFloak;
	public DuckTargetObject DuckTargetPref;
	public ParticleEmitter FlockOfBirds;
	private Vector3 LastPos;
	public float DuckPowerDuration = 7f;

	public Material CharmelionMaterial;
	public ParticleSystem CharmelionPowerEffect;
	public AudioClip CharmelionSoundAppear;
	public AudioClip CharmelionSoundBlend;
	private float CharmelionPowerDuration = 5f;

	public ParticleSystem ChickenPowerEffect;
	public AudioClip ChickenSoundFXDrill;
	public AudioClip ChickenSoundFXHalo;
#endregion
	
    /// <summary>
    /// Only two eggs exist, so matching the user flag of the last power to this egg's flag tells
    /// whether this egg fired it.
    /// </summary>
    public bool IsOwnerOfSuper
    {
        get { return LastPowerWasUser == eggController.isUserEgg; }
    }

    public static bool PowerActive
    {
        get { return _powerActive; }
        set
        {
            _powerActive = value;
            if (PowerActivation != null)
            {
                PowerActivation(value);
            }
        }
    }

    public bool Frozen
    {
        get { return FrozenFromPower || FrozenFromDizzy || FrozenInAir; }
    }

    /// <summary>
    /// True when nothing was requested or the async load has finished. The parrot, owl and penguin
    /// routines read loadedResource.asset, which is only usable once this holds.
    /// </summary>
    public bool ResourceLoaded
    {
        get { return loadedResource == null || loadedResource.isDone; }
    }

    public int SuperPowerUseCount { get; set; }

    private void Start()
    {
        // The pools must exist before any Spawn call on these prefabs.
        ObjectPoolExtensions.CreatePool(DuckTargetPref);
        ObjectPoolExtensions.CreatePool(DizzyPref);
        ObjectPoolExtensions.CreatePool(ShielfPref);

        MatchManager.RoundEnded += HandleRoundEnded;
        // Writes the backing field directly, so no PowerActivation event fires at startup.
        _powerActive = false;
        PreLoadEffects();
        SuperPowerUseCount = 0;
        
        rigidbody = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();
    }


    private void OnDestroy()
    {
        MatchManager.RoundEnded -= HandleRoundEnded;
    }

    /// <summary>
    /// Only the parrot, owl and penguin races load a prefab. Every other race leaves loadedResource
    /// null.
    /// </summary>
    private void PreLoadEffects()
    {
        switch (eggController.SelectedEgg.Race.RaceType)
        {
            case RaceTypes.Parrot:
                loadedResource = Resources.LoadAsync(ParrotShipResourceName);
                break;
            case RaceTypes.Owl:
                loadedResource = Resources.LoadAsync(OwlHandlerResourceName);
                break;
            case RaceTypes.Penguin:
                loadedResource = Resources.LoadAsync(PenguenKamikazeResourceName);
                break;
        }
    }

    private void HandleRoundEnded()
    {
        PowerImmunityOn = true;
    }

    public void StartSuperPower()
    {
        // The helper ends with yield break and never waits, so the whole dispatch finishes in this
        // same frame.
        StartCoroutine(PlaySuperPowerHelper());
    }

    private IEnumerator PlaySuperPowerHelper()
    {
        // Looked up lazily. The user egg's opponent is EggObjectOpponent, and the AI egg's
        // opponent is EggObjectUser.
        if (opponentSuperController == null)
        {
            if (eggController.isUserEgg) opponentSuperController = GameManager.Instance.EggObjectOpponent.GetComponent<EggSuperPowerController>();
            else opponentSuperController = GameManager.Instance.EggObjectUser.GetComponent<EggSuperPowerController>();
        }
        // Always read from the opponent object's EggAIDiveKick, whichever egg this controller
        // belongs to.
        if (AIDiff == -7f) AIDiff = GameManager.Instance.EggObjectOpponent.GetComponentInChildren<EggAIDiveKick>().Difficulty;
        switch (eggController.SelectedEgg.Race.RaceType)
        {
            case RaceTypes.Chicken:
                PlayChickenPower();
                break;
            case RaceTypes.Duck:
                PlayDuckPower();
                break;
            case RaceTypes.Chameleon:
                PlayCharmelionPower();
                break;
            case RaceTypes.Parrot:
                PlayParrotPower();
                break;
            case RaceTypes.Penguin:
                PlayPenguenPower();
                break;
            case RaceTypes.Owl:
                PlayOwlPower();
                break;
            case RaceTypes.Snake:
                StartCoroutine(PlaySnakePower());
                break;
            case RaceTypes.Eagle:
                PlayEaglePower();
                break;
            default: //Just in case
                PlayChickenPower();
                break;
        }
        // Recorded only after the Play routine has run, so inside that routine IsOwnerOfSuper
        // still describes the previous power.
        LastPowerWasUser = eggController.isUserEgg;
        LastPowerType = eggController.SelectedEgg.Race.RaceType;
        FightTextController.Instance.ShowSuperPowerText(eggController.SelectedEgg.Race.RaceType);
        ++SuperPowerUseCount;
        yield break;
    }

    private void Update()
    {
        // The duck power takes precedence. Snake updates only run while no duck power is active.
        if (DuckPowerActive) DuckUpdate();
        else if (SnakePowerActive) SnakePowerUpdate();
    }

    /// <summary>
    /// A repeat call while already dizzy cancels the pending EndDizzy and schedules it again from
    /// now, keeping the existing marker. For example, dizzy at t=0 for 3 s, then hit again at t=2
    /// for 4 s, ends at t=6.
    /// </summary>
    public void GetDizzy(float duration = 3)
    {
        if (FrozenFromDizzy)
        {
            CancelInvoke("EndDizzy");
        }
        else
        {
            FrozenFromDizzy = true;
            DizzyTrasform = DizzyPref.Spawn();
            DizzyTrasform.parent = eggController.EggFullObject.transform;
            DizzyTrasform.localPosition = Vector3.up*1.06f;
            DizzyTrasform.localRotation = Quaternion.Euler(-14.5f, 0, 0);
        }
        Invoke("EndDizzy", duration);
    }

    private void EndDizzy()
    {
        FrozenFromDizzy = false;
        DizzyTrasform.Recycle();
    }

    public void GetHitByOpponent(float damage)
    {
        // Same lazy lookup as in PlaySuperPowerHelper, because a hit can arrive before this egg
        // has used any power.
        if (opponentSuperController == null)
        {
            if (eggController.isUserEgg) opponentSuperController = GameManager.Instance.EggObjectOpponent.GetComponent<EggSuperPowerController>();
            else opponentSuperController = GameManager.Instance.EggObjectUser.GetComponent<EggSuperPowerController>();
        }
        // Reacts only when the last power was a chameleon power fired by the other egg.
        if (LastPowerType == RaceTypes.Chameleon && !IsOwnerOfSuper) HandleHitByOpponentCharmelion(damage);
    }

    #region POWERS
    /// <summary>
    /// Sets only flags. The eagle behaviour itself comes from code that reads EaglePowerActive.
    /// </summary>
    private void PlayEaglePower()
    {
        EaglePowerActive = true;
        PowerImmunityOn = true;
        PowerActive = true;
        Invoke("EndEaglePower", EagleDuration);
    }

    private void EndEaglePower()
    {
        EaglePowerActive = false;
        PowerImmunityOn = false;
        PowerActive = false;
    }


    /// <summary>
    /// Order matters: store the mass and go kinematic, flip to z 180 over 0.5 s, sink to y -10.5
    /// over 0.5 s, then open a 5 s window in which strikes are allowed.
    /// </summary>
    private IEnumerator PlaySnakePower()
    {
        //Setting parameters
        SnakeStartMass = rigidbody.mass;
        rigidbody.mass = SnakeHitMass;
        PowerImmunityOn = true;
        PowerActive = true;
        FrozenFromPower = true;
        rigidbody.isKinematic = true;
        SnakePowerIsEnding = false;

        ObjectPoolExtensions.CreatePool(SnakePowerImagePref);
        // Switched to layer 16 for the whole power. EndSnakePower sets it back to 11.
        eggController.EggFullObject.transform.GetChild(0).gameObject.layer = 16;
        iTween.RotateTo(gameObject, new Vector3(0, 0, 180), .5f);
        yield return new WaitForSeconds(0.5f);
        var targetPos = transform.position;
        targetPos.y = -10.5f;
        iTween.MoveTo(gameObject, targetPos, .5f);
        yield return new WaitForSeconds(0.5f);
        // Rotation is reset after sinking so that every strike starts upright.
        transform.localRotation = Quaternion.identity;
        
        
        //SUPER POWER ACTIVE
        SnakePowerActive = true;
        yield return new WaitForSeconds(5f); // Snake Power duration
        // If no strike is in flight the power ends now. Otherwise SnakePowerIsEnding makes
        // SnakePowerUpdate end it after the landing.
        if (SnakeHitting == false)
        {
            StartCoroutine(EndSnakePower());
        }
        else
        {
            SnakePowerIsEnding = true;
        }
    }

    private void SnakePowerUpdate()
    {
        if (SnakeHitting)
        {
            // Strikes start at y -10.5, so falling below -11 means the egg has come back down. It
            // is made kinematic again to hold it there.
            if (transform.position.y < -11f)
            {
                rigidbody.isKinematic = true;
                SnakeHitting = false;
                if (SnakePowerIsEnding)
                {
                    StartCoroutine(EndSnakePower());
                }
            }
        }

        if (eggController.isUserEgg)
        {
            if (Input.touchCount > 0 && !SnakeHitting)
            {
                var touchPos = Input.touches[0].position;
                // The egg's own z is passed as the depth, and only the resulting world x is kept.
                // The strike always starts from the fixed y -10.5.
                var x = Camera.main.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, transform.position.z)).x;
                DoSnakeJump(x, 0);
            }
        }
        else
        {
            // Chance per frame, with AIDiff 0: Random.Range(0,2) is below 0.1 about 5% of the
            // time. With AIDiff 1, Range(0,1) gives about 10%.
            if (!SnakeHitting && Random.Range(0, 2 - AIDiff) < .1f)
                DoSnakeJump(opponentSuperController.transform.position.x+Random.Range(-3+AIDiff,3-AIDiff),0);
        }
    }

    /// <summary>
    /// The y argument is ignored. Only x reaches the strike.
    /// </summary>
    private void DoSnakeJump(float x, float y)
    {
        StartCoroutine(HitWithSnake(x));
    }

    /// <summary>
    /// Teleports to the strike column at y -10.5, turns off kinematic and kicks upward. After
    /// SnakeDownTime it sets the velocity straight down, and SnakePowerUpdate then detects the
    /// landing.
    /// </summary>
    private IEnumerator HitWithSnake(float x)
    {
        NGUITools.PlaySound(SnakePowerSounds[LastSnakeSoundPlayed]);
        // Cycles through the clips. With 3 clips the order is 0, 1, 2, 0 and so on.
        LastSnakeSoundPlayed = (LastSnakeSoundPlayed + 1)%SnakePowerSounds.Length;

        SnakeHitting = true;
        var originalPos = new Vector3(x, -10.50f, transform.position.z);
        transform.position = originalPos;
        transform.rotation = Quaternion.identity;
        eggController.SetFlyLocation(transform.position);
        eggController.eggRotateController.MakeTornodoEffect();

        eggController.FlyEffect.StartEffect();
        rigidbody.isKinematic = false;
        rigidbody.AddForce(0f, SnakeHitKick, 0f);
        eggController.SetFlyLocation(transform.position);
        eggController.PlayJumpSound();
        var efect = SnakePowerImagePref.Spawn();
        // The image tween is pinned to the strike column by fixing both its start and end x.
        efect.from.x = x;
        efect.to.x = x;

        yield return new WaitForSeconds(SnakeDownTime);
        rigidbody.velocity = Vector3.down*SnakeDownPullForce;
        eggController.eggRotateController.StopTornadoEffect();
        eggController.FlyEffect.StopEffect();
    }

    /// <summary>
    /// Restores the mass and layer, then lifts the egg to y -6 with x clamped to [-19, 19] over 0.5
    /// s. The flags are cleared only after the move, so the egg stays immune while it travels.
    /// </summary>
    private IEnumerator EndSnakePower()
    {
        rigidbody.mass = SnakeStartMass;
        eggController.EggFullObject.transform.GetChild(0).gameObject.layer = 11;
        SnakePowerActive = false;
        transform.rotation = Quaternion.identity;
        var targetPos = transform.position;
        targetPos.x = Mathf.Clamp(targetPos.x,-19,19);
        targetPos.y = -6;
        iTween.MoveTo(gameObject, targetPos, .5f);
        yield return new WaitForSeconds(.5f);
        PowerImmunityOn = false;
        PowerActive = false;
        FrozenFromPower = false;
        rigidbody.isKinematic = false;
        SnakeHitting = false;
    }


    /// <summary>
    /// The user egg swaps its first material for OwlMaterial. The AI egg hides its mesh, its jump
    /// effects and a HUD object. The opponent gets the owl material and LostAIMode. StopOwlPower is
    /// both scheduled by Invoke and handed to the handler as a callback.
    /// </summary>
    private void PlayOwlPower()
    {
        PowerActive = true;
        PowerImmunityOn = true;
        opponentSuperController.PlayOwlPowerForOpponent();
        //Change Materials
        tempMeshHolder = eggController.EggFullObject.GetComponentInChildren<MeshRenderer>();
        if (eggController.isUserEgg)
        {
            // The original material is kept so StopOwlPower can put it back. Renderer.materials
            // returns a copy of the array, so the edited array has to be assigned back.
            tempMaterialHolder = tempMeshHolder.materials[0];
            var tempArray = tempMeshHolder.materials;
            tempArray[0] = OwlMaterial;
            tempMeshHolder.materials = tempArray;
        }
        else
        {
            tempMeshHolder.enabled = false;
            JumpEffectsActive = false;
            HudCloseingHelper.Instance.HudComonent.SetActive(false);
        }
        //Invoke StopOwlPower
        Invoke("StopOwlPower", OwlPowerDuration);
        
        // Relies on the owl prefab loaded in PreLoadEffects.
        var go = Instantiate(loadedResource.asset) as GameObject;
        var handler = go.GetComponent<OwlSuperPowerHandler>();
        handler.Init(eggController, opponentSuperController.transform.GetComponent<EggController>(), OwlPowerDuration, StopOwlPower);
    }

    /// <summary>
    /// Keeps the opponent's own original material in that controller's tempMaterialHolder, apart
    /// from the owner's copy.
    /// </summary>
    private void PlayOwlPowerForOpponent()
    {
        LostAIMode = true;
        tempMeshHolder = eggController.EggFullObject.GetComponentInChildren<MeshRenderer>();
        tempMaterialHolder = tempMeshHolder.materials[0];
        var tempArray = tempMeshHolder.materials;
        tempArray[0] = OwlMaterial;
        tempMeshHolder.materials = tempArray;
    }

    /// <summary>
    /// Undoes the same branch PlayOwlPower took for this egg, then restores the opponent.
    /// </summary>
    private void StopOwlPower()
    {
        PowerActive = false;
        PowerImmunityOn = false;
        if (eggController.isUserEgg)
        {
            var tempArray = tempMeshHolder.materials;
            tempArray[0] = tempMaterialHolder;
            tempMeshHolder.materials = tempArray;
        }
        else
        {
            tempMeshHolder.enabled = true;
            JumpEffectsActive = true;
            HudCloseingHelper.Instance.HudComonent.SetActive(true);
        }
        opponentSuperController.StopOwlForOpponent();
    }

    private void StopOwlForOpponent()
    {
        LostAIMode = false;
        var tempArray = tempMeshHolder.materials;
        tempArray[0] = tempMaterialHolder;
        tempMeshHolder.materials = tempArray;
    }

    /// <summary>
    /// Freezes the egg as kinematic and takes away the opponent's AI. It attaches an eye patch and
    /// a shield, then hands the rigidbody to the ship handler. The power ends when the handler
    /// raises PowerFinished.
    /// </summary>
    private void PlayParrotPower()
    {
        PowerImmunityOn = true;
        PowerActive = true;
        FrozenFromPower = true;
        rigidbody.isKinematic = true;
        opponentSuperController.LostAIMode = true;
        //Show Eye Patch
        EyePatchPrefInstance = EyePatchPref.Spawn();
        EyePatchPrefInstance.parent = eggController.EggFullObject.transform;
        EyePatchPrefInstance.localPosition = Vector3.zero;
        EyePatchPrefInstance.localScale = Vector3.one;
        EyePatchPrefInstance.localRotation = Quaternion.identity;

        StartCoroutine(PlayEffectLocal(ChickenPowerEffect));
        
        var go = Instantiate(loadedResource.asset) as GameObject;
        PriteHandler = go.GetComponent<PriteShipHandler>();
        // The last argument is true for the AI egg.
        PriteHandler.Init(rigidbody, ParrotPowerDuration, !eggController.isUserEgg);
        PriteHandler.PowerFinished += StopParrotPower;
        iTween.RotateTo(gameObject, iTween.Hash("z", 0, "easetype", "easeOutQuart", "time", .6f,"ignoretimescale", false));
        //Spawn Shield
        ShielfPrefInstance = ShielfPref.Spawn();
        ShielfPrefInstance.parent = transform;
        ShielfPrefInstance.localPosition = Vector3.zero;
        ShildEffectOn = true;
        StartCoroutine(PlayEffectLocal(ChickenPowerEffect, 0.7f));
    }

    private void StopParrotPower()
    {
        // Unsubscribed first so that a later parrot power does not call this method twice.
        PriteHandler.PowerFinished -= StopParrotPower;
        EyePatchPrefInstance.Recycle();
        PowerActive = false;
        FrozenFromPower = false;
        rigidbody.isKinematic = false;
        opponentSuperController.LostAIMode = false;
        // Kinematic was just turned off, and this small upward force gets the body moving again.
        rigidbody.AddForce(0f, 1f, 0f);
        ShielfPrefInstance.Recycle();
        ShildEffectOn = false;
        CleanAfterPower();
        // Immunity lasts one more second through SetPowerActiveOff.
        Invoke("SetPowerActiveOff", 1);
    }


    /// <summary>
    /// Drops onto the ground found by a raycast 100 units down (layer mask 13), launches six
    /// kamikaze fighters from the prefab, and ends after 2.1 s.
    /// </summary>
    private void PlayPenguenPower()
    {
        PowerImmunityOn = true;
        PowerActive = true;
        FrozenFromPower = true;
        rigidbody.isKinematic = true;
        StartCoroutine(PlayEffectLocal(ChickenPowerEffect));
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 100.0f, 13))
        {
            iTween.MoveTo(gameObject,
                iTween.Hash("position", hit.point + Vector3.up, "easetype", "easeInOutSine", "time", .8f, "ignoretimescale", false));
            iTween.RotateTo(gameObject, iTween.Hash("z", 0, "easetype", "easeOutQuart", "time", .6f, "ignoretimescale", false));
        }
        // The loaded prefab is used as a pool source, and each fighter is spawned from it.
        var handler = (loadedResource.asset as GameObject).GetComponent<PenguenKamikazeHandler>();
        var spawnPos = hit.point + Vector3.up * 2;
        for (int i = 0; i < NumberOfKamikazeFighters; ++i)
        {
            // Even i spawns to the right and odd i to the left. The offset 1.1*(i+1+(right?1:0))
            // gives +2.2, -2.2, +4.4, -4.4, +6.6, -6.6, so the fighters come in mirrored pairs.
            // The third argument rises 0.3 per fighter: 0.8, 1.1, up to 2.3.
            var fromLeft = i % 2 == 0 ? 1 : -1;
            var load = handler.Spawn();
            load.RaiseFromEarth(rigidbody, spawnPos + new Vector3(fromLeft*1.1f*(i+1+(fromLeft>0?1:0)), 0, 0),
                i * SnakeHitMass + .8f, eggController.isUserEgg);
        }
        Invoke("StopPenguenPower", 2.1000001f);
    }

    private void StopPenguenPower()
    {
        PowerImmunityOn = false;
        PowerActive = false;
        FrozenFromPower = false;
        rigidbody.isKinematic = false;
        rigidbody.AddForce(0f, 1f, 0f);
        CleanAfterPower();
    }

    /// <summary>
    /// Resets the shared hit counter, plays the flock sound, freezes the egg on the ground with a
    /// shield and turns on the shared flock. DuckUpdate then places targets until StopDuckPower
    /// runs after DuckPowerDuration.
    /// </summary>
    private void PlayDuckPower()
    {
        DuckTargetObject.NumberOfEggsHit = 0;
        audioSource.clip = DuckSoundFloak;
        audioSource.Play();
        
        ObjectPoolExtensions.CreatePool(DuckTargetPref);
        PowerImmunityOn = true;
        PowerActive = true;
        FrozenFromPower = true;
        rigidbody.isKinematic = true;
        opponentSuperController.LostAIMode = true;
        if (FlockOfBirdsInstance == null)
        {
            FlockOfBirdsInstance = ObjectPoolExtensions.Spawn(FlockOfBirds, FlockOfBirds.transform.position);
        }
        FlockOfBirdsInstance.emit = true;
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 100.0f, 13))
        {
            iTween.MoveTo(gameObject,
                iTween.Hash("position", hit.point + Vector3.up, "easetype", "easeInOutSine", "time", .8f, "ignoretimescale", false));
            iTween.RotateTo(gameObject, iTween.Hash("z", 0, "easetype", "easeOutQuart", "time", .6f, "ignoretimescale", false));
        }
        // The AI's first shot waits a random time in [0, 1-AIDiff] seconds. The user can place
        // targets as soon as AIShootTime has passed.
        AIShootTime = Time.time + Random.Range(0f, 1-AIDiff);
        LastPos = opponentSuperController.transform.position;
        DuckPowerActive = true;
        Invoke("StopDuckPower", DuckPowerDuration);
        StartCoroutine(PlayEffectLocal(ChickenPowerEffect, 0.7f));
        //Spawn Shield
        ShielfPrefInstance = ShielfPref.Spawn();
        ShielfPrefInstance.parent = transform;
        ShielfPrefInstance.localPosition = Vector3.zero;
        ShildEffectOn = true;
    }

    /// <summary>
    /// Spawns a target at the mirrored x, with the sign of x flipped, and at this egg's depth.
    /// </summary>
    private void ReceiveRemoteDuckTouch(float x, float y)
    {
        var target = DuckTargetPref.Spawn();
        target.PlayAnimationOnTouch(new Vector3(-x, y, transform.position.z), rigidbody);
    }

    /// <summary>
    /// User egg: the first touch that began this frame places a target, then a 0.1 s cooldown
    /// starts. AI egg: it shoots at a random offset from the opponent's previous position. With
    /// AIDiff 0 the x and y offsets fall in [0.1, 2) and the next shot comes after [0.1, 1) s.
    /// </summary>
    private void DuckUpdate()
    {
        if (AIShootTime < Time.time)
        {
            if (eggController.isUserEgg)
            {
                var touches = Input.touches;
                foreach (var touch in touches)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        var location = Camera.main.ScreenToWorldPoint(
                            new Vector3(touch.position.x, touch.position.y, transform.position.z));
                        var target = DuckTargetPref.Spawn();
                        target.PlayAnimationOnTouch(new Vector3(location.x, location.y, transform.position.z),
                            rigidbody);
                        AIShootTime = Time.time + 0.1f;
                        break;
                    }
                }
            }
            else
            {
                AIShootTime = Time.time + Random.Range(0.1f, 1 - AIDiff * 0.8f);
                LastPos.x += Random.Range(0.1f, 2f - AIDiff * 1.4f);
                LastPos.y += Random.Range(0.1f, 2f - AIDiff * 1.4f);
                var target = DuckTargetPref.Spawn();
                target.PlayAnimationOnTouch(LastPos, rigidbody);
                // Refreshed after each shot, so the AI always aims at where the opponent was one
                // shot earlier.
                LastPos = opponentSuperController.transform.position;
            }
        }
    }

    /// <summary>
    /// PowerActive and immunity are cleared last, after the shield and effect are gone.
    /// </summary>
    private void StopDuckPower()
    {
        FrozenFromPower = false;
        rigidbody.isKinematic = false;
        DuckPowerActive = false;
        opponentSuperController.LostAIMode = false;
        rigidbody.AddForce(0f, 1f, 0f);
        FlockOfBirdsInstance.emit = false;
        ShielfPrefInstance.Recycle();
        ShildEffectOn = false;
        CleanAfterPower();
        PowerActive = false;
        PowerImmunityOn = false;
    }

    /// <summary>
    /// The user egg turns into the chameleon material and the AI egg hides. The opponent loses its
    /// AI. The power ends after CharmelionPowerDuration, or earlier through
    /// HandleOtherSideCharmelion.
    /// </summary>
    private void PlayCharmelionPower()
    {
        audioSource.PlayOneShot(CharmelionSoundBlend);
        PowerActive = true;
        PowerImmunityOn = true;
        opponentSuperController.PlayCharmalionPowerForOpponent();
        // The effect is placed 10 units further along z from the egg.
        StartCoroutine(PlayEffectAtPos(CharmelionPowerEffect, 0f, transform.position + new Vector3(0,0,10)));
        //Change Materials
        tempMeshHolder = eggController.EggFullObject.GetComponentInChildren<MeshRenderer>();
        if (eggController.isUserEgg)
        {
            tempMaterialHolder = tempMeshHolder.materials[0];
            var tempArray = tempMeshHolder.materials;
            tempArray[0] = CharmelionMaterial;
            tempMeshHolder.materials = tempArray;
        }
        else
        {
            tempMeshHolder.enabled = false;
            JumpEffectsActive = false;
            HudCloseingHelper.Instance.HudComonent.SetActive(false);
        }
        //Invoke StopCharmelionPower
        Invoke("StopCharmelionPower", CharmelionPowerDuration);
    }

    /// <summary>
    /// Runs on the egg that did not fire the chameleon power. A hit with damage above 1 while the
    /// power is active makes this egg dizzy for 4 s and ends the owner's power at once.
    /// </summary>
    private void HandleHitByOpponentCharmelion(float parameter1)
    {
        if (parameter1 > 1 && PowerActive)
        {
            GetDizzy(4f);
            opponentSuperController.HandleOtherSideCharmelion();
        }
    }

    private void HandleOtherSideCharmelion()
    {
        // The scheduled stop is cancelled first so StopCharmelionPower does not run a second time.
        CancelInvoke("StopCharmelionPower");
        StopCharmelionPower();
    }

    private void PlayCharmalionPowerForOpponent()
    {
        LostAIMode = true;
    }

    private void StopCharmelionPower()
    {
        audioSource.PlayOneShot(CharmelionSoundAppear);
        PowerActive = false;
        // If the opponent is dizzy, immunity is kept 4 more seconds, the same length as the dizzy
        // spell from HandleHitByOpponentCharmelion.
        if (!opponentSuperController.FrozenFromDizzy)
            PowerImmunityOn = false;
        else
            Invoke("SetPowerActiveOff", 4);
        StartCoroutine(PlayEffectAtPos(CharmelionPowerEffect, 0f, transform.position + new Vector3(0, 0, 10)));
        if (eggController.isUserEgg)
        {
            var tempArray = tempMeshHolder.materials;
            tempArray[0] = tempMaterialHolder;
            tempMeshHolder.materials = tempArray;
        }
        else
        {
            tempMeshHolder.enabled = true;
            JumpEffectsActive = true;
            HudCloseingHelper.Instance.HudComonent.SetActive(true);
        }
        opponentSuperController.StopCharmalionForOpponent();
    }

    private void StopCharmalionForOpponent()
    {
        LostAIMode = false;
    }


    /// <summary>
    /// Clears only PowerImmunityOn and leaves PowerActive as it is.
    /// </summary>
    private void SetPowerActiveOff()
    {
        PowerImmunityOn = false;
    }

    /// <summary>
    /// Freezes the opponent in the air, moves above and beside it, turns to face it and shakes.
    /// After 2.7 s ChickenSuperJump launches the egg. The camera stops following at 0.7 s.
    /// </summary>
    private void PlayChickenPower()
    {
        FightTextController.Instance.audioSource.PlayOneShot(ChickenSoundFXHalo);
        PowerActive = true;
        PowerImmunityOn = true;
        FrozenFromPower = true;
        SuperSpeedPossible = true;
        var otherEgg = opponentSuperController.gameObject;
        opponentSuperController.FreezeInAir(true);
        opponentSuperController.eggController.FlyEffect.StopEffect();
        eggController.FlyEffect.StopEffect();

        var otherEggPosition = otherEgg.transform.position;
        Invoke("SuperBonusEffectStart", 0.7f);
        StartCoroutine(PlayEffectLocal(ChickenPowerEffect, 0.7f));
        rigidbody.isKinematic = true;

        var ySize = 8f;
        var xSize = 6f;
        var moveTime = 1f;
        var rotTimeRaw = 2.45f;
        var rotDelay = 0.2f;
        var finalPos = otherEgg.transform.position + new Vector3(0, xSize, 0);//xSize from y becouse player rotates in 90degree
        // True when this egg is to the right of the opponent. Example: opponent at (0,0) and egg
        // at x 5 gives finalPos (8,6). x is clamped to ±18.
        var side = otherEgg.transform.position.x - transform.position.x < 0;
        if (side)
            finalPos = new Vector3(Mathf.Clamp(finalPos.x + ySize, -18f, 18f), finalPos.y, finalPos.z);
        else
            finalPos = new Vector3(Mathf.Clamp(finalPos.x - ySize, -18f, 18f), finalPos.y, finalPos.z);
        iTween.MoveTo(gameObject,
            iTween.Hash("position", finalPos, "easetype", "easeInOutSine", "time", moveTime, "ignoretimescale", false));

        // Angle from finalPos to the opponent with x mirrored. For finalPos (8,6) and the opponent
        // at (0,0), atan2(-6,8) is about -36.9°, so degreeZ is about 126.9.
        var degreeZRaw = Mathf.Atan2(otherEggPosition.y - finalPos.y, finalPos.x - otherEggPosition.x)*Mathf.Rad2Deg;
        var degreeZ = 90 - degreeZRaw;
        iTween.RotateTo(gameObject,
            iTween.Hash("rotation", new Vector3(0,0,degreeZ), "easetype", "easeOutQuart", "time", rotTimeRaw, "delay",
                rotDelay, "ignoretimescale", false));
        iTween.ShakePosition(gameObject,
            iTween.Hash("x", 0.15f, "y", 0.15f, "time", 1.3f, "delay", 1.3f,
                "ignoretimescale", false));
        InGameEffectManager.makeSuperBonusLineEffect(degreeZRaw, 1.6f);
        StartCoroutine(ChickenSuperJump(otherEgg, 2.7f));
    }

    /// <summary>
    /// Waits until 0.22 s before the launch, plays the drill, re-aims at the opponent's current
    /// position over 0.2 s, then restores the camera, releases both eggs and jumps. The power flags
    /// are cleared one second after that.
    /// </summary>
    private IEnumerator ChickenSuperJump(GameObject otherEgg, float delayTime)
    {
        yield return new WaitForSeconds(delayTime - 0.22f);
        audioSource.clip = ChickenSoundFXDrill;
        audioSource.Play();
        
        var degreeZRaw = Mathf.Atan2(otherEgg.transform.position.y - transform.position.y,
            transform.position.x - otherEgg.transform.position.x)*Mathf.Rad2Deg; //-180/180  0
        // Keeps the target angle from going negative. A raw 120° becomes -240°, so degreeZ is 330
        // instead of -30.
        if ((90 - degreeZRaw) <0)
            degreeZRaw -= 360;
        var degreeZ = 90 - degreeZRaw;
        iTween.RotateTo(gameObject,
            iTween.Hash("rotation", new Vector3(0, 0, degreeZ), "easetype", "easeOutQuart", "time", 0.2f,
                "ignoretimescale", false));
        
        yield return new WaitForSeconds(0.22f);

        SuperBonusEffectStop();
        Invoke("stopChickenPower", 1f);
        opponentSuperController.FreezeInAir(false);
        rigidbody.isKinematic = false;
        eggController.JumpThird();
    }

    private void stopChickenPower()
    {
        FrozenFromPower = false;
        PowerImmunityOn = false;
        SuperSpeedPossible = false;
        CleanAfterPower();
        PowerActive = false;
    }

    /// <summary>
    /// The egg is held by kinematic mode and flagged so that Frozen reports it.
    /// </summary>
    private void FreezeInAir(bool isFrozen)
    {
        rigidbody.isKinematic = isFrozen;
        FrozenInAir = isFrozen;
    }

    private void SuperBonusEffectStart()
    {
        SmoothFollow2D.StopFollowTarget();
    }

    private void SuperBonusEffectStop()
    {
        SmoothFollow2D.StartFollowTarget();
        InGameEffectManager.makeSuperBonusLineEffectStop();
    }

    /// <summary>
    /// Parents the effect to the egg. Only the most recently spawned effect is kept in
    /// lastActivePower, so CleanAfterPower destroys just that one.
    /// </summary>
    private IEnumerator PlayEffectLocal(ParticleSystem particle, float delay = 0f)
    {
        if (delay > 0) yield return new WaitForSeconds(delay);
        var p = ObjectPoolExtensions.Spawn(particle);
        lastActivePower = p.gameObject;
        p.transform.parent = transform;
        p.transform.localPosition = Vector3.zero;
        p.Play();
    }
    
    private IEnumerator PlayEffectAtPos(ParticleSystem particle, float delay, Vector3 pos)
    {
        if (delay > 0) yield return new WaitForSeconds(delay);
        var p = ObjectPoolExtensions.Spawn(particle);
        lastActivePower = p.gameObject;
        p.transform.position = pos;
        p.Play();
    }

    /// <summary>
    /// Destroys only the last effect recorded by PlayEffectLocal or PlayEffectAtPos, if there is
    /// one.
    /// </summary>
    private void CleanAfterPower()
    {
        if (lastActivePower != null)
        {
            Destroy(lastActivePower);
        }
    }

    /// <summary>
    /// Each frame moves the colour a fraction smoothness of the remaining way to colorInitial,
    /// until timeForFlash seconds of frame time are used up. With smoothness 0.1, 10 frames close
    /// about 65% of the gap (1-0.9^10).
    /// </summary>
    private IEnumerator EnvironmentalColorFlashEffect(float timeForFlash, float smoothness)
    {
        var colorFlash = new Color(10f, 10f, 100f, 1f);
        var colorInitial = new Color(3f, 1f, 1f, 1f);
        while (timeForFlash > 0)
        {
            colorFlash = Color.Lerp(colorFlash, colorInitial, smoothness);
            InGameEffectManager.makeEnvironmentColor(colorFlash);
            timeForFlash -= Time.deltaTime;
            // Yielding any value waits one frame.
            yield return 1;
        }
    }

    /// <summary>
    /// Same per-frame easing as the flash, but from the flash's end colour back toward white.
    /// </summary>
    private IEnumerator EnvironmentalColorInitialColor(float timeForFlash, float smoothness)
    {
        var colorCurrent = new Color(3f, 1f, 1f, 1f);
        var colorInitial = new Color(1f, 1f, 1f, 1f);
        while (timeForFlash > 0)
        {
            colorCurrent = Color.Lerp(colorCurrent, colorInitial, smoothness);
            InGameEffectManager.makeEnvironmentColor(colorCurrent);
            timeForFlash -= Time.deltaTime;
            yield return 1;
        }
    }
    #endregion
}
