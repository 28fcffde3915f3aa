/*
 * A hopping enemy run as a small state machine. IDLE turns into READY when the player jumps within
 * detectPlayerArea vertically. After readyJumpTime it becomes HOP, with an impulse in the facing
 * direction. HOP ends in LAND once vertical speed returns to zero after moving, and LAND reverses
 * at a wall, then goes back to IDLE after landTime. Every change goes through ChangeState, so exit
 * and enter handlers toggle the animator bools in order. The jump event subscription lasts only
 * while the object is enabled.
 */
using UnityEngine;
using DG.Tweening;

public class SmallMushroom : EnemyBase
{
    /// <summary>
    /// Static, so every instance starts from the same state and direction.
    /// </summary>
    private static State initialState = State.IDLE;
    private static Directions.Direction initialDirection = Directions.Direction.RIGHT;
    
    public enum State {
        NONE,
        IDLE,
        READY,
        HOP,
        LAND,
        DEATH
    }
    [Header("Idle State")]
    public float detectPlayerArea;
    public Transform debugTarget;
    [Header("Ready Jump State")]
    public float readyJumpTime;
    [Header("Hop State")]
    public Vector2 jumpForce;
    [Header("Land State")]
    public float landTime;
    /// <summary>
    /// The wall ray cast on landing uses this mask and distance.
    /// </summary>
    public LayerMask checkLayer;
    public float checkDistance;
    private State currentState;
    private Directions.Direction currentDirection;
    private Animator anim;
    /// <summary>
    /// Set once the body has moved vertically during a hop, so a hop is never counted as landed
    /// before it begins.
    /// </summary>
    private bool hasLeftGround;

    private void OnEnable()
    {
        // The matching unsubscribe in OnDisable stops a disabled or destroyed enemy from receiving
        // the event.
        Player.onJumpEvent += AttemptHop;
    }

    private void OnDisable()
    {
        Player.onJumpEvent -= AttemptHop;
    }

    public override void Awake()
    {
        base.Awake();
        anim = GetComponent<Animator>();
    }

    protected override void Start()
    {
        base.Start();
        ChangeDirection(initialDirection);
        // currentState starts at its default, NONE, so IDLE counts as a change; neither NONE nor
        // IDLE has exit or enter work.
        ChangeState(initialState);
    }

    public override void Update()
    {
        base.Update();
        UpdateState();
        CheckDead();
    }


    private void InputDebugHop()
    {
        if(Input.GetKeyDown(KeyCode.J))
            AttemptHop();
    }

    private void ChangeState(State newState)
    {
        // Repeating the current state is a no-op, so delayed callbacks and events cannot restart
        // timers or replay enter effects.
        if(currentState.Equals(newState))
            return;

        ExitState(currentState);
        currentState = newState;
        EnterState(currentState);
    }

    private void UpdateState()
    {
        switch( currentState )
        {
            case State.HOP:
                HopStateUpdate();
                break;
            default:
                return;
        }
    }

    private void HopStateUpdate()
    {
        anim.SetFloat("JumpDirection", GetJumpDirection());
        CheckLand();
    }

    private void EnterState(State state)
    {
        switch(state)
        {
            case State.READY:
                ReadyStateEnter();
                break;
            case State.HOP:
                HopStateEnter();
                break;
            case State.LAND:
                LandStateEnter();
                break;
            case State.DEATH:
                DeathStateEnter();
                break;
        }
    }

    private void ReadyStateEnter()
    {
        anim.SetBool("Ready", true);
        // The final true makes the delay ignore Time.timeScale. The callback does nothing if the
        // state has changed meanwhile or the enemy was destroyed.
        DOVirtual.DelayedCall(readyJumpTime, 
            delegate{ if(this != null && currentState.Equals(State.READY)) ChangeState(State.HOP);}, 
            true);
    }

    private void HopStateEnter()
    {
        anim.SetBool("Jump", true);
        // Reset before the impulse, so the landing test waits for fresh vertical motion.
        hasLeftGround = false;
        SoundManager.instance.playSound("rubber", .8f);
        HopJump();
    }

