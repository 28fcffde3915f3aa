/*
 * Runs an on-path enemy as a timed state machine. It walks as a deadly trigger body, and once the
 * player has spent long enough inside a vertical band it stops and fires spikes from every
 * configured origin. At that moment it becomes a solid walkable body, then recovers and resumes
 * walking. Start enters MOVE, and only MOVE has per-frame logic. Every other state moves on
 * through DOTween delayed calls tagged with this component, and OnDestroy kills them. The cycle is
 * MOVE → PREPARE → SHOOT → RECOVER → RESUME → MOVE; TURN stops, plays the turn animation and
 * returns to MOVE.
 */
using UnityEngine;
using DG.Tweening;

public class TurtleSnailOnPath : WalkerOnPath
{
    /// <summary>
    /// One spike spawn point; orientation is given in the turtle's local space and sprite is passed
    /// on to the spike it launches.
    /// </summary>
    [System.Serializable]
    public struct SpikeOrigin
    {
        public Transform point;
        public Vector2 orientation;
        public Sprite sprite;

        /// <summary>
        /// Hands the spike the point's world position, a world-space direction, the turtle's
        /// rotation, the mirror flag and the pool it was taken from.
        /// </summary>
        public void Shoot(TurtleSpike spike, ObjectPool pool, Transform turtleTransform, bool shouldFlip)
        {
            spike.InitShot(point.position, GetCurrentOrientation(turtleTransform), turtleTransform.rotation, sprite, shouldFlip, pool);
        }
        
        /// <summary>
        /// TransformVector applies the turtle's rotation and scale but not its position, and
        /// normalizing drops the scale's magnitude. With an x scale of -1 and no rotation, local
        /// (1,0) becomes (-1,0).
        /// </summary>
        private Vector2 GetCurrentOrientation(Transform turtleTransform)
        {
            return turtleTransform.TransformVector(orientation).normalized;
        }
    }
    
    /// <summary>
    /// NONE is the default value of currentState, so the first ChangeState(MOVE) in Start is not
    /// skipped. DIZZY and NONE have no enter, update or exit handling here.
    /// </summary>
    public enum State
    {
        NONE,
        MOVE,
        PREPARE,
        SHOOT,
        RECOVER,
        RESUME,
        DIZZY,
        TURN
    }

    /// <summary>
    /// Enabled only between TurnDeadly and TurnWalkable, so it is active only while the body is in
    /// its deadly phase.
    /// </summary>
    public BoxCollider2D extraDeadlyCollider;
    
    [Header("Move State")]
    public float shotTimeInterval;
    public float detectPlayerArea;
    public Transform debugTarget;

    [Header("Stop State")]
    public float stopTime;

    [Header("Shoot State")]
    public float shootTime;
    /// <summary>
    /// createSpikesTime and shootTime are both measured from entering SHOOT, not one after the
    /// other.
    /// </summary>
    public float createSpikesTime;
    public ObjectPool spikesPool;
    public SpikeOrigin[] spikeOrigins;
    
    [Header("Recover State")]
    public float recoverTime;

    [Header("Resume State")]
    public float resumeTime;
	
	[Header("Turn State")]
    public float turnTime;

    /// <summary>
    /// Static, so it is shared by every instance.
    /// </summary>
    private static State initialState = State.MOVE;
    
    private State currentState;
    /// <summary>
    /// Accumulated in-range time, reset only when a volley is triggered.
    /// </summary>
    private float shotTimer;
    private const string deadlyTag = "Spike";
    private const string walkableTag = "Default";
    private Animator anim;
    private BoxCollider2D[] collider2Ds;
    private SpriteRenderer spriteRenderer;
    private OnPath enemyPath;
    
    public override void Awake()
    {
        base.Awake();

        anim = GetComponent<Animator>();
        collider2Ds = GetComponents<BoxCollider2D>();
        spriteRenderer  = GetComponent<SpriteRenderer>();
        enemyPath = GetComponent<OnPath>();
    }

