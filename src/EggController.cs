using System;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// controls the egg behaviour, has control of egg Rigidbody.
/// also free input control is called from here, decision to Jump or decision to rotate for kick is also done here 
/// </summary>
public partial class EggController : MonoBehaviour
{
    /// <summary>
    /// If the magnitude of rigidbody velocity is higher than this number it will be normalized, so it doesnt goes too fast
    /// </summary>
    private const float MAX_SPEED_LIMIT = 30;

    /// <summary>
    /// the angle defining the head of eggguy, if the dive kick hit in this angle it counts as a head block
    /// </summary>
    private const float ANGLE_FOR_EGG_HEAD = 45;

    /// <summary>
    /// the angle defining the bottom of eggguy, if the dive kick hit in this angle it will cause 2 time damage
    /// </summary>
    private const float ANGLE_FOR_EGG_BOTTOM = 120;

    /// <summary>
    /// the angle defining the peak point of bottom of eggguy above this angle it will cause 3 time damage
    /// </summary>
    private const float ANGLE_FOR_EGG_BOTTOMPEAK = 160;

    /// <summary>
    /// the damage multiplier for sides of eggguy 
    /// </summary>
    private const float HEALTREDUCE_MULTIPLIER_SIDE = 1;

    /// <summary>
    /// the damage multiplier for bottom of eggguy 
    /// </summary>
    private const float HEALTREDUCE_MULTIPLIER_BOTTOM = 2;

    /// <summary>
    /// the damage multiplier for bottom peak of eggguy 
    /// </summary>
    private const float HEALTREDUCE_MULTIPLIER_BOTTOMPEAK = 3;

    /// <summary>
    /// smoothness value for transition between 2 material colors 
    /// </summary>
    private const float smoothnessForDragInitialSet = 0.015f;

    /// <summary>
    /// power is used for recovering eggguy to be straight while lying on ground
    /// </summary>
    private const float RecoverPower = 5f;

    /// <summary>
    /// power is used for recovering eggguy to be straight and not flip
    /// </summary>
    private const float RecoverPowerAir = 30f;

    /// <summary>
    /// limit for how much rotate the egg for dive kick
    /// </summary>
    private const float angleForDiveKickLimit = 45;

    /// <summary>
    /// jump force multiplier
    /// </summary>
    private const float jumpMultiplier = 1f;

    private const float SecondJumpMultiplier = 2f;

    /// <summary>
    /// jump force for second jump if it is from super power egg
    /// </summary>
    private const float forceSuperPowerJump = 75f;

    /// <summary>
    /// if rotation angle of egg is more than this value egg cant make any action
    /// </summary>
    private const float AllowedAngleToFall = 0f;

    /// <summary>
    /// power for recovering force for eggguy
    /// </summary>
    private const float TurnPowerGround = 300f;

    //this keeps cracked egg schells. it is static list to prevent lag during match
    private static List<GameObject> BrokenEggPieces = new List<GameObject>(MaxNumberOfEggSchells + 10);

    private const int MaxNumberOfEggSchells = 100;

    /// <summary>
    /// backing value of the health
    /// </summary>
    public float _health = 100;

    /// <summary>
    /// the color on any hit to egg
    /// </summary>
    public Color colorOnHit = Color.white;

    public EggState currentEggState = EggState.NaN;

    public bool GotHitBySuper { get; set; }

    public bool UsedSuperPower { get; set; }

    public bool HeadBlockUsed { get; set; }

    public bool AssKickUsed { get; set; }

    public float FirstHitGameTime { get; set; }

    /// <summary>
    /// log the stats of game
    /// </summary>
    public float MaxAirTime { get; set; }
    

    /// <summary>
    /// minimum speed for collision to deal damage on egg
    /// </summary>
    private const float minFlySpeedToDamage = 7f;

    private static float LastHeadBlockTime;

    /// <summary>
    /// The smoothness value for color change on hit. prevois to this smoothness color of egg will be lerped to new color by this value unit of time given
    /// </summary>
    private float smoothnessForColorChangeHit = 0.3f;

    /// <summary>
    /// approximately same amount of time needed for pressing w to get allowed to use power
    /// </summary>
    private float timeLimitForTouchControl = 0.2f;

    public Transform CollectableCoinPref;

    private EggController.FlyState CurrentFlyState;

    /// <summary>
    /// this should be calcukated and used with formula at the EggGuyData.Damage to convert damage to health reduction amount
    /// </summary>
    public float DamageStatMultiplier;

    /// <summary>
    /// the egg object which active when egg cracked
    /// </summary>
    public GameObject EggBrokenObject;
    
    /// <summary>
    /// the egg object which active when egg is full and able to play game
    /// </summary>
    public GameObject EggFullObject;

    private bool EggOnGround;

    public Transform HeadBlockEffectPref;

    private float LastGroundTime;

    private EggController.HealthReductionMessage healtReduceMessage;

    /// <summary>
    /// the heath bar which setted with the percentage of current health percentage in health change event
    /// </summary>
    private ProfileBarController healthbar;

    /// <summary>
    /// the health bar but with red color for combo calculation purpose
    /// </summary>
    private ProfileBarController healthbarRedForCombo;

    private readonly Vector3 torqueVector = Vector3.forward;

