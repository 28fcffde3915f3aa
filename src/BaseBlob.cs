/*
 * Abstract base for a jumping enemy, built as two state machines: a life cycle (spawn, alive,
 * dying, dead) and a jump cycle (ready, jumping, land, finish). Each machine is entered through a
 * Change method, which runs the new state's Start hook once, and advanced by an Update method,
 * which calls that state's per-state hook; subclasses supply all the hooks. FixedUpdate drives
 * only the life cycle and then matches sprite visibility to the appear effect, so the jump cycle
 * moves only where subclass code calls UpdateJumpState. Shared helpers give the hooks ground and
 * wall raycasts, jump timing and force, apex gravity and landing drag. Player contact either
 * counts as a stomp, costing one health, or may kill the player.
 */
using UnityEngine;

public abstract class BaseBlob : EnemyBase {

    /// <summary>
    /// NONE is the starting value and has neither a Start nor an Update hook, so nothing runs until
    /// reset moves the enemy to SPAWN.
    /// </summary>
    protected enum EnemyState
    {
        NONE,
        SPAWN,
        ALIVE,
        DYING,
        DEAD
    }

    /// <summary>
    /// NONE has an update hook but no start hook, while FINISH has a start hook but no update hook,
    /// so a blob in FINISH does nothing until code changes the jump state.
    /// </summary>
    protected enum JumpState
    {
        NONE,
        READY,
        JUMPING,
        LAND,
        FINISH
    }

    [Header("Sprites")]
    public SpriteRenderer enemySprite;
    public SpriteRenderer appearSprite;

    [Header("Jump")]
    public Vector2 jumpForce = new Vector2(5000, 15000);
    public float jumpDelayTime = 2.0f;
    public float jumpLandingDrag = 2.0f;

    [Header("Jump - Apex Wait")]
    public bool jumpApexWaitActive = false;
    /// <summary>
    /// Used only by JumpApexWait: while vertical speed in either direction is below this value,
    /// gravity switches to jumpApexGravityScale.
    /// </summary>
    public float jumpApexVerticalVelocityCheck = 20;
    public float normalGravityScale = 100;
    public float jumpApexGravityScale = 15;

    [Header("Timers")]
    public float spawnTime;
    public float startJumpAnimationTime;
    public float landJumpAnimationTime;
    public float dyingAnimationTime;

    [Header("Check Ground")]
    public Transform checkGroundLeft;
    public Transform checkGroundRight;
    /// <summary>
    /// The same mask is used for the downward ground rays and for the sideways wall rays in
    /// IsSideCollision.
    /// </summary>
    public LayerMask checkGroudLayer;
    public float checkGroundDistance = 0.1f;

    [Header("Check Collision Left")]
    public Transform checkCollisionLeftBottom;
    public Transform checkCollisionLeftTop;
    public float checkCollisionDistance = 2.0f;

    protected EnemyState enemyState = EnemyState.NONE;
    protected JumpState jumpState = JumpState.NONE;

    /// <summary>
    /// Grows only while grounded, in CheckJump, and is zeroed only by ExecuteJump, so the delay
    /// restarts from each actual jump.
    /// </summary>
    protected float executeJumpTimer = 0;
    /// <summary>
    /// Both state timers are zeroed on every state change; nothing in this class advances them.
    /// </summary>
    protected float enemyStatesTimer;
    protected float jumpStatesTimer;

    protected Animator anim;

    /// <summary>
    /// If enemyState is already SPAWN, the equality guard in ChangeEnemyState skips
    /// StartSpawnState, so a reset during spawn does not restart it.
    /// </summary>
    public override void reset()
    {
        base.reset();
        ChangeEnemyState(EnemyState.SPAWN);
    }


    public override void Awake()
    {
        base.Awake();
        anim = GetComponent<Animator>();
    }

    protected override void Start()
    {
        base.Start();
        Init();
    }

