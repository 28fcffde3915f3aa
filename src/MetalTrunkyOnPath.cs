/*
 * Drives a path-walking enemy through a small state machine. While moving, it casts a ray straight
 * down, and a hit on an object tagged Player stops the path. After detectTime it plays the shoot
 * animation, takes an acid ball from a pool after createAcidBallTime, and resumes the path after
 * shootTime. Every state change goes through ChangeState, which runs the old state's exit step
 * before the new state's enter step. Each frame it also compares x with the previous frame's x to
 * face the direction of travel.
 */
using UnityEngine;
using DG.Tweening;

public class MetalTrunkyOnPath : WalkerOnPath
{
    [Header("Move State")]
    public LayerMask checkLayer;

    [Header("Detect State")]
    public float detectTime;

    [Header("Shoot State")]
    public float shootTime;
    public float createAcidBallTime;
    public ObjectPool acidBallPool;
    public Transform acidBallInitPoint;

    public enum State
    {
        NONE,
        MOVE,
        DETECT,
        SHOOT,
        DEATH
    };
    /// <summary>
    /// Defaults to NONE, the first enum value, so Start's ChangeState(MOVE) counts as a change and
    /// runs MoveStateEnter.
    /// </summary>
    private State currentState;

    private static State initialState = State.MOVE;
    private static Directions.Direction initialDirection = Directions.Direction.RIGHT;

    private Directions.Direction currentDirection;

    private Animator anim;
    /// <summary>
    /// Starting at negative infinity makes the first CheckDirection see any position as being to
    /// the right, so the enemy faces right after its first frame.
    /// </summary>
    private float cachedHorizontalPos = float.NegativeInfinity;

    public void ChangeDirection(Directions.Direction direction)
    {
        if (currentDirection.Equals(direction)) return;

        currentDirection = direction;
        transform.localScale = GetCurrentDirectionScale();
    }

    Vector2 GetCurrentDirectionScale()
    {
        switch (currentDirection)
        {
            case Directions.Direction.LEFT:
                return new Vector2(-1, 1);
            case Directions.Direction.RIGHT:
            default:
                return new Vector2(1, 1);
        }
    }

    void CheckDirection()
    {
        ChangeDirection(GetNewDirection());
        cachedHorizontalPos = transform.position.x;
    }

    Directions.Direction GetNewDirection()
    {
        // Mathf.Approximately keeps the current facing while the enemy stands still, for example
        // while the path is stopped in DETECT or SHOOT.
        if (Mathf.Approximately(transform.position.x, cachedHorizontalPos)) return currentDirection;

        return (transform.position.x > cachedHorizontalPos) ? Directions.Direction.RIGHT : Directions.Direction.LEFT;
    }

    public override void Awake()
    {
        base.Awake();

        anim = GetComponent<Animator>();
    }

    protected override void Start()
    {
        base.Start();

        ChangeState(initialState);
    }

    public override void Update()
    {
        UpdateState();
        CheckDirection();
    }

    void ChangeState(State newState)
    {
        // Re-requesting the current state does nothing, so its enter step and delayed calls are
        // not scheduled twice.
        if (currentState.Equals(newState))
        {
            return;
        }

        ExitState(currentState);
        currentState = newState;
        EnterState(currentState);
    }

    void UpdateState()
    {
        // Only MOVE has per-frame work; the other states advance through delayed calls set when
        // they are entered.
        switch (currentState)
        {
            case State.MOVE:
                MoveStateUpdate();
                break;
        }
    }

    void MoveStateUpdate()
    {
        CheckPlayerBelow();
    }

    void EnterState(State state)
    {
        switch (state)
        {
            case State.MOVE:
                MoveStateEnter();
                break;
            case State.DETECT:
                DetectStateEnter();
                break;
            case State.SHOOT:
                ShootStateEnter();
                break;
            case State.DEATH:
                DeathStateEnter();
                break;
        }
    }

    void MoveStateEnter()
    {
        onPath.Resume();
    }

    void DetectStateEnter()
    {
        onPath.Stop();
        DOVirtual.DelayedCall(detectTime, delegate() { ChangeState(State.SHOOT); });
    }

    void ShootStateEnter()
    {
        anim.SetBool("Shoot", true);
        DOVirtual.DelayedCall(createAcidBallTime, CreateAcidBall);
        // Both calls are timed from entering SHOOT and are not cancelled on exit, so if
        // createAcidBallTime exceeds shootTime the ball appears after moving has resumed.
        DOVirtual.DelayedCall(shootTime, delegate() { ChangeState(State.MOVE); });
    }

    void DeathStateEnter()
    {
        anim.SetBool("Death", true);
    }

    void ExitState(State state)
    {
        switch (state)
        {
            case State.SHOOT:
                ShootStateExit();
                break;
        }
    }

    void ShootStateExit()
    {
        anim.SetBool("Shoot", false);
    }

    void CheckPlayerBelow()
    {
        Vector2 pos = transform.position;
        // Only the first collider on checkLayer along the unbounded ray counts, so anything on
        // that mask between the enemy and the player blocks detection.
        RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.down, float.PositiveInfinity, checkLayer);
        if (hit.collider && hit.collider.gameObject.CompareTag("Player"))
        {
            ChangeState(State.DETECT);
        }
    }

    void CreateAcidBall()
    {
        GameObject acidBall = acidBallPool.GetObject();
        AcidBall acidBallBullet = acidBall.GetComponent<AcidBall>();
        acidBallBullet.Init(acidBallPool, acidBallInitPoint.position);
        SoundManager.instance.playSound("mud_jump", 0.8f);
    }
}