    /// <summary>
    /// if it is opponent this value is not important
    /// </summary>
    public bool isUserEgg;

    /// <summary>
    /// used for changing the color of egg on a hit or to move back to white from damaged version of egg
    /// </summary>
    private Material materialEgg;

    private FixedSizedQueue<TimeStampedPosition> postionQueue;

    public EggState previousEggState;

    private bool shouldChangeColorAsHit;

    private bool shouldChangeColorToDefault;

    /// <summary>
    /// the bar for full filling effect showing super power ready to use
    /// </summary>
    private ProfileBarController superComboBar;

    /// <summary>
    /// the part of egg which material is shared uppon the hit or is recoveref back on was damaged
    /// </summary>
    public Transform transformEggForMaterial;

    /// <summary>
    /// the egg does not cack at the time of 0 heath. it jsut gets cracked and edge cracked can be viewed on during game. this is the palce of visualization
    /// </summary>
    public Transform EndlessModeCrackPref;

    /// <summary>
    /// the sound played when the egg cracks
    /// </summary>
    public AudioClip CrackDownEggFx;

    public AudioClip[] DamageSoundFXList;
    private float HeadBlockPlayNextTime;

    public AudioClip HeadBlockSoundFX;

    public AudioClip[] JumpAttackSoundFXList;

    private int lastDamageSoundIndex;

    private int lastJumpSoundIndex;

    /// <summary>
    /// not used yet
    /// </summary>
    private float DragOnEffectSuperBonusByOtherEgg = 20;

    private Vector3 FlyStartLocation = Vector3.zero;

    public float MaxHealth = 50;

    private float SuperPowerFillMultiplier = 1f;

    /// <summary>
    /// changes the health and sets related event if neccessary
    /// </summary>
    public float Health
    {
        get
        {
            return _health;
        }
        private set
        {
            _health = value;
            if (HealthChanged != null)
                HealthChanged();
        }
    }

    /// <summary>
    /// power multiplier for jump. changed by egg data
    /// </summary>
    public float JumpStatMultiplier;

    private Vector3 MyLastPos;

    private Vector3 RemoteEggDiff;
    private Vector3 RemoteEggPos = default(Vector3);
    private float? RemoteEggRot = null;

    /// <summary>
    /// the combo bar fills upto this value
    /// </summary>
    public float SuperComboFillPercent;

    /// <summary>
    /// this gets the power stats of egg
    /// </summary>
    public EggGuyData SelectedEgg;

    public EggSuperPowerController SuperPowerController;
    EggSuperPowerController _opponentSuperPowerController;
    public EggSuperPowerController OpponentSuperPowerController
    {
        get
        {
            if (_opponentSuperPowerController == null)
            {
                if (isUserEgg)
                {
                    _opponentSuperPowerController = Singleton<GameManager>.Instance.EggControllerOpponent.GetComponent<EggSuperPowerController>();
                }
                else
                {
                    _opponentSuperPowerController = Singleton<GameManager>.Instance.EggControllerUser.GetComponent<EggSuperPowerController>();
                }
            }
            return _opponentSuperPowerController;
        }
    }

    private Rigidbody rigidBody;

    private AudioSource audioSource;

    public SmoothFollow2D cameracode;
    /// <summary>
    /// material color of egg first defined
    /// </summary>
    private Color colorInitial;

    private float currentRotationTorqueValue;

    /// <summary>
    /// started after the egg is broken. and removed after 
    /// </summary>
    public ParticleSystem dieAndSoulEscapeEffect;

    public ParticleSystem eggAssKickEffect;

    /// <summary>
    /// transform of yolking effect transform. the effect is created on egg and placed to targeted egg hit point
    /// </summary>
    public ParticleSystem eggHitEffect;

    private EggObject eggObjectScript;

    /// <summary>
    /// to send limit how many pieces can emit
    /// </summary>
    public ParticleSystem eggPiecesEffect;

    /// <summary>
    /// includes all rotation stuff on eggguy
    /// </summary>
    public EggRotateController eggRotateController;

    /// <summary>
    /// effect for first jump. active during to start effect on it
    /// </summary>
    public ParticleSystem firstJumpEffect;

    public ParticleSystem groundHitEffect;

    /// <summary>
    /// afterfirstjump particle system
    /// </summary>
    public ParticleSystem secondJumpEffect;