    protected abstract void Init();
    protected override void FixedUpdate()
    {
        // Base update runs first, then the current state's hook, and then visibility, so the
        // sprite reflects the appear state after the hook has run.
        base.FixedUpdate();
        UpdateEnemyState();
        CheckVisible();
    }

    protected abstract void StartSpawnState();
    protected abstract void StartAliveState();
    protected abstract void StartDyingState();
    protected abstract void StartDeadState();

    protected abstract void UpdateSpawnState();
    protected abstract void UpdateAliveState();
    protected abstract void UpdateDyingState();
    protected abstract void UpdateDeadState();

    protected abstract void StartReadyJumpState();
    protected abstract void StartJumpingJumpState();
    protected abstract void StartLandJumpState();
    protected abstract void StartFinishJumpState();

    protected abstract void UpdateNoneJumpState();
    protected abstract void UpdateStartJumpState();
    protected abstract void UpdateJumpingJumpState();
    protected abstract void UpdateLandJumpState();

    protected override void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag.Contains("Player"))
        {
            // Any count of one or more makes this contact a stomp; the number only records how
            // many reasons matched.
            int shouldPlayerBounce = 0;
            int contactPointCounter = 0;
            // A contact counts when its normal has no upward part (dot with down ≥ 0): a normal of
            // (0,-1) gives 1 and (1,0) gives 0, both pass, but (0,1) gives -1 and fails.
            foreach (ContactPoint2D c in collision.contacts)
            {
                //Getting Player onto enemy's head
                if (Vector3.Dot(c.normal, new Vector3(0, -1)) >= 0)
                {
                    // The player must also be moving mostly downward: straight down gives 1, while
                    // a direction of (0.98,-0.196) gives 0.196 and does not count.
                    if (Vector2.Dot(Player.instance.DeltaVelocity.normalized, Vector2.down) > 0.2f)
                    {
                        shouldPlayerBounce++;
                    }
                }
                contactPointCounter++;

                // Invincibility, or an active shield on a spring enemy, adds a bounce for every
                // contact whatever its direction, so even a side touch becomes a stomp.
                if (Player.instance.IsInvincible() || ((Player.instance.IsShieldActive()) && isSpring))
                {
                    shouldPlayerBounce++;
                }
            }
            // A first contact whose otherCollider belongs to meleeSprite's object cancels every
            // bounce reason counted above.
            if (collision.contacts.Length > 0 && meleeSprite && meleeSprite.gameObject == collision.contacts[0].otherCollider.gameObject)
            {
                shouldPlayerBounce = 0;
            }

            // Non-stompable enemies never take the stomp path, even on a clean landing, and fall
            // through to the touch-kill check.
            if (shouldPlayerBounce >= 1 && stompable)
            {
                SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1f);
                PlayerStomp();
                // PlayerStomp has already taken one health, so a blob with health 1 drops to 0
                // here and enters DYING with shake and flash.
                if(health <= 0)
                {
                    Shake.Instance.DoShakeRotation(0.2f, 3.0f, 100);
                    ScreenFlash.instance.flashScreen();
                    ChangeEnemyState(EnemyState.DYING);
                }
            }
            else
            {
                // Touch only kills while stompedCnt is 0; PlayerStomp sets it to 60, so a
                // just-stomped blob cannot kill on contact while it is nonzero.
                if (stompedCnt == 0)
                {
                    Player player = Player.instance;
                    if (player != null)
                    {
                        if (killOnTouch && player.ShouldNewEnemyKillPlayer())
                        {
                            player.StartDeath(false);
                        }
                    }
                }
            }
        }
    }

    private void PlayerStomp()
    {
        // Moving to the passableEnemy layer happens before the bounce, and the player's bounce
        // uses this enemy's bounceForce and haveStompFreeze.
        stompedCnt = 60;
        animBase.setStompAnimation();
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Player.instance.Stomp(bounceForce, haveStompFreeze);
        --health;
    }

    /// <summary>
    /// The equality guard means each Start hook runs once per entry into a state, and repeated
    /// calls with the same state are harmless no-ops.
    /// </summary>
    protected void ChangeEnemyState(EnemyState newEnemyState)
    {
        if (enemyState.Equals(newEnemyState))
        {
            return;
        }

        enemyState = newEnemyState;
        enemyStatesTimer = 0;

        switch (enemyState)
        {
            case EnemyState.SPAWN:
                StartSpawnState();
                break;
            case EnemyState.ALIVE:
                StartAliveState();
                break;
            case EnemyState.DYING:
                StartDyingState();
                break;
            case EnemyState.DEAD:
                StartDeadState();
                break;
        }
    }

    /// <summary>
    /// Called every FixedUpdate; NONE matches no case, so nothing runs before the first state
    /// change.
    /// </summary>
    protected void UpdateEnemyState()
    {
        switch (enemyState)
        {
            case EnemyState.SPAWN:
                UpdateSpawnState();
                break;
            case EnemyState.ALIVE:
                UpdateAliveState();
                break;
            case EnemyState.DYING:
                UpdateDyingState();
                break;
            case EnemyState.DEAD:
                UpdateDeadState();
                break;
        }

    }

    /// <summary>
    /// Works like ChangeEnemyState: it returns early on the same state, otherwise zeroes
    /// jumpStatesTimer and runs the matching Start hook, and NONE has none.
    /// </summary>
    protected void ChangeJumpState(JumpState newJumpState)
    {
        if (jumpState.Equals(newJumpState))
        {
            return;
        }

        jumpState = newJumpState;
        jumpStatesTimer = 0;

        switch (jumpState)
        {
            case JumpState.READY:
                StartReadyJumpState();
                break;
            case JumpState.JUMPING:
                StartJumpingJumpState();
                break;
            case JumpState.LAND:
                StartLandJumpState();
                break;
            case JumpState.FINISH:
                StartFinishJumpState();
                break;
        }
    }

    /// <summary>
    /// READY dispatches to UpdateStartJumpState, and FINISH matches no case here.
    /// </summary>
    protected void UpdateJumpState()
    {
        switch (jumpState)
        {
            case JumpState.NONE:
                UpdateNoneJumpState();
                break;
            case JumpState.READY:
                UpdateStartJumpState();
                break;
            case JumpState.JUMPING:
                UpdateJumpingJumpState();
                break;
            case JumpState.LAND:
                UpdateLandJumpState();
                break;
        }
    }

    /// <summary>
    /// Example with the defaults: vertical speed 10 is inside ±20, so gravity becomes 15; speed -25
    /// restores 100. When the feature is off, gravityScale is left unchanged.
    /// </summary>
    protected void JumpApexWait()
    {
        if (!IsJumpApexWaitActive())
        {
            return;
        }

        if ((rb.velocity.y <= -jumpApexVerticalVelocityCheck) ||
            (rb.velocity.y >= jumpApexVerticalVelocityCheck))
        {
            rb.gravityScale = normalGravityScale;
        }
        else
        {
            rb.gravityScale = jumpApexGravityScale;
        }
    }

    private bool IsJumpApexWaitActive()
    {
        return jumpApexWaitActive;
    }

    /// <summary>
    /// Only on the ground and when canUpdatePosition allows: with jumpLandingDrag 2, a leftover x
    /// speed of 1.5 is zeroed, while 3 is kept.
    /// </summary>
    protected void StopHorizontalDrag()
    {
        if (!IsGrounded())
        {
            return;
        }

        Vector3 newVelocity = rb.velocity;
        if (Mathf.Abs(newVelocity.x) < jumpLandingDrag && canUpdatePosition())
        {
            newVelocity.x = 0f;
            rb.velocity = newVelocity;
        }
    }

    /// <summary>
    /// Each grounded call adds Time.deltaTime; with a 0.02 step and a 2.0 delay, READY comes after
    /// about 100 grounded steps, and later calls are no-ops through the ChangeJumpState guard.
    /// </summary>
    protected void CheckJump()
    {
        if (!IsGrounded())
        {
            return;
        }

        executeJumpTimer += Time.deltaTime;
        if (executeJumpTimer > jumpDelayTime)
        {
            ChangeJumpState(JumpState.READY);
        }
    }

    /// <summary>
    /// Zeroing the timer here starts the next wait. The force is relative to the body's rotation,
    /// and x is mirrored by goingRight.
    /// </summary>
    protected void ExecuteJump()
    {
        executeJumpTimer = 0;
        rb.AddRelativeForce(new Vector2(goingRight ? jumpForce.x : -jumpForce.x, jumpForce.y));
    }

    /// <summary>
    /// A rising body is never grounded, even while touching the floor, so a jump cannot be counted
    /// as landed on its way up.
    /// </summary>
    protected bool IsGrounded()
    {
        //Cancel check if blob goes up
        if (rb.velocity.y > 0)
        {
            return false;
        }

        RaycastHit2D hitLeft = Physics2D.Raycast(checkGroundLeft.position, -Vector2.up, checkGroundDistance, checkGroudLayer);
        // One short ray down from each foot; a hit from either one is enough, so standing half
        // over an edge still counts.
        RaycastHit2D hitRight = Physics2D.Raycast(checkGroundRight.position, -Vector2.up, checkGroundDistance, checkGroudLayer);

        return hitLeft.collider != null || hitRight.collider != null;
    }

    protected void CollisionCheckSide()
    {
        if (IsSideCollision())
        {
            ChangeSideDirection();
        }
    }

    /// <summary>
    /// The facing flag and the mirrored x scale flip together, which keeps sprite direction and
    /// movement direction in step.
    /// </summary>
    protected void ChangeSideDirection()
    {
        Vector3 newScale = transform.localScale;

        goingRight = !goingRight;
        newScale.x *= -1;

        transform.localScale = newScale;
    }

    protected bool IsSideCollision()
    {
        Vector3 direction = goingRight ? Vector3.right : Vector3.left;
        Vector2 down = checkCollisionLeftBottom.position;
        Vector2 up = checkCollisionLeftTop.position;
        Vector2 distance = direction * checkCollisionDistance;

        // Hits on the shared ground mask count as walls, so any scenery on that layer within
        // checkCollisionDistance ahead turns the blob.
        RaycastHit2D hit = Physics2D.Raycast(down, direction, checkCollisionDistance, checkGroudLayer);
        RaycastHit2D hit2 = Physics2D.Raycast(up, direction, checkCollisionDistance, checkGroudLayer);

        return hit.collider != null || hit2.collider != null;
    }

    protected void EnableColliders()
    {
        Collider2D[] colliders = GetComponents<Collider2D>();
        foreach (Collider2D c in colliders)
        {
            c.enabled = enabled;
        }
    }

    protected void DisableColliders()
    {
        // Only Collider2D components on this object itself are switched off; child objects are not
        // touched.
        Collider2D[] colliders = GetComponents<Collider2D>();
        foreach (Collider2D c in colliders)
        {
            c.enabled = false;
        }
    }

    /// <summary>
    /// Any effect state not listed here leaves the sprite's active flag as it was.
    /// </summary>
    protected void CheckVisible()
    {
        if (animBase.playingAppear.Equals(EnemyAnimBase.EFFECT_STATE.APPEARING_VISIBLE)
            || animBase.playingAppear.Equals(EnemyAnimBase.EFFECT_STATE.FINISHED))
        {
            TurnVisible();
        }
        if (animBase.playingAppear.Equals(EnemyAnimBase.EFFECT_STATE.DISAPPEATING_NOT_VISIBLE)
            || animBase.playingAppear.Equals(EnemyAnimBase.EFFECT_STATE.APPEARING_NOT_VISIBLE))
        {
            TurnInvisible();
        }
    }

    protected void TurnVisible()
    {
        enemySprite.gameObject.SetActive(true);
    }

    protected void TurnInvisible()
    {
        enemySprite.gameObject.SetActive(false);
    }

    protected abstract void Death();
}