    protected override void Start()
    {
        base.Start();
        
        // currentState is still NONE here, so this runs EnterState(MOVE), which resumes the path
        // and makes the body deadly.
        ChangeState(initialState);
    }

    public override void Update()
    {
        UpdateState();
    }

    private void OnDestroy()
    {
        DOTween.Kill(this);
        spikesPool.DestroyPool();
    }

    private void ChangeState(State newState)
    {
        // Asking for the current state does nothing, so a stray delayed call that requests it
        // causes no exit or re-entry.
        if (currentState.Equals(newState))
        {
            return;
        }
        
        // Exit runs before the assignment so that it handles the state being left.
        ExitState(currentState);
        currentState = newState;
        EnterState(currentState);
    }

    private void UpdateState()
    {
        switch (currentState)
        {
            case State.MOVE:
                MoveStateUpdate();
                break;
            default:
                break;
        }
    }

    private void MoveStateUpdate()
    {
        RefreshShotTimer();
    }

    private void EnterState(State state)
    {
        switch (state)
        {
            case State.MOVE:
                MoveStateEnter();
                break;
            case State.PREPARE:
                PrepareStateEnter();
                break;
            case State.SHOOT:
                ShootStateEnter();
                break;
            case State.RECOVER:
                RecoverStateEnter();
                break;
            case State.RESUME:
                ResumeStateEnter();
                break;
            case State.TURN:
                TurnStateEnter();
                break;
            default:
                break;
        }
    }

    private void MoveStateEnter()
    {
        // Undoes TurnWalkable from the previous SHOOT, so the body is again a set of tagged
        // triggers while it walks.
        TurnDeadly();
        
        onPath.Resume();

        anim.SetBool("Idle", false);
    }

    private void PrepareStateEnter()
    {
        onPath.Stop();

        // The delayed calls are killed only when this object is destroyed, so they can fire after
        // a later state change and force the next state.
        DOVirtual.DelayedCall(stopTime, () =>
        {
            ChangeState(State.SHOOT);
        }).SetId(this);
    }

    private void ShootStateEnter()
    {
        anim.SetBool("Shoot", true);

        DOVirtual.DelayedCall(createSpikesTime, () =>
        {
            // Spikes fire and the body turns solid at the same moment; it stays walkable until
            // MOVE is entered again.
            ShootSpikes();
            TurnWalkable();
        }).SetId(this);
        
        DOVirtual.DelayedCall(shootTime, () =>
        {
            ChangeState(State.RECOVER);
        }).SetId(this);
    }
    
    private void RecoverStateEnter()
    {
        anim.SetBool("Idle", true);
        
        DOVirtual.DelayedCall(recoverTime, () =>
        {
            ChangeState(State.RESUME);
        }).SetId(this);
    }
    
    private void ResumeStateEnter()
    {
        anim.SetBool("Shoot", false);
        
        // The reload sound plays 0.2 s before MOVE: with resumeTime 1, the sound plays at 0.8 s
        // and the state changes at 1 s.
        DOVirtual.DelayedCall(resumeTime - 0.2f, () =>
        {
            SoundManager.instance.playSound("turtle_reload" ,0.8f ,false ,1f);
        }).SetId(this);
        
        DOVirtual.DelayedCall(resumeTime, () =>
        {
            ChangeState(State.MOVE);
        }).SetId(this);
    }
	
	private void TurnStateEnter()
    {
        onPath.Stop();
        
        anim.SetBool("Turn", true);
		
		DOVirtual.DelayedCall(turnTime, () =>
        {
            ChangeState(State.MOVE);
        }).SetId(this);
    }

    /// <summary>
    /// Only TURN needs cleanup, which clears its animator flag.
    /// </summary>
    private void ExitState(State state)
    {
        switch (state)
        {
            case State.TURN:
                TurnStateExit();
                break;
            default:
                break;
        }
    }

    private void TurnStateExit()
    {
        anim.SetBool("Turn", false);
    }
    