    void Awake()
    {
        cameracode = Camera.main.GetComponent<SmoothFollow2D>();
        audioSource = GetComponent<AudioSource>();
        rigidBody = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        
        // Jump scales from 9 upward with the Jump stat, so Jump 30 gives a multiplier of 12;
        // Damage 20 gives 2; Armor 20 gives a max health of 50.
        JumpStatMultiplier = 9f + SelectedEgg.Jump / 10f;
        DamageStatMultiplier = SelectedEgg.Damage / 10f;
        MaxHealth = 10 + (SelectedEgg.Armor * 2);
        if(!isUserEgg && MatchManager.CurrentGameMode == MatchManager.GameType.Endless)
        {
            // This runs before the level scaling below, so an Endless opponent under level 7 is
            // reduced by both.
            MaxHealth = MaxHealth / 5;
        }
        // Below level 7 the opponent's health ramps up with the level: at level 0 it is half, and
        // at level 7 it would be 0.5 + 7/14 = full. With MaxHealth 50 at level 2, that is 25 +
        // 100/14, about 32.1.
        if (!isUserEgg && ObjManager.CurrentLevel < 7)
        {
            MaxHealth = MaxHealth / 2 + MaxHealth * ObjManager.CurrentLevel / 14;
        }

        GameEventManager.MatchStarted += HandleMatchStarted;

        eggObjectScript = transform.GetComponentInChildren<EggObject>();
        materialEgg = transformEggForMaterial.GetComponent<Renderer>().materials[0];
        colorInitial = materialEgg.color;
        firstJumpEffect.startColor = SelectedEgg.TailEffectColor;
        cameracode.CameraReaction = 0.7f;
        HeadBlockEffectPref.CreatePool();
        if (isUserEgg)
        {
            healthbar = Singleton<MatchCountShowHandler>.Instance.PlayerHealthBar;
            healthbarRedForCombo = Singleton<MatchCountShowHandler>.Instance.PlayerHealthBarRed;
            superComboBar = Singleton<MatchCountShowHandler>.Instance.PlayerSuperBar;

        }
        else
        {
			healthbar = Singleton<MatchCountShowHandler>.Instance.OpponentHealthBar;
            // The opponent's bar is animated to full after a short delay, while its Health value
            // is already full from the line below.
            Invoke("FillHealthToFull",1.5f);
            healthbarRedForCombo = Singleton<MatchCountShowHandler>.Instance.OpponentHealthBarRed;
            superComboBar = Singleton<MatchCountShowHandler>.Instance.OpponentSuperBar;
        }
        // Health is set after the bars are chosen because the setter raises HealthChanged, and
        // listeners may read the bars.
        Health = MaxHealth;
        if(eggRotateController)
        eggRotateController.Invoke("MakeTornodoEffect", 1);

        if (isUserEgg)
        {
            // Each subscription here must be matched in OnDestroy, or the event keeps calling into
            // a destroyed egg.
            GameEventManager.ComboTimeFinishedUser += makeComboBarSync;
            GameEventManager.SuperBarFillUser += fillSuperBar;
            GameEventManager.SuperBarFinishUser += finishSuperBar;
        }
        else
        {

            RemoteEggPos = transform.position;
            GameEventManager.ComboTimeFinishedOpponent += makeComboBarSync;
            GameEventManager.SuperBarFillOpponent += fillSuperBar;
            GameEventManager.SuperBarFinishOpponent += finishSuperBar;
            print("game starts in AI mode");
        }
    }

    

    void FillHealthToFull()
    {
        healthbar.setFillRate(1, 0.07f);
    }

    void HandleMatchStarted()
    {
        if (!TutorialManager.TutorialInAction)
        {
            SetModifiedSuperFill(1);
        }
    }

    void OnDestroy()
    {
        GameEventManager.MatchStarted -= HandleMatchStarted;

        if (isUserEgg)
        {
            GameEventManager.ComboTimeFinishedUser -= makeComboBarSync;
            GameEventManager.SuperBarFillUser -= fillSuperBar;
            GameEventManager.SuperBarFinishUser -= finishSuperBar;
        }
        else
        {
            GameEventManager.ComboTimeFinishedOpponent -= makeComboBarSync;
            GameEventManager.SuperBarFillOpponent -= fillSuperBar;
            GameEventManager.SuperBarFinishOpponent -= finishSuperBar;
        }
    }

    private void FixedUpdate()
    {
        if (rigidBody)
        {
            // The speed cap is skipped while super speed is possible, so super powers can exceed
            // MAX_SPEED_LIMIT.
            if (!SuperPowerController.SuperSpeedPossible)
            {
                if (rigidBody.velocity.magnitude > MAX_SPEED_LIMIT)
                {
                    // Velocity is not written on a kinematic body, so a cracked egg is left alone.
                    if (!rigidBody.isKinematic)
                        rigidBody.velocity = rigidBody.velocity.normalized * MAX_SPEED_LIMIT;
                }
            }
        }
    }


    void Update()
    {
        if (shouldChangeColorAsHit)
        {
            materialEgg.color = Color.Lerp(materialEgg.color, colorOnHit, smoothnessForColorChangeHit);
            // The fade compares grayscale only, so two colours with equal brightness but different
            // hue end the fade at once.
            if (Mathf.Abs(materialEgg.color.grayscale - colorOnHit.grayscale) < 0.03f)
            {
                shouldChangeColorAsHit = false;
                shouldChangeColorToDefault = true;
            }
        }
        else if (shouldChangeColorToDefault)
        {
            materialEgg.color = Color.Lerp(materialEgg.color, colorInitial, smoothnessForColorChangeHit);
            if (Mathf.Abs(materialEgg.color.grayscale - colorInitial.grayscale) < 0.03f)
            {
                shouldChangeColorToDefault = false;
            }
        }

        // Without other input the super bar fills passively by 1/45 per second, so from empty it
        // is full after about 45 seconds. This is paused during the tutorial.
        if (SuperComboFillPercent < 1 && !TutorialManager.TutorialInAction)
            SetModifiedSuperFill(SuperComboFillPercent + 1 * (Time.deltaTime / 45f));

        if (EggOnGround)
        {
            DOTheHaciDontLayDown();
        }
    }
		
