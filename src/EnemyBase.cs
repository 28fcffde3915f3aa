/*
 * Shared behaviour for a 2D enemy. Each physics step, FixedUpdate reads three counters
 * (stompedCnt, explodingCnt, attackingCnt) and the dead flag. While any of them is set,
 * canUpdatePosition returns false and movement is locked. FixedUpdate then runs the optional
 * spawner, the bomb fuse, shooting, melee, and hiding of dead enemies, in that order. Player
 * contact arrives through OnCollisionEnter2D, which chooses between a stomp and a touch kill; the
 * public power-up entry points reuse the same stomp-then-die pattern. Nothing here counts
 * stompedCnt or attackingCnt down over time: they drop to zero only through endStomped,
 * endAttacking, endShooting or reset. Start snapshots state through backup, and reset restores it
 * so the same instance can be replayed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;

using DG.Tweening;

/// <summary>
/// Start, FixedUpdate, OnCollisionEnter2D, the two KillBy methods, backup, reset, doJump and
/// orientate are virtual, so subclasses can extend them by calling base.
/// </summary>
public class EnemyBase : MonoBehaviour
{
    /// <summary>
    /// Picks the FixedUpdate spawner branch and the EnemiesToSpawn slot it uses. WALKER and OBJECT
    /// use index 0, JUMPER uses index 1 and FLYER uses index 2. NOTHING (-1) skips the spawner
    /// block entirely.
    /// </summary>
    public enum SPAWNING
    {
        NOTHING = -1,
        WALKER = 0,
        JUMPER = 1,
        FLYER = 2,
        OBJECT = 3
    }

    /// <summary>
    /// FixedUpdate writes STOMPED, ATTACKING, SHOOTING and DYING from the counters and the dead
    /// flag. DIZZY and DIZZY_WAKEUP come from the muscle yolk path. IDLE and the two dizzy states
    /// block changeDirection; CanStateBeWalking also rejects TURNING.
    /// </summary>
    public enum STATE
    {
        WALKING = 0,
        STOMPED,
        ATTACKING,
        SHOOTING,
        DYING,
        JUMPING,
        TURNING,
        IDLE,
        DIZZY,
        DIZZY_WAKEUP
    }

    //animation states
    protected EnemyAnimBase animBase;
    protected SpriteRenderer sprite;
    protected EnemyOnPath enemyOnPath;
    protected Rigidbody2D rb;

    //init posiiton to be used when starting the game again
    protected Vector3 originalPosition;
    /// <summary>
    /// Start overwrites this with GetComponent, so a value assigned in the inspector does not
    /// survive Start.
    /// </summary>
    public OnPath onPath;
    protected GameObject parentChunkObject;

    public STATE state;

    [Header("GENERIC SETTINGS")]
    public bool killOnTouch = true;
    /// <summary>
    /// When true, die disables every Collider2D, so the raised gravity drops the body through the
    /// level. When false, the colliders stay on.
    /// </summary>
    public bool fallThoughWorld = true;
    public bool goingRight;
    /// <summary>
    /// Without this flag no contact counts as a stomp, so even a downward landing falls to the
    /// touch branch.
    /// </summary>
    public bool stompable;
    public bool dead;
    /// <summary>
    /// With an Enrage component present, stomps, power-ups, invincibility and robot fruit call
    /// GoEnraged. In KillByInvincibility and KillByRobotFruit that call replaces the damage
    /// entirely.
    /// </summary>
    public bool shouldEnrage = false;

    /// <summary>
    /// Lets the shield, and invincibility when invincibleKillable is false, make the enemy passable
    /// instead of killing it.
    /// </summary>
    public bool canBeDisabled = false;
    public bool isSpring;
    public bool isZombie;
    public bool canKillMuscleYolk = false;

    [Header("Dizzy State")]
    public bool canDizzyMuscleYolk = false;
    [ShowIf("canDizzyMuscleYolk")]
    public GameObject dizzyStarsPrefab;
    [ShowIf("canDizzyMuscleYolk")]
    public Transform dizzyStarsPoint;
    /// <summary>
    /// Static, so it applies to every enemy at once. It sets both the wake-up delay and the
    /// lifetime passed to the dizzy stars.
    /// </summary>
    public static float DIZZY_TIME = 5.0f;

    /// <summary>
    /// Each damaging stomp removes one point, and the enemy dies at zero or below. Example: health
    /// 2 survives the first stomp at 1 and dies on the second at 0. Power-up, invincibility and
    /// muscle yolk kills set it straight to -1.
    /// </summary>
    public int health = 1;
    /// <summary>
    /// Passed to Player.instance.Stomp on every stomp, including stomps that deal no damage.
    /// </summary>
    public float bounceForce = 300;

    /// <summary>
    /// die replaces the velocity with (0, 200) when this is set.
    /// </summary>
    public bool hopOnDeath = true;

    public bool petKillable = true;
    public bool invincibleKillable = true;
    public bool muscleYolkKillable = true;
    public bool robotFruitKillable = true;

    public bool haveStompFreeze = true;

    [Header("EXPLODE")]
    public bool exploding = false;
    /// <summary>
    /// Seconds of accumulated fixed-step time before the fuse blows.
    /// </summary>
    public float explodeDelay = 1.0f;
    /// <summary>
    /// Compared against a squared distance, so 50 kills the player within 50 units (2500 squared).
    /// </summary>
    public float explodeRange = 50.0f;
    /// <summary>
    /// Lets the fuse wobble the x and y scale while it counts.
    /// </summary>
    public bool warpShape = true;

    /// <summary>
    /// Must hold at least two entries for JUMPER and three for FLYER. Index 0 is also read by the
    /// pauseOnSpawn sound check whatever the mode.
    /// </summary>
    public GameObject[] EnemiesToSpawn;
    /// <summary>
    /// Used only by the WALKER branch: it marks the child's appear effect finished so the effect is
    /// skipped.
    /// </summary>
    public bool instantSpawn;
    /// <summary>
    /// Incremented once per spawn and compared with spawnMax.
    /// </summary>
    protected int spawnCount;
    /// <summary>
    /// Delays each spawn by pauseWindupTime after the timer fires.
    /// </summary>
    public bool pauseOnSpawn = false;
    /// <summary>
    /// True between a timer firing and the end of the wind-up under pauseOnSpawn.
    /// </summary>
    protected bool windingup = false;
    protected bool deltaWindup = false;
    protected bool slowed = false; 
    
    [Header("SPAWNER SETTINGS")]
    public SPAWNING spawning = SPAWNING.NOTHING;
    /// <summary>
    /// Seconds between spawn attempts, measured from lastSpawn.
    /// </summary>
    public float spawnTimer = 5.0f;
    /// <summary>
    /// Zero or negative means no limit.
    /// </summary>
    public int spawnMax = 3;
    /// <summary>
    /// Wind-up length under pauseOnSpawn; SpawnPause also holds slowed for twice this time.
    /// </summary>
    public float pauseWindupTime = 1.0f;

    [Header("MELEE ATTACK SETTINGS")]
    public bool melee = false;
    /// <summary>
    /// Lets a melee enemy that sees the player behind it flip around and attack.
    /// </summary>
    public bool turnsAround;
    /// <summary>
    /// Contacts on this object never count as stomps. Its layer follows TurnCollisionPassable and
    /// EndCollisionPassable, and setMeleeScale resizes it.
    /// </summary>
    public SpriteRenderer meleeSprite;
    /// <summary>
    /// This is the melee sprite's scale, not the enemy's. backup captures it and reset restores it.
    /// </summary>
    protected Vector3 originalScale;
    /// <summary>
    /// Ray lengths for the front and back sight checks.
    /// </summary>
    public float frontDistance = 10f;
    public float backDistance = 10f;
    /// <summary>
    /// Local x offset of the ray origins: forward for the front check, backward for the back check.
    /// </summary>
    public float offsetDistance = 5f;
    protected bool attackingFront;

    [Header("SHOOTING ATTACK SETTINGS")]
    public bool shooting = false;
    /// <summary>
    /// When true, FixedUpdate only starts the shooting animation and creates no projectile itself.
    /// When false, it fires a shot aimed at the player.
    /// </summary>
    public bool inFrontOnly = true;
    public GameObject objectToShoot;

    //internal variables for delta
    protected float attackingCnt;
    /// <summary>
    /// Set to 60 on a stomp. Any positive value forces STOMPED and locks movement until endStomped.
    /// </summary>
    protected int stompedCnt;
    /// <summary>
    /// Fuse step counter: zero means no fuse, and while positive it rises by one per fixed step and
    /// drives the wobble.
    /// </summary>
    protected int explodingCnt;
    /// <summary>
    /// Seconds the fuse has run, compared with explodeDelay.
    /// </summary>
    protected float explodeClock;

    protected float windupStart;
    /// <summary>
    /// Start sets this to Time.time + 1, so the first spawn waits an extra second. Example:
    /// spawnTimer 5 and Start at t=0 give a first spawn once t exceeds 6.
    /// </summary>
    protected float lastSpawn;
    /// <summary>
    /// A value of 360 means turn upright by rotating forward; updateRotation turns it into 0 near
    /// upright.
    /// </summary>
    protected float targetRotation;
    /// <summary>
    /// Cleared at the start of every FixedUpdate and set by changeDirection, so it reports only a
    /// flip made since the current step began.
    /// </summary>
    protected bool directionChanged;
    protected int randSeed;

    protected TileMap tileMap;
    /// <summary>
    /// Static and shared by all enemies. It is looked up by name in Awake and Start and becomes the
    /// parent of JUMPER, WALKER and FLYER spawns, so an object with that name must exist when those
    /// spawners fire.
    /// </summary>
    public static GameObject spawnedEnemies;

    public float LastSpawn { get => lastSpawn;
        set => lastSpawn = value; }
    public int RandSeed { get => randSeed;
        set => randSeed = value; }
    /// <summary>
    /// The WALKER spawner copies this to each child and adds the child to enemiesInThisChunk, so a
    /// walker spawner needs a tile map assigned.
    /// </summary>
    public TileMap GetTileMap {
        get => tileMap;
        set => tileMap = value;
    }

    [Header("DEBUG SETTINGS")]
    public bool DEBUG = false;
    public bool mudDebug = false;
    /// <summary>
    /// Set when a muscle yolk attack kills the enemy.
    /// </summary>
    protected bool cancelMovement = false;

    /// <summary>
    /// Holds the real tag while the enemy is dizzy, so EndMuscleYolkDizzy can put it back.
    /// </summary>
    protected string cachedTag = string.Empty;

    //for debug
    float t;

    #region MonoBehaviour

    /// <summary>
    /// Caches the shared spawn parent early; Start repeats the lookup.
    /// </summary>
    public virtual void Awake() 
    {
        spawnedEnemies = GameObject.Find("SpawnedEnemies");
    }

	// Use this for initialization
	protected virtual void Start ()
    {
        // Components are fetched here rather than in Awake, so a subclass that overrides Start
        // must call base before it uses animBase, rb or onPath.
        dead = false;

        animBase = GetComponent<EnemyAnimBase>();
        sprite = GetComponent<SpriteRenderer>();
        enemyOnPath = GetComponent<EnemyOnPath>();
        onPath = GetComponent<OnPath>();
        rb = GetComponent<Rigidbody2D>();

        // Both spawn clocks start one second ahead of now.
        lastSpawn = Time.time + 1;
        windupStart = Time.time + 1;

        spawnedEnemies = GameObject.Find("SpawnedEnemies");

        // backup runs last because it reads rb and animBase, which are assigned above.
        backup();
	}

    /// <summary>
    /// Empty hook for subclasses.
    /// </summary>
    public virtual void Update()
    {
    }

	/// <summary>
	/// The sections run in a fixed order and later ones overwrite state: STOMPED, then ATTACKING or
	/// SHOOTING, then DYING. A dead enemy therefore always ends the step in DYING, whatever
	/// happened earlier in the step.
	/// </summary>
	protected virtual void FixedUpdate ()
    {
        directionChanged = false;
        Vector3 currentScale = transform.localScale;
        // While stomped, the y scale keeps its squash. Otherwise it is forced back to 1 every
        // step.
        if (stompedCnt>0)
        {
            state = STATE.STOMPED;
        }
        else
        {
            currentScale.y = 1.0f;
        }
        transform.localScale = currentScale;
        
        //handle enemies that spawn stuff
        if (spawning != SPAWNING.NOTHING && !dead)
        {
            // Set either by the timer (without pauseOnSpawn) or by the end of a wind-up, so there
            // is at most one spawn per step.
            bool updateSpawn = false;
            //check last spawn 
            if (Time.time - lastSpawn > spawnTimer)
            {
                // Example: with spawnMax 3, spawns happen while spawnCount is 0, 1 or 2 and stop
                // once it reaches 3.
                if (spawnMax > spawnCount || spawnMax <= 0)
                {
                    // Updated even when a wind-up begins, so the next interval counts from the
                    // start of the wind-up, not from the actual spawn.
                    lastSpawn = Time.time;
                    updateSpawn = true;

                    // Defers the spawn to the wind-up block below instead of spawning now.
                    if (pauseOnSpawn)
                    {
                        updateSpawn = false;
                        windingup = true;
                        windupStart = Time.time;

                        if (EnemiesToSpawn[0].GetComponent<ShellFragments>()!=null)
                        {
                            SoundManager.instance.playSoundInRange("bird_lay",transform.position,0.4f);
                        }
                    }
                }
            }

            //pausestep
            if (windingup)
            {
                // With pauseWindupTime 0, the wind-up ends in the same step it started, so the
                // spawn is not delayed.
                if (Time.time-windupStart >= pauseWindupTime)
                {
                    updateSpawn = true;
                    windingup = false;
                }
            }

            if (updateSpawn)
            {
                // Counted before instantiation, for every mode including OBJECT.
                spawnCount++;
                //set spawn to current position, fire walker in the airs
                if (spawning == SPAWNING.JUMPER)
                {
                    GameObject n = Instantiate(EnemiesToSpawn[1], transform.position, transform.rotation);
                    Vector3 v = 10f * transform.up;
                    n.GetComponent<Rigidbody2D>().velocity = v;
                    n.transform.SetParent(spawnedEnemies.transform);
                    Debug.Log("spawn:" + v);
                    // The turn direction depends on the spawner's angle. At z=30 the target is 0
                    // and updateRotation turns back 10 degrees per call. At z=330 the target is
                    // 360 and it turns forward until it wraps past 0.
                    if (transform.rotation.eulerAngles.z < 180f)
                    {
                        n.GetComponent<EnemyBase>().setTargetRotation(0);
                    }
                    else
                    {
                        n.GetComponent<EnemyBase>().setTargetRotation(360);
                    }

                }
                else if (spawning == SPAWNING.WALKER)
                {
                    // Launched 100 units along the spawner's up axis, combined through
                    // RalnozoUtils.Mult with the normalized local scale.
                    var newThing = Instantiate(EnemiesToSpawn[0], transform.position, transform.rotation);
                    Vector3 v = 100f * RalnozoUtils.Mult(this.transform.up, this.transform.localScale.normalized);
                    newThing.GetComponent<Rigidbody2D>().velocity = v; 
                    newThing.transform.SetParent(spawnedEnemies.transform);
                    if (GetComponent<ChickenSpawning>()!=null)
                    {
                        SoundManager.instance.playSoundInRange("chicken_lay", transform.position, 0.8f, false, 1, true);
                    }
                    newThing.GetComponent<EnemyBase>().GetTileMap = tileMap;

                    // Only walker spawns are handed the tile map and registered in the chunk's
                    // enemy list.
                    tileMap.enemiesInThisChunk.Add(newThing);

                    if (instantSpawn)
                    {
                        newThing.GetComponent<EnemyAnimBase>().playingAppear = EnemyAnimBase.EFFECT_STATE.FINISHED;
                        newThing.GetComponent<EnemyAnimBase>().shouldPlayAppear = false;
                    }
                }
                else if (spawning == SPAWNING.FLYER)
                {
                    // Launched at 100 along up, ten times the jumper's speed, using the same
                    // upright-turn choice as the jumper.
                    GameObject n = Instantiate(EnemiesToSpawn[2], transform.position, transform.rotation);
                    Vector3 v = 100f * transform.up;
                    n.GetComponent<Rigidbody2D>().velocity = v;
                    n.transform.SetParent(spawnedEnemies.transform);
                    Debug.Log("spawn:" + v);
                    if (transform.rotation.eulerAngles.z < 180f)
                    {
                        n.GetComponent<EnemyBase>().setTargetRotation(0);
                    }
                    else
                    {
                        n.GetComponent<EnemyBase>().setTargetRotation(360);
                    }

                }
                else if (spawning == SPAWNING.OBJECT)
                {
                    // Objects spawn unrotated and unparented. They get no tile map and no rotation
                    // target.
                    GameObject newThing = Instantiate(EnemiesToSpawn[0], transform.position, Quaternion.identity);

                    if (newThing.GetComponent<ShellFragments>()!=null)
                    {
                        SoundManager.instance.playSoundInRange("chicken_lay", transform.position, 0.8f, false, 1, true);
                    }
                }
            }
        }

        if (explodingCnt > 0)
        {
            // Example with a 0.02 fixed step: explodeClock starts at 0.01, so the default 1.0
            // delay is passed after 50 steps (0.01 + 50 × 0.02 = 1.01).
            explodeClock += Time.fixedDeltaTime;
            explodingCnt++;
            if (warpShape)
            {
                // The x period is 50 steps and the y period is 100 steps. Example: at explodingCnt
                // 25, x = 1 + 0.5·cos(π) = 0.5 and y = 1 + 0.5·sin(π/2) = 1.5.
                currentScale.x = (1.0f + 0.5f * Mathf.Cos(explodingCnt / 50.0f * 2.0f * Mathf.PI));
                currentScale.y = (1.0f + 0.5f * Mathf.Sin(explodingCnt / 100.0f * 2.0f * Mathf.PI));
            }
            if (explodeClock > explodeDelay)
            {
                //EXPLODE
                SoundManager.instance.playSound("bomb_explosion");

                explodeClock = 0;
                explodingCnt = 0;

                // A squared distance compared with a squared range gives the same result as
                // comparing plain distances, without a square root.
                float dist = (Player.instance.transform.position - transform.position).sqrMagnitude;
                Shake.Instance.DoShakeRotation(0.2f, 15.0f, 100);
                Debug.DrawLine(transform.position, transform.position + (Vector3.right * 100.0f), Color.magenta, 1.0f);

                if (dist < explodeRange*explodeRange)
                {
                    //Player kill
                    Player.instance.StartDeath(false);
                }

                //Enemy kill
               die();
            }
            // Writes back the wobble computed above, including on the step the bomb goes off.
            transform.localScale = currentScale;
        }

        //handle shooting
        if (shooting)
        {
            // attackingCnt is set when a shot starts, so no new shot starts until endShooting
            // clears it.
            if (canUpdatePosition())
            {
                if (inFrontOnly)
                {
                    // The player must be within 25 units vertically and less than 200 units ahead
                    // in the facing direction. Example: facing right, dx 150 and dy 10 starts a
                    // shot, while dx -50 does not.
                    if (Mathf.Abs(transform.position.y - Player.instance.transform.position.y) < 25)
                    {
                        bool canShoot = false;
                        float dx = Player.instance.transform.position.x - this.transform.position.x;
                        if (goingRight)
                        {
                            if (dx > 0 && dx < 200f)
                            {
                                canShoot = true;
                            }
                        }
                        else
                        {
                            if (dx < 0 && dx > -200)
                            {
                                canShoot = true;
                            }
                        }

                        if (canShoot)
                        {
                            attackingCnt = 1.0f;
                            animBase.setShootingAnimation();
                        }
                    }
                }
                else
                {
                    //check close distance
                    float len = (this.transform.position - Player.instance.transform.position).magnitude;

                    // Fires directly in this step at speed 50 toward the player when within 100
                    // units.
                    if (len < 100)
                    {
                        Vector3 dir = Player.instance.transform.position - this.transform.position;
                        dir.Normalize();

                        //fire projectile
                        GameObject n = Instantiate(objectToShoot, this.transform.position, Quaternion.identity);
                        n.GetComponent<Rigidbody2D>().velocity = 50 * dir;
                        attackingCnt = 1.0f;
                        animBase.setShootingAnimation();
                        SoundManager.instance.playSound("trunky_shot");
                    }
                }
            }

            // Runs every step while shooting is on, so SHOOTING stays in state as long as
            // attackingCnt is positive.
            updateShooting();
        }

        //handle melee
        if (melee)
        {
            // The front check comes first. The back check runs only when the front check fails and
            // turnsAround is set.
            if (checkIfEnemySeesPlayerInFront())
            {
                if (canUpdatePosition())
                {
                    SoundManager.instance.playDelayedSound("tongue", 0.3f, 0.8f);
                    animBase.setAttackAnimation();
                    attackingCnt = 1;
                    attackingFront = true;
                }
            }
            else
            {
                if (turnsAround)
                {
                    if (checkIfEnemySeesPlayerBehind())
                    {
                        if (canUpdatePosition())
                        {
                             //Play animation
                            SoundManager.instance.playDelayedSound("tongue", 0.3f, 0.8f);
                            animBase.setAttackAnimation();
                            // changeDirection is called before attackingCnt is set, because it
                            // returns early when canUpdatePosition is false.
                            changeDirection();
                            attackingCnt = 1;
                            attackingFront = true;
                        }
                    }
                }
            }

            // Runs every melee step, keeping ATTACKING in state while attackingCnt is positive.
            updateAttacking();
        }

        // h is positive when the player is above. The dead enemy is deactivated, not destroyed,
        // once the player is more than chunkMaxSize + 10 above it.
        if (dead)
        {
            state = STATE.DYING;
            //clip in from the top
            float h = Player.instance.transform.position.y - transform.position.y;
            if(h > Level.chunkMaxSize+10f)
            {
               this.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Does nothing while canUpdatePosition is false. In IDLE or dizzy states it keeps the
    /// direction but still plays the helmet sound for a head-only skull soldier.
    /// </summary>
    public void changeDirection()
    {
        if (DEBUG)
            Debug.Log("DIR CHANGE!");

        if (!canUpdatePosition())
        {
            return;
        }

        if (CanChangeDirection())
        {
            goingRight = !goingRight;
            directionChanged = true; //order matters, must happen first
        }

        EnemyAnimSkullSoldier pgo = GetComponent<EnemyAnimSkullSoldier>();
        if (pgo != null && pgo.headOnly == true)
        {
            SoundManager.instance.playSoundInRange("helmet_bounce", transform.position, 0.5f);
        }
    }


    /// <summary>
    /// Blocks flips during IDLE, DIZZY and DIZZY_WAKEUP.
    /// </summary>
    private bool CanChangeDirection()
    {
        if (state == STATE.IDLE)
        {
            return false;
        }
        if (state == STATE.DIZZY)
        {
            return false;
        }
        if (state == STATE.DIZZY_WAKEUP)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Like CanChangeDirection, but TURNING is also rejected.
    /// </summary>
    protected bool CanStateBeWalking()
    {
        if (state == STATE.IDLE)
        {
            return false;
        }
        if (state == STATE.TURNING)
        {
            return false;
        }
        if (state == STATE.DIZZY)
        {
            return false;
        }
        if (state == STATE.DIZZY_WAKEUP)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The tag check uses Contains, so any tag that includes "Player" qualifies.
    /// </summary>
    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag.Contains("Player"))
        {
            //figure out if collision is from player above.
            int contactCntStomp = 0;

            int contactCnt = 0;
            foreach (ContactPoint2D contact in collision.contacts)
            {
                // A contact counts toward a stomp only if its normal has no upward part and the
                // player's DeltaVelocity points within about 78 degrees of straight down (dot
                // above 0.2). Example: (1,-1) gives 0.71 and passes; (1,-0.1) gives 0.10 and
                // fails.
                if (Vector3.Dot(contact.normal, new Vector3(0.0f, -1.0f)) >= 0.0f)
                {
                    if(Vector2.Dot(Player.instance.DeltaVelocity.normalized, Vector2.down) > 0.2f)
                    {
                        contactCntStomp++;
                    }
                }

                contactCnt += 1;
                // Invincibility, or a shield or muscle yolk big state against a spring or zombie,
                // counts every contact as a stomp whatever its direction.
                if(Player.instance.IsInvincible() || (Player.instance.IsShieldActive() && (isSpring || isZombie)) || (Player.instance.IsMuscleYolkBigState() && (isSpring || isZombie)))
                {
                    contactCntStomp += 1;
                }
            }

            //special case for melee so that stepping on the collider doesn't make it a stomp 
            if (collision.contacts.Length>0 && meleeSprite!=null && meleeSprite.gameObject == collision.contacts[0].otherCollider.gameObject)
            {
                // If the first contact is on the melee sprite, every stomp count is dropped,
                // including the forced ones above, and the contact falls to the touch branch.
                contactCntStomp = 0;
            }

            

            //one normal pointing up =  good contact. 2 = bad contact
            //if player is above, then dead
            if (contactCntStomp >= 1 && stompable)
            {
                // The hit sound plays even when KillWithStomp later refuses to deal damage.
                SoundManager.instance.playSound("enemy_hit3");

                if (ShouldEnrage())
                {
                    Enrage enr = GetComponent<Enrage>();
                    if (enr != null)
                    {
                        enr.GoEnraged();
                    }
                }

                PlayerStomp();

                // Reached after every stomp. If PlayerStomp dealt no damage, health is unchanged
                // and only an enemy already at zero or below goes on to die or explode here.
                if (health <= 0)
                {
                    Shake.Instance.DoShakeRotation(0.2f, 3.0f, 100);
                    ScreenFlash.instance.flashScreen();
                    
                    if (exploding)
                    {
                        SoundManager.instance.playDelayedSound("bomb_warning", 0.82f, 0.8f);
                        // Same fuse start as triggerBomb: the clock begins just above zero.
                        explodingCnt = 1;
                        explodeClock = 0.01f;
                    }
                    else
                    {
                        die();
                    }
                }
            }
            else
            {
                //otherwise explode if not stomp. this makes it so that you gotta stop and think. otherwise they'll be too annoying
                if (this.exploding)
                {
                    // The exploding enemy dies at once on a side touch, and the code continues to
                    // the touch-kill check below.
                    this.gameObject.layer = LayerMask.NameToLayer("passableEnemy");
                    die();
                    Shake.Instance.DoShakeRotation(0.2f, 15.0f, 100);
                    SoundManager.instance.playSound("bomb_explosion");
                }

                // player kills by diving in, except for munchers that don't (they just get roof/stuck underneath).
                if(stompedCnt == 0)
                {
                    // A freshly stomped enemy (stompedCnt still positive) never kills on touch.
                    Player player = Player.instance;
                    if(player != null)
                        if(killOnTouch && CanKillMuscleYolk(player))
                            player.StartDeath(false);
                }
            }
         }
    }

    /// <summary>
    /// Enraging is off against a big muscle yolk when the enemy can be made dizzy.
    /// </summary>
    private bool ShouldEnrage()
    {
        if(Player.instance.IsMuscleYolkBigState() && canDizzyMuscleYolk)
        {
            return false;
        }
        return shouldEnrage;
    }

    /// <summary>
    /// Returning false makes PlayerStomp only bounce the player. shouldEnrage enemies take damage
    /// even when stompable is false.
    /// </summary>
    private bool KillWithStomp()
    {
        if (Player.instance.IsMuscleYolkBigState() && canDizzyMuscleYolk)
        {
            return false;
        }
        if (shouldEnrage)
        {
            return true;
        }
        return stompable;
    }

    /// <summary>
    /// The enemy may kill the player on touch unless the player is in big state; in that state it
    /// may kill only if canKillMuscleYolk is set.
    /// </summary>
    private bool CanKillMuscleYolk(Player p)
    {
        if(!p.IsMuscleYolkBigState())
        {
            return true;
        }
        return canKillMuscleYolk;
    }
    
	
    /// <summary>
    /// The bounce always happens first. Damage, the stomped lock and the passable layer follow only
    /// when KillWithStomp allows.
    /// </summary>
    private void PlayerStomp()
    {
        Player.instance.Stomp(bounceForce, haveStompFreeze);

        if (!KillWithStomp())
        {
            return;
        }

        stompedCnt = 60;
        animBase.setStompAnimation();

        gameObject.layer = LayerMask.NameToLayer("passableEnemy");

        health--;
    }

    /// <summary>
    /// With target 360, updateRotation turns forward until the angle wraps to about 0.
    /// </summary>
    public void ResetAutoRotate()
    {
        targetRotation = 360;
    }

    /// <summary>
    /// Turns at most 10 degrees per call toward targetRotation. eulerAngles.z is read in the range
    /// 0 to 360, and diff is measured from that value.
    /// </summary>
    protected void updateRotation()
    {
        //rotate towards the target rotation
        float c = transform.rotation.eulerAngles.z;
        // Once the angle has wrapped to within 1 degree of 0, the 360 target becomes 0, so the
        // turn stops instead of carrying on.
        if (targetRotation==360 && Mathf.Abs(c) <1)
        {
            targetRotation = 0;
        }

        float diff = targetRotation - c;

        if (t != c)
        {
            t = c;
        }
        
        //the 1 here is 0.5% ? messing with it changes boxhead's top and bottom arc
        float limit = 10f / 1f; 
        
        // Clamps the step to plus or minus 10 degrees. Example: diff -30 becomes -10 and diff 4
        // stays 4.
        if (diff < 0)
        {
            if (diff < -limit)
            {
                diff = -limit;
            }
        }
        else if (diff > 0)
        {
            if (diff >= limit)
            {
                diff = limit;
            }
        }
        transform.Rotate(0, 0, diff);

        // Keeps negative targets in the range 0 to 360 for the next call.
        if (targetRotation < 0)
        {
            targetRotation += 360;
        }
    }

    public void setTargetRotation(float target)
    {
        targetRotation = target;
    }

    public void setDirection(bool right)
    {
        goingRight = right;
    }

    /// <summary>
    /// Any fuse, attack, stomp lock or death freezes movement, attacks and direction changes.
    /// </summary>
    public bool canUpdatePosition()
    {
        if (explodingCnt > 0)
        {
            return false;
        }
        if (attackingCnt > 0)
        {
            return false;
        }
        if (stompedCnt > 0)
        {
            return false;
        }
        if (dead)
        {
            return false;
        }
        return true;

    }

    /// <summary>
    /// dead is set before anything else. Gravity is raised to 100 and the body made non-kinematic
    /// so it falls. GetComponent is used here instead of the cached rb, so a Rigidbody2D must be
    /// attached.
    /// </summary>
    public void die()
    {
        //stop reacting to other things when dead
        Collider2D[] col = GetComponents<Collider2D>();
        dead = true;

        if (fallThoughWorld == true)
        {
            foreach (Collider2D c in col)
            {
                c.enabled = false;
            }
        }

        GetComponent<Rigidbody2D>().gravityScale = 100;

        GetComponent<Rigidbody2D>().isKinematic = false;

        if (hopOnDeath)
        {
            Vector3 deathVector = GetComponent<Rigidbody2D>().velocity;

            deathVector.y = 200.0f;
            deathVector.x = 0;
            GetComponent<Rigidbody2D>().velocity = deathVector;
        }

        animBase.setDyingAnimation();
    }

    /// <summary>
    /// Unlike KillByInvincibility, enraging does not prevent the kill here: health is always forced
    /// to -1.
    /// </summary>
    public void powerUpContact()
    {
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");

        if (shouldEnrage)
        {
            Enrage enr = GetComponent<Enrage>();
            if (enr != null)
            {
                enr.GoEnraged();
            }
        }
        health = -1;
        SoundManager.instance.playSound("enemy_hit3");

        stompedCnt = 60;
        animBase.setStompAnimation();

        Debug.Log("health " + health);
        if (health <= 0)
        {
            Shake.Instance.DoShakeRotation(0.2f, 3.0f, 100);
            ScreenFlash.instance.flashScreen();

            die();

            // For exploding enemies the fuse is started after die, so dead is already true while
            // it runs.
            if (exploding)
            {
                triggerBomb();
            }
        }
    }

    //Called a lot
    public bool ShouldChangeForInvincibility()
    {
        if(CanBeDisabledByInvincibility())
        {
            return true;
        }
        return false;
    }

    //Only called when ShouldChagneForInvincibility is true
    public void MakeInvincibilityChanges()
    {
        TurnCollisionPassable();
    }

    /// <summary>
    /// Kills only when invincibleKillable is set and the enemy is alive; disabling is handled
    /// separately through MakeInvincibilityChanges.
    /// </summary>
    public void InvinciblePlayerContact()
    {
        if(CanBeKillByInvincibility())
        {
            KillByInvincibility();
        }
    }

    //When killed by invincibility, it does everything a powerup would do independent of invincibility property
    protected virtual void KillByInvincibility()
    {
        // The layer turns passable before the enrage check, so an enraged enemy also becomes
        // passable even though it takes no damage.
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        if (shouldEnrage)
        {
            Enrage enr = GetComponent<Enrage>();
            if (enr != null)
            {
                enr.GoEnraged();
                return;
            }
        }
       
        health = -1;
        SoundManager.instance.playSound("enemy_hit3");

        stompedCnt = 60;
        animBase.setStompAnimation();

        if (health <= 0)
        {
            Shake.Instance.DoShakeRotation(0.2f, 3.0f, 100);
            ScreenFlash.instance.flashScreen();

            if (exploding)
            {
                triggerBomb();
            }
            else
            {
                die();
            }
        }
    }

    //Return true if the enemy is disabled
    private bool CanBeDisabledByInvincibility()
    {
        // Disabling requires invincibleKillable to be false, so one enemy is never both killed and
        // disabled by invincibility.
        return this.dead == false 
               && invincibleKillable == false 
               && canBeDisabled;
    }

    private bool CanBeKillByInvincibility()
    {
        return dead == false 
               && invincibleKillable;
    }

    public bool ShouldChangeForShield()
    {
        if(CanBeDisabledByShield())
        {
            return true;
        }
        return false;
    }

    private bool CanBeDisabledByShield()
    {
        // Unlike invincibility, the shield disables any live enemy with canBeDisabled, whatever
        // its killable flags.
        return this.dead == false
               && canBeDisabled;
    }

    public void MakeShieldChanges()
    {
        TurnCollisionPassable();
    }

    public void RobotFruitContact()
    {
        // Acts only on a live enemy with robotFruitKillable set.
        if (CanBeKillByFireFruit())
        {
            KillByRobotFruit();
        }
        

    }

    protected virtual void KillByRobotFruit()
    {
        // Adds a Rigidbody2D if none was cached, so the later death fall has a body to move.
        if (rb == null)
        {
            this.gameObject.AddComponent<Rigidbody2D>();
            rb = GetComponent<Rigidbody2D>();
        }
        

        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        if (shouldEnrage)
        {
            Enrage enr = GetComponent<Enrage>();
            if (enr != null)
            {
                enr.GoEnraged();
                return;
            }
        }
        //laser fruit kills but doesn't bounce player
        health = isZombie == true ? -1 : health - 1; //Kill zombies in a single hit with laser fruit to avoid the fruit stuck together
        SoundManager.instance.playSound("enemy_hit3");

        stompedCnt = 60;
        animBase.setStompAnimation();

        if (health <= 0)
        {
            Shake.Instance.DoShakeRotation(0.2f, 3.0f, 100);
            ScreenFlash.instance.flashScreen();

            if (exploding)
            {
                triggerBomb();
            }
            else
            {
                die();
            }
        }
    }

    private bool CanBeKillByFireFruit()
    {
        return dead == false 
               && robotFruitKillable;
    }

    /// <summary>
    /// Freezes physics and pauses the animator. MuscleYolkAttack resumes the animations.
    /// </summary>
    public virtual void MuscleYolkStop()
    {
        StopMovementCompletely();
        if(animBase)
        {
            animBase.StopAll();
        }
    }

    /// <summary>
    /// Adds a Rigidbody2D if missing, then freezes every axis and zeroes linear and angular
    /// velocity.
    /// </summary>
    private void StopMovementCompletely()
    {
        if(rb == null)
        {
            gameObject.AddComponent<Rigidbody2D>();
            rb = GetComponent<Rigidbody2D>();
        }
        rb.constraints = RigidbodyConstraints2D.FreezeAll;
        rb.mass = 1f;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0f;
    }

    /// <summary>
    /// Replaces FreezeAll with FreezeRotation only; the mass set by StopMovementCompletely stays at
    /// 1.
    /// </summary>
    private void ResumeMovement()
    {
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
    }

    /// <summary>
    /// Dizzy-capable enemies skip all damage here and go dizzy instead.
    /// </summary>
    public void MuscleYolkAttack(Vector2 hitVector)
    {
        if(canDizzyMuscleYolk)
        {
            StartMuscleYolkDizzy();
            return;
        }

        gameObject.layer = LayerMask.NameToLayer("passableEnemy");

        health = -1;
        SoundManager.instance.playSound("enemy_hit3");

        stompedCnt = 60;
        // The animations are resumed first because MuscleYolkStop paused them; the dying and
        // stomped animations then run on real time.
        animBase.ResumeAll();
        animBase.UseRealTimeForDyingAndStomped();
        animBase.setStompAnimation();

        if (health <= 0)
        {
            Shake.Instance.DoShakeRotation(0.2f, 3.0f, 100);
            ScreenFlash.instance.flashScreen();

            DieByMuscleYolkAttack(hitVector);
        }
    }

    /// <summary>
    /// Unlike die, this always disables the colliders, leaves gravityScale unchanged and throws the
    /// body along hitVector as an impulse.
    /// </summary>
    private void DieByMuscleYolkAttack(Vector2 hitVector)
    {
        dead = true;
        cancelMovement = true;

        Collider2D[] col = GetComponents<Collider2D>();
        foreach (Collider2D c in col)
        {
            c.enabled = false;
        }

        rb.Sleep();
        rb.mass = 1;
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.AddForce(hitVector, ForceMode2D.Impulse);
        
        animBase.setDyingAnimation();
    }

    private bool IsDizzy()
    {
        if(state == STATE.DIZZY || state == STATE.DIZZY_WAKEUP)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A dizzy enemy is immune. A dizzy-capable enemy returns true without checking dead or
    /// muscleYolkKillable.
    /// </summary>
    public bool CanBeAttackByMuscleYolk()
    {
        if(IsDizzy())
        {
            return false;
        }
        if(canDizzyMuscleYolk)
        {
            return true;
        }

        return this.dead == false 
               && muscleYolkKillable;
    }
   
    //DIZZY STUFF
    private void StartMuscleYolkDizzy()
    {
        // The dizzy sequence: DIZZY now, then after DIZZY_TIME a DOTween delayed call, set to
        // ignore time scale, switches to DIZZY_WAKEUP. EndMuscleYolkDizzy later restores the tag
        // and constraints but leaves state unchanged.
        SoundManager.instance.playSound("enemy_hit3");

        Shake.Instance.DoShakeRotation(0.2f, 3.0f, 100);
        ScreenFlash.instance.flashScreen();

        animBase.ResumeAll();

        state = STATE.DIZZY;

        // The tag must be cached before it is overwritten, because EndMuscleYolkDizzy restores
        // whatever is stored here.
        cachedTag = gameObject.tag;
        gameObject.tag = "Default"; //hack to get the muscle yolkc rasher chasing them ASAP

        CreateDizzyStars();

        DOVirtual.DelayedCall(DIZZY_TIME, MuscleYolkDizzyWakeUp, true);
    }

    /// <summary>
    /// Requires both dizzyStarsPrefab and dizzyStarsPoint to be assigned. The stars get the same
    /// duration as the dizzy timer.
    /// </summary>
    private void CreateDizzyStars()
    {
        GameObject dizzyStarsObject = GameObject.Instantiate(dizzyStarsPrefab, dizzyStarsPoint.position, Quaternion.identity);
        DizzyStars dizzyStars = dizzyStarsObject.GetComponent<DizzyStars>();
        dizzyStars.Init(DIZZY_TIME);
    }

    private void MuscleYolkDizzyWakeUp()
    {
        state = STATE.DIZZY_WAKEUP;
        animBase.SetDizzyWakeUpAnimation();
    }

    public void EndMuscleYolkDizzy()
    {
        gameObject.tag = cachedTag;
        ResumeMovement();
    }

    /// <summary>
    /// The melee sprite goes passable too, so a player who cannot be harmed passes through both
    /// colliders.
    /// </summary>
    public void TurnCollisionPassable()
    {
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        if (meleeSprite)
        {
            meleeSprite.gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        }
    }

    /// <summary>
    /// Restores the normal layers, with the melee sprite going to its own melee layer.
    /// </summary>
    public void EndCollisionPassable()
    {
        gameObject.layer = LayerMask.NameToLayer("enemy");
        if (meleeSprite)
        {
            meleeSprite.gameObject.layer = LayerMask.NameToLayer("melee");
        }
    }


    /// <summary>
    /// The clock starts at 0.01, not 0, matching the fuse start in the stomp path.
    /// </summary>
    private void triggerBomb()
    {
        SoundManager.instance.playDelayedSound("bomb_warning", 0.82f, 0.8f);
        explodingCnt = 1;
        explodeClock = 0.01f;
    }

    /// <summary>
    /// Snapshots the values reset restores. Gravity is recorded only when rb exists; otherwise
    /// reset also skips it.
    /// </summary>
    public virtual void backup()
    {
        backupLocalPosition = transform.localPosition;

        backupLocalScale = transform.localScale;

        backupRotation = transform.rotation;

        backupGoingRight = goingRight;

        backupStompedCnt = stompedCnt;

        backupExplodingCnt = explodingCnt;

        if (rb)
        {
            backupGravity = rb.gravityScale;
        }

        backupTargetRotation = targetRotation;

        backupHealth = health;

        backupInitialState = state;

        if (meleeSprite)
        {
            originalScale = meleeSprite.transform.localScale;
        }

        if (animBase)
        {
            animBase.extraBackup();
        }
	}

    protected Vector3 backupPosition;
    protected Vector3 backupLocalPosition;
    protected Vector3 backupLocalScale;
    protected Quaternion backupRotation;
    protected bool backupGoingRight;
    protected int backupStompedCnt;
    protected int backupExplodingCnt;
    protected float backupGravity;
    protected float backupTargetRotation;
    protected int backupHealth;
    protected STATE backupInitialState;
    /// <summary>
    /// Besides restoring the snapshot, reset clears attackingCnt and dead, re-enables every
    /// collider, puts the layer back to enemy and sets explodeClock to explodeDelay.
    /// </summary>
    public virtual void reset()
    {
        transform.localPosition = backupLocalPosition;
        transform.localScale = backupLocalScale;
        transform.rotation = backupRotation;
        goingRight = backupGoingRight;
        stompedCnt = backupStompedCnt;
        explodingCnt = backupExplodingCnt;
        targetRotation = backupTargetRotation;
        explodeClock = explodeDelay;
        health = backupHealth;
        if (rb)
        {
            rb.velocity = Vector3.zero;
            rb.gravityScale = backupGravity;
        }
        Collider2D[] col = GetComponents<Collider2D>();
        foreach (Collider2D c in col)
        {
            c.enabled = true;
        }
        attackingCnt = 0;
        dead = false;
        state = backupInitialState;

        if (meleeSprite)
        {
            meleeSprite.transform.localScale = originalScale;
            Debug.Log("RESETTING MELEE SCALE BACK TO " + originalScale);
        }

        animBase.extraReset();

        gameObject.layer = LayerMask.NameToLayer("enemy");
    }

    /// <summary>
    /// Casts two rays backward at local heights 2.2 and 0.2 from an origin offsetDistance behind,
    /// hitting only the player layer.
    /// </summary>
    protected bool checkIfEnemySeesPlayerBehind()
    {
        if (dead)
        {
            return false;
        }
             
        int target = LayerMask.GetMask("player");
        Vector2 deltaTop = new Vector2(-offsetDistance, 2.2f);
        Vector2 deltaTop2 = new Vector2(-offsetDistance, 0.2f);
        Vector3 dir = goingRight ? Vector3.left : Vector3.right;
        RaycastHit2D cast = Physics2D.Raycast(transform.TransformPoint(deltaTop), transform.TransformDirection(dir), backDistance, target);
        RaycastHit2D cast2 = Physics2D.Raycast(transform.TransformPoint(deltaTop2), transform.TransformDirection(dir), backDistance, target);
        
        Debug.DrawRay(transform.TransformPoint(deltaTop), transform.TransformDirection(backDistance * dir), Color.yellow);
        Debug.DrawRay(transform.TransformPoint(deltaTop2), transform.TransformDirection(backDistance * dir), Color.yellow);

        return (cast.collider != null || cast2.collider != null);
    }

    /// <summary>
    /// Like the back check, but it also hits scenery. A scenery hit on either ray hides the player.
    /// Example: the upper ray hits the player and the lower ray hits a wall, so the result is
    /// false.
    /// </summary>
    protected bool checkIfEnemySeesPlayerInFront()
    {
        if (dead)
        {
            return false;
        }
        int target = LayerMask.GetMask("player", "scenery");
        Vector2 deltaTop = new Vector2(offsetDistance, 2.2f);
        Vector2 deltaTop2 = new Vector2(offsetDistance, 0.2f);
        Vector3 dir = goingRight ? Vector3.right : Vector3.left;
        RaycastHit2D cast = Physics2D.Raycast(transform.TransformPoint(deltaTop), transform.TransformDirection(dir), frontDistance, target);
        RaycastHit2D cast2 = Physics2D.Raycast(transform.TransformPoint(deltaTop2), transform.TransformDirection(dir), frontDistance, target);

        Debug.DrawRay(transform.TransformPoint(deltaTop), transform.TransformDirection(frontDistance * dir), Color.blue);
        Debug.DrawRay(transform.TransformPoint(deltaTop2), transform.TransformDirection(frontDistance * dir), Color.blue);

        if((cast.collider && cast.collider.gameObject.layer == LayerMask.NameToLayer("scenery")) || (cast2.collider && cast2.collider.gameObject.layer == LayerMask.NameToLayer("scenery")))
        {
            return false;
        }

        return (cast.collider != null || cast2.collider != null);
    }

    /// <summary>
    /// While attackingCnt is positive this keeps state at ATTACKING every step.
    /// </summary>
    protected void updateAttacking()
    {
        if (attackingCnt > 0)
        {
            //kill
            if (attackingCnt <= 0)
            {
                attackingCnt = 0;
            }
            state = STATE.ATTACKING;
        }
    }

    public void endAttacking()
    {
        attackingCnt = 0;
    }

    public void endShooting()
    {
        attackingCnt = 0;
    }

    /// <summary>
    /// Ends the stomp lock and restores the enemy layer that stomps and hits switched to passable.
    /// </summary>
    public void endStomped()
    {
        stompedCnt = 0;
        gameObject.layer = LayerMask.NameToLayer("enemy");
    }

    /// <summary>
    /// Only x is variable; y is fixed at 0.5 and z at 1.
    /// </summary>
    public void setMeleeScale(float s)
    {
        meleeSprite.transform.localScale = new Vector3(s, 0.5f, 1.0f);
    }

    /// <summary>
    /// Spawns the projectile 15 units ahead and 10 up, moving horizontally at 200 in the facing
    /// direction.
    /// </summary>
    public void shootProjectile()
    {
        float raise = 15f;
        Vector3 raiseVector = new Vector3(goingRight ? raise : -raise, 10f, 0.0f);
        if (goingRight)
        {
            GameObject n = Instantiate(objectToShoot, this.transform.position + raiseVector, Quaternion.identity);
            n.GetComponent<Rigidbody2D>().velocity = 200f * Vector3.right;
        }
        else
        {
            GameObject n = Instantiate(objectToShoot, this.transform.position + raiseVector, Quaternion.identity);
            n.GetComponent<Rigidbody2D>().velocity = 200f * Vector3.left;
        }
        SoundManager.instance.playSound("trunky_shot");
    }

    /// <summary>
    /// Same as updateAttacking, but for SHOOTING.
    /// </summary>
    protected void updateShooting()
    {
        if (attackingCnt > 0)
        {
            //kill
            if (attackingCnt <= 0)
            {
                attackingCnt = 0;
            }
            state = STATE.SHOOTING;
        }
    }

    /// <summary>
    /// Empty hook for subclasses that jump.
    /// </summary>
    public virtual void doJump()
    {

    }

    /// <summary>
    /// Coroutine: holds slowed true for twice pauseWindupTime, then clears it. It has to be started
    /// with StartCoroutine to run.
    /// </summary>
    protected IEnumerator SpawnPause()
    {
        slowed = true;
        yield return new WaitForSeconds(pauseWindupTime * 2);
        slowed = false;
    }

    #endregion

    #region Public functions

    public void setOriginalPosition(Vector3 p)
    {
        originalPosition = p;
    }

    public void setParentChunkObject(GameObject g)
    {
        parentChunkObject = g;
    }

    public void fixOriginalPosition(Vector3 p)
    {
        // Adds the offset to the stored position instead of replacing it.
        originalPosition += p;
    }

    /// <summary>
    /// Empty hook for subclasses.
    /// </summary>
    protected virtual void orientate()
    {

    }

    #endregion

    
}
