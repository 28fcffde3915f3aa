using UnityEngine;

// This enemy is meant to stay stuck to the ceiling. Once the player goes underneath the enemy, it will
// start charging forward in a straight line. It will move forward until it reaches the edge of the ceiling.
public class IceCharger : MonoBehaviour
{
    // This is the current state of the enemy.
    public enum STATE
    {
        /// <summary>
        /// LEFT and RIGHT are the patrol states; changeState flips the sprite and the PlayerTrigger
        /// cast direction only when entering one of these two.
        /// </summary>
        LEFT,
        RIGHT,
        ALERT,
        /// <summary>
        /// CHARGING accelerates each physics step along -localScale.x, so a RIGHT-facing charger
        /// (scale -1) charges toward +x.
        /// </summary>
        CHARGING,
        STUCK,
        UNSTUCKING,
        /// <summary>
        /// UNSTUCK backs away from the ceiling and decelerates until nearly still, then turns to
        /// walk the other way.
        /// </summary>
        UNSTUCK,
        WOBBLING,
        /// <summary>
        /// While DIZZY or DIZZY_WAKEUP, changeState refuses every change; only direct assignments
        /// to state leave these two.
        /// </summary>
        DIZZY,
        DIZZY_WAKEUP,
    };
    public STATE state;

    // The number that represents speed of the enemy.
    public float Speed = 20;

    /// <summary>
    /// For CHARGING
    /// </summary>
    public float ChargeAcceleration = 25;
    /// <summary>
    /// Upper bound on horizontal speed while charging, in world units per second; applies to either
    /// direction.
    /// </summary>
    public float MaxSpeed = 300.0f;

    /// <summary>
    /// For UNSTUCK
    /// </summary>
    public float PulloutStartSpeed = 200.0f;
    /// <summary>
    /// Subtracted from velocity every FixedUpdate in UNSTUCK; at 200 start speed and 30 per step
    /// the pullout stops in about 7 steps.
    /// </summary>
    public float PulloutDeceleration = 30.0f;

    private AppearDisappear ad;
    private SpriteRenderer sr;
    private NewEnemyBase neb;
    private Rigidbody2D rb;

    // This is the distance from the center of the enemy to the edge.
    public float halfWidth;

    // These are the bools on whether the enemy should turn around in either direction.
    public bool rightGrounded;
    public bool leftGrounded;

    // Used to disable the charging until a few seconds after the iceCharger unstucks.
    private bool canCharge = true;

    // These are the sprite arrays they will need to animate with.
    public Sprite[] walkingSprites;
    public int walkingFPS;
    public Sprite[] chargeSprites;
    public int chargeFPS;
    public Sprite[] hitSprites;
    public int hitFPS;
    public Sprite[] alertSprites;
    public int alertFPS;
    public Sprite[] pulloutSprites;
    public int pulloutFPS;
    public Sprite[] hideSprites;
    public int hideFPS;
    public Sprite[] backwalkSprites;
    public int backwalkFPS;

    // Added for ice particle that'll go on ice charger when he gets stuck.
    public GameObject puffObject;
    public Sprite[] wobbleSprites;
    public int wobbleFPS;

    /// <summary>
    /// Prefab for the dizzy stars, that are going to be created when this enemy gets hit by a muscle yolk.
    /// </summary>
    [Header("Dizzy State")]
    public GameObject dizzyStarsPrefab;
    public Transform dizzyStarsPoint;
    public Sprite[] dizzySprites;
    public int dizzyFPS;
    public Sprite[] dizzyWakeUpSprites;
    public int dizzyWakeUpFPS;

    // The animations the iceCharger will need.
    protected FrameAnimation walkingAnimation = new FrameAnimation();
    protected FrameAnimation chargeAnimation = new FrameAnimation();
    protected FrameAnimation hitAnimation = new FrameAnimation();
    protected FrameAnimation alertAnimation = new FrameAnimation();
    protected FrameAnimation pulloutAnimation = new FrameAnimation();
    protected FrameAnimation hideAnimation = new FrameAnimation();
    protected FrameAnimation backwalkAnimation = new FrameAnimation();
    protected FrameAnimation wobbleAnimation = new FrameAnimation();
    protected FrameAnimation dizzyAnimation = new FrameAnimation();
    protected FrameAnimation dizzyWakeUpAnimation = new FrameAnimation();