    private void makeCollisionWithGround(Collision collision)
    {
        EggOnGround = true;
        if (rigidBody)
        {
            currentEggState = EggState.OnGroundEntered;
            // A LastGroundTime of zero means the egg has not left the ground yet, so the first
            // landing does not count as air time.
            if (LastGroundTime != 0)
            {
                float timeBetweenRounds = Time.time - LastGroundTime;
                MaxAirTime = Mathf.Max(MaxAirTime, timeBetweenRounds);
            }
        }
    }

    private void makeCollisionWithBorder(Collision collision)
    {
        if (rigidBody)
        {
            currentEggState = EggState.OnBorderEntered;
        }
    }

    private void makeCollisionWithOtherEgg(Collision collision)
    {
        currentEggState = EggState.CrashedWithOtherEgg;
    }

    void OnCollisionExit(Collision collision)
    {
        if(collision.gameObject.CompareTag("Ground"))
        {
            EggOnGround = false;
            // Leaving the ground starts the flight that GetHealthReduceAmount measures for damage.
            FlyStartLocation = transform.position;
            LastGroundTime = Time.time;
        }


    }

    public void SetFlyLocation(Vector3 startPos)
    {
        FlyStartLocation = startPos;
        // A dash must follow within half a second of the fly location being set; after that, any
        // collision resets the fly state to WillJump.
        FlyStateResetTime = Time.time + 0.5f;
    }

    private float FlyStateResetTime;

    void OnCollisionEnter(Collision collision)
    {
        // Outside a match, any contact makes the egg hop in a random direction, which keeps idle
        // eggs bouncing.
        if (!GameManager.GameInProgress)
        {
            JumpForDive(UnityEngine.Random.Range(-1f, 1f));
            return;
        }

        // Any contact after a dash, or once the half-second window has passed, makes the next
        // input a fresh first jump.
        if (CurrentFlyState == FlyState.AfterDash || FlyStateResetTime < Time.time)
        {
            CurrentFlyState = FlyState.WillJump;
        }

        FlyEffect.StopEffect();
        

        if (collision.gameObject.CompareTag("Ground"))
        {
            previousEggState = currentEggState;
            makeCollisionWithGround(collision);
        }
        else if (collision.gameObject.CompareTag("Border") || collision.gameObject.CompareTag("SuperPowerEgg"))
        {
            previousEggState = currentEggState;
            makeCollisionWithBorder(collision);
            FlyStartLocation = transform.position;
        }
        else if (collision.gameObject.CompareTag("Egg"))
        {
            previousEggState = currentEggState;
            makeCollisionWithOtherEgg(collision);
            
            if (collision.contacts != null && collision.contacts.Length > 0)
            {
                var selfToHitp = collision.contacts[0].point - transform.position;
                float angleHit = Vector3.Angle(selfToHitp, transform.up);
                // A head block needs both eggs hit within 45 degrees of their own up axis. Only
                // the hit egg's angle decides whether damage is dealt.
                if (Mathf.Abs(angleHit) < ANGLE_FOR_EGG_HEAD)
                {
                    var enemyToHitp = collision.contacts[0].point - collision.transform.position;
                    float angleEnemy = Mathf.Abs(Vector3.Angle(enemyToHitp, collision.transform.up));
                    if (angleEnemy < ANGLE_FOR_EGG_HEAD)
                    {
                        if (isUserEgg)
                        {
                            InGameEffectManager.shakeHardVersusBar();
                            InGameComboManager.hitHeadBlock();

                            PlayHeadBlockSound();

                            HeadBlockUsed = true;

                            // LastHeadBlockTime is static and shared by both eggs, so the head
                            // block effect spawns at most once per second across the match.
                            if (LastHeadBlockTime + 1 < Time.time)
                            {
                                HeadBlockEffectPref.Spawn(collision.contacts[0].point);
                                LastHeadBlockTime = Time.time;
                            }
                        }
                        // Z is fixed at 4 so the effect draws at a constant depth no matter where
                        // the contact lies.
                        eggHitEffect.transform.position = new Vector3(collision.contacts[0].point.x,
                            collision.contacts[0].point.y, 4);
                        eggHitEffect.Play();
                    }
                    else if (rigidBody.velocity.magnitude > minFlySpeedToDamage)
                    {
                        healtReduceMessage.amountOfHealthReduce = GetHealthReduceAmount(angleEnemy, collision.rigidbody);
                        healtReduceMessage.pointOfContact = collision.contacts[0].point;

                        collision.transform.SendMessage("healthReduce", healtReduceMessage);

                        // No damage sound plays while the opponent is immune, since its
                        // healthReduce will ignore the hit.
                        if (!OpponentSuperPowerController.PowerImmunityOn)
                            PlayDamageSound();

                        if (isUserEgg)
                        {
                            InGameEffectManager.shakeVersusBarOpponent();
                            InGameComboManager.hitByUser();
                            GameEventManager.TriggerHitToOpponent(healtReduceMessage.amountOfHealthReduce);
                            if (angleEnemy > ANGLE_FOR_EGG_BOTTOMPEAK)
                            {
                                
                                GameEventManager.TriggerAssKick();
                                AssKickUsed = true;
                            }
                            if (FirstHitGameTime == 0)
                            {
                                // The time of the first hit is measured from a 90-second round,
                                // using the time remaining.
                                FirstHitGameTime = 90f - GameManager.TimeReaminingForEndOfRound;
                            }
                        }
                        else
                        {
                            InGameEffectManager.shakeVersusBarUser();
                            InGameComboManager.hitByOpponent();
                            GameEventManager.TriggerHitToUser(healtReduceMessage.amountOfHealthReduce);
                        }
                        if (SuperPowerController.SnakePowerActive)
                        {
                            OpponentSuperPowerController.GetDizzy(1);
                        }
                    }
                }
            }
            // Every egg contact restarts the flight distance, so a chain of hits does not reuse
            // one long flight.
            FlyStartLocation = transform.position;
        }
    }

