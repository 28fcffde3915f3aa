/*
 * Runs the player character each frame. Update handles power-up timers, gas exposure, flipper
 * timers, the robot magnet and the muscle transformation landing checks. FixedUpdate runs exactly
 * one movement mode: fast travel, debug fly-up, iron-suit flight, or the normal UpdatePhysics,
 * UpdateControls and UpdateGraphics chain, and then tracks chunk progress. Raycasts from the
 * body's corners set the ground, wall and ceiling flags that jumping, direction and animation code
 * read in the same step, and the old* copies keep the previous step's values so edges such as
 * landing can be detected. Trigger and collision callbacks route pickups, hazards and enemy
 * contact, while StartDeath passes a death through shield, invincibility and muscle-yolk checks
 * before the dying, respawning and normal graphics states take over.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

public class Player : MonoBehaviour {

    public static bool MARTIN_DEBUG = false;

    #region enums
    /// <summary>
    /// The integer value of each member indexes directionVector and inverseDirection, so the order
    /// LEFT, RIGHT, NONE must match those arrays.
    /// </summary>
    public enum Direction
    {
        LEFT,
        RIGHT,
        NONE
    };

    /// <summary>
    /// Selects how IsGrounded treats trigger colliders: NORMAL ignores them, LENIENT counts any
    /// hit. The muscle transformation landing checks use LENIENT.
    /// </summary>
    public enum GroundedCollisionCheck
    {
        NORMAL,
        LENIENT
    }

    /// <summary>
    /// Kinds of power-up held in _powerState. triggerPowerUp stores a super_shield request as
    /// shield, so the shield checks elsewhere handle both cases the same way.
    /// </summary>
    public enum Power {
        none,
        invincible,
		magnet,
		shield,
		super_shield,
		ironsuit,
		pet_enemy,
		pet_ice
	};

    #endregion

    #region variables
    /// <summary>
    /// Seconds the magnet lasts. triggerPowerUp copies it into _powerTimerMax and _powerTimer, and
    /// Update counts the timer down.
    /// </summary>
    private static float MAGNET_TIME = 30; // 30
    /// <summary>
    /// Seconds of invincibility. It is loaded into _powerTimer only, so _powerTimerMax keeps
    /// whatever value it had before.
    /// </summary>
    private static float INVINCIBLE_TIME = 20;
    /// <summary>
    /// Offset from the transform to the feet. Chunk lookups use position.y - 23, so a player
    /// centred at y 1000 is looked up at 977, which is the chunk under the feet.
    /// </summary>
    private static readonly int OFFSET_Y_AT_FEET = -23;

    /// <summary>
    /// Indexed by (int)Direction and assigned to localScale by ChangeDirection. A negative x scale
    /// mirrors the sprite to face left, and NONE maps to the zero vector.
    /// </summary>
    private static Vector3[] directionVector = new Vector3[]{
            new Vector3(-1, 1, 1), //equals face left
            new Vector3(1, 1, 1), //equals face right
            new Vector3(0, 0, 0) //equals don't do anything
        };

    /// <summary>
    /// Indexed by (int)Direction to give the opposite facing: LEFT gives RIGHT, RIGHT gives LEFT,
    /// and NONE stays NONE.
    /// </summary>
    private static Direction[] inverseDirection = new Direction[]{
            Direction.RIGHT, //equals face left
            Direction.LEFT, //equals face right
            Direction.NONE
        };

    /// <summary>
    /// Static debug flag. While it is set, FixedUpdate moves the player straight up at 500 units
    /// per second and skips all other physics.
    /// </summary>
    public static bool FLY_UP = false;
    public static float yFix = 0;

    public Level level;
	public BoxCollider2D deathCollider;
	public EdgeCollider2D leftCollider;
	public EdgeCollider2D rightCollider;
	/// <summary>
	/// Layer mask for the side, ceiling and VerticalCollision raycasts. IsGrounded passes no mask,
	/// so its rays can hit any layer.
	/// </summary>
	public LayerMask collidingLeftRightMask;
	/// <summary>
	/// These colliders are switched off together on death, in fast travel and in the iron suit.
	/// UpdatePhysics also scans them for the one on the heels layer to detect conveyors.
	/// </summary>
	public Collider2D[] collidersToDisable;

	/// <summary>
	/// Base run speed captured in Start. Off a conveyor, UpdatePhysics resets
	/// currentHorizontalVelocity to this value with the current sign. On the ground it is scaled by
	/// quickened (x1.5) or slowed (x0.5).
	/// </summary>
	protected float cachedHorizontalVel;
	protected bool stuck = false;

	public bool mudStuck;
	public Particles.FadeOutData mudParticleFadeData;
	public Particles.FadeOutData gasParticleFadeData;

	public float _jumpVelocity = 370;
	/// <summary>
	/// In mud, every read of this property plays a mud jump sound and returns a fixed 370 instead
	/// of _jumpVelocity, so any code that reads it counts as a jump for audio.
	/// </summary>
	public float jumpVelocity { get {
			if (mudStuck)
			{
				float mudVol = Random.value * -0.3f;
				SoundManager.instance.playSound("mud_jump", mudVol, 0.4f, false, 1, 128);
				return 370;
			}
            return _jumpVelocity;
		}
	  set { _jumpVelocity = value;  }
	}

    /// <summary>
    /// Target vertical speed while wall-sliding. UpdatePhysics moves velocity.y 20% of the way
    /// toward it each step, or 10% on ice.
    /// </summary>
    public float stickyVelocity = 0.5f;
	/// <summary>
	/// Fastest allowed fall. UpdatePhysics clamps velocity.y so it never goes below -400.
	/// </summary>
	protected float cappedVelocity = 400;

	private float horizontalVelocity = 115;
	/// <summary>
	/// While mudStuck is set the run speed reads as 50. Every use of HorizontalVelocity, including
	/// wall turnarounds and wall jumps, then sees the slower value.
	/// </summary>
	public float HorizontalVelocity { get {
			if (mudStuck)
			{
				return 50;
			}
			return horizontalVelocity;
		}
		set { horizontalVelocity = value;  }
	}

    /// <summary>
    /// Half extents of the body. Every raycast origin is placed at a corner or side edge derived
    /// from these.
    /// </summary>
    public float halfWidth = 8;
    public float halfHeight = 8;

    public float CachedHorizontalVel {get {return cachedHorizontalVel;}}
	public bool Stuck {get {return stuck;} set {stuck = value;}}

	/// <summary>
	/// _iceBoost keeps part of the upward speed when an ice wall is first touched, _iceSkid marks
	/// sliding on an ice floor for UpdateAnim, and _slidAnimGap throttles how often skid marks
	/// appear.
	/// </summary>
	protected bool _iceSliding;
	protected float _iceBoost;
	protected bool _iceSkid;
	protected int _slidAnimGap;
	/// <summary>
	/// Pools of inactive skid and snow-melt objects. removeBasicAnim returns objects here by name,
	/// and getSkidAnim and getSnowAnim reuse pooled objects before instantiating new ones.
	/// </summary>
	private List<GameObject> _skidAnimCache = new List<GameObject>();
	private List<GameObject> _snowAnimCache = new List<GameObject>();
	public GameObject skidAnimPF;
	public GameObject SnowMeltAnimPF;
	public bool iceSliding {get {return _iceSliding;} set {_iceSliding=value;}}

	/// <summary>
	/// Animation slots read through currentPlayerAnimator. Start passes this player to
	/// CharacterManager.SetupAnims before anything else touches them.
	/// </summary>
	public FrameAnimation running = new FrameAnimation();
	public FrameAnimation slide = new FrameAnimation();
	public FrameAnimation jump = new FrameAnimation();
	public FrameAnimation fall = new FrameAnimation();
	public FrameAnimation rolling = new FrameAnimation();
	public FrameAnimation death = new FrameAnimation(); public float deathFPS = 25;
	public FrameAnimation respawn = new FrameAnimation(); public float respawnFPS = 25;
	public FrameAnimation finish = new FrameAnimation(); public float finishFPS = 25;
	public FrameAnimation drop = new FrameAnimation();

	public FrameAnimation robotHeadOpenRunning = new FrameAnimation();
	public FrameAnimation robotHeadCloseRunning = new FrameAnimation();
	public FrameAnimation robotHeadOpenJump = new FrameAnimation();
	public FrameAnimation robotHeadCloseJump = new FrameAnimation();
	public FrameAnimation robotHeadOpenFall = new FrameAnimation();
	public FrameAnimation robotHeadCloseFall = new FrameAnimation();
	public FrameAnimation robotHeadOpenRolling = new FrameAnimation();
	public FrameAnimation robotHeadCloseRolling = new FrameAnimation();
	public FrameAnimation robotHeadOpenSlide = new FrameAnimation();
	public FrameAnimation robotHeadCloseSlide = new FrameAnimation();

	public FrameAnimation fireblast = new FrameAnimation();
	public FrameAnimation dropkick = new FrameAnimation();
	public FrameAnimation punch = new FrameAnimation();
	public FrameAnimation piledriver = new FrameAnimation();

	public FrameAnimation transformationBigStart = new FrameAnimation();
	public FrameAnimation transformationBigFalling = new FrameAnimation();
	public FrameAnimation transformationBigGrounded = new FrameAnimation();
	public FrameAnimation transformationSmallHit = new FrameAnimation();
	public FrameAnimation transformationSmallFalling = new FrameAnimation();
	public FrameAnimation transformationSmallGrounded = new FrameAnimation();

	public FrameAnimation smallYolkRunning = new FrameAnimation();
	public FrameAnimation smallYolkSlide = new FrameAnimation();
	public FrameAnimation smallYolkJump = new FrameAnimation();
	public FrameAnimation smallYolkFall = new FrameAnimation();
	public FrameAnimation smallYolkRolling = new FrameAnimation();
	public FrameAnimation smallYolkDeath = new FrameAnimation();
	public FrameAnimation smallYolkRespawn = new FrameAnimation();
	public FrameAnimation smallYolkFinish = new FrameAnimation();

	public Sprite[] runningSprites;
	public Sprite[] slideSprites;
	public Sprite[] jumpSprites;
	public Sprite[] fallSprites;
	public Sprite[] rollingSprites;
	public Sprite[] deathSprites;
	public Sprite[] respawnSprites;
	public Sprite[] finishSprites;
	public Sprite[] dropSprites;

	public Sprite[] robotHeadOpenRunningSprites;
	public Sprite[] robotHeadCloseRunningSprites;
	public Sprite[] robotHeadOpenJumpSprites;
	public Sprite[] robotHeadCloseJumpSprites;
	public Sprite[] robotHeadOpenFallSprites;
	public Sprite[] robotHeadCloseFallSprites;
	public Sprite[] robotHeadOpenRollingSprites;
	public Sprite[] robotHeadCloseRollingSprites;
	public Sprite[] robotHeadOpenSlideSprites;
	public Sprite[] robotHeadCloseSlideSprites;

	public Sprite[] fireblastSprites;
	public Sprite[] dropkickSprites;
	public Sprite[] punchSprites;
	public Sprite[] piledriverSprites;

	public Sprite[] transformationBigStartSprites;
	public Sprite[] transformationBigFallingSprites;
	public Sprite[] transformationBigGroundedSprites;
	public Sprite[] transformationSmallHitSprites;
	public Sprite[] transformationSmallFallingSprites;
	public Sprite[] transformationSmallGroundedSprites;

	public Sprite[] smallYolkRunningSprites;
	public Sprite[] smallYolkSlideSprites;
	public Sprite[] smallYolkJumpSprites;
	public Sprite[] smallYolkFallSprites;
	public Sprite[] smallYolkRollingSprites;
	public Sprite[] smallYolkDeathSprites;
	public Sprite[] smallYolkRespawnSprites;
	public Sprite[] smallYolkFinishSprites;

	/// <summary>
	/// Signed run speed. Its sign is the running direction used by wall turnarounds, jumps and the
	/// facing of particles.
	/// </summary>
	protected float currentHorizontalVelocity;
	public float CurrentHorizontalVel {get {return currentHorizontalVelocity;} set {currentHorizontalVelocity = value;}}
	/// <summary>
	/// Rigidbody velocity as it stood at the end of the previous FixedUpdate, first seeded in
	/// Start.
	/// </summary>
	protected Vector2 deltaVelocity;
	public Vector2 DeltaVelocity {get {return deltaVelocity;}}

	/// <summary>
	/// Contact flags recomputed by UpdatePhysics every physics step. The old* copies hold the
	/// previous step's values so landing and new wall contact can be detected as edges.
	/// </summary>
	public bool topColliding;
	public bool bottomColliding;
	public bool leftColliding ;
	public bool rightColliding;
	public bool oldLeftColliding;
	public bool oldRightColliding;
	public bool oldBottomColliding;
    /// <summary>
    /// Set by doJump and doSilentJump and cleared at the end of UpdatePhysics, so it lasts for one
    /// physics step. During that step it skips the rubber side checks and wall sliding, and it can
    /// start the debug fly-up.
    /// </summary>
    public bool jumped;
	/// <summary>
	/// Cleared by each jump and set by a rubber bounce, so the rubber floor bounce on landing
	/// happens once until the next jump.
	/// </summary>
	private bool bounced;
	private bool right_rubber, left_rubber;

	/// <summary>
	/// Button state from the previous FixedUpdate, so UpdateControls jumps only on the frame the
	/// press starts.
	/// </summary>
	protected bool oldMouseButton;
	/// <summary>
	/// Starts false, so taps do nothing until AllowInput is set. StopMovement, ResumeMovement and
	/// the muscle transformations also switch it.
	/// </summary>
	protected bool allowInput = false;
	public bool AllowInput {get {return allowInput;} set {allowInput = value;}}

	/// <summary>
	/// Consecutive physics steps touching ground or a wall. When it exceeds 2 the jumps refill and
	/// the count restarts.
	/// </summary>
	protected int collidingTime;
	/// <summary>
	/// Steps spent wall-sliding. Zero marks the first step of contact, when the ice boost is
	/// sampled and the snap to the wall begins.
	/// </summary>
	protected int slidingTime;
	/// <summary>
	/// Grounded steps spent against a wall. It delays the turnaround so the player does not flip at
	/// once on a wall while running.
	/// </summary>
	protected int sideCollidedTime;
	/// <summary>
	/// Two jumps between refills. The jump that brings jumpAllowance to 0 plays the double-jump
	/// effects.
	/// </summary>
	protected int maxJumpAllowance = 2;
	public int MaxJumpAllowance {get {return maxJumpAllowance;}}
	protected int jumpAllowance = 2;
	public int JumpAllowance {get {return jumpAllowance;} set {jumpAllowance = value;}}

	protected bool slowed = false;
	public bool Slowed {get {return slowed;} set {slowed = value;}}
	protected bool quickened = false;
	public bool Quickened {get {return quickened;} set {quickened = value;}}

	/// <summary>
	/// Incremented once per FixedUpdate. Wall dust is emitted only on even counts.
	/// </summary>
	protected int frameCount;

	protected bool playRollingAnimation;
	public bool PlayRollingAnimation {get {return playRollingAnimation;} set {playRollingAnimation = value;}}

	[HideInInspector] public SpriteRenderer spriteRenderer;
	public SpriteRenderer playerRenderer;

	public GameObject BubblePopEffectPrefab;
	public Vector3 BubblePopEffectOffset;
	public Particles dust;
	public Particles jumpEffect;
	public Particles doubleJumpEffect;
	public Particles deathEffect;
	public Particles mudSplashEffect;
	public Particles toxicCloudEffect;
	public GameObject fruitEffect;
	private List<GameObject> fruitEffects;
	public GameObject sparkleContainer;

	public ConstantParticles periodicFootDust;

	public SpriteRenderer selfieRenderer;

	public static Player instance;

	private int m_FruitCount = 0;

	private GameObject fruitCounter;
	protected Vector3 fruitTarget;
	public int fruitsTotalCount;
	public int fruitsPickedUp;

	/// <summary>
	/// ID of the last fruit collected. CreateFruitBullet casts it to Fruit.Type to choose which
	/// fruit prefab the robot fires.
	/// </summary>
	private int lastFruitID = 0;
	/// <summary>
	/// Counts of pink and blue ABElement triggers the player overlaps. Enter adds one, exit
	/// subtracts one but never below 0, and death resets both.
	/// </summary>
	private int overlappingBlueBlock = 0;
	private int overlappingPinkBlock = 0;

	/// <summary>
	/// Blocks StartDeath entirely, even a forced death. It is set from Globals.invincible, during
	/// fast travel and during the debug fly-up.
	/// </summary>
	public bool invulnerable = false;
	public bool dying = false;
	public bool respawning = false;
	public bool respawningAnimStarted = false;
	protected float respawningStart = 0;
	public bool beaming = false;
	protected bool playingMusic;
	/// <summary>
	/// Set by the first jump of the run. The blinking invulnerability of the muscle yolk's small
	/// state only starts after it.
	/// </summary>
	private bool firstJump = false;
	/// <summary>
	/// Raises the jump sound pitch by 0.15 per jump, capped at 5 steps, and is reset by the double
	/// jump.
	/// </summary>
	[HideInInspector] public int pitchCount = 0;
	/// <summary>
	/// Death collider size captured in Start so DeathColliderToOriginalSize can restore it.
	/// </summary>
	private Vector2 originalSize;
	/// <summary>
	/// Seconds without upward velocity, accumulated in UpdatePhysics and reset to 0 while rising.
	/// The super yolk uses it to tell a real fall from the pause at the top of a jump.
	/// </summary>
	private float fallingTime = 0;


	public int lastUnlockedCheckpoint = 0;

	/// <summary>
	/// Flipped on every jump and sent to playerJumpSolidEvent listeners, so they see the new value
	/// after each jump.
	/// </summary>
	public bool isABSolid = true;

	private float _orgHorizontalVelocity = 0;
	public Power _powerState = Power.none;

	public Power getCurPower() {
		return _powerState;
	}

	/// <summary>
	/// Seconds left on a timed power-up. Update counts it down only when _powerTimed is set and no
	/// test power-up is active.
	/// </summary>
	private float _powerTimer = 0;
	private float _powerTimerMax = 0;
	private bool _powerTimed;
	public Particles ironSkid;

	public GameObject MagnetAnimPF;
	private GameObject _fruitMagnetAnim;
	/// <summary>
	/// Flipped every Update, so magnet particles spawn on alternate frames only.
	/// </summary>
	private bool _alt;
	public GameObject MagnetParticlePF;
	public GameObject ShieldPF;
	private PowerUpShield _powerUpShield;
	public GameObject RocketSuitPF;
	private GameObject _rocketSuit;
	public GameObject PetEnemyPF;
	public GameObject PetEnemyIce;
	private GameObject _petEnemy;
	private GameObject _petEnemyIce;
	public GameObject InvincibleSparklePF;

	/// <summary>
	/// gasDetected sets _inGas during the frame and Update clears it at the end. Comparing it with
	/// _previousInGas gives the moments of entering and leaving gas.
	/// </summary>
	private bool _previousInGas = false;
	private bool _inGas = false;
	/// <summary>
	/// Grows while the player is in gas. Above _maxTimeInGas (5 s) the player dies, and outside gas
	/// it drains three times as fast as it grew.
	/// </summary>
	public float timeInGas = 0;
	private float _maxTimeInGas = 5;
	public GameObject PoisonMeterPF;
	private GameObject _poisonMeter;
	/// <summary>
	/// Number of upcoming deaths that skip the end-of-game ad. displayAds counts it down.
	/// </summary>
	public int skipAdsForFewDeaths = 0;

	public LayerMask fruitMask;

	#endregion

	/// <summary>
	/// For 1.5 s after the iron suit starts, FixedUpdate only counts this down, so the player hangs
	/// in place before the flight begins.
	/// </summary>
	private float _powerCoolDown = 0;
	private Vector2 _powerVel = Vector2.zero;
	/// <summary>
	/// Position integrated by hand in the iron suit and in the debug fly-up. It is written straight
	/// to the transform because the body is kinematic then.
	/// </summary>
	private Vector3 _ironSuitStart = Vector3.zero;
	private Vector3 _curPos = Vector3.zero;
	private List<GameObject> _sparkleCache = new List<GameObject>();

	[Header("POWERUPS")]
	public PlayerEffects playerEffects;

	[Header("PowerUps - Invincible")]
	public float invincibleCheckRadius;
	public LayerMask invincibleCheckLayer;

	/// <summary>
	/// isShieldActive covers the shield object's lifetime. isPlayerInvulnerable is the grace period
	/// after the shield takes a hit, and invulnerableTimer counts it against the shield's
	/// invulnerabilityTime.
	/// </summary>
	private bool isShieldActive;
	private bool isPlayerInvulnerable;
	private float invulnerableTimer;
	private float invulnerableTotalTime;

	private Rigidbody2D rb;

    /// <summary>
    /// Raised on every jump with the new isABSolid value.
    /// </summary>
    public delegate void PlayerJumpSolidEvent(bool _isSolid);
    public event PlayerJumpSolidEvent playerJumpSolidEvent;

    /// <summary>
    /// Static events, so listeners subscribe without a reference to the instance. Each is raised
    /// only when it has subscribers.
    /// </summary>
    public delegate void OnJump();
    public static event OnJump onJumpEvent;
    public delegate void OnFirstJump();
    public static event OnFirstJump onFirstJumpEvent;
    public delegate void OnDeath();
    public static event OnDeath onDeathEvent;
    public delegate void OnRespawn();
    public static event OnRespawn onRespawnEvent;
    public delegate void OnAddFruitsMuscle();
    public static event OnAddFruitsMuscle onAddFruitsMuscleEvent;

    public void rollingReset()
	{
		currentPlayerAnimator.ResetRollingAnimation();
	}

	#region init
	/// <summary>
	/// Sets the singleton and the default animator in Awake, so both exist before any Start runs.
	/// </summary>
	void Awake() {
		instance = this;
		rb = GetComponent<Rigidbody2D>();

		InitPlayerAnimator();
	}

	void Start () {
		// Runs first so the animation data is in place before the first UpdateGraphics.
		CharacterManager.instance.SetupAnims(this);

		// Requires an object tagged FruitCount in the scene. Its position is the target that fruit
		// effects fly toward, and it is refreshed on each trigger enter.
		fruitCounter = GameObject.FindGameObjectWithTag("FruitCount");
		fruitEffects = new List<GameObject>();
		fruitTarget = fruitCounter.transform.position;
		// Preallocates 20 inactive fruit effects under the sparkle container for
		// UpdateFruitEffects to move.
		for (int i = 0; i < 20; i++)
		{
			GameObject p = (GameObject) Instantiate(fruitEffect,transform.position,Quaternion.identity);
			p.transform.parent = sparkleContainer.transform;
			fruitEffects.Add(p);
			p.SetActive(false);
		}

		// Captures the base run speed and starts the body running right at that speed.
		cachedHorizontalVel = HorizontalVelocity;
		GetComponent<Rigidbody2D>().velocity = new Vector2(HorizontalVelocity,0);
		currentHorizontalVelocity = HorizontalVelocity;
		spriteRenderer = playerRenderer;
		dying = false;
		respawning = false;
		beaming = false;
		mudStuck = false;
		deltaVelocity = GetComponent<Rigidbody2D>().velocity;

		enableColliders();
		originalSize = deathCollider.size;

		// A global debug switch makes the player unkillable for the whole run.
		if (Globals.invincible) {
			invulnerable = true;
		}

		// A configured test power-up is applied two seconds after the level starts.
		TestPowerUp();
	}

	/// <summary>
	/// Does nothing unless Globals reports a test power-up. It is called again after a respawn and
	/// when the iron suit ends, so the test power-up comes back.
	/// </summary>
	void TestPowerUp()
    {
		if (!Globals.IsTestPowerUpActive()) {
			return;
        }
		StartCoroutine(TriggerTestPowerUp());
	}

	IEnumerator TriggerTestPowerUp()
    {
		yield return new WaitForSeconds(2);
		triggerPowerUp(Globals.testPowerUp);
    }

	/// <summary>
	/// Test power-ups never expire, even the kinds that normally run on a timer.
	/// </summary>
	bool ShouldPowerBeTimed()
    {
		return _powerTimed && !Globals.IsTestPowerUpActive();
	}
	#endregion

	#region update and fixed update
	void Update() {
		// Fast travel takes full control of the player, so all per-frame logic is skipped.
		if (fastTravelActive)
        {
			return;
        }
		// The magnet pulls fruit, follows the player with its animation and spawns particles every
		// frame while it is held.
		if (_powerState != Power.none) {
			if (_powerState == Power.magnet) {
				magnatiseFruit();
				_fruitMagnetAnim.transform.position = transform.position;
				addMagnetParticle();
			}

			if (ShouldPowerBeTimed())
            {
				if (_powerTimer > 0)
				{
					// Uses smoothDeltaTime, so the timer follows real frame time rather than
					// physics steps.
					float timeTick = Time.smoothDeltaTime;
					_powerTimer -= timeTick;
					if (_powerTimer <= 0)
					{
						triggerPowerUp(Power.none);
					} 
					else if (_powerTimer <= 3 && _powerTimer + timeTick > 3)
					{
						// Fires once, on the frame the timer crosses 3 seconds. For example, 3.01
						// minus a 0.02 tick gives 2.99, and 2.99 + 0.02 > 3 is true only on that
						// frame.
						EmptySlot.instance.startFlicker();
					}
				}
			}
		}

		// Flipper timers only tick on the Casino theme or when debugFlippers is set.
		if (AreFlipperOnThisLevel())
        {
			FlipperChecks();
		}

		// Sampled here every frame and read by UpdateControls during the next FixedUpdate.
		mouseButton = Input.GetMouseButton(0);

		if (_previousInGas && !_inGas)
		{
			ExitGas();
		}
		if (!_previousInGas && _inGas)
		{
			EnterGas();
		}
		if (_inGas)
		{
			// The poison meter is created on first exposure and destroyed only once timeInGas
			// drains back to zero, so short trips out of gas keep it visible.
			if (_poisonMeter == null)
			{
				_poisonMeter = (GameObject)Instantiate(PoisonMeterPF);
				_poisonMeter.GetComponent<PoisonMeter>().init(_maxTimeInGas);
			}
			timeInGas += Time.smoothDeltaTime;
			if (timeInGas > _maxTimeInGas)
			{
				// Called every frame while over the limit. StartDeath does nothing more once dying
				// is set.
				StartDeath();
			}
		}
		else if (timeInGas > 0)
		{
			// Drains three times faster than it fills, so 5 seconds of exposure clears in about
			// 1.7 seconds.
			timeInGas -= Time.smoothDeltaTime*3;
			if (timeInGas <= 0)
			{
				timeInGas = 0;
				Destroy(_poisonMeter);
			}
		}

		_previousInGas = _inGas;
		// Cleared every frame, so gasDetected must be called each frame for the player to stay
		// inside gas.
		_inGas = false;

		if (robotMagnet)
        {
			RobotMagnet();
        }

		// Polls for landing during the muscle transformations. Each fall phase ends on ground
		// contact or on its timeout, whichever comes first.
		CheckMuscleYolkTransformBigGrounded();
		CheckMuscleYolkTransformSmallGrounded();

		CheckMuscleYolkFruitCountdownScale();
	}

	void FixedUpdate() {
		if (fastTravelActive)
        {
			rb.velocity = Vector2.zero;

			// Rises at 500 units per second with physics stopped. Travel ends when the feet pass
			// the lower edge of the target chunk.
			float posY = transform.position.y + 500 * Time.smoothDeltaTime;
			transform.position = new Vector3(currentFastTravelPosX, posY, transform.position.z);

			if (GetFeetYPos() > currentFastTravelTarget)
            {
				EndFastTravel();
            }
			return;
		}

		// Debug fly-up starts when a jump happens while Globals.debugFlyUp is on, making the body
		// kinematic and invulnerable. It ends, and physics returns, as soon as that flag is
		// cleared.
		if (FLY_UP)
        {
			gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			_curPos = transform.position;
			_curPos.y += 500 * Time.smoothDeltaTime;
			transform.position = _curPos;
			if (!Globals.debugFlyUp)
            {
				FLY_UP = false;
				invulnerable = false;
				gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
			}
			return;
		} else if (jumped && Globals.debugFlyUp) {
			Debug.Log(Time.timeSinceLevelLoad + "Globals.debugFlyUp " +Globals.debugFlyUp);
			FLY_UP = true;
			invulnerable = true;
			gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
		}

        UpdateCloudPlatform();

		InvincibilityEnemyRadiusCheck();
		ShieldEnemyRadiusCheck();
		ShieldInvulnerableTimer();

		// The iron suit replaces the whole physics, control and graphics chain with its own flight
		// path. It collects fruit both by a wide magnet and by direct overlap.
		if (_powerState == Power.ironsuit) {
            if (_powerCoolDown <= 0)
            {
                ironSuitMovement();
                magnatiseFruit(300);
                warpDetectFruit(24);
            }
            else
            {
                _powerCoolDown -= Time.smoothDeltaTime;
            }
		} else {
			// Order matters: UpdatePhysics sets the contact flags and refills jumps, which
			// UpdateControls and UpdateGraphics then read in the same step.
			UpdatePhysics();
			UpdateControls();
			UpdateGraphics();
		}

		CheckChunkComplete();

        frameCount++;
		deltaVelocity = GetComponent<Rigidbody2D>().velocity;
	}

	void fixPosition()
	{
	}

	/// <summary>
	/// Freezes x on the body and tweens the transform to xPos over 0.5 s with ease-out, while y
	/// stays under physics. releaseFromTreadmill restores the rotation-only freeze.
	/// </summary>
	public void onTreadmill(float xPos)
	{
		gameObject.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
		Sequence s = DOTween.Sequence();
		s.Append(transform.DOMoveX(xPos,0.5f,false).SetEase(Ease.OutQuad));
	}

	public void releaseFromTreadmill()
	{
		gameObject.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
	}

	#endregion

	/// <summary>
	/// Tears down the current power first, but only when one is active and the new type differs.
	/// The new power is then set up. Asking for the same type again re-runs its setup, for example
	/// resetting a magnet's timer to 30.
	/// </summary>
	public void triggerPowerUp(Power powerType) {
		Debug.Log("trigger a power up " + powerType);
		// LEAVE FUNCTION
		if (_powerState != Power.none && _powerState != powerType) {
			// Ending the shield also ends any post-hit grace period, so enemies made passable go
			// back to normal.
			if (_powerState == Power.shield) {
				if (_powerUpShield) {
					_powerUpShield.removeAllBalls();
					Destroy(_powerUpShield.gameObject);
				}
				isShieldActive = false;
				EndShieldInvulnerable();
			} else if (_powerState == Power.magnet) {
				Destroy(_fruitMagnetAnim);
                EmptySlot.instance.reset();
			} else if (_powerState == Power.ironsuit) {
				// Turns physics back on and drops the player with no horizontal speed and 75% of
				// the suit's vertical speed. The suit is detached before it disperses so it does
				// not move with the player.
				gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
				enableColliders();
				currentHorizontalVelocity = 0;
				GetComponent<Rigidbody2D>().velocity = new Vector2(currentHorizontalVelocity,_powerVel.y*0.75f);
				_rocketSuit.transform.parent = null;
				_rocketSuit.GetComponent<PowerUpRocketSuit>().disperse();
				TestPowerUp();
			} else if (_powerState == Power.invincible) {
                EmptySlot.instance.reset();
                playerEffects.EndRainbow();
				EndInvincibility();
			}
			else if (_powerState == Power.pet_enemy) {
				// Removing the pet is left to the pet's own component.
				_petEnemy.GetComponent<PowerUpPet>().removeMe();
			}
		}

		// From here the new type is set up. Power.none only clears the timer.
		_powerState = powerType;
		if (powerType == Power.invincible) {
			_powerTimer = INVINCIBLE_TIME;
			_powerTimed = true;
			playerEffects.StartRainbow();
		} else if (powerType == Power.magnet) {
			// Only the magnet sets _powerTimerMax. The animation is placed on the player and then
			// follows it in Update.
			_powerTimerMax = MAGNET_TIME;
			_powerTimer = _powerTimerMax;
			_powerTimed = true;
			_fruitMagnetAnim = (GameObject)Instantiate(MagnetAnimPF);
			_fruitMagnetAnim.transform.position = transform.position;
		} else if (powerType == Power.shield) {
			_powerTimer = 0;
			_powerTimed = false;
			_powerUpShield = ((GameObject)Instantiate(ShieldPF)).GetComponent<PowerUpShield>();
			Vector3 pos = transform.position;
			pos.y += 3;
			_powerUpShield.transform.position = pos;
			_powerUpShield.init();
			isShieldActive = true;
		} else if (powerType == Power.super_shield) {
			// Stored as a plain shield so every shield check treats both the same. Only the
			// argument passed to init differs.
			_powerState = Power.shield;
			_powerTimer = 0;
			_powerTimed = false;
			_powerUpShield = ((GameObject)Instantiate(ShieldPF)).GetComponent<PowerUpShield>();
			Vector3 pos = transform.position;
			pos.y += 3;
			_powerUpShield.transform.position = pos;
			_powerUpShield.init(3);
			isShieldActive = true;
		}
		else if (powerType == Power.ironsuit) {
			// A kinematic body and disabled colliders let the suit fly through level geometry.
			// _curPos starts at the current position for ironSuitMovement, and _ironSuitStart
			// stays readable through getIronSuitStart.
			_powerTimer = 0;
			_powerTimed = false;
			_powerVel.y = 0;
			_powerCoolDown = 1.5f;
			_ironSuitStart = _curPos = transform.position;
			_rocketSuit = (GameObject)Instantiate(RocketSuitPF);
			Vector3 pos = gameObject.transform.position;
			pos.y += 16;
			_rocketSuit.transform.position = pos;
			_rocketSuit.transform.parent = transform;
			gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
			disableColliders();
			Rigidbody2D rig = GetComponent<Rigidbody2D>();
			rig.velocity = Vector2.zero;
		}
		else if (powerType == Power.pet_enemy) {
			_powerTimer = 0;
			_powerTimed = false;
			_petEnemy = ((GameObject)Instantiate(PetEnemyPF));
			Vector3 pos = transform.position;
			// The pet appears at the EmptySlot's x and y and keeps the player's z.
			pos.x = EmptySlot.instance.transform.position.x;
			pos.y = EmptySlot.instance.transform.position.y;
			_petEnemy.transform.position = pos;
		}

		else if (powerType == Power.pet_ice) {
			_powerTimer = 0;
			_powerTimed = false;
			_petEnemyIce = ((GameObject)Instantiate(PetEnemyIce));
			Vector3 pos = transform.position;
			pos.x = EmptySlot.instance.transform.position.x;
			pos.y = EmptySlot.instance.transform.position.y;
			_petEnemyIce.transform.position = pos;
		}
		else {
			// The teardown of the previous power above has already run, so only the timer is
			// cleared here.
			_powerTimer = 0;
		}
	}

	/// <summary>
	/// Reports which kinds run on a timer: invincible and magnet.
	/// </summary>
	public bool isPowerUpTimed(Power powerType) {
		if (powerType == Power.invincible) {
			return true;
		} else if (powerType  == Power.magnet) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Vertical speed rises by 1.5 per step until it reaches 300, or by 0.5 when x is past 220.
	/// Horizontal speed steers toward the x band 105 to 115: for example at x 90 it grows by 3 per
	/// step, above 115 it falls by 2, and inside the band it decays by 5% per step, always clamped
	/// to plus or minus 128.
	/// </summary>
	void ironSuitMovement() {
		if (_powerVel.y < 300) {
			_powerVel.y += 1.5f;
			if (_curPos.x > 220)
			{
				_powerVel.y -= 1;
			}
		}

		if (_curPos.x < 105) {
			_powerVel.x += 3;
		} else if (_curPos.x > 115) {
			_powerVel.x -= 2;
		} else {
			_powerVel.x *= 0.95f;
		}

		_powerVel.x = Mathf.Clamp(_powerVel.x,-128,128);

		// Integrated with smoothDeltaTime, even though this runs inside FixedUpdate.
		_curPos.x += _powerVel.x*Time.smoothDeltaTime;
		_curPos.y += _powerVel.y*Time.smoothDeltaTime;
		transform.position = _curPos;
	}

	public Vector3 getIronSuitStart() {
		return _ironSuitStart;
	}

	/// <summary>
	/// Collects every fruit in the circle directly: Gem adds 1 and LargeGem adds 5, and each
	/// collected object is hidden through addBubblePop. Both Fruit and FruitOnPath components are
	/// handled. Objects with neither component, or with another tag, are left alone.
	/// </summary>
	void warpDetectFruit(float radius = 24) {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(new Vector2(transform.position.x,transform.position.y),radius, fruitMask);
		if (colliders != null) {
	        for (int i = colliders.Length-1; i >= 0; i--) {
	            Fruit f = colliders[i].gameObject.GetComponent<Fruit>();
	            if (f  != null) {
	            	if (colliders[i].gameObject.tag == "Gem") {
	            		SoundManager.instance.playSound("fruit_collect", Random.Range(-0.3f,0.3f), 1, false,1,128);
	                	lastFruitID = f.fruitID;
	                    // Adds to both the fruit count and the pickup statistic.
	                    AddFruit(1);
                        instance.fruitsPickedUp += 1;
	                    addBubblePop(colliders[i].gameObject);
	            	} else if (colliders[i].gameObject.tag == "LargeGem") {
	            		SoundManager.instance.playSound("fruit_collect_big", 0.8f, false, 1);

	            		// A LargeGem updates lastFruitID only when it carries a FruitOnPath.
	            		if (colliders[i].GetComponent<FruitOnPath>() != null) {
	            			lastFruitID = colliders[i].GetComponent<FruitOnPath>().fruitID;
	            		}

	            		AddFruit(5);
	            		instance.fruitsPickedUp += 5;
	                    addBubblePop(colliders[i].gameObject);
	            	}
	            	
	            } else {
	            	FruitOnPath fcd = colliders[i].gameObject.GetComponent<FruitOnPath>();
	            	if (fcd != null) {
	            		if (colliders[i].gameObject.tag == "Gem") {
		            		SoundManager.instance.playSound("fruit_collect", Random.Range(-0.3f,0.3f), 1, false,1,128);
		                	lastFruitID = fcd.fruitID;
		                    AddFruit(1);
	                        instance.fruitsPickedUp += 1;
		                    addBubblePop(colliders[i].gameObject);
		            	} else if (colliders[i].gameObject.tag == "LargeGem") {
		            		SoundManager.instance.playSound("fruit_collect_big", 0.8f, false, 1);

		            		lastFruitID = fcd.fruitID;

		            		AddFruit(5);
		            		instance.fruitsPickedUp += 5;
		                    addBubblePop(colliders[i].gameObject);
		            	}
	            	}
	            }
	        }
        }
	}

	public int FruitCount {
        get { return m_FruitCount; }
        set { m_FruitCount = value; }
    }
    public int LastFruitID {
        get { return lastFruitID; }
        set { lastFruitID = value; }
    }
	public int OverlappingPink {get {return overlappingPinkBlock;}}
	public int OverlappingBlue {get {return overlappingBlueBlock;}}
	public static event OnHaveFruits onHaveFruits;
	public static event OnNoFruits onNoFruits;
	public delegate void OnHaveFruits();
	public delegate void OnNoFruits();

	/// <summary>
	/// onHaveFruits fires only when the count goes from 0 to positive. In the muscle yolk's small
	/// state the fruit also fills the transformation bar, which can subtract fruit again at once.
	/// </summary>
	void AddFruit(int numberFruits = 1)
    {
		int prevFruitCountValue = m_FruitCount;
		m_FruitCount += numberFruits;

		if (CanMuscleYolkFillFruitBar())
		{
			AddFruitTransformation(numberFruits);
		}
		
		if (prevFruitCountValue == 0 && onHaveFruits != null)
        {
			onHaveFruits();
        }
	}

    /// <summary>
    /// onNoFruits fires whenever the count ends at or below zero, not only on the change from
    /// positive.
    /// </summary>
    void SubtractFruit(int numberFruits = 1) {
		m_FruitCount -= numberFruits;
		if (m_FruitCount <= 0 && onNoFruits != null)
        {
			onNoFruits();
        }
	}

	/// <summary>
	/// Spawns the pop effect at the object's position plus BubblePopEffectOffset and hides the
	/// object instead of destroying it.
	/// </summary>
	public void addBubblePop(GameObject obj) {
		GameObject fx = (GameObject)Instantiate(BubblePopEffectPrefab, obj.transform.position + BubblePopEffectOffset, Quaternion.identity);
		obj.SetActive(false);
	}

	/// <summary>
	/// Moves the circle centre by 80 - radius, so its top edge stays 80 units above the player. The
	/// default radius 80 gives offset 0, while the iron suit's 300 centres the circle 220 units
	/// below the player.
	/// </summary>
	void magnatiseFruit(float radius = 80) {
		float ypos = 0;
		ypos = 80-radius;

        Collider2D[] colliders = Physics2D.OverlapCircleAll(new Vector2(transform.position.x,transform.position.y+ypos),radius, fruitMask);

		if (colliders != null) {
	        for (int i = 0; i < colliders.Length; i++) {
	            Fruit f = colliders[i].gameObject.GetComponent<Fruit>();
	            if (f  != null) {
	                f.magnetiseFruit();
	            } else {
	            	// Assumes every collider on fruitMask carries either Fruit or FruitOnPath.
	            	colliders[i].gameObject.GetComponent<FruitOnPath>().magnetiseFruit();
	            }
	        }
        }
	}

	/// <summary>
	/// On every other frame, places a particle at a random offset of up to plus or minus 64 on each
	/// axis around the player.
	/// </summary>
	void addMagnetParticle() {
		_alt = !_alt;
		if (!_alt) {
			return;
		}
		GameObject magpart = createMagnetParticle();
		float offset = 64;
		Vector3 p = transform.position;
		p.x += offset*2*(Random.value-0.5f);
		p.y += offset*2*(Random.value-0.5f);
		magpart.transform.position = p;
	}

	public List<GameObject> _magPartCache = new List<GameObject>();
	/// <summary>
	/// Takes the first pooled particle and reactivates it, or instantiates a new one when the pool
	/// is empty. removeMagnetParticle returns particles to the pool.
	/// </summary>
	GameObject createMagnetParticle() {
		GameObject go = null;
		if (_magPartCache.Count > 0) {
			go = _magPartCache[0];
			go.SetActive(true);
			_magPartCache.RemoveAt(0);
		} else {
			go = (GameObject)Instantiate(MagnetParticlePF);
		}
		return go;
	}

	public void removeMagnetParticle(GameObject go) {
		go.SetActive(false);
		_magPartCache.Add(go);
	}

	public void RefreshCharacter()
	{
		currentPlayerAnimator.RefreshCharacter();
	}

	#region animation and particles

	/// <summary>
	/// Picks one state in priority order: dying, respawning, beaming, then normal. Each special
	/// state returns early, so normal animation and wall dust only run when none of them apply.
	/// </summary>
	protected void UpdateGraphics() {
		Rigidbody2D rb = GetComponent<Rigidbody2D>();

		UpdateFruitEffects();
		CheckDirection();

		// Holds the body still until the death animation ends. Then it switches to respawning,
		// restores gravity to 100 and the colliders, asks the level to continue and re-applies any
		// test power-up.
		if (dying) {
			rb.velocity = Vector2.zero;
			currentPlayerAnimator.UpdateDeathAnimation();

			if (currentPlayerAnimator.IsPlayerDeathFinished())
			{
				dying = false;
				respawningAnimStarted = false;
				respawning = true;
				rb.gravityScale = 100;
				enableColliders();
				level.Continue();
				periodicFootDust.Play();
                TestPowerUp();

				// A big muscle yolk is shrunk at once on respawn.
				if(IsMuscleYolkBigState())
                {
					ExecuteMuscleYolkTransformSmall(true);
                }
			}
			return;
		} 

		if (respawning) {
			// Respawn effects start once more than 1 s has passed since respawningStart and the
			// camera is within 150 units of the player. After that, respawningAnimStarted keeps
			// the animation running whatever the timing or distance.
			if ((Time.time-respawningStart) > 1 && Mathf.Abs(GameCamera.distanceToPlayer) < 150 || respawningAnimStarted)
			{
				if (!respawningAnimStarted)
				{
					SoundManager.instance.playSound("player_respawn", 0.8f, false, 1);

					if(onRespawnEvent != null)
                    {
						onRespawnEvent();
                    }

					respawningAnimStarted = true;

					currentPlayerAnimator.ResetRespawnAnimation();

					// Four particles start at diagonal offsets of 100 and move inward at 300, the
					// reverse of the outward burst in StartDeath.
					EmitParticle(deathEffect,1,new Vector2(100,100),new Vector2(100,100),new Vector2(-300,-300),new Vector2(-300,-300),1,0.3f);
					EmitParticle(deathEffect,1,new Vector2(-100,-100),new Vector2(-100,-100),new Vector2(300,300),new Vector2(300,300),1,0.3f);
					EmitParticle(deathEffect,1,new Vector2(100,100),new Vector2(-100,-100),new Vector2(-300,-300),new Vector2(300,300),-1,0.3f);
					EmitParticle(deathEffect,1,new Vector2(-100,-100),new Vector2(100,100),new Vector2(300,300),new Vector2(-300,-300),-1,0.3f);
				}

				currentPlayerAnimator.UpdateRespawnAnimation();
				// Respawn ends here. Mud is cleared and foot dust restarts.
				if (currentPlayerAnimator.IsPlayerRespawnFinished())
				{
					respawning = false;
					dying = false;
					mudStuck = false;
                    periodicFootDust.Play(true);
				}
			}
			return;
		}

		if (beaming) {
			rb.velocity = Vector2.zero;
			currentPlayerAnimator.UpdateFinishAnimation();
			return;
		}

		currentPlayerAnimator.UpdateGraphics();

		// Wall dust appears only when the player is airborne against a wall and not ice sliding,
		// on every second step. Particle life is 40 to 59 because the integer Random.Range
		// excludes its maximum.
		if (leftColliding && frameCount%2 == 0) {
			if (!bottomColliding && !_iceSliding) {
				int lifetime = Random.Range(40,60);
				dust.Add(transform.position + new Vector3(-4+Random.Range(-3,1), 4+Random.Range(-3,3),3), new Vector3(0,0,0), 1f, 1f, 1f, lifetime);
			}
		}
		if (rightColliding && frameCount%2 == 0) {
			if (!bottomColliding  && !_iceSliding) {
				int lifetime = Random.Range(40,60);
				dust.Add(transform.position + new Vector3(4+Random.Range(-1,3), 4+Random.Range(-3,3),3), new Vector3(0,0,0), 1f, 1f, 1f, lifetime);
			}
		}
	}
	
	bool CanChangeDirection()
    {
		if (IsMuscleYolkPreparing())
        {
			return false;
        }

		return true;
    }

	/// <summary>
	/// Airborne wall contact faces the player away from the wall. Otherwise the facing follows
	/// velocity once the horizontal speed exceeds 10, so slower speeds keep the previous facing.
	/// </summary>
	void CheckDirection() {
		if (!CanChangeDirection())
        {
			return;
        }

		if (leftColliding && !bottomColliding) {
			ChangeDirection(Direction.RIGHT);
		} else if (rightColliding && !bottomColliding) {
			ChangeDirection(Direction.LEFT);
		} else if (Mathf.Abs(rb.velocity.x) > 10) {
			ChangeDirection(rb.velocity.x > 0 ? Direction.RIGHT : Direction.LEFT);
		}
	}

	/// <summary>
	/// Facing is stored only in localScale. GetPlayerDirection reads it back and jump puffs use its
	/// x sign.
	/// </summary>
	public void ChangeDirection(Direction direction) {
		transform.localScale = GetDirectionVector(direction);
	}

	public void ToggleDirection()
    {
		ChangeDirection(GetDirectionInverse(GetPlayerDirection()));
	}

	public static Vector3 GetDirectionVector(Direction direction)
    {
		return directionVector[(int)direction];
	}

	public static Direction GetDirectionInverse(Direction direction)
    {
		return inverseDirection[(int)direction];
	}

	public bool IsJumpAllowanceAtMax()
    {
		return jumpAllowance == maxJumpAllowance;
			
	}

	/// <summary>
	/// Counts as sliding when touching a wall and not stuck, grounded or not.
	/// </summary>
	public bool IsSliding()
    {
		return (leftColliding || rightColliding) && !stuck;
	}

	public bool IsVelocityAscending() {
		return rb.velocity.y > 0;
	}

	public void DeathColliderToOriginalSize()
    {
		deathCollider.size = originalSize;
	}

	/// <summary>
	/// These overloads fill in defaults: zero velocity, scale 1, lifetime 1 and accy 0. Spawn
	/// positions are random offsets around the player at z 1.
	/// </summary>
	public void EmitParticle(Particles p, int count, Vector2 x_range, Vector2 y_range) {
		EmitParticle(p, count, x_range, y_range, Vector2.zero, Vector2.zero, 1);
	}

	public void EmitParticle(Particles p, int count, Vector2 x_range, Vector2 y_range, float scale) {
		EmitParticle(p, count, x_range, y_range, Vector2.zero, Vector2.zero, scale);
	}

	public void EmitParticle(Particles p, int count, Vector2 x_range, Vector2 y_range, Vector2 x_vel_range, Vector2 y_vel_range, float scale) {
		EmitParticle(p, count, x_range, y_range, x_vel_range, y_vel_range, scale, 1);
	}

	public void EmitParticle(Particles p, int count, Vector2 x_range, Vector2 y_range, Vector2 x_vel_range, Vector2 y_vel_range, float scale, float lifetime, float accy = 0) {
		for (int i = 0; i < count; i++) {
			p.Add(transform.position + new Vector3(Random.Range(x_range.x,x_range.y), Random.Range(y_range.x,y_range.y), 1), new Vector3(Random.Range(x_vel_range.x,x_vel_range.y), Random.Range(y_vel_range.x,y_vel_range.y), 0), 1, scale, 1, lifetime, accy);
		}
	}
	/// <summary>
	/// Same as the overload above but passes fade-out data through to Particles.Add.
	/// </summary>
	public void EmitParticle(Particles p, int count, Vector2 x_range, Vector2 y_range, Vector2 x_vel_range, Vector2 y_vel_range, float scale, float lifetime, float accy, Particles.FadeOutData fadeOutData) {
		for (int i = 0; i < count; i++) {
			p.Add(transform.position + new Vector3(Random.Range(x_range.x,x_range.y), Random.Range(y_range.x,y_range.y), 1), new Vector3(Random.Range(x_vel_range.x,x_vel_range.y), Random.Range(y_vel_range.x,y_vel_range.y), 0), 1, scale, 1, lifetime, fadeOutData, accy);
		}
	}

	/// <summary>
	/// Like EmitParticle, but the offsets are around the given position instead of the player.
	/// </summary>
	public void EmitParticleExt(Particles p, int count, Vector2 x_range, Vector2 y_range, Vector2 x_vel_range, Vector2 y_vel_range, float scale, float lifetime, Vector3 pos, float accy = 0) {
		for (int i = 0; i < count; i++) {
			p.Add(pos + new Vector3(Random.Range(x_range.x,x_range.y), Random.Range(y_range.x,y_range.y), 1), new Vector3(Random.Range(x_vel_range.x,x_vel_range.y), Random.Range(y_vel_range.x,y_vel_range.y), 0), 1, scale, 1, lifetime, accy);
		}
	}

	/// <summary>
	/// The animation is frozen while stuck, and a skid on an ice floor shows the ice slide sprite
	/// instead of the requested animation.
	/// </summary>
	public void UpdateAnim(FrameAnimation anim)
	{
		if (!stuck)
		{
			if (_iceSkid)
			{
				currentPlayerAnimator.SetIceSlideSprite();
			}
			else
			{
				currentPlayerAnimator.UpdateThisAnimation(anim);
			}
		}
	}

	/// <summary>
	/// The puff sits 8 units ahead in the facing direction and mirrors with localScale.x.
	/// </summary>
	public void EmitJumpPuff() {
		jumpEffect.Add(transform.position + new Vector3(8*transform.localScale.x,-8,1), new Vector3(0,0,0), 1f, transform.localScale.x, 1f, 1, 0f);
	}

	/// <summary>
	/// Needs a speed of at least 50. The gap counter must exceed 12 before it resets, so a mark
	/// appears on every 13th qualifying call.
	/// </summary>
	public void EmitSkidMark(Vector3 p, float angle = 0) {
		Rigidbody2D rig = GetComponent<Rigidbody2D>();
		float mag = Mathf.Sqrt(rig.velocity.x*rig.velocity.x+rig.velocity.y*rig.velocity.y);

		if (mag < 50) {
			return;
		}
		
		_slidAnimGap++;
		if (_slidAnimGap > 12) {
			_slidAnimGap = 0;
		} else {
			return; 
		}

		Vector3 rot = transform.eulerAngles;
		rot.z = angle;

		Vector3 s = transform.localScale;

		// Floor marks, with angle 0, face opposite the player. Wall marks, at plus or minus 90,
		// flip scale and rotation by the sign of the angle and by rising or falling, giving each
		// of the four wall cases its own orientation.
		if (angle == 0) {
			s.x *= -1;
			s.y = 1;
		} else {
			// going up the wall
			if (rig.velocity.y > 0) {
				if (angle > 0) {
					s.y = -1;
					s.x = 1;
					rot.z *= -1;
				} else {
					s.x = 1;
				}

			// going down the wall
			} else {
				if (angle > 0) {
					s.y = 1;
					s.x = 1;
				} else {
					s.y = -1;
					rot.z *= -1;
				}
			}
		}

		GameObject go = getSkidAnim();
		go.transform.eulerAngles = rot;
		// Shifts the mark 5 units along its own x scale.
		p.x += s.x*5;
		go.transform.position = p;

		go.transform.localScale = s;
		go.GetComponent<BasicAnim>().init();
		go.SetActive(true);

	}

	/// <summary>
	/// Pooled objects come back inactive. EmitSkidMark activates them after placing them.
	/// </summary>
	GameObject getSkidAnim() {
		GameObject go = null;
		if (_skidAnimCache.Count > 0) {
			go = _skidAnimCache[0];
			_skidAnimCache.RemoveAt(0);
		} else {
			go = (GameObject)Instantiate(skidAnimPF);
		}
		return go;
	}

	/// <summary>
	/// Sorts returned objects by name: names containing IceSkid or SnowMeltAnim go back to their
	/// pools and all others are destroyed. Instantiated clones keep the prefab name, so the prefab
	/// names must contain these words.
	/// </summary>
	public void removeBasicAnim(GameObject anim) {
		anim.SetActive(false);

		if (anim.name.Contains("IceSkid"))
		{
			_skidAnimCache.Add(anim);		
		} else if (anim.name.Contains("SnowMeltAnim")) {
			_snowAnimCache.Add(anim);
		} else {
			Destroy(anim);
		}
	}

	/// <summary>
	/// Unlike EmitSkidMark, the caller must position and activate the returned object.
	/// </summary>
	public GameObject getSnowAnim()
	{
		GameObject go = null;
		if (_snowAnimCache.Count > 0) {
			go = _snowAnimCache[0];
			_snowAnimCache.RemoveAt(0);
		} else {
			go = (GameObject)Instantiate(SnowMeltAnimPF);
		}
		return go;
	}

	/// <summary>
	/// Full jump: haptics, velocity, jump count, super yolk cost, solid toggle, events, and then
	/// sound and particles that depend on whether this is the double jump.
	/// </summary>
	public void doJump(bool decreaseJumpAllowance = true) {
		HapticFeedback.Instance.Trigger(HapticFeedback.iOSFeedbackType.ImpactLight);

		// Jumping during the big transformation's falling or grounded phase finishes the
		// transformation at once.
		CheckMuscleYolkTransformBigJumping();

		currentPlayerAnimator.ExtraResetRollingAnimation();

		// While touching or being pushed by a flipper, velocity is left to the flipper. The jump
		// count, events and effects below still apply.
		if (!isTouchingFlipper && !impulseFlipperActive)
        {
			// The base jump keeps the running speed, times 1.5 on a fast conveyor. Against a wall
			// the horizontal speed is forced away from it. Otherwise, if the speed is under half
			// the run speed (57.5 at 115), currentHorizontalVelocity is restored.
			GetComponent<Rigidbody2D>().velocity = new Vector2(currentHorizontalVelocity*(quickened?1.5f:1), jumpVelocity);
			if (rightColliding) {
				GetComponent<Rigidbody2D>().velocity = new Vector2(-HorizontalVelocity,GetComponent<Rigidbody2D>().velocity.y);
				currentHorizontalVelocity = -HorizontalVelocity;
			} else if (leftColliding) {
				GetComponent<Rigidbody2D>().velocity = new Vector2(HorizontalVelocity,GetComponent<Rigidbody2D>().velocity.y);
				currentHorizontalVelocity = HorizontalVelocity;
			} else if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) < HorizontalVelocity/2) {
				GetComponent<Rigidbody2D>().velocity = new Vector2(currentHorizontalVelocity,GetComponent<Rigidbody2D>().velocity.y);
			}
		}

		periodicFootDust.Play();

		if (decreaseJumpAllowance)
		{
			jumpAllowance -= 1;
		}

		// A super yolk can jump with fruit after its allowance runs out. The third and later jumps
		// push the allowance below zero, and each costs one fruit.
		if (CanSuperYolkJump())
        {
			SuperYolkJumping();
        }

		isABSolid = !isABSolid;
		if (playerJumpSolidEvent != null) {
			playerJumpSolidEvent(isABSolid);
		}

		if(onJumpEvent != null)
        {
			onJumpEvent();
        }

		jumped = true;
		bounced = false;

		// The jump that brings the allowance to 0 is the double jump: it plays its own sound and
		// the roll animation and resets the pitch. Other jumps use pitch -0.2 + 0.15 * pitchCount,
		// for example 0.1 at count 2 and at most 0.55. The very first jump plays no jump sound,
		// because FirstJump sets playingMusic at the end and plays the start sounds.
		if (jumpAllowance == 0 && jumped) {
			pitchCount = 0;
			SoundManager.instance.playSound("jump1", 0.8f, false, 1);
			EmitParticle(doubleJumpEffect,1, new Vector2(8*Mathf.Sign(currentHorizontalVelocity),8*Mathf.Sign(currentHorizontalVelocity)), new Vector2(-8,-8), 1);
			EmitParticle(dust,12,new Vector2(8,16)*Mathf.Sign(currentHorizontalVelocity),new Vector2(-12,-4));
			playRollingAnimation = true;
			currentPlayerAnimator.ResetRollingAnimation();
		} else {
			if (playingMusic) {
				if (pitchCount >= 5) {
					pitchCount = 5;
				}
				SoundManager.instance.playSound("jump", -0.2f+pitchCount*0.15f, 0.8f, false, 1,128);
				pitchCount++;
			}
			EmitParticle(jumpEffect,1, new Vector2(8*Mathf.Sign(currentHorizontalVelocity),8*Mathf.Sign(currentHorizontalVelocity)), new Vector2(-8,-8), Mathf.Sign(currentHorizontalVelocity));
			Vector2 xrange = new Vector2(-100,100);
			Vector2 yrange = new Vector2(-80,80);
			// On the ground the dust spreads sideways. Off the ground it spreads vertically.
			EmitParticle(dust, 5, new Vector2(-1,1), new Vector2(-7,-3), bottomColliding? xrange: Vector2.zero, bottomColliding? Vector2.zero:yrange, 1f);
			EmitParticle(dust, 2, new Vector2(-4,4), new Vector2(-7,-3), 1f);
		}
		FirstJump();
	}

	/// <summary>
	/// Same movement, count, solid toggle and particles as doJump, but with no haptics, jump sound,
	/// flipper guard, muscle transformation check, super yolk fruit cost or onJumpEvent. The pitch
	/// counter still advances.
	/// </summary>
	public void doSilentJump(bool decreaseJumpAllowance = true) {
		GetComponent<Rigidbody2D>().velocity = new Vector2(currentHorizontalVelocity*(quickened?1.5f:1), jumpVelocity);
		if (rightColliding) {
			GetComponent<Rigidbody2D>().velocity = new Vector2(-HorizontalVelocity,GetComponent<Rigidbody2D>().velocity.y);
			currentHorizontalVelocity = -HorizontalVelocity;
		} else if (leftColliding) {
			GetComponent<Rigidbody2D>().velocity = new Vector2(HorizontalVelocity,GetComponent<Rigidbody2D>().velocity.y);
			currentHorizontalVelocity = HorizontalVelocity;
		} else if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) < HorizontalVelocity/2) {
			GetComponent<Rigidbody2D>().velocity = new Vector2(currentHorizontalVelocity,GetComponent<Rigidbody2D>().velocity.y);
		}

		periodicFootDust.Play();

		if (decreaseJumpAllowance)
		{
			jumpAllowance -= 1;
		}

		isABSolid = !isABSolid;
		if (playerJumpSolidEvent != null) {
			playerJumpSolidEvent(isABSolid);
		}

		jumped = true;
		bounced = false;

		if (jumpAllowance == 0 && jumped) {
			pitchCount = 0;
			EmitParticle(doubleJumpEffect,1, new Vector2(8*Mathf.Sign(currentHorizontalVelocity),8*Mathf.Sign(currentHorizontalVelocity)), new Vector2(-8,-8), 1);
			EmitParticle(dust,12,new Vector2(8,16)*Mathf.Sign(currentHorizontalVelocity),new Vector2(-12,-4));
			playRollingAnimation = true;
			currentPlayerAnimator.ResetRollingAnimation();
		} else {
			if (playingMusic) {
				if (pitchCount >= 5) {
					pitchCount = 5;
				}
				pitchCount++;
			}
			EmitParticle(jumpEffect,1, new Vector2(8*Mathf.Sign(currentHorizontalVelocity),8*Mathf.Sign(currentHorizontalVelocity)), new Vector2(-8,-8), Mathf.Sign(currentHorizontalVelocity));
			Vector2 xrange = new Vector2(-100,100);
			Vector2 yrange = new Vector2(-80,80);
			EmitParticle(dust, 5, new Vector2(-1,1), new Vector2(-7,-3), bottomColliding? xrange: Vector2.zero, bottomColliding? Vector2.zero:yrange, 1f);
			EmitParticle(dust, 2, new Vector2(-4,4), new Vector2(-7,-3), 1f);
		}
		FirstJump();
	}

	/// <summary>
	/// Runs once, while playingMusic is still false: it raises onFirstJumpEvent, marks the first
	/// jump and plays the start cheer and gong.
	/// </summary>
	private void FirstJump() {
		if (playingMusic) {
			return;
		}

		if (onFirstJumpEvent != null)
        {
			onFirstJumpEvent();
        }

		playingMusic = true;
		firstJump = true;
		SoundManager.instance.playSound("crowd_start_cheer", 0.5f, false, 1);
		SoundManager.instance.playSound("start_gong", 0.4f, false, 1);
	}

	/// <summary>
	/// Blocked during a flipper push, so contact with the flipper does not refill jumps.
	/// </summary>
	public void ReplenishJumpCount()
    {
		if (impulseFlipperActive)
        {
			return;
        }
		jumpAllowance = maxJumpAllowance;
	}
    #endregion

    #region controls
    /// <summary>
    /// Taps are ignored while dying, respawning, beaming or outside the touch zone. On that early
    /// return oldMouseButton keeps its earlier value.
    /// </summary>
    protected void UpdateControls() {
		Vector3 touchPos = Input.mousePosition;
		if (dying || respawning || beaming || !IsScreenTouched(touchPos))
		{	
			return;
		}

	    // Jumps only on the frame the press starts, and only with jumps left and input allowed.
	    if (mouseButton && !oldMouseButton && CanJump() && allowInput) {
	        doJump();
	    }

	    oldMouseButton = mouseButton;
	}

	/// <summary>
	/// A valid touch must lie below 73.5% of the screen height, measured from the bottom as Unity
	/// mouse coordinates are. On a 1920-pixel-high screen that means y below 1411.2. The robot yolk
	/// also requires the right half of the screen.
	/// </summary>
	private bool IsScreenTouched(Vector3 _touchPos)
    {
		return IsVerticalScreenTouched(_touchPos.y) && IsHorizontalScreenTouched(_touchPos.x);
	}

	private bool IsVerticalScreenTouched(float verticalTouchPos)
    {
		return verticalTouchPos < Screen.height * VERTICAL_TOUCHABLE_SCREEN_PERC;
	}

	private bool IsHorizontalScreenTouched(float horizontalTouchPos)
    {
		if (IsCurrentCharacterRobotYolk()) {
			return horizontalTouchPos > Screen.width * 0.5f;
		}
		return true;
    }

	/// <summary>
	/// A super yolk holding fruit can always jump, even with no allowance left.
	/// </summary>
	public bool CanJump()
    {
		return jumpAllowance > 0 || CanSuperYolkJump();
	}
	#endregion

	#region physics
	/// <summary>
	/// Recomputes the contact flags, then in order applies conveyor speed, rubber walls, jump
	/// refills, wall turnarounds, ground speed, ice marks, wall sliding, fall capping and landing
	/// effects. Finally it stores the old flags and clears jumped.
	/// </summary>
	protected void UpdatePhysics() {
		if (rb == null)
        {
			rb = GetComponent<Rigidbody2D>();
        }

		bottomColliding = IsGrounded();
		// Mud counts as ground and clamps velocity to x in -50..50 and y in -5..200, so the player
		// sinks slowly and jumps lower.
		if (mudStuck) {
			bottomColliding = true;
			float velY = Mathf.Max(rb.velocity.y, -5);
			velY = Mathf.Min(velY, 200);

			float velX = Mathf.Max(rb.velocity.x, -50);
			velX = Mathf.Min(velX, 50);

			rb.velocity = new Vector2(velX, velY);
		}
		
		// Floor rays are cast once here and used later for the ice floor skid check.
		RaycastHit2D[] vc = VerticalCollision(Vector3.down,6);
		
		topColliding = IsTopColliding();
		RaycastHit2D[] lc = SideCollision(Vector3.left);
		RaycastHit2D[] rc = SideCollision(Vector3.right);
		leftColliding = IsLeftSideColliding();
		rightColliding = IsRightSideColliding();

		if (respawning) {
			return;
		}

		bool isTouchingConveyor = false;
		// Only a heels-layer collider is tested against the conveyor layer. Off a conveyor the
		// slow and fast modifiers end and the speed returns to the base value in the same
		// direction.
		for (int i = 0; i < collidersToDisable.Length; i++)
		{
			if (collidersToDisable[i].gameObject.layer == LayerMask.NameToLayer("heels"))
			{
				if (collidersToDisable[i].IsTouchingLayers(LayerMask.GetMask("conveyor")))
                {
					isTouchingConveyor = true;
					break;
                }
			}
		}

		if (!isTouchingConveyor)
		{
			slowed = false;
			quickened = false;
			currentHorizontalVelocity = cachedHorizontalVel * Mathf.Sign(currentHorizontalVelocity);
		}

		left_rubber = false;

		// Skipped on the step of a jump. A rubber wall on the right sends the player left,
		// otherwise one on the left sends them right. Either bounce empties the jump allowance and
		// starts the wall's animation once.
		if (!jumped) {
			float vx = rb.velocity.x;
			RaycastHit2D[] rcs = SideCollision(Vector3.right);
			bool r = false;
			for (int i = 0; i < rcs.Length; i++) {
				if (rcs[i].collider != null) {
					if (rcs[i].collider.tag == "Rubber") {
						SoundManager.instance.playSound("rubber", 1, false, 1);
						jumpAllowance = 0;
						right_rubber = true;
						r = true;
						vx = Mathf.Abs(HorizontalVelocity)*-1;
						bounced = true;
						if (!rcs[i].collider.GetComponent<AnimatedElement>().started) {
							rcs[i].collider.GetComponent<AnimatedElement>().start();
						}
					} else {
						right_rubber = false;
					}
				} else {
					right_rubber = false;
				}
			}

			// The left side is checked only when no right rubber was hit this step.
			if (!r) {
				RaycastHit2D[] lcs = SideCollision(Vector3.left);
				for (int i = 0; i < lcs.Length; i++) {
					if (lcs[i].collider != null && lcs[i].collider.tag == "Rubber") {
						SoundManager.instance.playSound("rubber", 1, false, 1);
						jumpAllowance = 0;
						left_rubber = true;
						vx = Mathf.Abs(HorizontalVelocity);
						bounced = true;
						if (!lcs[i].collider.GetComponent<AnimatedElement>().started) {
							lcs[i].collider.GetComponent<AnimatedElement>().start();
						}
					}
				}
			}

			// The rubber speed is applied only in the air. The run direction is also realigned to
			// the facing stored in localScale.
			if (!bottomColliding) {
				currentHorizontalVelocity = Mathf.Sign(transform.localScale.x) < 0 ? -HorizontalVelocity : Mathf.Abs(HorizontalVelocity);
				rb.velocity = new Vector2(vx,rb.velocity.y);
			}
		}

		// Jumps refill on the third consecutive step of contact, then the counter restarts, so
		// refills repeat every third step. A stuck player gets no refill.
		if (bottomColliding || leftColliding || rightColliding) {
			collidingTime += 1;

            if (!periodicFootDust.Playing && !IsAnyStopFlagOn() && !mudStuck)
            {
				periodicFootDust.Play(true);
			}

            if (collidingTime > 2) {
				if (!stuck) {
					ReplenishJumpCount();
				}
				collidingTime = 0;
			}
		} else {
			collidingTime = 0;
		}

		// On the ground against a wall the player turns around at once on landing, or after
		// repeated contact: 3 steps on a right wall, 5 on a left wall. The player is also pushed 1
		// unit clear of the wall.
		if (rightColliding || right_rubber) {
			if (bottomColliding) {
				if (sideCollidedTime > 2 || !oldBottomColliding) {
					rb.velocity = new Vector2(-HorizontalVelocity,rb.velocity.y);
					currentHorizontalVelocity = -HorizontalVelocity;
					sideCollidedTime = 0;
					transform.position = new Vector2(transform.position.x-1, transform.position.y);
				}
				sideCollidedTime += 1;
			} else {
				sideCollidedTime = 0;
			}
		} else if (leftColliding || left_rubber) {
			if (bottomColliding) {
				if (sideCollidedTime > 4  || !oldBottomColliding) {
					rb.velocity = new Vector2(HorizontalVelocity,rb.velocity.y);
					currentHorizontalVelocity = HorizontalVelocity;
					sideCollidedTime = 0;
					transform.position = new Vector2(transform.position.x+1, transform.position.y);
				}
				sideCollidedTime += 1;
			} else {
				sideCollidedTime = 0;
			}
		} else {
			sideCollidedTime = 0;
		}

		// Re-applies the base speed on the ground whenever the player is slower than run speed.
		// For example 115 becomes 172.5 when quickened and 57.5 when slowed.
		if(Mathf.Abs(rb.velocity.x) < HorizontalVelocity && bottomColliding) {
			float mult = 1;
			if (quickened) {
				mult = 1.5f;
			} else if (slowed) {
				mult = 0.5f;
			}
			float velx = cachedHorizontalVel * Mathf.Sign(currentHorizontalVelocity) * mult;
			rb.velocity = new Vector2(velx, rb.velocity.y);
		}

		_iceSkid = false;

		// In the air against an ice wall, moving toward it slowly enough (vx under 100 on a left
		// wall, over -100 on a right wall), sets iceSliding and leaves marks at the wall face.
		if (rightColliding || leftColliding) {
			if (!bottomColliding) {
				iceSliding = false;
				if (leftColliding) {
					for (int i = 0; i < lc.Length; i++) {
						if (lc[i].collider != null && lc[i].collider.GetComponent<IceTile>() != null) {
							if (rb.velocity.x < 100) {
								iceSliding = true;
								EmitSkidMark(new Vector3(lc[i].collider.bounds.max.x - 5,transform.position.y,0), -90);
							}
						}
					}
				} else {
					for (int i = 0; i < rc.Length; i++) {	
						if (rc[i].collider != null && rc[i].collider.GetComponent<IceTile>() != null) {
							if (rb.velocity.x > -100) {
								iceSliding = true;
								EmitSkidMark(new Vector3(rc[i].collider.bounds.min.x - 5,transform.position.y,0), 90);
							}
						}
					}
				}
			} 
		} else if (!leftColliding && !rightColliding && bottomColliding && bottomColliding) {
			// Grounded away from walls, every floor ray that hits ice sets _iceSkid and leaves a
			// floor mark.
			for (int i = 0; i < vc.Length; i++) {
					if (vc[i].collider != null && vc[i].collider.GetComponent<IceTile>() != null) {
							_iceSkid = true;
							EmitSkidMark(new Vector3(transform.position.x,vc[i].collider.transform.position.y,0));
					}
			}
					
		}

		// Wall sliding applies only in the air, not on a jump step, not stuck or firing, and not
		// while transforming.
		if (rightColliding || leftColliding) {
			// The side flags come from the same rays as lc and rc, so at least one hit exists here
			// and collider ends up set.
			if (!bottomColliding && !jumped && !IsAnyStopFlagOn() && !IsMuscleYolkTransforming()) {
				float velx = rb.velocity.x;
				Rigidbody2D otherRig = null;

				bool isSpring = false;
				GameObject collider = null;

				if (leftColliding) {
					for (int i = 0; i < lc.Length; i++) {
						if (lc[i].collider != null) {
							if (lc[i].collider.GetComponent<Spring>() != null) {
								isSpring = true;
							}
							if (lc[i].collider.GetComponent<StickyBlock>() != null) {
								isSpring = true;
								stuck = true;
								lc[i].collider.GetComponent<StickyBlock>().StickPlayer();
							}

							collider = lc[i].collider.gameObject;
						}

						// Keeps the first rigidbody found but replaces it while it has no
						// horizontal speed, so a moving body wins over a still one.
						if (otherRig == null) {
							if (lc[i].collider != null) {
								otherRig = lc[i].collider.GetComponent<Rigidbody2D>();
							}
						} else {
							if (otherRig.velocity.x == 0) {
								if (lc[i].collider != null) {
									otherRig = lc[i].collider.GetComponent<Rigidbody2D>();
								}
							}
						}
					}

				} else {
					// Mirrors the left-wall scan. A spring or sticky block cancels sliding, and a
					// sticky block also sets stuck and tells the block.
					for (int i = 0; i < rc.Length; i++) {
						if (rc[i].collider != null) {
							if (rc[i].collider.GetComponent<Spring>() != null) {
								isSpring = true;
							}
							if (rc[i].collider.GetComponent<StickyBlock>() != null) {
								isSpring = true;
								stuck = true;
								rc[i].collider.GetComponent<StickyBlock>().StickPlayer();
							}

							collider = rc[i].collider.gameObject;
						}
						if (otherRig == null) {
							if (rc[i].collider != null) {
								otherRig = rc[i].collider.GetComponent<Rigidbody2D>();
							}
						} else {
							if (otherRig.velocity.x == 0) {
								if (rc[i].collider != null) {
									otherRig = rc[i].collider.GetComponent<Rigidbody2D>();
								}
							}
						}
					}
				}

				// Springs and sticky blocks skip all sliding. Moving bodies carry the player with
				// their x speed. Vacuums pull at 80 toward themselves, but a vacuum with a
				// rigidbody only does so when the product of the two x speeds is above -100.
				if (!isSpring) {
					if (otherRig != null) {
						if (otherRig.gameObject.GetComponent<Vacuum>() != null) {
							if (otherRig.velocity.x*rb.velocity.x > -100) {
								if (otherRig.transform.position.x < transform.position.x) {
									velx = -80;
								} else {
									velx = 80;
								}
							}
						} else {
							velx = otherRig.velocity.x;
						}
					} else if (collider.GetComponent<Vacuum>() != null) {
						if (collider.transform.position.x < transform.position.x) {
							velx = -80;
						} else {
							velx = 80;
						}
					} else if (slidingTime > 0) {
						if (leftColliding && velx > 0 || rightColliding && velx < 0) {
							velx = 0;
						}
					}

					if (!IsAnyStopFlagOn()) {
						if (velx == 0) {
							velx = rb.velocity.x;
						}
						// The first step on an ice wall while rising stores 11% of the upward
						// speed as _iceBoost, so 370 gives 40.7. The boost then decays by 1% per
						// step, by another 10% under a ceiling, and by 3% once the eased speed is
						// not positive. It is added to vertical speed while x is held at 0.
						if (_iceSliding) { 
							if (slidingTime == 0) {
								if (rb.velocity.y > 0) {
									_iceBoost = rb.velocity.y*0.11f;
								} else {
									_iceBoost = 0;
								}
							} else {
								if (topColliding) {
									_iceBoost *= 0.9f;
								}
								_iceBoost *= 0.99f;
							}
							// Moves vertical speed 10% toward stickyVelocity. For example, 200
							// becomes 180.05 before the boost is added.
							float velv = rb.velocity.y + (stickyVelocity-rb.velocity.y)*0.1f;
							if (velv <= 0) {
								_iceBoost *= 0.97f;
							}

							velv += _iceBoost;
							velx = 0;
							// For the first three steps the player is snapped flush to the wall's
							// box, halfWidth + 0.1 from its face.
							if (slidingTime < 3) {
								BoxCollider2D bc = collider.GetComponent<BoxCollider2D>();
								if (rightColliding && !leftColliding && bc != null) {
									float xd = bc.bounds.min.x;
									Vector3 p = transform.position;
									p.x = xd - (halfWidth+0.1f);
									transform.position = p;
								} else if (leftColliding && !rightColliding && bc != null) {
									float xd = bc.bounds.max.x;
									Vector3 p = transform.position;
									p.x = xd + (halfWidth+0.1f);
									transform.position = p;
								}
							} 
							rb.velocity = new Vector2(velx,velv);
						} else if (!impulseFlipperActive) {
							// Outside a flipper push, vertical speed moves 20% toward
							// stickyVelocity, so 200 becomes 160.1 in one step.
							rb.velocity = new Vector2(velx,rb.velocity.y + (stickyVelocity-rb.velocity.y)*0.2f);
						}
						slidingTime += 1;
					} else {
						// Stuck or firing against a wall stops vertical motion entirely.
						rb.velocity = new Vector2(velx,0);
					}
				} 
			}
		} else if (!bottomColliding && !leftColliding && !rightColliding) {
			// Fully airborne resets the slide, so the next wall contact counts as a first contact
			// again.
			slidingTime = 0;
		}

		// Caps the fall: a velocity of -500 becomes -400.
		if (rb.velocity.y < -cappedVelocity) {
			rb.velocity = new Vector2(rb.velocity.x,-cappedVelocity);
		}

		// A landing while moving down resets sliding, puffs dust and checks the floor for rubber.
		// A rubber floor bounces the player up at 200 once until the next jump clears bounced.
		if (bottomColliding && !oldBottomColliding) {
			if (rb.velocity.y < 0) {
				slidingTime = 0;
				EmitParticle(dust,10,new Vector2(8*transform.localScale.x,8*transform.localScale.x),new Vector2(-8,-4), new Vector2(-50,50), new Vector2(0,0), 1);
				RaycastHit2D[] rcs = VerticalCollision(Vector3.down,6);
				for (int i = 0; i < rcs.Length; i++) {
					if (rcs[i].collider != null && rcs[i].collider.tag == "Rubber" && !bounced)
                    {
						bounced = true;
						rb.velocity = new Vector2(rb.velocity.x,200);
						SoundManager.instance.playSound("rubber", 1, false, 1);
						if (!rcs[i].collider.GetComponent<AnimatedElement>().started) {
							rcs[i].collider.GetComponent<AnimatedElement>().start();
						}
						break;
					}
				}
			}
		}

		// A rubber ceiling hit while rising only plays its sound and animation, without changing
		// velocity.
		if (!bottomColliding) {
			if (rb.velocity.y > 0) {
				RaycastHit2D[] rcs = VerticalCollision(Vector3.up,10);
				for (int i = 0; i < rcs.Length; i++) {
					if (rcs[i].collider != null && rcs[i].collider.tag == "Rubber")
                    {
						SoundManager.instance.playSound("rubber", 1, false, 1);
						if (!rcs[i].collider.GetComponent<AnimatedElement>().started) {
							rcs[i].collider.GetComponent<AnimatedElement>().start();
						}
						break;
					}
				}			
			}
		}

		// Must run last so the next step can compare with this step's flags.
		oldLeftColliding = leftColliding;
		oldRightColliding = rightColliding;
		oldBottomColliding = bottomColliding;

		// Cleared here, so a jump is seen by exactly one physics step.
		jumped = false;

		// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, so this accumulates
		// physics time.
		if (!IsVelocityAscending())
        {
			fallingTime += Time.deltaTime;
		}
		else
        {
			fallingTime = 0;
		}
    }

	/// <summary>
	/// Stuck and fruit firing both freeze wall sliding and foot dust.
	/// </summary>
	private bool IsAnyStopFlagOn()
    {
		return stuck || isFiringFruit;
    }

    /// <summary>
    /// Two 6-unit rays go down from the bottom corners with no layer mask, so any collider counts.
    /// NORMAL rejects triggers, while LENIENT also accepts them.
    /// </summary>
    protected bool IsGrounded(GroundedCollisionCheck groundedCollisionCheck = GroundedCollisionCheck.NORMAL) {
		RaycastHit2D lc = Physics2D.Raycast(new Vector2(transform.position.x-halfWidth,transform.position.y-halfHeight),Vector3.down,6);
		RaycastHit2D rc = Physics2D.Raycast(new Vector2(transform.position.x+halfWidth,transform.position.y-halfHeight),Vector3.down,6);

		switch (groundedCollisionCheck)
        {
			case GroundedCollisionCheck.NORMAL:
			default:
				return (lc.collider != null && !lc.collider.isTrigger) || (rc.collider != null && !rc.collider.isTrigger);
			case GroundedCollisionCheck.LENIENT:
				return lc.collider != null || rc.collider != null;
        }
	}

	/// <summary>
	/// Two 6-unit rays go up from the top corners, limited to collidingLeftRightMask and ignoring
	/// triggers.
	/// </summary>
	protected bool IsTopColliding() {
		RaycastHit2D lc = Physics2D.Raycast(new Vector2(transform.position.x-halfWidth,transform.position.y+halfHeight),Vector3.up,6,collidingLeftRightMask);
		RaycastHit2D rc = Physics2D.Raycast(new Vector2(transform.position.x+halfWidth,transform.position.y+halfHeight),Vector3.up,6,collidingLeftRightMask);

		if ((lc.collider != null && !lc.collider.isTrigger) || (rc.collider != null && !rc.collider.isTrigger)) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns two 2-unit ray hits from the chosen side, starting 0.2 above the bottom and 0.2
	/// above the top edge. Entries that hit nothing have a null collider.
	/// </summary>
	protected RaycastHit2D[] SideCollision(Vector3 direction) {
		float xoffset = transform.position.x+(halfWidth*(direction == Vector3.left ? -1 : 1));
		RaycastHit2D[] results = new RaycastHit2D[2];
		RaycastHit2D lc = Physics2D.Raycast(new Vector2(xoffset,transform.position.y-halfHeight+0.2f),direction,2,collidingLeftRightMask);
		RaycastHit2D rc = Physics2D.Raycast(new Vector2(xoffset,transform.position.y+halfHeight+0.2f),direction,2,collidingLeftRightMask);
		results[0] =  lc;
		results[1] = rc;
		return results;
	}

	/// <summary>
	/// Returns the hits of two rays from the left and right corners of the top or bottom edge, of
	/// length dist.
	/// </summary>
	protected RaycastHit2D[] VerticalCollision(Vector3 direction, float dist = 6) {
		float yoffset = transform.position.y + (halfHeight*(direction == Vector3.down ? -1 : 1));
		RaycastHit2D[] results = new RaycastHit2D[2];

		RaycastHit2D lc = Physics2D.Raycast(new Vector2(transform.position.x-halfWidth,yoffset),direction,dist,collidingLeftRightMask);
		RaycastHit2D rc = Physics2D.Raycast(new Vector2(transform.position.x+halfWidth,yoffset),direction,dist,collidingLeftRightMask);

		results[0] =  lc;
		results[1] = rc;

		return results;
	}

	/// <summary>
	/// A hit counts only when its collider's tag is contained in _tag. With the default argument
	/// only a tag that is a substring of Default passes, so differently tagged walls such as Rubber
	/// never set this flag. As a side effect it updates the left heel's flipper contact.
	/// </summary>
	protected bool IsLeftSideColliding(string _tag = "Default") {
		RaycastHit2D lc = Physics2D.Raycast(new Vector2(transform.position.x-halfWidth,transform.position.y-halfHeight+0.2f),Vector3.left,2,collidingLeftRightMask);
		RaycastHit2D rc = Physics2D.Raycast(new Vector2(transform.position.x-halfWidth,transform.position.y+halfHeight+0.2f),Vector3.left,2,collidingLeftRightMask);

		if (AreFlipperOnThisLevel())
        {
			CheckLeftSideVerticalFlippers(lc, rc);
		}

		if ((lc.collider != null && _tag.Contains(lc.collider.tag)) || (rc.collider != null && _tag.Contains(rc.collider.tag))) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Mirror of IsLeftSideColliding for the right side, updating the right heel's flipper contact.
	/// </summary>
	protected bool IsRightSideColliding(string _tag = "Default") {
		RaycastHit2D lc = Physics2D.Raycast(new Vector2(transform.position.x+halfWidth,transform.position.y-halfHeight+0.2f),Vector3.right,2,collidingLeftRightMask);
		RaycastHit2D rc = Physics2D.Raycast(new Vector2(transform.position.x+halfWidth,transform.position.y+halfHeight+0.2f),Vector3.right,2,collidingLeftRightMask);

		if (AreFlipperOnThisLevel())
        {
			CheckRightSideVerticalFlippers(lc, rc);
		}

		if ((lc.collider != null && _tag.Contains(lc.collider.tag)) || (rc.collider != null && _tag.Contains(rc.collider.tag))) {
			return true;
		}

		return false;
	}

	[Header("Flippers")]
	public bool debugFlippers = false;
	/// <summary>
	/// Flipper logic runs only on the Casino theme or with debugFlippers set in the inspector.
	/// </summary>
	public bool AreFlipperOnThisLevel()
    {
		return Level.currentTheme == Level.Theme.Casino || debugFlippers;
    }

	/// <summary>
	/// Either ray hitting a VerticalFlipper marks the left heel as touching it. With no such hit,
	/// ExitTouchFlipper starts the release timer once both heels are clear.
	/// </summary>
	void CheckLeftSideVerticalFlippers(RaycastHit2D h, RaycastHit2D h2) {
		VerticalFlipper hv = h ? h.collider.GetComponent<VerticalFlipper>() : null;
		VerticalFlipper h2v = h2 ? h2.collider.GetComponent<VerticalFlipper>() : null;

		if (hv) {
			EnterTouchFlipper(Side.LEFT, hv);
		} else if (h2v) {
			EnterTouchFlipper(Side.LEFT, h2v);
		} else {
			ExitTouchFlipper(Side.LEFT);
		}
	}

	void CheckRightSideVerticalFlippers(RaycastHit2D h, RaycastHit2D h2) {
		VerticalFlipper hv = h ? h.collider.GetComponent<VerticalFlipper>() : null;
		VerticalFlipper h2v = h2 ? h2.collider.GetComponent<VerticalFlipper>() : null;

		if (hv) {
			EnterTouchFlipper(Side.RIGHT, hv);
		} else if (h2v) {
			EnterTouchFlipper(Side.RIGHT, h2v);
		} else {
			ExitTouchFlipper(Side.RIGHT);
		}
	}


	protected void UpdateCloudPlatform() {
	}
	/// <summary>
	/// Spawns six toxic puffs aimed against the movement. The ymin/ymax pair is used as the
	/// x-velocity range and xmin/xmax as the y range. For example, vx 115 gives x speeds from -55
	/// to 9.
	/// </summary>
	private void EnterGas()
	{
		Rigidbody2D rig = GetComponent<Rigidbody2D>();

		float offX = 0.2f;
		float offY = 32;
		float rangey = 32;
		float ymin = -rig.velocity.x*offX-offY;
		float ymax = -rig.velocity.x*offX+offY;
		float xmin = -rig.velocity.y*offX-rangey;
		float xmax = -rig.velocity.y*offX+rangey;

		EmitParticle(toxicCloudEffect, 6, new Vector2(-8, 8), new Vector2(-8, 8), new Vector2(ymin,ymax), new Vector2(xmin, xmax), Mathf.Sign(currentHorizontalVelocity), 1f, 0, gasParticleFadeData);
	}

	/// <summary>
	/// Like EnterGas but aimed along the movement at 0.3 times the velocity plus or minus 16. For
	/// example, vx 115 gives x speeds from 18.5 to 50.5.
	/// </summary>
	private void ExitGas()
	{
		Rigidbody2D rig = GetComponent<Rigidbody2D>();

		float offX = 0.3f;
		float offY = 16;
		float rangey = 16;
		float ymin = rig.velocity.x*offX-offY;
		float ymax = rig.velocity.x*offX+offY;
		float xmin = rig.velocity.y*offX-rangey;
		float xmax = rig.velocity.y*offX+rangey;

		EmitParticle(toxicCloudEffect, 6, new Vector2(-8, 8), new Vector2(-8, 8), new Vector2(ymin,ymax), new Vector2(xmin, xmax), Mathf.Sign(currentHorizontalVelocity), 1f, 0, gasParticleFadeData);
	}

	#endregion

	#region collision
	bool IsSpikeNewEnemy(GameObject go)
    {
		return go.GetComponent<SpikeIsEnemy>() != null;
	}

	/// <summary>
	/// Handles spikes, gems, chests, trophies, A/B blocks and mud in one exclusive chain. The
	/// invincibility, shield and muscle checks after it run for every trigger.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other) {
		fruitTarget = fruitCounter.transform.position;
		// A spike that carries SpikeIsEnemy only kills when ShouldNewEnemyKillPlayer allows it,
		// while a plain spike always tries to.
		if (other.gameObject.CompareTag("Spike")) {
			if (IsSpikeNewEnemy(other.gameObject))
            {
				if (ShouldNewEnemyKillPlayer())
                {
					StartDeath();
				}
            }
			else
            {
				StartDeath();
			}
		} else if (other.gameObject.CompareTag("Gem")) {
			SoundManager.instance.playSound("fruit_collect", Random.Range(-0.3f,0.3f), 1, false,1,128);

			Fruit f = other.GetComponent<Fruit>();
			FruitOnPath fp = other.GetComponent<FruitOnPath>();
			// The pickedUp flag makes each fruit count once, even if another trigger enter arrives
			// before the object is hidden.
			if (f)
            {
				if (f.pickedUp) {
					return;
				}
				lastFruitID = f.fruitID;
				f.pickedUp = true;
			}
			else if (fp)
            {
				if (fp.pickedUp) {
					return;
				}
				lastFruitID = fp.fruitID;
				fp.pickedUp = true;
			}
			
			PlayFruitEffect(transform.position);
			AddFruit(1);
            instance.fruitsPickedUp += 1;
            GameObject fx = (GameObject)Instantiate(BubblePopEffectPrefab, other.gameObject.transform.position + BubblePopEffectOffset, Quaternion.identity);
			other.gameObject.SetActive(false);
		} else if (other.gameObject.CompareTag("LargeGem")) {
			SoundManager.instance.playSound("fruit_collect_big", 0.8f, false, 1);
			FruitOnPath fp = other.GetComponent<FruitOnPath>();
			// lastFruitID is updated before the pickedUp check, so a repeat enter still changes
			// it.
			if (fp) {
				lastFruitID = fp.fruitID;
				if (fp.pickedUp) {
					return;
				}
				fp.pickedUp = true;
			}
			PlayFruitEffect(transform.position);
			AddFruit(5);
            instance.fruitsPickedUp += 5;
            GameObject fx = (GameObject)Instantiate(BubblePopEffectPrefab, other.gameObject.transform.position + BubblePopEffectOffset, Quaternion.identity);
			other.gameObject.SetActive(false);
		} else if (other.GetComponent<Chest>() != null) {
			Chest c = other.GetComponent<Chest>();
			c.openChest();
		} else if (other.GetComponent<IAPChest>() != null) {
			IAPChest c = other.GetComponent<IAPChest>();
			c.openChest();
		} else if (other.GetComponent<VIPPresent>() != null) {
			VIPPresent vipPresent = other.GetComponent<VIPPresent>();
			vipPresent.Open();
		} else if (other.gameObject.GetComponent<Trophy>() != null) {
			other.gameObject.GetComponent<Trophy>().startPressedAnimation();
			startBeaming();
		} else if (other.gameObject.GetComponent<ABElement>() != null) {
			if (other.gameObject.GetComponent<ABElement>().pinkElement) {
				overlappingPinkBlock += 1;
			} else {
				overlappingBlueBlock += 1;
			}
		} else if (other.gameObject.CompareTag("Mud")) {
			// Entering mud plays a muffled impact, snaps horizontal speed to the mud-capped value
			// in the same direction (50) and splashes.
			float mudVol = Random.value * -0.3f;
			SoundManager.instance.playSound("mud_impact", mudVol, 0.4f, false, 1, 128);
			mudStuck = true;
			Rigidbody2D rb = GetComponent<Rigidbody2D>();
			Vector2 vel = rb.velocity;
			if (vel.x > 0)
            {
				vel.x = HorizontalVelocity;
            }
			else if (vel.x < 0)
            {
				vel.x = -HorizontalVelocity;
            }
			rb.velocity = vel;

			if (mudStuck) {
				EmitParticle(mudSplashEffect, 6, new Vector2(-8, 8), new Vector2(-8, 8), new Vector2(-16, 16), new Vector2(50, 120), Mathf.Sign(currentHorizontalVelocity), 0.6f, -400, mudParticleFadeData);
			}
		}

		// Invincible and shielded players both explode barrels through their Spike-tagged parts
		// and hit big snowballs.
		if (IsInvincible())
		{
			CheckBarrel(other.gameObject);
			CheckSnowball(other.gameObject);
		}

		if (IsShieldActive())
		{
			CheckBarrel(other.gameObject);
			CheckSnowball(other.gameObject);
		}

		if (CanMuscleYolkAttack())
		{
			CheckMuscleYolkAttack(other.gameObject);
		}
	}


	/// <summary>
	/// Keeps mudStuck set while the player stays inside mud, so it comes back if something clears
	/// it in between.
	/// </summary>
	void OnTriggerStay2D(Collider2D other) {
		if (other.gameObject.tag == "Mud") {
			mudStuck = true;
		}
	}

	void OnTriggerExit2D(Collider2D other) {
		if (other.gameObject.GetComponent<ABElement>() != null) {
			if (other.gameObject.GetComponent<ABElement>().pinkElement) {
				overlappingPinkBlock = Mathf.Max(0, overlappingPinkBlock - 1);
			} else {
				overlappingBlueBlock = Mathf.Max(0, overlappingBlueBlock - 1);
			}
		}
		else if (other.gameObject.CompareTag("Mud")) {
			// Leaving mud splashes in a direction that depends on the sign of the run speed.
			mudStuck = false;
			Vector2 riseSpeed = Vector2.zero;
			if (Mathf.Sign(currentHorizontalVelocity) > 0) { 
				riseSpeed = new Vector2(-2, 24);
			}
			else if (Mathf.Sign(currentHorizontalVelocity) < 0)
            {
				riseSpeed = new Vector2(-24, 2);
            }
			else
            { 
				riseSpeed = new Vector2(-16, 16);
            }
			EmitParticle(mudSplashEffect, 6, new Vector2(-8, 8), new Vector2(-8, 8), riseSpeed, new Vector2(50, 120), Mathf.Sign(currentHorizontalVelocity), 0.6f, -400, mudParticleFadeData);
		}
	}

	/// <summary>
	/// Solid contacts hit enemies while invincible and start muscle attacks.
	/// </summary>
	private void OnCollisionEnter2D(Collision2D collision)
    {
		if (IsInvincible())
        {
			CheckInvincibilityEnemyBase(collision.gameObject);
			CheckInvincibilityNewEnemyBase(collision.gameObject);
        }

		if (CanMuscleYolkAttack())
        {
			CheckMuscleYolkAttack(collision.gameObject);
		}
	}
	#endregion

    #region invincibility

    public bool IsInvincible()
    {
		return _powerState.Equals(Power.invincible);
	}

	/// <summary>
	/// Each physics step while invincible, enemies within invincibleCheckRadius are made passable
	/// and remembered, so ClearPassableEnemies can undo it later.
	/// </summary>
	private void InvincibilityEnemyRadiusCheck()
    {
		if (!IsInvincible())
        {
			return;
        }

		Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, invincibleCheckRadius, invincibleCheckLayer);

		if (colliders != null && colliders.Length > 0)
		{
			foreach (Collider2D possibleEnemy in colliders)
            {
				InvincibilityCheckCloseEnemy(possibleEnemy.gameObject);
			}
		}
	}

    private void InvincibilityCheckCloseEnemy(GameObject possibleEnemy)
    {
		EnemyBase enemyBase = possibleEnemy.GetComponent<EnemyBase>();
		if (IsValidEnemyBaseForInvincibility(enemyBase))
        {
			enemyBase.MakeInvincibilityChanges();
			storedPassableEnemies.Add(enemyBase);
		}

		NewEnemyBase newEnemyBase = possibleEnemy.GetComponent<NewEnemyBase>();
		if (newEnemyBase && newEnemyBase.ShouldChangeForInvincibility())
		{
			newEnemyBase.MakeInvincibilityChanges();
			storedPassableNewEnemies.Add(newEnemyBase);
		}
	}

	/// <summary>
	/// The Contains check makes each old-style enemy change only once per invincibility period.
	/// </summary>
	private bool IsValidEnemyBaseForInvincibility(EnemyBase enemyBase)
    {
		return enemyBase && enemyBase.ShouldChangeForInvincibility() && !storedPassableEnemies.Contains(enemyBase);
	}

	private bool IsValidNewEnemyBaseForInvincibility(NewEnemyBase newEnemyBase)
	{
		return newEnemyBase && newEnemyBase.ShouldChangeForInvincibility() && !storedPassableNewEnemies.Contains(newEnemyBase);
	}

	/// <summary>
	/// Only Spike-tagged objects inside a Barrel make it explode.
	/// </summary>
	private void CheckBarrel(GameObject possibleBarrel)
	{
		Barrel barrel = possibleBarrel.GetComponentInParent<Barrel>();
		if (barrel && possibleBarrel.CompareTag("Spike"))
        {
			barrel.ExplodeAndDestroy();
		}
	}

	private void CheckInvincibilityEnemyBase(GameObject possibleEnemy)
    {
		EnemyBase enemyBase = possibleEnemy.GetComponent<EnemyBase>();
		if (enemyBase)
        {
			enemyBase.InvinciblePlayerContact();
		}
	}

	/// <summary>
	/// Passes the contact to the first matching enemy component, so only the first one found on an
	/// object reacts.
	/// </summary>
	private void CheckInvincibilityNewEnemyBase(GameObject possibleEnemy)
    {
		NewEnemyBase newEnemyBase = possibleEnemy.GetComponent<NewEnemyBase>();
		if (newEnemyBase && newEnemyBase.CanBeKillByInvincibility())
        {
			CandleSoldier candle = newEnemyBase.gameObject.GetComponent<CandleSoldier>();
            if (candle != null)
            {
				candle.petAttack();
				return;
			}

			FruitBat fruit = newEnemyBase.gameObject.GetComponent<FruitBat>();
			if (fruit != null)
			{
				fruit.petAttack();
				return;
			}

			FruitMimic fruitMimic = newEnemyBase.gameObject.GetComponent<FruitMimic>();
			if (fruitMimic != null)
			{
				fruitMimic.petAttack();
				return;
			}

			ValentinesBlob vals = newEnemyBase.gameObject.GetComponent<ValentinesBlob>();
            if (vals != null)
            {
                vals.petAttack();
                return;
            }

            Cupid cupid = newEnemyBase.gameObject.GetComponent<Cupid>();
            if (cupid != null)
            {
                cupid.petAttack();
                return;
            }

            HornedJumper horned = newEnemyBase.gameObject.GetComponent<HornedJumper>();
            if (horned != null)
            {
                horned.petAttack();
                return;
            }

            WoolyTrunky wooly = newEnemyBase.gameObject.GetComponent<WoolyTrunky>();
            if (wooly != null)
            {
                wooly.petAttack();
                return;
            }

            BigWoolyTrunky bigWooly = newEnemyBase.gameObject.GetComponent<BigWoolyTrunky>();
			if (bigWooly != null)
			{
				bigWooly.petAttack();
				return;
			}

			Worm worm = newEnemyBase.gameObject.GetComponent<Worm>();
            if (worm != null)
            {
                worm.petAttack();
                return;
            }

            GiantCrabBullet crabBullet = newEnemyBase.gameObject.GetComponent<GiantCrabBullet>();
            if (crabBullet != null)
            {
				crabBullet.petAttack();
                return;
            }

			IceDropper iceDropper = newEnemyBase.gameObject.GetComponent<IceDropper>();
			if (iceDropper != null)
			{
				iceDropper.InvincibilityContact();
				return;
			}

			MushroomMan mushMan = newEnemyBase.gameObject.GetComponent<MushroomMan>();
			if (mushMan != null)
			{
				mushMan.InvincibilityContact();
				return;
			}

			HomingCloud homingCloud = newEnemyBase.gameObject.GetComponent<HomingCloud>();
			if (homingCloud != null)
			{
				homingCloud.InvincibilityContact();
				return;
			}
		}
	}

	private void EndInvincibility()
    {
		ClearPassableEnemies();
	}
    #endregion

 	#region shield
	/// <summary>
	/// Also true during the post-hit grace period, even after the shield object is gone.
	/// </summary>
	public bool IsShieldActive()
    {
		return isShieldActive || IsShieldInvulnerable();
	}

	private bool CanHitShield()
    {
		return _powerUpShield && !_powerUpShield.IsInvulnerable() && !IsShieldInvulnerable();
	}

	/// <summary>
	/// A shield hit reverses horizontal direction, starts the grace period and blinking, and passes
	/// the hit to the shield. Further hits are ignored until both the shield and the player are
	/// vulnerable again.
	/// </summary>
	public void HitShield()
    {
		if (!CanHitShield())
        {
			return;
        }

		Rigidbody2D rig = GetComponent<Rigidbody2D>();

		currentHorizontalVelocity = -rig.velocity.x;
		rig.velocity = new Vector2(currentHorizontalVelocity, rig.velocity.y);
		StartShieldInvulnerable();
		playerEffects.StartBlinking();
		_powerUpShield.Hit();
	}

    #region super shield
	private bool IsShieldInvulnerable()
    {
		return isPlayerInvulnerable;
	}

	private void StartShieldInvulnerable()
    {
		isPlayerInvulnerable = true;
		invulnerableTotalTime = _powerUpShield.invulnerabilityTime;
	}

	/// <summary>
	/// When the grace period ends and the shield object no longer exists, the shield power ends.
	/// Otherwise only the grace period ends.
	/// </summary>
	private void ShieldInvulnerableTimer()
    {
		if (!IsInvulnerableTimerActive())
        {
			return;
        }

		invulnerableTimer += Time.deltaTime;

		if (invulnerableTimer >= invulnerableTotalTime)
        {
			invulnerableTimer = 0;
			if (!_powerUpShield)
            {
				triggerPowerUp(Power.none);
				return;
			}

			EndShieldInvulnerable();
		}
	}

	private bool IsInvulnerableTimerActive()
    {
		return IsShieldInvulnerable() && invulnerableTotalTime > 0;
	}

	private void EndShieldInvulnerable()
    {
		invulnerableTotalTime = 0;
		isPlayerInvulnerable = false;
		playerEffects.EndBlinking();
		ClearPassableEnemies();
	}

	/// <summary>
	/// During the grace period, nearby enemies are made passable in the same way as for
	/// invincibility.
	/// </summary>
	private void ShieldEnemyRadiusCheck()
	{
		if (!IsShieldInvulnerable())
		{
			return;
		}

		Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, invincibleCheckRadius, invincibleCheckLayer);

		if (colliders != null && colliders.Length > 0)
		{
			foreach (Collider2D possibleEnemy in colliders)
			{
				ShieldCheckCloseEnemy(possibleEnemy.gameObject);
			}
		}
	}

	private void ShieldCheckCloseEnemy(GameObject possibleEnemy)
	{
		EnemyBase enemyBase = possibleEnemy.GetComponent<EnemyBase>();
		if (IsValidEnemyBaseForShield(enemyBase))
		{
			enemyBase.MakeShieldChanges();
			storedPassableEnemies.Add(enemyBase);
		}

		NewEnemyBase newEnemyBase = possibleEnemy.GetComponent<NewEnemyBase>();
		if (IsValidNewEnemyBaseForShield(newEnemyBase))
		{
			newEnemyBase.MakeShieldChanges();
			storedPassableNewEnemies.Add(newEnemyBase);
		}
	}

	private bool IsValidEnemyBaseForShield(EnemyBase enemyBase)
	{
		return enemyBase && enemyBase.ShouldChangeForShield() && !storedPassableEnemies.Contains(enemyBase);
	}

	private bool IsValidNewEnemyBaseForShield(NewEnemyBase newEnemyBase)
	{
		return newEnemyBase && newEnemyBase.ShouldChangeForShield() && !storedPassableNewEnemies.Contains(newEnemyBase);
	}

	private void CheckSnowball(GameObject possibleSnowball)
	{
		BigSnowball bigSnowball = possibleSnowball.GetComponentInParent<BigSnowball>();
		if (bigSnowball)
		{
			bigSnowball.Hit();
		}
	}
    #endregion
	#endregion

	#region collider passable
	private List<EnemyBase> storedPassableEnemies = new List<EnemyBase>();
	private List<NewEnemyBase> storedPassableNewEnemies = new List<NewEnemyBase>();

	/// <summary>
	/// Skips entries whose objects have been destroyed, because Unity's null test is false for
	/// them, and then empties both lists.
	/// </summary>
	private void ClearPassableEnemies()
    {
		for (int i = 0; i < storedPassableEnemies.Count; ++i)
        {
			if (storedPassableEnemies[i])
            {
                storedPassableEnemies[i].EndCollisionPassable();
            }
		}

		for (int i = 0; i < storedPassableNewEnemies.Count; ++i)
		{
			if (storedPassableNewEnemies[i])
			{
				storedPassableNewEnemies[i].EndCollisionsPassable();
			}
		}

		storedPassableEnemies.Clear();
		storedPassableNewEnemies.Clear();
	}
	#endregion

	#region powerup
	void PlayFruitEffect(Vector3 start) {
		
	}

	/// <summary>
	/// Each effect moves 10 times its remaining offset per second, so it slows as it nears the
	/// counter. It is hidden within 10 units, where the squared distance drops below 100.
	/// </summary>
	void UpdateFruitEffects() {
		for (int i = 0; i < fruitEffects.Count; i++) {
			if (fruitEffects[i].activeInHierarchy) {
				Vector3 vel = fruitTarget-fruitEffects[i].transform.position;
				fruitEffects[i].transform.position += vel*Time.deltaTime*10;
				if (vel.sqrMagnitude < 100) {
					fruitEffects[i].SetActive(false);
				}
			}
		}
	}
	#endregion



	/// <summary>
	/// Checks each pair of consecutive children (i, i + 1) for i up to the child count minus 3, and
	/// reports the lower child when the player's y lies in (y_i, y_i+1]. Otherwise it returns the
	/// position as text.
	/// </summary>
	public string findChunkWhereYouDied() {
		int size = Level.levels.transform.childCount;
  		
  		for (int i = 0; i < size-2; i++) {
  			float y = Level.levels.transform.GetChild(i).position.y;
  			float yn = Level.levels.transform.GetChild(i+1).position.y;
  			if (GlobalDebug.instance.LOG_MISC) Debug.Log("!!! chunk #" + i + " " + y + " - " + yn);
  			if (transform.position.y > y) {
	  			if (transform.position.y <= yn) {
	  				Globals.lastChunkWhereDied = Level.levels.transform.GetChild(i).name;
	  				return Level.levels.transform.GetChild(i).name;
	  			}
  			}
  		}

  		return "pos: " + transform.position.y;
	}

	#region chunk
	/// <summary>
	/// Uses the feet position to find the chunk and ignores progress outside bounds or off the main
	/// path.
	/// </summary>
	private void CheckChunkComplete()
    {
		int chunkIndex = level.ChunkIndexAtY(transform.position.y + OFFSET_Y_AT_FEET);
		if (chunkIndex == OUT_BOUNDS_CHUNK)
        {
			return;
        }

		if (!IsPlayerInsideMainPath())
        {
			return;
        }

		// chunkIndexOnLastCheck starts null, so the first valid check only records an index. Only
		// upward moves to a higher index count as completing a chunk.
		if (chunkIndexOnLastCheck != null && chunkIndex > chunkIndexOnLastCheck)
        {
			string previousChunkName = level.chunks[(int)chunkIndexOnLastCheck].name;
			if (IsChunkCheckpoint(previousChunkName))
            {
				Level.ExitCheckpointChunk();
            }

			string chunkName = level.chunks[chunkIndex].name;
			if (IsChunkCheckpoint(chunkName))
            {
				Level.EnterCheckpointChunk();
            }

			GameServices.TrackEventPlayerCompletedChunk("player_completed_chunk", Globals.lastPlayedDay.ToString("yyMMdd"), CheckpointCounter.lastCheckpointVisited, FruitCount, previousChunkName, CharacterManager.instance.GetCurrentCharacter().characterName) ;
		}

		chunkIndexOnLastCheck = chunkIndex;
	}

	private const int OUT_BOUNDS_CHUNK = -1;

	private bool IsChunkCheckpoint(string chunkName)
    {
		return chunkName.Contains(checkpointChunkPrefix);
    }

	private int? chunkIndexOnLastCheck = null;
	#endregion

	#region death
	/// <summary>
	/// Unless forced, a shield absorbs the hit, invincibility and muscle invulnerability ignore it,
	/// and a big muscle yolk shrinks instead of dying. Even a forced death is blocked by dying or
	/// invulnerable.
	/// </summary>
	public void StartDeath(bool forceDeath = false)
    {
		if (!forceDeath)
		{
			if (IsShieldActive())
			{
				HitShield();
				return;
			}

			if (IsInvincible())
			{
				return;
			}

			if (IsMuscleYolkInvulnerable())
            {
				return;
            }
            else if(IsMuscleYolkBigState())
            {
				StartMuscleYolkBigToSmallTransformation();
				return;
			}
		}

		if (!dying && !invulnerable) {
            GameServices.TrackEvent("player_died", Globals.lastPlayedDay.ToString("yyMMdd"), CheckpointCounter.lastCheckpointVisited, FruitCount, findChunkWhereYouDied(), CharacterManager.instance.GetCurrentCharacter().characterName) ;
            HapticFeedback.Instance.Trigger(HapticFeedback.iOSFeedbackType.Failure);

			if (onDeathEvent != null)
			{
				onDeathEvent();
			}

            // Resets the stuck state and A/B block counts so the respawn starts clean.
            stuck = false;
			overlappingBlueBlock = 0;
			overlappingPinkBlock = 0;
			SoundManager.instance.playSound("player_died", 0.8f, false, 1);

			disableColliders();
			// Four particles burst outward diagonally at 300.
			EmitParticle(deathEffect,1,new Vector2(4,4),new Vector2(4,4),new Vector2(300,300),new Vector2(300,300),1);
			EmitParticle(deathEffect,1,new Vector2(-4,-4),new Vector2(-4,-4),new Vector2(-300,-300),new Vector2(-300,-300),1);
			EmitParticle(deathEffect,1,new Vector2(4,4),new Vector2(-4,-4),new Vector2(300,300),new Vector2(-300,-300),-1);
			EmitParticle(deathEffect,1,new Vector2(-4,-4),new Vector2(4,4),new Vector2(-300,-300),new Vector2(300,300),-1);
			dying = true;

            currentPlayerAnimator.ResetDeathAnimation();

			// Gravity stays off during the death animation. UpdateGraphics sets it to 100 when
			// respawning starts.
			GetComponent<Rigidbody2D>().gravityScale = 0;
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;

			if (IsMuscleYolkTransforming())
            {
                EndMuscleYolkTransformation();
            }

			Level.instance.deathsPerDay += 1;

			// Any active power-up is removed through triggerPowerUp so its teardown runs.
			if (_powerState != Power.none) {
				triggerPowerUp(Power.none);
			}

            displayAds();
			ResetFlipperParams();
		}
	}
	#endregion 

	#region beaming

	/// <summary>
	/// Each death either requests the end-of-game ad or uses up one skip.
	/// </summary>
	public void displayAds()
    {
        if (skipAdsForFewDeaths <= 0)
		{
			
			if (AdsManager.instance != null)
			{
				AdsManager.instance.EndOfGame();
            }
			else
            {
				Debug.Log("???? NO ADS MANAGER");
			}
		}
		else
		{
			skipAdsForFewDeaths--;
		}
	}

	public void preloadAd() {
    }

	/// <summary>
	/// Runs once. It disables the death collider and the squasher check and sinks the player 5
	/// units over 0.3 s while the finish animation plays.
	/// </summary>
	public void startBeaming()
    {
		if (!beaming) {
			beaming = true;
			currentPlayerAnimator.ResetFinishAnimation();
            deathCollider.enabled = false;
            GetComponentInChildren<SquasherTest>().enabled = false;
            transform.DOLocalMoveY(transform.position.y-5f,0.3f,false);
		}
	}
	#endregion

	#region collider toggle
	public void disableColliders()
    {
		for (int i = 0; i < collidersToDisable.Length; i++) {
			collidersToDisable[i].enabled = false;
		}
	}

	public void enableColliders()
    {
		for (int i = 0; i < collidersToDisable.Length; i++) {
			collidersToDisable[i].enabled = true;
		}
	}

    #endregion

    #region flipper
    /// <summary>
    /// Both timers use Time.deltaTime, so contact lingers 0.1 s and pushes last 0.05 s.
    /// </summary>
    private void FlipperChecks() {
		CheckTouchFlipperTimer();
		CheckImpulsedByFlipper();
	}

	public bool IsTouchingThisFlipper(Flipper possibleFlipper)
    {
		return isTouchingFlipper && possibleFlipper.Equals(touchedFlipper);
	}

	private bool AreHeelsTouchingFlipper()
    {
		return leftHeelTouchFlipper || rightHeelTouchFlipper;
	}

	/// <summary>
	/// Touching any flipper cancels a pending release timer.
	/// </summary>
	public void EnterTouchFlipper(Side heelSide, Flipper enterTouchFlipper)
	{
		StartTouchFlipper(enterTouchFlipper);
		switch (heelSide)
		{
			case Side.LEFT:
				leftHeelTouchFlipper = true;
				break;
			case Side.RIGHT:
				rightHeelTouchFlipper = true;
				break;
		}
	}

	/// <summary>
	/// Starts the release timer only once neither heel touches a flipper, so isTouchingFlipper
	/// lingers for touchFlipperTotalTime.
	/// </summary>
	public void ExitTouchFlipper(Side heelSide)
	{
		switch (heelSide)
		{
			case Side.LEFT:
				leftHeelTouchFlipper = false;
				break;
			case Side.RIGHT:
				rightHeelTouchFlipper = false;
				break;
		}
		if (!AreHeelsTouchingFlipper())
        {
			touchFlipperTimerActive = true;
        }
	}

	private void StartTouchFlipper(Flipper flipper)
    {
		touchedFlipper = flipper;
		isTouchingFlipper = true;
		EndFlipperTimer();
	}

	private void EndTouchFlipper()
    {
		touchedFlipper = null;
		isTouchingFlipper = false;
		EndFlipperTimer();
	}

	private void ResetTouchFlipper()
    {
		leftHeelTouchFlipper = false;
		rightHeelTouchFlipper = false;
		EndTouchFlipper();
	}

	private void CheckTouchFlipperTimer()
    {
		if (!touchFlipperTimerActive)
        {
			return;
        }

		touchFlipperTimer += Time.deltaTime;

		if (touchFlipperTimer > touchFlipperTotalTime)
		{
			EndTouchFlipper();
		}
	}

	private void EndFlipperTimer()
    {
		touchFlipperTimerActive = false;
		touchFlipperTimer = 0;
	}

	private bool IsGettingImpulsedByFlipper()
    {
		return impulseFlipperActive;
	}

	/// <summary>
	/// A push started by StartImpulseFlipper ends after impulseFlipperTotalTime. During it, doJump
	/// and ReplenishJumpCount leave velocity and jumps alone.
	/// </summary>
	private void CheckImpulsedByFlipper()
    {
		if (!impulseFlipperActive)
        {
			return;
        }

		impulseFlipperTimer += Time.deltaTime;

		if (impulseFlipperTimer > impulseFlipperTotalTime)
		{
			EndImpulseFlipper();
		}
	}

	public void StartImpulseFlipper()
    {
		impulseFlipperActive = true;
    }

	private void EndImpulseFlipper()
    {
		impulseFlipperActive = false;
		impulseFlipperTimer = 0;
    }

	private void ResetFlipperParams()
    {
		ResetTouchFlipper();
		EndImpulseFlipper();
	}
    #endregion

    /// <summary>
    /// Invincible, iron suit and shield players are immune to gas. Others must call this each frame
    /// to stay exposed.
    /// </summary>
    public void gasDetected()
	{
		if (_powerState != Power.invincible &&  _powerState != Power.ironsuit && _powerState != Power.shield && _powerState != Power.super_shield)
        {
			_inGas = true;
		}
	}

	public void ClearVelocity()
    {
		rb.velocity = Vector2.zero;
	}

	/// <summary>
	/// Makes the body kinematic, stopped and without colliders for fast travel. DisableInvulnerable
	/// reverses all of it except the zeroed velocity.
	/// </summary>
	private void EnableInvulnerable()
    {
		invulnerable = true;
		gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		gameObject.GetComponent<Rigidbody2D>().angularVelocity = 0;
		gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
		disableColliders();
	}

	private void DisableInvulnerable()
    {
		invulnerable = false;
		gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
		enableColliders();
	}

	private float GetFeetYPos()
    {
		return transform.position.y + OFFSET_Y_AT_FEET;
	}

	public bool IsPlayerInsideMainPath()
    {
		return level.IsInsideMainPath(transform.position.x);
	}

    public int GetCurrentChunkIndex()
    {
		return level.ChunkIndexAtY(GetFeetYPos());
    }

	private bool HaveNextTrophyAhead()
    {
		return GetNextTrophyPreviousChunkIndex() != OUT_BOUNDS_CHUNK;
	}

	/// <summary>
	/// Returns the first entry greater than the current chunk. For example chunk 20 gives 34, while
	/// chunk 48 or beyond, or no chunk at all, gives -1.
	/// </summary>
	private int GetNextTrophyPreviousChunkIndex()
    {
		int currentChunkIndex = GetCurrentChunkIndex();

		if (currentChunkIndex < 0)
        {
			return OUT_BOUNDS_CHUNK;
        }

		for (int i = 0; i < trophyPreviousChunkIndexes.Length; ++i)
        {
			if (currentChunkIndex < trophyPreviousChunkIndexes[i])
            {
				return trophyPreviousChunkIndexes[i];
			}
		}

		return OUT_BOUNDS_CHUNK;
    }

	/// <summary>
	/// Fast travel needs no travel in progress, a trophy ahead and a position on the main path.
	/// </summary>
	private void FastTravelToChunk(int chunkIndex)
    {
		if (!CanFastTravel())
        {
			return;
        }

		StartFastTravel(Level.instance.GetChunkLowerPosByIndex(chunkIndex));
	}

	private bool CanFastTravel()
    {
		if (fastTravelActive)
        {
			Debug.Log("ERROR!! Fast Travel is already active!");
			return false;
        }

		if (!HaveNextTrophyAhead())
        {
			Debug.Log("ERROR!! No next trophy previous chunk to travel to (probably already at the end)!");
			return false;
		}

		if (!IsPlayerInsideMainPath())
        {
			Debug.Log("ERROR!! You can't Fast Travel outside of the main path!");
			return false;
		}

		return true;
	}

	/// <summary>
	/// Must stay in ascending order for GetNextTrophyPreviousChunkIndex to find the nearest entry
	/// ahead.
	/// </summary>
	private int[] trophyPreviousChunkIndexes = new int[]{19, 34, 48};
	private bool fastTravelActive = false;
	/// <summary>
	/// While idle the target is infinity, so the arrival check never passes.
	/// </summary>
	private float currentFastTravelTarget = float.PositiveInfinity;
	private float currentFastTravelPosX = 0;

	private void StartFastTravel(float _currentFastTravelTarget)
    {
		fastTravelActive = true;
		EnableInvulnerable();
		currentFastTravelTarget = _currentFastTravelTarget;
		currentFastTravelPosX = transform.position.x;
	}

	private void EndFastTravel()
    {
		fastTravelActive = false;
		DisableInvulnerable();
		currentFastTravelTarget = float.PositiveInfinity;
		currentFastTravelPosX = 0;
	}

	public void FastTravelToNextTrophyChunk()
    {
		FastTravelToChunk(GetNextTrophyPreviousChunkIndex());
	}

	public void FastTravelToFinalTrophyChunk()
    {
		FastTravelToChunk(Level.LAST_CHUNK_INDEX);
	}

	private bool mouseButton;

	private bool robotMagnet;
	private bool robotHeadOpen;

	[Header("Super Yolk")]
	public GameObject superYolkGO;
	public GameObject fadeFruitPrefab;
	public Transform superYolkFadeFruitPoint;
	public ObjectPool dragonDustPool;
	public Transform dragonDustPoint;
	public float superYolkFallingTime = 0.15f;

	[Header("Robot Yolk")]
	public GameObject robotYolkGO;
	public Transform robotMagnetMouthPoint;
	public SpriteRenderer robotHeadSpriteRenderer;
	public SpriteRenderer robotSuckEffectSpriteRenderer;

	public ObjectPool suckParticlePool;
	public Transform[] suckParticlePositions;
	public Transform suckParticleTargetPoint;
	public SuckParticleOrderMode suckParticleOrderMode;
	[Header("Robot Yolk - Suck Effect")]
	public float robotMagnetRadius = 80;
	public float suckParticleCircleRadius;
	public Transform suckParticleCircleCenter;
	public float robotSuckingDelay = 0.5f;
	public float suckParticleRandomizationValue = 5;

	[Header("Robot Yolk - Fire Fruit")]
	public Transform fireFruitOrigin;
	public List<GameObject> fireFruitPrefabs;
	public GameObject fruitShootEffectPrefab;

	[Header("Muscle Yolk")]
	public GameObject muscleYolkGO;
	public GameObject smackEffectPrefab;
	public Transform smackEffectPoint;
	public Transform stompSmackEffectPoint;
	
	[Header("Muscle Yolk - Attack")]
	public float muscleYolkHitForce = 80;
	public float minVerticalHit = 0.1f;
	public float maxVerticalHit = 0.3f;

	[Header("Muscle Yolk - Knockback")]
	public Vector2 knockbackForce;
	public float knockbackTime;

	[Header("Muscle Yolk - Stomp")]
	public float stompFreezeDelay = 0.1f;
	public float stompFreezeTime = 0.25f;

	[Header("Muscle Yolk - Transformations")]
	public MuscleYolk.TransformationState muscleYolkInitialState;
	public int transformationFruitsNeeded = 10;
	public float fallingTimeout;
	public float smallBlinkingTime;
	public int fruitCostNumber;
	public bool fruitCostEffect = true;
	public GameObject fruitCostAnimPF;
	public float fruitCostTweenTime;

	[Header("Muscle Yolk - Fruit Countdown")]
	public GameObject muscleYolkCanvas;
	public GameObject fruitCountdownParent;
	public Text fruitNumText;
	public float fruitNumDelayTime;
	public float fruitNumFadeTime;
	public AnimationCurve fruitNumFadeCurve;

	private bool isFiringFruit;
	private const float CREATE_FRUIT_BULLET_DELAY = 0.2f;
	private const float FIRE_FRUIT_TOTAL_TIME = 0.25f;
	private const float ROBOT_HEAD_OPEN_DELAY = 0.25f;
	private float robotHeadTimer;
	private float robotSuckingTime;
	private int suckParticleIndex;
	private bool robotSuckingActive;
	private bool isMuscleYolkPreparing;
	private bool isMuscleYolkAttacking;
	public MuscleYolk.Attack muscleYolkCurrentAttack;
	private const float MUSCLE_YOLK_ATTACK_KILL_ENEMY_TIME = 0.2f;
	private const float MUSCLE_START_FREEZE_TIME = 0.1f;
	private const float MUSCLE_ATTACK_FREEZE_TIME = 0.2f;

	private MuscleYolk.TransformationState muscleYolkCurrentState;
	public MuscleYolk.TransformationState muscleYolkTargetState;
	public MuscleYolk.SmallState muscleYolkSmallState;
	public MuscleYolk.BigState muscleYolkBigState;
	private bool isSmallStateInvulnerable;

	private int transformationCurrentFruits;
	private Sequence fruitCountdownSequence;

	private PlayerAnimatorBase currentPlayerAnimator;

	/// <summary>
	/// Share of screen height, measured from the bottom, that accepts jump taps.
	/// </summary>
	private const float VERTICAL_TOUCHABLE_SCREEN_PERC = 0.735f;
	private const float HORIZONTAL_TOUCHABLE_SCREEN_PERC = 0.5f;

	private const string checkpointChunkPrefix = "checkpoint";

	private bool leftHeelTouchFlipper;
	private bool rightHeelTouchFlipper;
	private Flipper touchedFlipper;
	private bool isTouchingFlipper;
	private bool touchFlipperTimerActive;
	private float touchFlipperTimer;
	/// <summary>
	/// Seconds the touched flipper stays remembered after both heels leave it.
	/// </summary>
	private float touchFlipperTotalTime = 0.1f;
	private bool impulseFlipperActive;
	private float impulseFlipperTimer;
	private float impulseFlipperTotalTime = 0.05f;

	public enum SuckParticleOrderMode
    {
		NONE,
		SEQUENCE,
		RANDOM
    }

	private enum SmackEffectType
    {
		ATTACK,
		STOMP
    }

	#region SPECIAL CHARACTERS
	/// <summary>
	/// Each special character switches its visual object and animator. The robot also turns on the
	/// magnet, and the muscle yolk starts in its configured initial state.
	/// </summary>
	public void ActivateSuperYolk()
    {
		superYolkGO.SetActive(true);
		ChangePlayerAnimator(SpecialCharactersController.SpecialCharacter.SUPER_YOLK);
	}

	public void DeactivateSuperYolk()
    {
		ChangePlayerAnimator(SpecialCharactersController.SpecialCharacter.NONE);
		superYolkGO.SetActive(false);
	}

	public void ActivateRobotYolk()
    {
		robotYolkGO.SetActive(true);
		robotMagnet = true;
		ChangePlayerAnimator(SpecialCharactersController.SpecialCharacter.ROBOT_YOLK);
	}

	public void DeactivateRobotYolk()
    {
		robotMagnet = false;
		robotHeadOpen = false;
		DisableRobotHead();
		ChangePlayerAnimator(SpecialCharactersController.SpecialCharacter.NONE);
		robotYolkGO.SetActive(false);
	}

	public void ActivateMuscleYolk()
    {
		muscleYolkGO.SetActive(true);
		ChangePlayerAnimator(SpecialCharactersController.SpecialCharacter.MUSCLE_YOLK);
		ChangeMuscleYolkState(muscleYolkInitialState);
	}

	public void DeactivateMuscleYolk()
    {
		ChangePlayerAnimator(SpecialCharactersController.SpecialCharacter.NONE);
		MuscleYolkResetAll();
		muscleYolkGO.SetActive(false);
	}
	#endregion

	#region SUPER YOLK
	public bool IsCurrentCharacterSuperYolk()
    {
		if (!CharacterManager.instance)
        {
			return false;
        }
		return CharacterManager.instance.GetCurrentCharacter().IsCharacterSuperYolk();
	}

	/// <summary>
	/// Requires the super yolk character and at least one fruit.
	/// </summary>
	private bool CanSuperYolkJump()
    {
		if (!IsCurrentCharacterSuperYolk())
        {
			return false;
        }

		if (!HaveFruits())
        {
			return false;
        }

		return true;
	}

	private bool IsJumpSuperYolkOnly()
    {
		if (!IsCurrentCharacterSuperYolk())
        {
			return false;
        }
		return jumpAllowance < 0;
	}

	/// <summary>
	/// Charges a fruit and spawns dragon dust only once the normal jumps are used up.
	/// </summary>
	private void SuperYolkJumping()
    {
		if (IsJumpSuperYolkOnly())
        {
			SubtractFruit();
			CreateDustDragon();
			SoundManager.instance.playSound("dragon_flap", 0.8f, false, 1);
		}
	}

	private void CreateFadeFruit()
    {
		GameObject go = (GameObject)Instantiate(fadeFruitPrefab, superYolkFadeFruitPoint.position, Quaternion.identity);
		FadeFruit fadeFruit = go.GetComponent<FadeFruit>();
		fadeFruit.Init(Fruit.GetRandomType());
		fadeFruit.Execute();
	}

	/// <summary>
	/// Reports rising until fallingTime exceeds superYolkFallingTime (0.15 s), so short stalls at
	/// the top of a jump still count as rising.
	/// </summary>
	public bool IsSuperYolkVelocityAscending()
    {
		if (!IsSuperYolkFalling())
        {
			return true;
        }
		return IsVelocityAscending();
	}

	private bool IsSuperYolkFalling()
    {
		return fallingTime > superYolkFallingTime;
	}

	private void CreateDustDragon()
    {
		GameObject dragonDust = dragonDustPool.GetObject();
		dragonDust.transform.position = dragonDustPoint.position;
		PlayAnimation playAnimation = dragonDust.GetComponent<PlayAnimation>();
		playAnimation.Init(dragonDustPool);
		playAnimation.Play();
	}
	#endregion

	#region ROBOT YOLK
	public bool IsCurrentCharacterRobotYolk()
    {
		if (!CharacterManager.instance)
        {
			return false;
        }
		return CharacterManager.instance.GetCurrentCharacter().IsCharacterRobotYolk();
	}

	public void EnableRobotHead()
    {
		robotHeadSpriteRenderer.enabled = true;
	}

	public void DisableRobotHead()
    {
		robotHeadSpriteRenderer.enabled = false;
	}

	/// <summary>
	/// The head opens while any fruit is in range and stays open 0.25 s after the last one. While
	/// it is open, suck particles spawn, and every fruit in range is pulled toward the mouth point.
	/// </summary>
	private void RobotMagnet()
    {
		Collider2D[] colliders = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), robotMagnetRadius, fruitMask);

		robotHeadOpen = colliders.Length > 0;
		CheckRobotHeadOpenTimer();

		robotSuckingActive = IsRobotHeadOpen();
		if (robotSuckingActive)
        {
			UpdateSuckingEffect();
        }
		else
        {
			ResetSuckingEffect();
        }

		if (colliders != null)
        {
			for (int i = 0; i < colliders.Length; i++)
            {
				Fruit f = colliders[i].gameObject.GetComponent<Fruit>();
				if (f != null)
                {
					f.magnetiseFruitToTransform(robotMagnetMouthPoint);
                }
				else
                {
					colliders[i].gameObject.GetComponent<FruitOnPath>().magnetiseFruitToTransform(robotMagnetMouthPoint);
                }
            }
        }
	}

	private void TestRobotSucking()
    {
		robotSuckingActive = !robotSuckingActive;
		robotHeadOpen = !robotHeadOpen;
	}

	/// <summary>
	/// Spawns one particle each time robotSuckingDelay passes. CreateSuckParticle resets the timer.
	/// </summary>
	private void UpdateSuckingEffect()
    {
		robotSuckingTime += Time.deltaTime;
		if (robotSuckingTime > robotSuckingDelay)
        {
			CreateSuckParticle();
        }
	}

	private void ResetSuckingEffect()
    {
		robotSuckingTime = 0;
	}

	private void CreateSuckParticle()
    {
		GameObject go = suckParticlePool.GetObject();
		SuckParticle suckParticle = go.GetComponent<SuckParticle>();
		suckParticle.Init(suckParticlePool, GetNextSuckParticlePos());
		suckParticleIndex = GetNextSuckParticleIndex();
		robotSuckingTime = 0;
	}

	/// <summary>
	/// SEQUENCE and NONE cycle through the fixed positions, while RANDOM picks a point on the
	/// circle. Both add a random jitter of up to suckParticleRandomizationValue.
	/// </summary>
	private Vector3 GetNextSuckParticlePos()
    {
		switch (suckParticleOrderMode)
        {
			case SuckParticleOrderMode.NONE:
			case SuckParticleOrderMode.SEQUENCE:
			default:
				return suckParticlePositions[suckParticleIndex].position + GetSuckParticleAdditionalRandomization();
			case SuckParticleOrderMode.RANDOM:
				return GetSuckParticlePositionFromCircle() + GetSuckParticleAdditionalRandomization();
        }
	}

	/// <summary>
	/// Sine is used for x and cosine for y, so angle 0 is straight above the centre.
	/// </summary>
	private Vector3 GetSuckParticlePositionFromCircle()
    {
		float angle = Random.value * 360;
		Vector3 pos;
		pos.x = suckParticleCircleCenter.position.x + suckParticleCircleRadius * Mathf.Sin(angle * Mathf.Deg2Rad);
		pos.y = suckParticleCircleCenter.position.y + suckParticleCircleRadius * Mathf.Cos(angle * Mathf.Deg2Rad);
		pos.z = suckParticleCircleCenter.position.z;
		return pos;
	}

	private Vector3 GetSuckParticleAdditionalRandomization()
    {
		return Random.insideUnitCircle * suckParticleRandomizationValue;
	}

	/// <summary>
	/// Wraps to 0 after the last position, so with 3 positions the order is 0, 1, 2, 0.
	/// </summary>
	private int GetNextSuckParticleIndex()
    {
		int nextIndex = suckParticleIndex + 1;
		if (nextIndex >= suckParticlePositions.Length)
        {
			return 0;
        }
		return nextIndex;
	}

	/// <summary>
	/// An open head resets the timer to 0.25. Once closed it counts down, and it is clamped to
	/// exactly 0 so IsRobotHeadTimerDone can compare for equality.
	/// </summary>
	private void CheckRobotHeadOpenTimer()
    {
		if (robotHeadOpen)
        {
			robotHeadTimer = ROBOT_HEAD_OPEN_DELAY;
			return;
        }

		if (robotHeadTimer > 0)
        {
			robotHeadTimer -= Time.deltaTime;
        }
		else
        {
			robotHeadTimer = 0;
        }
	}

	private bool IsRobotHeadTimerDone()
    {
		return robotHeadTimer == 0;
	}

	/// <summary>
	/// Always closed while dying or respawning. Otherwise open while fruit is near or while the
	/// close delay runs.
	/// </summary>
	public bool IsRobotHeadOpen()
    {
		if (dying || respawning)
        {
			return false;
        }

		if (!robotHeadOpen && !IsRobotHeadTimerDone())
        {
			return true;
        }

		return robotHeadOpen;
	}

	public bool IsFiringFruit()
    {
		return isFiringFruit;
	}

	/// <summary>
	/// Freezes all motion and disables input. StopHorizontalMovement freezes x only, and
	/// ResumeMovement restores the rotation-only freeze and input.
	/// </summary>
	private void StopMovement()
    {
		allowInput = false;
		rb.constraints = RigidbodyConstraints2D.FreezeAll;
	}

	private void StopHorizontalMovement()
    {
		allowInput = false;
		rb.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
	}

	private void ResumeMovement()
    {
		allowInput = true;
		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
	}

	public void RobotFireFruit()
    {
		if (!CanRobotFireFruit())
        {
			return;
        }

		StartFireFruit();
	}

	/// <summary>
	/// Timeline: at 0 s movement stops and a fruit is spent, at 0.2 s the bullet spawns, and at
	/// 0.25 s movement resumes.
	/// </summary>
	private void StartFireFruit()
    {
		isFiringFruit = true;
		StopMovement();
		SubtractFruit();
		DOVirtual.DelayedCall(CREATE_FRUIT_BULLET_DELAY, CreateFruitBullet);
		DOVirtual.DelayedCall(FIRE_FRUIT_TOTAL_TIME, EndFireFruit);
	}

	private void CreateFruitBullet()
    {
		// The bullet prefab is picked by casting lastFruitID to Fruit.Type and using it as an
		// index into fireFruitPrefabs, so the list must follow the type order.
		Fruit.Type fruitType = (Fruit.Type)lastFruitID;
		GameObject bullet = (GameObject)Instantiate(GetFireFruitPrefabWithType(fruitType), fireFruitOrigin.position, Quaternion.identity);
		FireFruit fireFruit = bullet.GetComponent<FireFruit>();
		fireFruit.Shot(GetPlayerDirection());
		SoundManager.instance.playSound("robot_fruitfire", 0.8f, false, 1);
		GameObject shootEffect = (GameObject)Instantiate(fruitShootEffectPrefab, fireFruitOrigin.position, Quaternion.identity);
	}

	private void EndFireFruit()
    {
		ResumeMovement();
		isFiringFruit = false;
	}

	/// <summary>
	/// Firing needs fruit and is blocked while already firing, respawning, dying, stuck, beaming or
	/// in the iron suit.
	/// </summary>
	private bool CanRobotFireFruit()
    {
		if (isFiringFruit)
        {
			return false;
        }

		if (!HaveFruits())
        {
			return false;
        }

		if (respawning || dying || stuck)
        {
			return false;
        }

		if (beaming)
        {
			return false;
        }

		if (_powerState == Power.ironsuit)
        {
			return false;
        }

		return true;
	}

	public bool HaveFruits()
    {
		return FruitCount > 0;
	}

	private GameObject GetRandomFireFruitPrefab()
    {
		return fireFruitPrefabs[Random.Range(0, fireFruitPrefabs.Count)];
	}

	private GameObject GetFireFruitPrefabWithType(Fruit.Type fruitType)
    {
		return fireFruitPrefabs[(int)fruitType];
	}
	#endregion

	#region PLAYER ANIMATOR
	private void InitPlayerAnimator()
    {
		ChangePlayerAnimator(SpecialCharactersController.SpecialCharacter.NONE);
	}

	/// <summary>
	/// Replaces the animator with a fresh instance bound to this player. Nothing from the previous
	/// animator carries over.
	/// </summary>
	private void ChangePlayerAnimator(SpecialCharactersController.SpecialCharacter specialCharacter)
    {
		currentPlayerAnimator = GetPlayerAnimator(specialCharacter);
		currentPlayerAnimator.Init(this);
	}

	private PlayerAnimatorBase GetPlayerAnimator(SpecialCharactersController.SpecialCharacter specialCharacter)
    {
		switch (specialCharacter)
        {
			case SpecialCharactersController.SpecialCharacter.NONE:
			default:
				return new PlayerAnimatorDefault();
			case SpecialCharactersController.SpecialCharacter.SUPER_YOLK:
				return new PlayerAnimatorGoldenYolk();
			case SpecialCharactersController.SpecialCharacter.ROBOT_YOLK:
				return new PlayerAnimatorRobotYolk();
			case SpecialCharactersController.SpecialCharacter.MUSCLE_YOLK:
				return new PlayerAnimatorMuscleYolk();
        }
	}
	#endregion

	#region MUSCLE YOLK
	public bool IsCurrentCharacterMuscleYolk()
    {
		if (!CharacterManager.instance)
        {
			return false;
        }
		return CharacterManager.instance.GetCurrentCharacter().IsCharacterMuscleYolk();
	}

	/// <summary>
	/// A muscle yolk cannot be hurt while attacking, transforming or blinking in the small state.
	/// </summary>
	private bool IsMuscleYolkInvulnerable()
    {
		if (!IsCurrentCharacterMuscleYolk())
        {
			return false;
        }
		return IsMuscleYolkAttacking() || IsMuscleYolkTransforming() || IsMuscleYolkSmallInvulnerable();
	}

	private bool CanMuscleYolkAttack()
    {
		if (!IsCurrentCharacterMuscleYolk())
        {
			return false;
        }

		if (IsMuscleYolkPreparing())
        {
			return false;
        }

		if (IsMuscleYolkSmallState())
        {
			return false;
        }

		if (respawning || dying || stuck || beaming)
        {
			return false;
        }

		return true;
	}

	private bool CanEnemyBeAttackedByMuscleYolk(GameObject collisionGO)
    {
		EnemyBase enemyBase = collisionGO.GetComponent<EnemyBase>();
		NewEnemyBase newEnemyBase = collisionGO.GetComponent<NewEnemyBase>();

		if (enemyBase && enemyBase.CanBeAttackByMuscleYolk())
        {
			return true;
        }

		if (newEnemyBase && newEnemyBase.CanBeAttackByMuscleYolk())
        {
			return true;
        }

		return false;
	}

	/// <summary>
	/// Timeline: the enemy is stopped and the game freezes for 0.1 s, then the attack begins, and
	/// 0.2 s later the hit is scheduled. DOVirtual.DelayedCall ignores time scale by default, which
	/// lets these calls and EndFrameFreeze run while Time.timeScale is 0.
	/// </summary>
	private void CheckMuscleYolkAttack(GameObject collisionGO)
    {
		if (!CanEnemyBeAttackedByMuscleYolk(collisionGO))
        {
			return;
        }

		isMuscleYolkPreparing = true;
		CheckMuscleStopEnemyBase(collisionGO);
		CheckMuscleStopNewEnemyBase(collisionGO);
		AnimationFrameFreeze(MUSCLE_START_FREEZE_TIME);
		DOVirtual.DelayedCall(MUSCLE_START_FREEZE_TIME, () => { ExecuteMuscleYolkAttack(collisionGO); });
	}

	private void ExecuteMuscleYolkAttack(GameObject collisionGO)
    {
		StartMuscleYolkAttack();
		DOVirtual.DelayedCall(MUSCLE_YOLK_ATTACK_KILL_ENEMY_TIME, () => { MuscleYolkBeatEnemy(collisionGO); });
	}

	/// <summary>
	/// Picks a random attack and holds the player still for that attack's length.
	/// </summary>
	private void StartMuscleYolkAttack()
    {
		currentPlayerAnimator.ResetAttackAnimations();
		isMuscleYolkAttacking = true;
		muscleYolkCurrentAttack = MuscleYolk.GetRandomAttack();
		StopMovement();
		DOVirtual.DelayedCall(MuscleYolk.GetAttackTime(muscleYolkCurrentAttack), FinishMuscleYolkAttack);
	}

	private void FinishMuscleYolkAttack()
    {
		ResumeMovement();
		muscleYolkCurrentAttack = MuscleYolk.Attack.NONE;
		isMuscleYolkAttacking = false;
		isMuscleYolkPreparing = false;
	}

	private Vector3 GetSmackEffectPosition(SmackEffectType smackEffectType)
    {
		switch (smackEffectType)
        {
			case SmackEffectType.ATTACK:
			default:
				return smackEffectPoint.position;
			case SmackEffectType.STOMP:
				return stompSmackEffectPoint.position;
        }
	}

	private void CreateSmackEffect(SmackEffectType smackEffectType = SmackEffectType.ATTACK)
    {
		Instantiate(smackEffectPrefab, GetSmackEffectPosition(smackEffectType), Quaternion.identity);
	}

	private void MuscleYolkBeatEnemy(GameObject collisionGO)
    {
		DOVirtual.DelayedCall(MuscleYolk.GetFreezeFrameStartingTime(muscleYolkCurrentAttack), () => { ActualMuscleYolkAttackHit(collisionGO); });
	}

	/// <summary>
	/// Lands the hit, spawns the smack effect and freezes for 0.2 s, then shakes the camera.
	/// </summary>
	private void ActualMuscleYolkAttackHit(GameObject collisionGO)
    {
		SoundManager.instance.playSound(MuscleYolk.GetSFXName(muscleYolkCurrentAttack), 0.8f, false, 1);
		CheckMuscleAttackEnemyBase(collisionGO);
		CheckMuscleAttackNewEnemyBase(collisionGO);
		CreateSmackEffect(SmackEffectType.ATTACK);
		AnimationFrameFreeze(MUSCLE_ATTACK_FREEZE_TIME, MuscleAttackFreezeEnd);
	}

	private void MuscleAttackFreezeEnd()
    {
		// SetUpdate(true) makes the shake run regardless of time scale.
		Shake.Instance.transform.DOShakePosition(0.15f, Vector2.up * 40, 10, 90, false, true).SetUpdate(true);
	}

	public bool IsMuscleYolkPreparing()
    {
		return isMuscleYolkPreparing;
	}

	public bool IsMuscleYolkAttacking()
    {
		return isMuscleYolkAttacking;
	}

	/// <summary>
	/// Old-style enemies stop directly. For new-style enemies the first matching concrete component
	/// is told to stop.
	/// </summary>
	private void CheckMuscleStopEnemyBase(GameObject possibleEnemy)
    {
		EnemyBase enemyBase = possibleEnemy.GetComponent<EnemyBase>();
		if (enemyBase)
        {
			enemyBase.MuscleYolkStop();
        }
	}

	private void CheckMuscleStopNewEnemyBase(GameObject possibleEnemy)
    {
		NewEnemyBase newEnemyBase = possibleEnemy.GetComponent<NewEnemyBase>();
		if (newEnemyBase)
        {
			CandleSoldier candle = newEnemyBase.gameObject.GetComponent<CandleSoldier>();
			if (candle != null)
			{
				candle.MuscleYolkStop();
				return;
			}

			FruitBat fruit = newEnemyBase.gameObject.GetComponent<FruitBat>();
			if (fruit != null)
			{
				fruit.MuscleYolkStop();
				return;
			}

			FruitMimic fruitMimic = newEnemyBase.gameObject.GetComponent<FruitMimic>();
			if (fruitMimic != null)
			{
				fruitMimic.MuscleYolkStop();
				return;
			}

			ValentinesBlob vals = newEnemyBase.gameObject.GetComponent<ValentinesBlob>();
			if (vals != null)
			{
				vals.MuscleYolkStop();
				return;
			}

			Cupid cupid = newEnemyBase.gameObject.GetComponent<Cupid>();
			if (cupid != null)
			{
				cupid.MuscleYolkStop();
				return;
			}

			HornedJumper horned = newEnemyBase.gameObject.GetComponent<HornedJumper>();
			if (horned != null)
			{
				horned.MuscleYolkStop();
				return;
			}

			WoolyTrunky wooly = newEnemyBase.gameObject.GetComponent<WoolyTrunky>();
			if (wooly != null)
			{
				wooly.MuscleYolkStop();
				return;
			}

			BigWoolyTrunky bigWooly = newEnemyBase.gameObject.GetComponent<BigWoolyTrunky>();
			if (bigWooly != null)
			{
				bigWooly.MuscleYolkStop();
				return;
			}

			Worm worm = newEnemyBase.gameObject.GetComponent<Worm>();
			if (worm != null)
			{
				worm.MuscleYolkStop();
				return;
			}

			GiantCrabBullet crabBullet = newEnemyBase.gameObject.GetComponent<GiantCrabBullet>();
			if (crabBullet != null)
			{
				crabBullet.MuscleYolkStop();
				return;
			}

			IceDropper iceDropper = newEnemyBase.gameObject.GetComponent<IceDropper>();
			if (iceDropper != null)
			{
				iceDropper.MuscleYolkStop();
				return;
			}

			Ghost ghost = newEnemyBase.gameObject.GetComponent<Ghost>();
			if (ghost != null)
			{
				ghost.MuscleYolkStop();
				return;
			}

			MushroomMan mushMan = newEnemyBase.gameObject.GetComponent<MushroomMan>();
			if (mushMan != null)
			{
				mushMan.MuscleYolkStop();
				return;
			}

			HomingCloud homingCloud = newEnemyBase.gameObject.GetComponent<HomingCloud>();
			if (homingCloud != null)
			{
				homingCloud.MuscleYolkStop();
				return;
			}

			HomingGhost homingGhost = newEnemyBase.gameObject.GetComponent<HomingGhost>();
			if (homingGhost != null)
			{
				homingGhost.MuscleYolkStop();
				return;
			}

			IceCharger iceCharger = newEnemyBase.gameObject.GetComponent<IceCharger>();
			if (iceCharger != null)
			{
				iceCharger.MuscleYolkStop();
				return;
			}

			GiantCrab giantCrab = newEnemyBase.gameObject.GetComponent<GiantCrab>();
			if (giantCrab != null)
			{
				giantCrab.MuscleYolkStop();
				return;
			}

			HomingMissile homingMissile = newEnemyBase.gameObject.GetComponent<HomingMissile>();
			if (homingMissile != null)
			{
				homingMissile.MuscleYolkStop();
				return;
			}
		}
	}

	private void CheckMuscleAttackEnemyBase(GameObject possibleEnemy)
    {
		EnemyBase enemyBase = possibleEnemy.GetComponent<EnemyBase>();
		if (enemyBase)
        {
			enemyBase.MuscleYolkAttack(GetMuscleHitVector());
        }
	}

	/// <summary>
	/// Knocks the first matching enemy type back along GetMuscleHitVector. IceCharger and GiantCrab
	/// become dizzy instead.
	/// </summary>
	private void CheckMuscleAttackNewEnemyBase(GameObject possibleEnemy)
    {
		NewEnemyBase newEnemyBase = possibleEnemy.GetComponent<NewEnemyBase>();
		if (newEnemyBase)
        {
			CandleSoldier candle = newEnemyBase.gameObject.GetComponent<CandleSoldier>();
			if (candle != null)
			{
				candle.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			FruitBat fruit = newEnemyBase.gameObject.GetComponent<FruitBat>();
			if (fruit != null)
			{
				fruit.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			FruitMimic fruitMimic = newEnemyBase.gameObject.GetComponent<FruitMimic>();
			if (fruitMimic != null)
			{
				fruitMimic.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			ValentinesBlob vals = newEnemyBase.gameObject.GetComponent<ValentinesBlob>();
			if (vals != null)
			{
				vals.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			Cupid cupid = newEnemyBase.gameObject.GetComponent<Cupid>();
			if (cupid != null)
			{
				cupid.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			HornedJumper horned = newEnemyBase.gameObject.GetComponent<HornedJumper>();
			if (horned != null)
			{
				horned.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			WoolyTrunky wooly = newEnemyBase.gameObject.GetComponent<WoolyTrunky>();
			if (wooly != null)
			{
				wooly.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			BigWoolyTrunky bigWooly = newEnemyBase.gameObject.GetComponent<BigWoolyTrunky>();
			if (bigWooly != null)
			{
				bigWooly.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			Worm worm = newEnemyBase.gameObject.GetComponent<Worm>();
			if (worm != null)
			{
				worm.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			GiantCrabBullet crabBullet = newEnemyBase.gameObject.GetComponent<GiantCrabBullet>();
			if (crabBullet != null)
			{
				crabBullet.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			IceDropper iceDropper = newEnemyBase.gameObject.GetComponent<IceDropper>();
			if (iceDropper != null)
			{
				iceDropper.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			Ghost ghost = newEnemyBase.gameObject.GetComponent<Ghost>();
			if (ghost != null)
			{
				ghost.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			MushroomMan mushMan = newEnemyBase.gameObject.GetComponent<MushroomMan>();
			if (mushMan != null)
			{
				mushMan.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			HomingCloud homingCloud = newEnemyBase.gameObject.GetComponent<HomingCloud>();
			if (homingCloud != null)
			{
				homingCloud.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			HomingGhost homingGhost = newEnemyBase.gameObject.GetComponent<HomingGhost>();
			if (homingGhost != null)
			{
				homingGhost.MuscleYolkContact(GetMuscleHitVector());
				return;
			}

			IceCharger iceCharger = newEnemyBase.gameObject.GetComponent<IceCharger>();
			if (iceCharger != null)
			{
				iceCharger.MuscleYolkDizzy();
				return;
			}

			GiantCrab giantCrab = newEnemyBase.gameObject.GetComponent<GiantCrab>();
			if (giantCrab != null)
			{
				giantCrab.MuscleYolkDizzy();
				return;
			}
		}
	}

	/// <summary>
	/// The facing vector from FireFruitData plus an upward component of 0.1 to 0.3, scaled by
	/// muscleYolkHitForce.
	/// </summary>
	private Vector2 GetMuscleHitVector()
    {
		float verticalHit = Random.Range(minVerticalHit, maxVerticalHit);
		Vector2 hitDirection = FireFruitData.GetVector(GetPlayerDirection()) + Vector3.up * verticalHit;
		return hitDirection * muscleYolkHitForce;
	}

	public MuscleYolk.TransformationState GetCurrentMuscleTransformationState()
    {
		return muscleYolkCurrentState;
	}

	public bool IsMuscleYolkSmallState()
    {
		if (!IsCurrentCharacterMuscleYolk())
        {
			return false;
        }
		return GetCurrentMuscleTransformationState().Equals(MuscleYolk.TransformationState.SMALL);
	}

	public bool IsMuscleYolkBigState()
    {
		if (!IsCurrentCharacterMuscleYolk())
        {
			return false;
        }
		return GetCurrentMuscleTransformationState().Equals(MuscleYolk.TransformationState.BIG);
	}

	/// <summary>
	/// Transforming means a target state is set that differs from the current state.
	/// </summary>
	public bool IsMuscleYolkTransforming()
    {
		if (muscleYolkTargetState.Equals(MuscleYolk.TransformationState.NONE))
        {
			return false;
        }
		return !muscleYolkTargetState.Equals(muscleYolkCurrentState);
	}

	private void TestMuscleYolkTransform()
    {
		MuscleYolk.TransformationState newState = muscleYolkCurrentState.Equals(MuscleYolk.TransformationState.BIG) ? MuscleYolk.TransformationState.SMALL : MuscleYolk.TransformationState.BIG;
		CheckMuscleYolkTransform(newState);
	}

	private bool CanMuscleYolkTransform()
    {
		if (!IsCurrentCharacterMuscleYolk())
        {
			return false;
        }

		if (IsMuscleYolkTransforming())
        {
			return false;
        }

		if (IsMuscleYolkAttacking() || IsMuscleYolkPreparing())
        {
			return false;
        }

		if (respawning || dying || beaming)
        {
			return false;
        }

		return true;
	}

	/// <summary>
	/// Ignored unless the character is the muscle yolk and it is not transforming, attacking,
	/// preparing, respawning, dying or beaming.
	/// </summary>
	private void CheckMuscleYolkTransform(MuscleYolk.TransformationState newMuscleYolkState, bool immediate = false)
    {
		if (!CanMuscleYolkTransform())
        {
			return;
        }

		switch (newMuscleYolkState)
        {
			case MuscleYolk.TransformationState.BIG:
				ExecuteMuscleYolkTransformBig(immediate);
				break;
			case MuscleYolk.TransformationState.SMALL:
				ExecuteMuscleYolkTransformSmall(immediate);
				break;
        }
	}

	/// <summary>
	/// Growing runs START (all motion frozen), then FALLING (x frozen, jumps refilled, input
	/// allowed), then GROUNDED on landing or timeout, then the end of the transformation. immediate
	/// skips straight to the end.
	/// </summary>
	private void ExecuteMuscleYolkTransformBig(bool immediate = false)
    {
		currentPlayerAnimator.ResetTransformationAnimations();
		muscleYolkTargetState = MuscleYolk.TransformationState.BIG;

		if (immediate)
        {
			EndMuscleYolkTransformation();
        }
		else
        {
			MuscleYolkTransformBigStart();
        }
	}

	private void MuscleYolkTransformBigStart()
    {
		StopMovement();
		muscleYolkBigState = MuscleYolk.BigState.START;
		SoundManager.instance.playSound("muscle_power_up", 0.8f, false, 1);
		DOVirtual.DelayedCall(MuscleYolk.GetBigStateTime(MuscleYolk.BigState.START), MuscleYolkTransformBigFalling);
	}

	/// <summary>
	/// Each delayed phase checks that the transformation is still running, since a jump or death
	/// may already have ended it.
	/// </summary>
	private void MuscleYolkTransformBigFalling()
    {
		if (!IsMuscleYolkTransforming())
        {
			return;
        }

		StopHorizontalMovement();
		ReplenishJumpCount();
		allowInput = true;
		muscleYolkBigState = MuscleYolk.BigState.FALLING;
		DOVirtual.DelayedCall(fallingTimeout, MuscleYolkTransformBigGrounded);
	}

	private void CheckMuscleYolkTransformBigGrounded()
    {
		if (IsMuscleYolkTransforBigGrounded())
        {
			MuscleYolkTransformBigGrounded();
        }
	}

	private bool IsMuscleYolkTransforBigGrounded()
    {
		if (!muscleYolkBigState.Equals(MuscleYolk.BigState.FALLING))
        {
			return false;
        }
		return IsGrounded(GroundedCollisionCheck.LENIENT);
	}

	/// <summary>
	/// Both the landing poll and the timeout call this. The FALLING check lets only the first of
	/// them advance the phase.
	/// </summary>
	private void MuscleYolkTransformBigGrounded()
    {
		if (!IsMuscleYolkTransforming())
        {
			return;
        }

		if (!muscleYolkBigState.Equals(MuscleYolk.BigState.FALLING))
        {
			return;
        }

		currentPlayerAnimator.ResetTransformationAnimations();
		muscleYolkBigState = MuscleYolk.BigState.GROUNDED;
		DOVirtual.DelayedCall(MuscleYolk.GetBigStateTime(MuscleYolk.BigState.GROUNDED), EndMuscleYolkTransformation);
	}

	private void CheckMuscleYolkTransformBigJumping()
    {
		if (IsMuscleYolkTransformBigJumping())
        {
			EndMuscleYolkTransformation();
        }
	}

	private bool IsMuscleYolkTransformBigJumping()
    {
		return muscleYolkBigState.Equals(MuscleYolk.BigState.FALLING) || muscleYolkBigState.Equals(MuscleYolk.BigState.GROUNDED);
	}

	/// <summary>
	/// Shrinking runs HIT (frozen), then FALLING (free but without input), then GROUNDED (x
	/// frozen), then the end of the transformation. immediate skips the phases.
	/// </summary>
	private void ExecuteMuscleYolkTransformSmall(bool immediate = false)
    {
		currentPlayerAnimator.ResetTransformationAnimations();
		muscleYolkTargetState = MuscleYolk.TransformationState.SMALL;

		if (immediate)
        {
			Debug.Log("Immediate Muscle Yolk transform small");
			EndMuscleYolkTransformation();
        }
		else
        {
			MuscleYolkTransformSmallHit();
        }
	}

	private void MuscleYolkTransformSmallHit()
    {
		StopMovement();
		muscleYolkSmallState = MuscleYolk.SmallState.HIT;
		SoundManager.instance.playSound("muscle_power_down", 0.8f, false, 1);
		DOVirtual.DelayedCall(MuscleYolk.GetSmallStateTime(MuscleYolk.SmallState.HIT), MuscleYolkTransformSmallFalling);
	}

	private void MuscleYolkTransformSmallFalling()
    {
		if (!IsMuscleYolkTransforming())
        {
			return;
        }

		ResumeMovement();
		allowInput = false;
		muscleYolkSmallState = MuscleYolk.SmallState.FALLING;
		DOVirtual.DelayedCall(fallingTimeout, MuscleYolkTransformSmallGrounded);
	}

	private void CheckMuscleYolkTransformSmallGrounded()
    {
		if (IsMuscleYolkTransforSmallGrounded())
        {
			MuscleYolkTransformSmallGrounded();
        }
	}

	private bool IsMuscleYolkTransforSmallGrounded()
    {
		if (!muscleYolkSmallState.Equals(MuscleYolk.SmallState.FALLING))
        {
			return false;
        }
		return IsGrounded(GroundedCollisionCheck.LENIENT);
	}

	private void MuscleYolkTransformSmallGrounded()
    {
		if (!IsMuscleYolkTransforming())
        {
			return;
        }

		if (!muscleYolkSmallState.Equals(MuscleYolk.SmallState.FALLING))
        {
			return;
        }

		StopHorizontalMovement();
		currentPlayerAnimator.ResetTransformationAnimations();
		muscleYolkSmallState = MuscleYolk.SmallState.GROUNDED;
		DOVirtual.DelayedCall(MuscleYolk.GetSmallStateTime(MuscleYolk.SmallState.GROUNDED), EndMuscleYolkTransformation);
	}

	/// <summary>
	/// Applies the target state and clears all phase markers, so IsMuscleYolkTransforming turns
	/// false.
	/// </summary>
	private void EndMuscleYolkTransformation()
    {
		if (!IsMuscleYolkTransforming())
        {
			return;
        }

		ResumeMovement();
		ChangeMuscleYolkState(muscleYolkTargetState);
		muscleYolkTargetState = MuscleYolk.TransformationState.NONE;
		muscleYolkSmallState = MuscleYolk.SmallState.NONE;
		muscleYolkBigState = MuscleYolk.BigState.NONE;
	}

	private void ChangeMuscleYolkState(MuscleYolk.TransformationState newMuscleYolkState)
    {
		muscleYolkCurrentState = newMuscleYolkState;

		switch (muscleYolkCurrentState)
        {
			case MuscleYolk.TransformationState.BIG:
				StartMuscleYolkBigState();
				break;
			case MuscleYolk.TransformationState.SMALL:
				StartMuscleYolkSmallState();
				break;
        }
	}

	private void StartMuscleYolkBigState()
    {
	}

	/// <summary>
	/// Entering the small state blinks invulnerable (after the first jump), empties the fruit bar
	/// and refills the jumps.
	/// </summary>
	private void StartMuscleYolkSmallState()
    {
		StartSmallStateInvulnerable();
		ResetFruitsTransformation();
		ReplenishJumpCount();
	}

	private bool ShouldSmallStateBeInvulnerable()
    {
		return firstJump;
	}

	private void StartSmallStateInvulnerable()
    {
		if (!ShouldSmallStateBeInvulnerable())
        {
			return;
        }

		isSmallStateInvulnerable = true;
		playerEffects.StartBlinking();
		DOVirtual.DelayedCall(smallBlinkingTime, EndSmallStateInvulnerable);
	}

	private void EndSmallStateInvulnerable()
    {
		isSmallStateInvulnerable = false;
		playerEffects.EndBlinking();
	}

	private bool IsMuscleYolkSmallInvulnerable()
    {
		if (!IsCurrentCharacterMuscleYolk())
        {
			return false;
        }
		return isSmallStateInvulnerable;
	}

	private void StartMuscleYolkBigToSmallTransformation()
    {
		CheckMuscleYolkTransform(MuscleYolk.TransformationState.SMALL);
	}

	private void StartMuscleYolkSmallToBigTransformation()
    {
		CheckMuscleYolkTransform(MuscleYolk.TransformationState.BIG);
	}

	private bool CanMuscleYolkFillFruitBar()
    {
		if (!IsCurrentCharacterMuscleYolk())
        {
			return false;
        }

		if (IsMuscleYolkTransforming())
        {
			return false;
        }

		return IsMuscleYolkSmallState();
	}

	/// <summary>
	/// For example, with 10 needed and 8 held, a LargeGem gives 13, which is clamped to 10. Ten
	/// fruit are then subtracted from the count and growing starts. The countdown then shows 0,
	/// which is outside the valid range, so no number appears.
	/// </summary>
	private void AddFruitTransformation(int numberFruits = 1)
    {
		transformationCurrentFruits += numberFruits;

		if (HaveEnoughFruitsForTransformationBig())
        {
			transformationCurrentFruits = transformationFruitsNeeded;
			SubtractFruit(transformationFruitsNeeded);
			if (fruitCostEffect)
            {
				VisualizeFruitCost(fruitCostNumber);
            }
			StartMuscleYolkSmallToBigTransformation();
        }

		if (onAddFruitsMuscleEvent != null)
        {
			onAddFruitsMuscleEvent();
        }

		UpdateFruitCountdown();
	}

	/// <summary>
	/// Completes any countdown still playing, shows the number of fruit still needed in white, then
	/// fades it after fruitNumDelayTime.
	/// </summary>
	private void UpdateFruitCountdown()
    {
		if (fruitCountdownSequence != null && fruitCountdownSequence.IsPlaying())
        {
			fruitCountdownSequence.Complete();
        }

		int fruitCountNumber = GetFruitCountNumber();
		if (!IsFruitCoundownNumberValid(fruitCountNumber))
        {
			return;
        }

		fruitNumText.text = fruitCountNumber.ToString();
		fruitNumText.color = Color.white;

		fruitCountdownSequence = DOTween.Sequence();
		fruitCountdownSequence.PrependInterval(fruitNumDelayTime);
		fruitCountdownSequence.Append(fruitNumText.DOFade(0, fruitNumFadeTime).SetEase(fruitNumFadeCurve));
	}

	/// <summary>
	/// Only 1 to needed - 1 is shown, so the number disappears at 0 and at a full bar.
	/// </summary>
	private bool IsFruitCoundownNumberValid(int currentFruitCountNumber)
    {
		return currentFruitCountNumber > 0 && currentFruitCountNumber < transformationFruitsNeeded;
	}

	private void CheckMuscleYolkFruitCountdownScale()
    {
		if (!ShouldUpdateFruitCountdownScale())
        {
			return;
        }

		UpdateFruitCountdownScale();
	}

	/// <summary>
	/// Copies the player's scale so the countdown mirrors with the facing.
	/// </summary>
	private void UpdateFruitCountdownScale()
    {
		fruitCountdownParent.transform.localScale = transform.localScale;
	}

	private bool ShouldUpdateFruitCountdownScale()
    {
		return muscleYolkCanvas.activeInHierarchy;
	}

	private int GetFruitCountNumber()
    {
		return transformationFruitsNeeded - transformationCurrentFruits;
	}

	private void ResetFruitsTransformation()
    {
		transformationCurrentFruits = 0;
	}

	private bool HaveEnoughFruitsForTransformationBig()
    {
		return transformationCurrentFruits >= transformationFruitsNeeded;
	}

	public bool ShouldShowMuscleYolkFruitBar()
    {
		return IsCurrentCharacterMuscleYolk();
	}

	/// <summary>
	/// Lerp clamps the ratio to 0 to 1, so 3 of 10 gives 0.3.
	/// </summary>
	public float GetFruitFillAmount()
    {
		return Mathf.Lerp(0, 1, (float)transformationCurrentFruits / (float)transformationFruitsNeeded);
	}

	private void MuscleYolkResetAll()
    {
		muscleYolkTargetState = MuscleYolk.TransformationState.NONE;
		muscleYolkSmallState = MuscleYolk.SmallState.NONE;
		muscleYolkBigState = MuscleYolk.BigState.NONE;
		transformationCurrentFruits = 0;
	}

	/// <summary>
	/// Icons fly from the fruit counter to the player with start delays 0, 0.1, 0.18, 0.24, 0.29,
	/// 0.34 and so on: the gap shrinks by 0.02 each time down to 0.05.
	/// </summary>
	private void VisualizeFruitCost(int num)
    {
		float delay = 0;
		float gap = 0.1f;
		float gapDecrease = 0.02f;
		float minGap = 0.05f;

		Vector3 playerPos = transform.position;
		Vector3 iconPos = playerPos;
		Vector3 fruitIconPos = IngameUI.instance.fruitIcon.transform.position;
		iconPos.x = fruitIconPos.x;
		iconPos.y = fruitIconPos.y;

		for (int i = 0; i < num; i++)
        {
			GameObject go = (GameObject)Instantiate(fruitCostAnimPF);
			CheckpointFruitCostAnim costAnim = go.GetComponent<CheckpointFruitCostAnim>();

			Vector3 fromPos = iconPos;
			fromPos.x += Random.value * 8 - 4;
			fromPos.y += Random.value * 8 - 4;

			Vector3 toPos = playerPos;
			toPos.x += Random.value * 16 - 8;
			toPos.y += Random.value * 16 - 8;

			int spriteIndex = Mathf.FloorToInt(Random.value * costAnim.sprites.Length);
			costAnim.initSingleTween(costAnim.sprites[spriteIndex], fromPos, toPos, delay, fruitCostTweenTime, Ease.InBack);

			delay += gap;
			gap -= gapDecrease;
			if (gap < minGap)
            {
				gap = minGap;
            }
        }
	}

	private void CancelMovement()
    {
		rb.velocity = Vector3.zero;
		rb.angularVelocity = 0;
	}

	/// <summary>
	/// Big muscle yolks shrug off new-style enemies. Everyone else dies.
	/// </summary>
	public bool ShouldNewEnemyKillPlayer()
    {
		if (IsCurrentCharacterMuscleYolk() && !IsMuscleYolkSmallState())
        {
			return false;
        }
		return true;
	}

	/// <summary>
	/// Bounces up at bounceForce with x set to 100 in the run direction. Unity's Mathf.Sign returns
	/// 1 for 0, so a standing player bounces right. It also refills the jumps.
	/// </summary>
	public void Stomp(float bounceForce = 300, bool enemyStompFreeze = true)
    {
		Vector3 vel = rb.velocity;
		vel.y = bounceForce;
		vel.x = Mathf.Sign(CurrentHorizontalVel) * 100;
		rb.velocity = vel;
		instance.ReplenishJumpCount();

		if (ShouldUseStompFreeze(enemyStompFreeze))
        {
			DOVirtual.DelayedCall(stompFreezeDelay, StompFreeze);
        }
	}

	private void StompFreeze()
    {
		CreateSmackEffect(SmackEffectType.STOMP);
		AnimationFrameFreeze(stompFreezeTime);
	}

	private bool ShouldUseStompFreeze(bool enemyStompFreeze)
    {
		return IsMuscleYolkBigState() && enemyStompFreeze;
	}

	/// <summary>
	/// Freezes the game by setting Time.timeScale to 0 and restores it after freezeTime. The
	/// optional callback fires at the same moment.
	/// </summary>
	private void AnimationFrameFreeze(float freezeTime, System.Action callback = null)
	{
		StartFrameFreeze();
		DOVirtual.DelayedCall(freezeTime, () => { EndFrameFreeze(); });
		if (callback != null)
        {
			DOVirtual.DelayedCall(freezeTime, () => { callback(); });
		}
	}

	private void StartFrameFreeze()
    {
		Time.timeScale = 0;
    }

	private void EndFrameFreeze()
    {
		Time.timeScale = 1;
    }

	/// <summary>
	/// Only an exact scale of (1,1,1) reads as right. Any other scale, including the zero vector
	/// from NONE, reads as left.
	/// </summary>
	private Direction GetPlayerDirection()
    {
		return transform.localScale.Equals(Vector3.one) ? Direction.RIGHT : Direction.LEFT;
    }

	private float GetPlayerDirectionValue()
	{
		return (int)GetPlayerDirection();
	}
	#endregion

    public void SetAnimatorStickySlime()
    {
        currentPlayerAnimator.SetStickySlimeSprite();
    }
}