    /// <summary>
    /// Variables used to restore correct info from dizzy.
    /// </summary>
    private string cachedTag = string.Empty;

    // Called at the start.
    void Start()
    {
        // Get the enemy's components.
        sr = GetComponent<SpriteRenderer>();
        ad = GetComponent<AppearDisappear>();
        neb = GetComponent<NewEnemyBase>();
        rb = GetComponent<Rigidbody2D>();

        // Initializing the animations with their arrays.
        walkingAnimation.Init(walkingSprites, walkingFPS, true);
        chargeAnimation.Init(chargeSprites, chargeFPS, true);
        hitAnimation.Init(hitSprites, hitFPS, false);
        alertAnimation.Init(alertSprites, alertFPS, false);
        pulloutAnimation.Init(pulloutSprites, pulloutFPS, false);
        hideAnimation.Init(hideSprites, hideFPS, false);
        backwalkAnimation.Init(backwalkSprites, backwalkFPS, true);
        wobbleAnimation.Init(wobbleSprites, wobbleFPS, false);
        dizzyAnimation.Init(dizzySprites, dizzyFPS, true);
        dizzyWakeUpAnimation.Init(dizzyWakeUpSprites, dizzyWakeUpFPS, false);

        _canChangeDirection = true;
    }

        // This function changes the state of the enemy to ALERT after a certain amount of time.
        public void ChargeWait()
    {
        // If the state of the iceCharger is LEFT or RIGHT and it isn't supposed to move yet, run this.
        if (state == STATE.RIGHT || state == STATE.LEFT)
        {
            // Charging needs both ledge rays to hit ground, so a charge never starts with one foot
            // past an edge.
            if (canCharge && leftGrounded && rightGrounded)
            {
                // Cleared here and set again only by StopWobbling, ChargeCooldown or ResetStates,
                // so a pending charge cannot be triggered twice.
                canCharge = false;
                // Reset the alert animation and change the state to ALERT.
                alertAnimation.Reset();
                changeState(STATE.ALERT);

                // Make the iceCharger stop moving.
                GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);

                // Invoke the Charge function after a few seconds.
                Invoke("Charge", 0.8f);
            }
        }
    }

    // This function changes the state of the enemy to CHARGING.
    void Charge()
    {
        // Make the iceCharger move.
        GetComponent<Rigidbody2D>().velocity = new Vector2(Speed * transform.localScale.x, 0);

        // Change the state to CHARGING.
        changeState(STATE.CHARGING);
    }

    // This function changes the state of the enemy to STUCK after a certain amount of time.
    public void UnstuckWait()
    {
        // If the state is CHARGING, run this.
        if (state == STATE.CHARGING)
        {
            // Stomp sound plays only when the hit lands during CHARGING; other states ignore the
            // call.
            SoundManager.instance.playSoundInRange("stomp", transform.position, 0.8f);

            // Reset the hit animation, stop the iceCharger from moving, and change the state to STUCK.
            this.hitAnimation.Reset();
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
            changeState(STATE.STUCK);

            // Play the ice sprite over the iceCharger.
            if (puffObject != null)
            {
                puffObject.GetComponent<AnimatedElement>().start();
            }

            // Shake the screen for just a second.
            Shake.Instance.DoShakeRotation(0.2f, 3, 100);

            // Invoke the Unstuck function after a few seconds.
            Invoke("Unstuck", 1.0f);
        }
    }

    // This function changes the state of the enemy to UNSTUCKING and makes the enemy pull out of the ceiling.
    void Unstuck()
    {
        // Reset the pullout animation, and change the state to UNSTUCKING.
        pulloutAnimation.Reset();
        changeState(STATE.UNSTUCKING);
        SoundManager.instance.playSoundInRange("charger_retract1", transform.position, 0.8f);
        Invoke("Pullout", 0.5f);
    }

    // This function pushes the iceCharger back out and changes the state to UNSTUCK.
    void Pullout()
    {
        SoundManager.instance.playSoundInRange("charger_retract2", transform.position, 0.8f);
        Shake.Instance.DoShakeRotation(0.2f, 3, 100);

        // Pullout moves along +localScale.x, opposite to the charge direction (-localScale.x), so
        // the charger backs away from the spot it hit.
        GetComponent<Rigidbody2D>().velocity = new Vector2(PulloutStartSpeed * transform.localScale.x, 0.0f);
        changeState(STATE.UNSTUCK);
    }

    // This function lets the iceCharger charge again.
    void ChargeCooldown()
    {
        canCharge = true;
    }

    // This function stops the wobbling of the iceCharger after a certain amount of time.
    void StopWobbling()
    {
        canCharge = true;
        if (transform.localScale.x > 0.0f)
        {
            changeState(STATE.RIGHT);
        }
        else
        {
            changeState(STATE.LEFT);
        }
    }

    // This function changes the state of the enemy.
    void changeState(STATE newState)
    {
        // Re-entering the same state is a no-op, so the direction flip and the 0.5 s turn lock
        // below are not restarted every frame.
        if (state == newState)
        {
            return;
        }

        // Keeps patrol and charge logic, and pending Invokes such as StopWobbling, from pulling
        // the enemy out of the dizzy states.
        if (state.Equals(STATE.DIZZY) || state.Equals(STATE.DIZZY_WAKEUP))
        {
            return;
        }

        if (newState == STATE.RIGHT || newState == STATE.LEFT)
        {
            // Blocks ChangeDirection for 0.5 s after every turn so a wall contact cannot flip the
            // enemy back and forth each frame.
            _canChangeDirection = false;
            Invoke("allowChangeDirection", 0.5f);
            // Flip the horizontal sprite based on the state the enemy is in.
            if (newState == STATE.RIGHT)
            {
                // Sprites face left at scale x = 1, so facing right needs x = -1;
                // GetCurrentDirectionState relies on the same mapping.
                transform.localScale = new Vector2(-1, 1);
                GetComponent<PlayerTrigger>().m_CastDirection = new Vector2(1.0f, 0.0f);
            }
            else if (newState == STATE.LEFT)
            {
                transform.localScale = new Vector2(1, 1);
                GetComponent<PlayerTrigger>().m_CastDirection = new Vector2(-1.0f, 0.0f);
            }
        }

        state = newState;
    }

    private bool _canChangeDirection = false;

    private void allowChangeDirection()
    {
        _canChangeDirection = true;
    }

    public void ChangeDirection()
    {
        // ChangeDirection is ignored during the turn lock and while stopped by a Muscle Yolk.
        if (!_canChangeDirection) return;

        // If the state is LEFT or RIGHT, run this.
        if (state == STATE.LEFT || state == STATE.RIGHT)
        {
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;

            // Change the direction that the enemy is going and what it looks like.
            if (state == STATE.LEFT)
            {
                changeState(STATE.RIGHT);
            }
            else if (state == STATE.RIGHT)
            {
                changeState(STATE.LEFT);
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;

        //Left
        Gizmos.DrawLine(transform.position - new Vector3(halfWidth, 0, 0), transform.position - new Vector3(halfWidth, 16, 0));

        //Right
        Gizmos.DrawLine(transform.position + new Vector3(halfWidth, 0, 0), transform.position + new Vector3(halfWidth, -16, 0));
    }

    // Called every frame at a fixed rate.
    void FixedUpdate()
    {
        // Edge probes: each ray starts halfWidth to one side and reaches 16.5 units down; a miss
        // means that side has no floor beneath it.
        rightGrounded = Physics2D.Raycast(transform.position + new Vector3(halfWidth, 0, 0), Vector2.down, 16.5f, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;
        leftGrounded = Physics2D.Raycast(transform.position - new Vector3(halfWidth, 0, 0), Vector2.down, 16.5f, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;

        switch (state)
        {
            // If the state of the iceCharger is LEFT, run this.
            case STATE.LEFT:
                // Make the enemy move to the left.
                GetComponent<Rigidbody2D>().velocity = new Vector2(-Speed, 0);

                // Change the iceCharger's sprite to the walking animation.
                this.walkingAnimation.UpdateAnimation(this.sr, -1);

                // Walking off a ledge is prevented by turning as soon as the leading side loses
                // ground.
                if (!leftGrounded)
                {
                    changeState(STATE.RIGHT);
                }

                break;

            // If the state of the iceCharger is RIGHT, run this.
            case STATE.RIGHT:
                // Make the enemy move to the right.
                GetComponent<Rigidbody2D>().velocity = new Vector2(Speed, 0);

                // Change the iceCharger's sprite to the walking animation.
                this.walkingAnimation.UpdateAnimation(this.sr, -1);

                if (!rightGrounded)
                {
                    changeState(STATE.LEFT);
                }

                break;

            // If the state of the iceCharger is ALERT, run this.
            case STATE.ALERT:

                // Make the enemy stop moving.
                GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);

                // Change the iceCharger's sprite to the alert animation.
                this.alertAnimation.UpdateAnimation(this.sr, -1);
                break;

            // If the state of the iceCharger is CHARGING, run this.
            case STATE.CHARGING:
                // Change the iceCharger's sprite to the charge animation.
                this.chargeAnimation.UpdateAnimation(this.sr, -1);

                // Initial acceleration of the charger
                GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x + ChargeAcceleration * -transform.localScale.x, 0);
                // Clamp keeps the sign of the charge: the speed is reset to MaxSpeed along
                // -localScale.x rather than being scaled down.
                if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) > MaxSpeed)
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2(MaxSpeed * -transform.localScale.x, 0);
                }

                // A charge ends by wobbling only at the edge it is heading toward; the sign test
                // ignores the edge behind it.
                if (!leftGrounded)
                {
                    if (GetComponent<Rigidbody2D>().velocity.x < 0)
                    {
                        changeState(STATE.WOBBLING);
                        GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
                        wobbleAnimation.Reset();
                        // StopWobbling resets canCharge and returns to LEFT or RIGHT from the
                        // current scale after the 0.96 s wobble.
                        Invoke("StopWobbling", 0.96f);
                    }
                }
                if (!rightGrounded)
                {
                    if (GetComponent<Rigidbody2D>().velocity.x > 0)
                    {
                        changeState(STATE.WOBBLING);
                        GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
                        wobbleAnimation.Reset();
                        Invoke("StopWobbling", 0.96f);
                    }
                }

                break;

            // If the state of the iceCharger is STUCK, run this.
            case STATE.STUCK:
                // Make the enemy stop moving.
                GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);

                //set the sprite to the first sprite of the hit animation array
                this.hitAnimation.UpdateAnimation(this.sr, -1);
                break;

            // If the state of the iceCharger is UNSTUCKING, run this.
            case STATE.UNSTUCKING:
                // Make the enemy stop moving.
                GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);

                //set the sprite to the first sprite of the pullout animation array
                this.pulloutAnimation.UpdateAnimation(this.sr, -1);
                break;

            // If the state of the iceCharger is UNSTUCK, run this.
            case STATE.UNSTUCK:
                // Decelerates toward zero along +localScale.x, undoing the pullout speed applied
                // in Pullout.
                GetComponent<Rigidbody2D>().velocity -= new Vector2(PulloutDeceleration * transform.localScale.x, 0);

                //set the sprite to the first sprite of the backwalk animation array
                this.backwalkAnimation.UpdateAnimation(this.sr, -1);

                // Ends the pullout once speed drops within 5 units of stopping; from 200 at 30 per
                // step this happens after about 7 steps.
                if (((transform.localScale.x < 0.0f) && (GetComponent<Rigidbody2D>().velocity.x > -5.0f))
                 || ((transform.localScale.x > 0.0f) && (GetComponent<Rigidbody2D>().velocity.x < 5.0f)))
                {
                    // Make the iceCharger turn around and walk the other way.
                    if (transform.localScale.x > 0.0f)
                    {
                        changeState(STATE.LEFT);
                    }
                    else
                    {
                        changeState(STATE.RIGHT);
                    }

                    GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    //Let it stop charging a few seconds after it unstucks
                    canCharge = false;
                    // Blocks a new charge for 0.5 s after turning around.
                    Invoke("ChargeCooldown", 0.5f);
                    // changeState has just set the turn lock, so this call returns without effect.
                    ChangeDirection();
                }

                break;

            // If the state of the iceCharger is WOBBLING, run this.
            case STATE.WOBBLING:
                // Change the iceCharger's sprite to the wobbling animation.
                this.wobbleAnimation.UpdateAnimation(this.sr, -1);
                break;

            // If the state of the iceCharger is DIZZY, run this.
            case STATE.DIZZY:
                // Change the iceCharger's sprite to the dizzy animation.
                this.dizzyAnimation.UpdateAnimation(this.sr, -1);
                break;

            // If the state of the iceCharger is DIZZY_WAKEUP, run this.
            case STATE.DIZZY_WAKEUP:
                if (this.dizzyWakeUpAnimation.IsFinished())
                {
                    // Assigned directly, because changeState refuses to leave DIZZY_WAKEUP.
                    state = GetCurrentDirectionState();
                    EndMuscleYolkDizzy();
                }
                else
                {
                    // Change the iceCharger's sprite to the dizzy wake up animation.
                    this.dizzyWakeUpAnimation.UpdateAnimation(this.sr, -1);
                }

                break;
        }

        // Set the visibility of the enemy off depending on it's visibility.
        if (ad != null)
        {
            // Hides the sprite when AppearDisappear reports not visible, while all movement logic
            // keeps running.
            if (!ad.isVisible())
            {
                sr.enabled = false;
            }
            else
            {
                sr.enabled = true;
            }
        }
    }

    /// <summary>
    /// Handles kill player events from player trigger and box collider 2d.
    /// </summary>
    /// <param name="collision">collider</param>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag.Contains("Player"))
        {
            bool bShouldKill = false;
            // Kills only when one of this object's BoxColliders touches the player, checking each
            // collider the object has.
            Collider2D[] colliders = GetComponents<BoxCollider2D>();
            foreach (Collider2D iter in colliders)
            {
                if (iter.IsTouching(collision.collider))
                {
                    bShouldKill = true;
                }
            }

            if (bShouldKill && Player.instance.ShouldNewEnemyKillPlayer())
            {
                Player.instance.StartDeath();
            }
        }
    }

    /// <summary>
    /// Stops agent when hit by a Muscle Yolk.
    /// </summary>
    public virtual void MuscleYolkStop()
    {
        StopMovementCompletely();
    }

    private void StopMovementCompletely()
    {
        // Adds a Rigidbody2D if none was found in Start so the freeze below always has a body to
        // act on.
        if (!rb)
        {
            gameObject.AddComponent<Rigidbody2D>();
            rb = GetComponent<Rigidbody2D>();
        }

        rb.constraints = RigidbodyConstraints2D.FreezeAll;
        _canChangeDirection = false;

        // reset the mass/velocity/rotation
        rb.mass = 1;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;
    }

    private void ResumeMovement()
    {
        // Releases the FreezeAll from StopMovementCompletely but still keeps rotation frozen.
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        _canChangeDirection = true;
    }

    /// <summary>
    /// Muscle Yolk reaction: dizzy state.
    /// </summary>
    public void MuscleYolkDizzy()
    {
        SoundManager.instance.playSound("enemy_hit3", 0.8f);
        Shake.Instance.DoShakeRotation(0.2f, 3, 100);
        ScreenFlash.instance.flashScreen();
        neb.ToggleDizzy(true);
        state = STATE.DIZZY;
        // Cache objects tag and set it to default.
        cachedTag = gameObject.tag;
        // Tag is switched while dizzy and restored from cachedTag in EndMuscleYolkDizzy; a second
        // dizzy before the restore would cache "Default".
        gameObject.tag = "Default";
        CreateDizzyStars();
        // After DIZZY_TIME the wake-up animation plays; FixedUpdate ends the dizzy once it
        // finishes.
        DG.Tweening.DOVirtual.DelayedCall(EnemyBase.DIZZY_TIME, MuscleYolkDizzyWakeUp);
    }

    /// <summary>
    /// Creates dizzy stars over enemy object.
    /// </summary>
    private void CreateDizzyStars()
    {
        GameObject obj = Instantiate(dizzyStarsPrefab, dizzyStarsPoint.position, Quaternion.identity);
        DizzyStars stars = obj.GetComponent<DizzyStars>();
        stars.Init(EnemyBase.DIZZY_TIME);
    }

    /// <summary>
    /// Muscle Yolk reaction: dizzy reset.
    /// </summary>
    private void MuscleYolkDizzyWakeUp()
    {
        dizzyWakeUpAnimation.Reset();
        state = STATE.DIZZY_WAKEUP;
    }

    /// <summary>
    /// Muscle Yolk reaction: end dizzy state.
    /// </summary>
    public void EndMuscleYolkDizzy()
    {
        gameObject.tag = cachedTag;
        neb.ToggleDizzy(false);
        ResetStates();
        ResumeMovement();
    }

    private void ResetStates()
    {
        canCharge = true;
        _canChangeDirection = true;
    }

    private STATE GetCurrentDirectionState()
    {
        // localScale.x > 0 means facing left, matching the flip in changeState.
        return (transform.localScale.x > 0.0f) ? STATE.LEFT : STATE.RIGHT;
    }
}