    private void LandStateEnter()
    {
        // The wall check runs at touchdown, so the next hop goes away from a wall that was met.
        CheckWall();
        DOVirtual.DelayedCall(landTime,
            delegate{ if(this != null && currentState.Equals(State.LAND)) ChangeState(State.IDLE);},
            true);
    }

    private void DeathStateEnter()
    {
        anim.SetBool("Death", true);
    }

    private void ExitState(State state)
    {
        switch(state)
        {
            case State.READY:
                ReadyStateExit();
                break;
            case State.HOP:
                HopStateExit();
                break;
        }
    }

    private void ReadyStateExit()
    {
        anim.SetBool("Ready", false);
    }

    private void HopStateExit()
    {
        anim.SetBool("Jump", false);
    }

    public void ChangeDirection(Directions.Direction direction)
    {
        if(currentDirection.Equals(direction))
            return;

        currentDirection = direction;
        transform.localScale = GetCurrentDirectionScale();
    }

    private Vector2 GetCurrentDirectionScale()
    {
        switch(currentDirection)
        {
            case Directions.Direction.LEFT:
                return new Vector2(-1, 1);
            // Any direction other than LEFT faces right.
            default:
            case Directions.Direction.RIGHT:
                return new Vector2(1, 1);
        }
    }

    private void AttemptHop()
    {
        if( CanHop() )
        {
            ChangeState(State.READY);
        }
    }

    private bool CanHop()
    {
        if(!IsPlayerCloseEnough())
            return false;

        return currentState.Equals(State.IDLE);
    }

    private bool IsPlayerCloseEnough()
    {
        // Only height is compared. For example, with detectPlayerArea 50, a player 500 units away
        // at the same height still triggers a hop.
        return GetPlayerVerticalDistance() < detectPlayerArea;
    }

    private float GetPlayerVerticalDistance()
    {
        return Mathf.Abs(GetPlayerPos().y - transform.position.y);
    }

    private void HopJump()
    {
        rb.AddForce(GetDirectionalJumpForce(), ForceMode2D.Impulse );
    }

    private Vector2 GetDirectionalJumpForce()
    {
        // For example, a scale x of -1 and jumpForce (10,30) give an impulse of (-10,30).
        return new Vector2(transform.localScale.x * jumpForce.x, jumpForce.y);
    }

    private float GetJumpDirection()
    {
        // Zero counts as upward.
        return rb.velocity.y >= 0 ? 1 : -1;
    }

    private void CheckLand()
    {
        if(HasLand())
        {
            ChangeState(State.LAND);
        }
    }

    private bool HasLand()
    {
        // Landing only counts once the body has moved vertically since the hop began.
        if(!Mathf.Approximately(rb.velocity.y, 0))
            hasLeftGround = true;
        // Traced through a hop: vy 30 sets the flag, the fall passes through negative values, and
        // touchdown brings vy to 0, reporting a landing. A first frame with vy still 0 reports
        // nothing.
        return hasLeftGround && Mathf.Approximately(rb.velocity.y, 0);
    }

    private void CheckWall()
    {
        if(HaveWall())
        {
            ChangeDirection(Directions.GetOpposite(currentDirection));
        }
    }

    private bool HaveWall()
    {
        // Casts checkDistance along transform.right, scaled by the value Directions gives for the
        // current direction.
        return Physics2D.Raycast(transform.position, transform.right * Directions.GetOrientationValue(currentDirection), checkDistance, (int)checkLayer).collider != null;
    }

    private Vector2 GetPlayerPos()
    {
        if(Player.instance == null)
        {
            if( debugTarget == null )
            {
                Debug.Log("ERROR! Missing Player instance & fallback debugTarget!");
                // An infinite distance makes IsPlayerCloseEnough false, so it never hops without a
                // target.
                return new Vector2(Mathf.Infinity, Mathf.Infinity);
            }
            return debugTarget.transform.position;
        }

        return Player.instance.transform.position;
    }

    private void CheckDead()
    {
        // Runs after UpdateState each frame; ChangeState ignores repeats of DEATH.
        if(IsDead())
        {
            ChangeState(State.DEATH);
        }
    }

    private bool IsDead()
    {
        return dead && !state.Equals(State.DEATH);
    }
}