    private void CheckNoPath()
    {
        // With no path assigned, layer 1 of the animator gets full weight.
        if (enemyPath.path == null)
        {
            anim.SetLayerWeight(1, 1);
        }
    }

    // === Shot Timer ===

    private void RefreshShotTimer()
    {
        // Time counts only while the player is in range; leaving the range pauses the timer rather
        // than resetting it.
        if (!CanRefreshShotTimer())
        {
            return;
        }

        shotTimer += Time.deltaTime;

        // The test is strictly greater than. With an interval of 2 and 0.6 s frames, the sums are
        // 0.6, 1.2, 1.8 and 2.4, so the volley starts on the fourth frame.
        if (shotTimer > shotTimeInterval)
        {
            ShotTimeFinish();
        }
    }

    private bool CanRefreshShotTimer()
    {
        return IsPlayerCloseEnough();
    }

    private void ShotTimeFinish()
    {
        // Reset before the state change, so the next MOVE phase starts counting from zero.
        shotTimer = 0;

        ChangeState(State.PREPARE);
    }

    private bool IsPlayerCloseEnough()
    {
        // Only height is compared; horizontal distance never blocks a shot.
        return GetPlayerVerticalDistance() < detectPlayerArea;
    }

    private float GetPlayerVerticalDistance()
    {
        return Mathf.Abs(GetPlayerPos().y - transform.position.y);
    }
    
    private Vector2 GetPlayerPos()
    {
        if (Player.instance == null)
        {
            if (debugTarget == null)
            {
                Debug.Log("ERROR! Missing Player instance & fallback debugTarget!");

                // Infinity makes the vertical distance infinite, which is never below
                // detectPlayerArea, so the turtle never shoots.
                return new Vector2(float.PositiveInfinity, float.PositiveInfinity);
            }

            return debugTarget.transform.position;
        }
        
        return Player.instance.transform.position;
    }

    private void ShootSpikes()
    {
        SoundManager.instance.playSound("turtle_fire", 0.8f ,false ,1f);
        for (int i = 0; i < spikeOrigins.Length; i++)
        {
            // Takes one pooled object per origin for each volley.
            GameObject spikeObject = spikesPool.GetObject();
            spikeOrigins[i].Shoot(spikeObject.GetComponent<TurtleSpike>(), spikesPool, transform, ShouldFlipSpike());
        }
    }

    private bool ShouldFlipSpike()
    {
        // Only a mirrored scale of about -1 counts; a scale of -2, for example, is not flipped.
        return Mathf.Approximately(transform.localScale.x, -1);
    }

    private void TurnDeadly()
    {
        // The tag and the trigger colliders together make the body the deadly variant.
        // TurnWalkable reverses both changes.
        gameObject.tag = deadlyTag;
        extraDeadlyCollider.enabled = true;
        ToggleCollidersOntoTriggers(true);
    }
    
    private void TurnWalkable()
    {
        gameObject.tag = walkableTag;
        extraDeadlyCollider.enabled = false;
        ToggleCollidersOntoTriggers(false);
    }
    
    private void ToggleCollidersOntoTriggers(bool value)
    {
        // Covers every BoxCollider2D that was on the object when Awake ran.
        for (int i = 0; i < collider2Ds.Length; i++)
        {
            collider2Ds[i].isTrigger = value;
        }
    }
    
    private void CheckPathTurn()
    {
        if (HaveReachEndPath())
        {
            ChangeState(State.TURN);
        }
    }

    private bool HaveReachEndPath()
    {
        if (enemyPath == null)
        {
            return false;
        }
        
        // An index past the last segment means no current segment; with 3 segments, index 3 is
        // greater than 2 and the method returns false.
        if (enemyPath.path.currentSegmentIndex > enemyPath.path.segments.Count - 1)
        {
            return false;
        }

        // True once the remaining distance on the current segment falls below the base class's
        // ROTATION_DIST.
        return enemyPath.path.distanceToEndOfSegment(enemyPath.path.currentSegmentIndex) < ROTATION_DIST;
    }
}