    /// <summary>
    /// calculates multiplier and distance to get the damage recived
    /// </summary>
    /// <param name="angleOtherEgg"></param>
    /// <param name="otherEgg"></param>
    /// <returns></returns>
    private float GetHealthReduceAmount(float angleOtherEgg, Rigidbody otherEgg)
    {
        float healthReduceAmount = 0f;
        float healthReduceMultiplierAngle = HEALTREDUCE_MULTIPLIER_SIDE;

        if (angleOtherEgg > ANGLE_FOR_EGG_BOTTOMPEAK)
        {
            healthReduceMultiplierAngle = HEALTREDUCE_MULTIPLIER_BOTTOMPEAK;
        }
        else if (angleOtherEgg > ANGLE_FOR_EGG_BOTTOM)
        {
            healthReduceMultiplierAngle = HEALTREDUCE_MULTIPLIER_BOTTOM;
        }
        else
        {
            healthReduceMultiplierAngle = HEALTREDUCE_MULTIPLIER_SIDE;
        }

        var distanceTraveled = (transform.position - FlyStartLocation).magnitude;
        var healthMultiplier = distanceTraveled / 2f;
        // Half the distance flown is clamped to the range 1 to 7. For example, flying 10 units
        // onto the bottom peak with DamageStatMultiplier 2 gives 5 * 3 * 2 = 30.
        healthMultiplier = Mathf.Clamp(healthMultiplier, HEALTREDUCE_MULTIPLIER_BOTTOM / 2f, 7);
        healthReduceAmount = healthMultiplier * healthReduceMultiplierAngle * DamageStatMultiplier;

        return healthReduceAmount;
    }

    /// <summary>
    /// setted color back normal from damaged color of egg
    /// </summary>
    void MakeColorNormal()
    {
        shouldChangeColorToDefault = true;
    }

    /// <summary>
    /// reduce slower than healthbar so it fades slowly
    /// </summary>
    void makeComboBarSync()
    {
        healthbarRedForCombo.setFillRate(healthbar.getFillRate(), 0.3f);
    }

    /// <summary>
    /// called upon gameevent to fill combo bar slightly per second based on superstat multiplier
    /// </summary>
    /// <param name="percent"></param>
    private void fillSuperBar(float percent)
    {
        percent *= SuperPowerFillMultiplier;
        SetModifiedSuperFill(Mathf.Clamp01(SuperComboFillPercent + percent));
    }

    private void SetModifiedSuperFill(float modifiedPercentege)
    {
        // Only the top is clamped, so a caller passing a negative value sets a negative fill.
        if (modifiedPercentege > 1f)
        {
            modifiedPercentege = 1f;
        }
        SuperComboFillPercent = modifiedPercentege;
        superComboBar.setFillRate(SuperComboFillPercent, 0.3f);
        // The cast truncates, so the full-bar effects start only at exactly 1.
        if ((int)SuperComboFillPercent == 1)
        {
            superComboBar.startChangeColor();
            if (isUserEgg)
            {
                InGameEffectManager.setActiveSuperBarFullEffectUser(true);
            }
            else
            {
                InGameEffectManager.setActiveSuperBarFullEffectOpponent(true);
            }
        }
    }

    void finishSuperBar()
    {
        // The AI may fire its super at any fill, while the user needs a full bar.
        if (isUserEgg && (int)SuperComboFillPercent < 1)
        {
            return;
        }

        if (EggSuperPowerController.PowerActive)
        {
            return;
        }

        if (SuperPowerController.Frozen || !SuperPowerController.ResourceLoaded)
        {
            return;
        }

        // Fill is spent only after every guard passes, so a blocked attempt keeps the bar.
        SuperComboFillPercent = 0f;
        superComboBar.setFillRate(SuperComboFillPercent, 0.3f);
        superComboBar.stopChangeColor();

        if (isUserEgg)
        {
            InGameEffectManager.setActiveSuperBarFullEffectUser(false);
        }
        else
        {
            InGameEffectManager.setActiveSuperBarFullEffectOpponent(false);
        }
        SuperPowerController.StartSuperPower();

        UsedSuperPower = true;
    }

    public void healthReduce(HealthReductionMessage healthReduceMessage)
    {
        // Immunity absorbs the hit completely. The shield only adds the block sound, which is
        // throttled.
        if (SuperPowerController.PowerImmunityOn)
        {
            if (SuperPowerController.ShildEffectOn)
            {
                PlayHeadBlockSound();
            }
            return;
        }

        var hitEffectTransform = eggHitEffect.transform;
		hitEffectTransform.position = healthReduceMessage.pointOfContact + new Vector3(0, 0, 1);
        eggAssKickEffect.transform.position = healthReduceMessage.pointOfContact + new Vector3(0, 0, 1);
        eggPiecesEffect.transform.position = healthReduceMessage.pointOfContact + new Vector3(0, 0, 1);
        hitEffectTransform.position = healthReduceMessage.pointOfContact + new Vector3(0, 0, 1);
        // One piece is emitted per point of damage, so a hit below 1 emits none.
        eggPiecesEffect.Emit((int)healthReduceMessage.amountOfHealthReduce);

        // Effect size grows with the share of max health removed, reaching full size at a quarter
        // of it. For example, 5 damage on 50 health gives 0.4, so the size is 0.42.
        var mult = Mathf.Clamp01(healthReduceMessage.amountOfHealthReduce * 4 / MaxHealth);
        
        eggAssKickEffect.startSize = 0.3f + 0.3f * mult;
        eggAssKickEffect.Play();
        eggHitEffect.Play();

        // Damage is truncated to whole points before it is subtracted, so hits below 1 do no
        // damage.
        var reducedHealth = Mathf.Clamp(Health - (int)healthReduceMessage.amountOfHealthReduce, 0, MaxHealth);
        // During the tutorial health never drops below 5, so the egg cannot crack.
        if (TutorialManager.TutorialInAction && reducedHealth < 5f)
        {
            reducedHealth = 5f;
        }

        SetReducedHealth(reducedHealth);
    }

    private void SetReducedHealth(float reducedHealth)
    {
        if (SuperPowerController.PowerImmunityOn)
        {
            return;
        }
        float deltaHit = Health - reducedHealth;
        // Losing more than a third of max health in one hit makes the egg dizzy for 3.
        if (deltaHit > MaxHealth / 3)
        {
            SuperPowerController.GetDizzy(3);
        }
        Health = reducedHealth;
        shouldChangeColorAsHit = true;

        if (EggSuperPowerController.PowerActive)
        {
            GotHitBySuper = true;
            SuperPowerController.GetHitByOpponent(deltaHit);
        }

        // The egg breaks at 1 or less, not 0, and health is then forced to exactly 0.
        if (Health <= 1)
        {
            // Stop and hide fly effects

            FlyEffect.StopEffect();
            if (dieAndSoulEscapeEffect)
            {
                dieAndSoulEscapeEffect.transform.position = transform.position;
                dieAndSoulEscapeEffect.Play(true);
            }

            PlayCrackDownSound();

            Health = 0;
            // Making the body kinematic stops further jumps and the speed cap, since both check
            // isKinematic.
            rigidBody.isKinematic = true;
            EggFullObject.SetActive(false);
            EggBrokenObject.SetActive(true);

            EggBrokenObject.transform.rotation = EggFullObject.transform.rotation;
            // The broken shell is detached so its pieces stay in the scene after this object is
            // destroyed.
            EggBrokenObject.transform.parent = null;

            var rigidBodies = EggBrokenObject.GetComponentsInChildren<Rigidbody>();
            foreach (var rb in rigidBodies)
            {
                rb.AddExplosionForce(60, transform.position, 3f);

                BrokenEggPieces.Add(rb.gameObject);
            }

            // The shared shell list keeps only the newest 100 pieces, destroying the oldest first
            // across all eggs.
            if (BrokenEggPieces.Count > MaxNumberOfEggSchells)
            {
                var extraAmount = BrokenEggPieces.Count - MaxNumberOfEggSchells;
                for (int i = 0; i < extraAmount; i++)
                {
                    Destroy(BrokenEggPieces[i]);
                }
                BrokenEggPieces.RemoveRange(0, extraAmount);

            }

            EndlessModeCrackPref.Spawn(transform.position);
            eggPiecesEffect.Emit(50);

            if (MatchManager.CurrentGameMode == MatchManager.GameType.Endless && !isUserEgg)
            {
                MatchManager.Instance.EndlessModeOpponentCracked();
                Invoke("DestroyThisForEndless", 4f);
                // In Endless mode the cracked opponent is made immune so it takes no more hits
                // during the 4 seconds before it is destroyed.
                SuperPowerController.PowerImmunityOn = true;
            }
            else
            {
                InGameEffectManager.startSlowMotionEffect();
                MatchManager.Instance.MatchEndCalculation();

                if (!isUserEgg)
                {
                    int coinAmount = 20;
                    int range = coinAmount / 2;
                    float power = 50;
                    for (int i = 0; i < coinAmount; i++)
                    {
                        // The 20 coins fan out in an arch. For i from 0 to 19, x runs from -10 to
                        // 9 and y is 10 minus the distance from the middle, peaking at 10 when i
                        // is 10.
                        Vector3 displacement = new Vector3(i - range, range - Mathf.Abs(range - i), 0);

                        CollectableCoinPref.Spawn(transform.position).GetComponent<Rigidbody>()
                            .AddForce(displacement.normalized * power * UnityEngine.Random.Range(0.5f, 1.5f));
                    }
                }
            }
        }

        // The bar is updated last so it shows the final value, 0 after a crack.
        healthbar.setFillRate(Health / MaxHealth, 0.3f);
    }


    void DestroyThisForEndless()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// called on PlayerCompanion which is inside both left mouse button and Jump button.
    /// if state is willdiveperjump it makes a kick for jump
    /// </summary>
    /// <param name="screenPositionNormalized">it is the normalized horizontal position of mousebutton press. it is used to calculate rotation angle for dive kick</param>
    public void makeJumpForDiveKick(float screenPositionNormalized = 0)
    {
        if (!GameManager.GameInProgress)
        {
            return;
        }
        if (SuperPowerController.Frozen)
        {
            return;
        }

        // The order of inputs is WillJump, then a dive jump, then WillDash, then a kick, then
        // AfterDash. The Eagle power allows a kick at any point.
        if (CurrentFlyState == FlyState.WillDash || SuperPowerController.EaglePowerActive)
        {
            JumpForKick();
            FlyStartLocation = transform.position;
            CurrentFlyState = FlyState.AfterDash;
        }
        else if (CurrentFlyState == FlyState.WillJump)
        {
            JumpForDive(screenPositionNormalized);
            FlyStartLocation = transform.position;
            CurrentFlyState = FlyState.WillDash;
            FlyStateResetTime = Time.time + 0.5f;
        }
    }

    void JumpForDive(float screenPositionNormalized)
    {
        if (rigidBody && !rigidBody.isKinematic)
        {
            previousEggState = currentEggState;
            currentEggState = EggState.OnAirAfterFirstJump;
            eggRotateController.StopTornadoEffect();
            // Screen position from -1 to 1 tilts the egg up to 45 degrees before the jump. The
            // tilt time is 0.2 s per 180 degrees of turn.
            float target1 = screenPositionNormalized * angleForDiveKickLimit;
            float timeRatio = Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.z, target1)) / 180;
            iTween.RotateTo(gameObject,
                iTween.Hash("rotation", new Vector3(0, 0, target1), "easetype", iTween.EaseType.easeOutQuart,
                    "time", (timeRatio * 0.2f), "ignoretimescale", false, "onComplete", "JumpForDiveEnd",
                    "onCompleteTarget", gameObject));
        }
    }

    
    

    void JumpForDiveEnd()
    {
        if (rigidBody && !rigidBody.isKinematic)
        {
            float power = 1f;
            // A jump straight after an egg crash, or outside a match, is cut to 40% power.
            if (currentEggState == EggState.CrashedWithOtherEgg)
            {
                power *= 0.4f;
            }
            if (!GameManager.GameInProgress)
            {
                power = 0.4f;
            }
            
            // Velocity is cleared first so the impulse gives the same jump height regardless of
            // the current motion.
            rigidBody.velocity = Vector3.zero;
            rigidBody.angularVelocity = Vector3.zero;
            if (SuperPowerController.JumpEffectsActive)
            firstJumpEffect.Play(true);
            rigidBody.AddRelativeForce(Vector3.up * JumpStatMultiplier * rigidBody.mass * power, ForceMode.Impulse);
            if (GameManager.GameInProgress)
            {
                PlayRaceSound();
            }
        }
    }

    /// <summary>
    /// it is much like jump but for the second one. it makes dive kick jump which rotates egg
    /// </summary>
    private void JumpForKick(float? preComputedDegree = null)
    {
        if (eggRotateController)
            eggRotateController.MakeTornodoEffect();

        if (SuperPowerController.Frozen)
        {
            return;
        }

        if (rigidBody != null)
        {
            previousEggState = currentEggState;
            currentEggState = EggState.OnAirAfterSecondJump;

            float degree = 180;
            if (isUserEgg)
            {
                if (Input.touchCount > 0)
                {
                    Vector2 touchPosInScreenSpace = Input.touches[0].position;
                    if (InputEggController.instance.CurrentControl == InputEggController.EggControlType.Tap)
                    {
                        Vector3 worldPosSelfAtScreenSpace = Camera.main.WorldToScreenPoint(transform.position);
                        float angle = Mathf.Atan2(touchPosInScreenSpace.y - worldPosSelfAtScreenSpace.y,
                                        worldPosSelfAtScreenSpace.x - touchPosInScreenSpace.x) *
                                    Mathf.Rad2Deg;
                        degree = angle;
                    }
                    else if (InputEggController.instance.CurrentControl == InputEggController.EggControlType.SwipeAndKick)
                    {
                        degree = Mathf.Atan2(Input.touches[0].deltaPosition.y, -Input.touches[0].deltaPosition.x) * Mathf.Rad2Deg;
                    }

                    // Screen angles are shifted by 90 degrees and wrapped into 0 to 360. Without
                    // the Eagle power they are clamped to 90 to 270, the lower half, so kicks
                    // point downward.
                    degree -= 90;
                    if (degree < 0)
                    {
                        degree += 360;
                    }

                    if (!SuperPowerController.EaglePowerActive)
                        degree = Mathf.Clamp(degree, 90, 270f);
                }
            }
            else if (preComputedDegree.HasValue)
            {
                degree = preComputedDegree.Value;
            }
            else
            {
                //user AI contoroll
                if (SuperPowerController.LostAIMode)
                {
                    degree = UnityEngine.Random.Range(90f, 270f);
                }
                else
                {
                    var opponentEggGo = Singleton<GameManager>.Instance.EggObjectUser;
                    float angle = Mathf.Atan2(opponentEggGo.transform.position.y - transform.position.y,
                            transform.position.x - opponentEggGo.transform.position.x) * Mathf.Rad2Deg;
                    // The AI aim error is cubed from plus or minus 4.4, giving up to about 85
                    // degrees but usually small.
                    var tmpPow = Mathf.Pow(UnityEngine.Random.Range(-4.4f, 4.4f), 3f);

                    angle += tmpPow;
                    if (90 - angle < 0)
                    {
                        angle -= 360;
                    }
                    degree = Mathf.Clamp(90 - angle, 90, 270);
                }

            }

            float timeRatio = Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.z, degree)) / 180;
            iTween.RotateTo(gameObject,
                iTween.Hash("rotation", new Vector3(0, 0, degree), "easetype", iTween.EaseType.easeOutQuart,
                    "time", (timeRatio * 0.2f), "ignoretimescale", false, "onComplete",
                    "JumpForKickEnd", "onCompleteTarget", gameObject));
        }
    }

    void JumpForKickEnd()
    {
        if (rigidBody && !rigidBody.isKinematic)
        {
            secondJumpEffect.Play(true);
            FlyEffect.StartEffect();
            rigidBody.velocity = Vector3.zero;
            rigidBody.angularVelocity = Vector3.zero;
            // The kick impulse is twice the first jump's.
            rigidBody.AddRelativeForce(Vector3.up * JumpStatMultiplier * rigidBody.mass * SecondJumpMultiplier,
                ForceMode.Impulse);
            PlayJumpSound();
        }
    }

    /// <summary>
    /// makes the super power jump by adding force to egg rigidbody
    /// </summary>
    public void JumpThird()
    {
        if (eggRotateController)
            eggRotateController.MakeTornodoEffect();
        if (rigidBody)
        {
            FlyStartLocation = transform.position;
            previousEggState = currentEggState;
            currentEggState = EggState.OnAirAfterSecondJump;
            if (SuperPowerController.JumpEffectsActive)
            secondJumpEffect.Play(true);
            FlyEffect.StartEffect();
		
            rigidBody.velocity = Vector3.zero;
            rigidBody.angularVelocity = Vector3.zero;
            rigidBody.AddRelativeForce(Vector3.up * forceSuperPowerJump * rigidBody.mass, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// keeps the eggy straight if it is laid on or flipped. 
    /// when keypress, by default slows down the rotation faster to get into normal positio
    /// </summary>
    public void DOTheHaciDontLayDown()
    {
        if (rigidBody)
        {
            if (!GameManager.GameInProgress)
            {
                return;
            }
            var yatay = transform.localRotation.eulerAngles.z;
            float power = 0;
            // Torque is proportional to the tilt: 90 degrees gives 0.5 and pushes back, while 270
            // gives -0.5 and pushes the other way. Exactly 180 is treated as upright.
            if (yatay < 180)
            {
                if (yatay > 0)
                    power = yatay / 180f;
            }
            else if (yatay < 360)
            {
                power = (360 - yatay) / -180;
            }


            if (power != 0)
            {
                var vClamp = torqueVector * TurnPowerGround * -power;
                rigidBody.AddTorque(vClamp);
            }
        }
    }



    private void PlayRaceSound()
    {
        // The race sound does not restart while the source is still playing.
        if (!audioSource.isPlaying)
        {
            audioSource.clip = SelectedEgg.Race.GetAttackSound();
            audioSource.Play();
        }
    }

    private void PlayHeadBlockSound()
    {
        if (HeadBlockPlayNextTime < Time.time)
        {
            audioSource.PlayOneShot(HeadBlockSoundFX);
            HeadBlockPlayNextTime = Time.time + 0.5f;
        }

    }

    public void PlayJumpSound()
    {
        audioSource.PlayOneShot(JumpAttackSoundFXList[lastJumpSoundIndex]);
        lastJumpSoundIndex = ++lastJumpSoundIndex % JumpAttackSoundFXList.Length;
    }

    void PlayDamageSound()
    {
        // Damage and head block sounds share one timer, so together they play at most every 0.5 s.
        if (HeadBlockPlayNextTime < Time.time)
        {
            audioSource.PlayOneShot(DamageSoundFXList[lastDamageSoundIndex]);
            lastDamageSoundIndex = ++lastDamageSoundIndex % DamageSoundFXList.Length;
            HeadBlockPlayNextTime = Time.time + 0.5f;
        }

    }

    private void PlayCrackDownSound()
    {
        audioSource.PlayOneShot(CrackDownEggFx);
    }




    /// <summary>
    /// TouchStateOptions sizes its arrays by NaN, so NaN must remain the last member.
    /// </summary>
    public enum EggState
    {
        OnGroundEntered,
        OnBorderEntered,
        OnAirAfterFirstJump,
        OnAirAfterSecondJump,
        CrashedWithOtherEgg,
        EggOnDizzy,
        OnAirAfterSuperJump,
        NaN
    }



    enum FlyState
    {
        WillJump,
        WillDash,
        AfterDash
    }

    public struct HealthReductionMessage
    {
        public float amountOfHealthReduce;

        public Vector3 pointOfContact;

        public HealthReductionMessage(float amonth, Vector3 point)
        {
            amountOfHealthReduce = amonth;
            pointOfContact = point;
        }
    }
}
