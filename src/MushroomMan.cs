/*
 * A patrolling enemy that walks along platforms and turns back at ledges and walls. When the
 * player jumps while it is visible and fully grounded, it rises, hovers with a slight bob, then
 * dives and stabs into the ground. On landing it plays a puff, an impact sound and a camera shake,
 * then pauses, pulls itself out and walks again. FixedUpdate applies per-state velocity changes on
 * every physics step. The state changes themselves are chained through Invoke timers and one
 * animation callback. Several public contact methods end or freeze it, cancelling any pending
 * timers so no later step can revive its behaviour.
 */
using UnityEngine;

public class MushroomMan : MonoBehaviour
{
    /// <summary>
    /// NONE is entered only through MuscleYolkStop and matches no case in FixedUpdate's switch, so
    /// velocity is then left as physics has it.
    /// </summary>
    public enum STATE { WALKING, UP, HOVER, DOWN, PULLOUT, DEAD, NONE };

    private STATE state;

    public bool printing = false;

    public bool goingRight = true;
    /// <summary>
    /// Used directly as the horizontal velocity while walking, not added per step.
    /// </summary>
    public float walkSpeed = 30;

    /// <summary>
    /// Both accelerations are added to velocity once per physics step, so their effect grows with
    /// the fixed-step rate.
    /// </summary>
    public float flyingAcceleration = 10;
    public float descentAcceleration = 25;

    /// <summary>
    /// Seconds passed to Invoke: flyTime is the climb before hovering, and hoverTime is the hover
    /// before the stab transition.
    /// </summary>
    public float flyTime = .5f;
    public float hoverTime = 1.5f;

    private NewEnemyBase neb;
    private AppearDisappear ad;
    private SpriteRenderer sr;

    private AnimatedElement ae;
    private Rigidbody2D rb;

    public bool goingUp;
    /// <summary>
    /// The offset of the two downward ground rays from the centre; rightGrounded and leftGrounded
    /// hold their results, refreshed every physics step.
    /// </summary>
    public float halfWidth;
    public float groundDistance;
    public bool rightGrounded;
    public bool leftGrounded;

    /// <summary>
    /// Counts down one per physics step; switchDirection sets it to 10, so two turns are at least
    /// 10 steps apart even while a trigger stays in contact.
    /// </summary>
    private int delay;

    // Hover
    public float driftSpeed = 1;
    bool driftUp = true;
    /// <summary>
    /// The height recorded when hovering starts; the bob reverses outside hoverY ± 0.5.
    /// </summary>
    float hoverY;

    // Sprites
    public GameObject puffObject;

    public Sprite[] walkingSprites;

    public Sprite[] flyingSprites;

    public Sprite[] stabSprites;
    public Sprite[] stabTransitionSprites;

    public Sprite[] pulloutSprites;

    public Sprite[] bounceSprites;

    public Sprite deadSprite;

    // Setup

    void Start()
    {
        ad = GetComponent<AppearDisappear>();
        sr = GetComponent<SpriteRenderer>();
        ae = GetComponent<AnimatedElement>();
        rb = GetComponent<Rigidbody2D>();
        neb = GetComponent<NewEnemyBase>();
        // Must run after the components are fetched, because startWalking calls ae.init.
        startWalking();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
		// Draws the same two edge rays that FixedUpdate casts, for tuning halfWidth and
		// groundDistance.
		Gizmos.DrawLine(transform.position - new Vector3(halfWidth, 0), transform.position - new Vector3(halfWidth, groundDistance));
		Gizmos.DrawLine(transform.position + new Vector3(halfWidth, 0), transform.position + new Vector3(halfWidth, -groundDistance));

    }

    // Stuff

    void FixedUpdate()
    {
        // Once dead, the launch or impulse set by the death methods is left to physics alone.
        if (neb.dead) return;

        LayerMask mask = LayerMask.GetMask("scenery", "CloudPlatform");
        Vector3 v = rb.velocity;

        rightGrounded = Physics2D.Raycast(transform.position + new Vector3(halfWidth, 0), Vector2.down, groundDistance, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;
        leftGrounded = Physics2D.Raycast(transform.position - new Vector3(halfWidth, 0), Vector2.down, groundDistance, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;

        if (delay > 0) delay--;

        // A PULLOUT enemy also passes this test, but startFlying accepts only WALKING, so a jump
        // during pull-out does nothing.
        if (Player.instance.jumped)
        {
            if (state == STATE.WALKING || state == STATE.PULLOUT) {
                 if(ad.isVisible()) startFlying();
             }
        }

        // Continuous detection while falling makes a fast dive less likely to pass through thin
        // platforms.
        if (v.y < 0) rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        else rb.collisionDetectionMode = CollisionDetectionMode2D.Discrete;

        switch (state)
        {
            case STATE.WALKING:
            
                // Horizontal drive is applied only with ground under at least one edge; in the
                // air, x is zeroed so it drops straight down.
                if (rightGrounded || leftGrounded)
                {
                    // The probe box sits ahead and below, mirrored by the sign of localScale.x.
                    // With scale 1 at (0,0), it spans (15,-25) to (17,-15); an empty box means a
                    // ledge, so it turns.
                    Vector2 checkMin = transform.position + new Vector3(transform.localScale.x * 15, -25);
                    Vector2 checkMax = transform.position + new Vector3(transform.localScale.x * 17, -15);
                    Collider2D isGroundAhead = Physics2D.OverlapArea(checkMin, checkMax, (int)mask);
                    Debug.DrawLine(checkMin, checkMax, Color.blue);

                    if (isGroundAhead == null && state == STATE.WALKING)
                    {
                        switchDirection();
                    }

                    v.x = goingRight ? walkSpeed : -walkSpeed;
                }
                else
                {
                    v.x = 0;
                }

                break;

            case STATE.UP:

                // Climbing speed accumulates every step, and x is pinned so the rise is vertical.
                v.y += flyingAcceleration;
                v.x = 0;

                break;

            case STATE.DOWN:

                // Added on top of the gravityScale of 10 set in stopFlying, giving a fast dive.
                v.y -= descentAcceleration;
                v.x = 0;

                if (rightGrounded || leftGrounded)
                {
                    // pullOutWait changes the state, so this landing block runs only once per
                    // dive.
                    pullOutWait();
                    puffObject.GetComponent<AnimatedElement>().start();

                    SoundManager.instance.playSoundInRange("blade_impact", transform.position, .8f, false, 1, true);
                    Shake.Instance.DoShakeRotation(.2f, 3f, 100);
                }

                break;

            case STATE.HOVER:

                // With gravity off, speed keeps building in one direction until the bob limit is
                // passed. For example, with hoverY 100 it drifts up until y exceeds 100.5, then
                // down until y drops below 99.5.
                v.y += driftSpeed * (driftUp ? 1 : -1);

                if (printing) print(v.y);
                
                if (transform.position.y < hoverY - 0.5)
                    driftUp = true;
                else if (transform.position.y > hoverY + 0.5)
                    driftUp = false;

                v.x = 0;


                break;
        }

        if (ad != null)
        {
            // While hidden, the sprite is cleared and the early return skips rb.velocity = v, so
            // this step's computed velocity is discarded.
            if (!ad.isVisible())
            {
                ae.enabled = false;
                sr.sprite = null;

                return;
            }
            else
            {
                ae.enabled = true;
            }
        }

        rb.velocity = v;
    }

    // Walking

    void startWalking()
    {
        rb.mass = 100;

        state = STATE.WALKING;

        ae.init(walkingSprites, 15, true);
    }

    // Fly

    public void startFlying()
    {
        // Both edges must be on ground, so it never takes off while hanging over a ledge.
        if (state == STATE.WALKING && rightGrounded && leftGrounded)
        {
            rb.mass = 100;

            state = STATE.UP;

            ae.init(flyingSprites, 15, true);

            // Invoked by name; CancelInvoke in the death and stop methods removes it.
            Invoke("hover", flyTime);
        }
    }

    void hover()
    {
        state = STATE.HOVER;

        // Zeroing velocity and gravity leaves only the drift in FixedUpdate moving it.
        rb.velocity = Vector2.zero;
        rb.gravityScale = 0;

        hoverY = transform.position.y;

        Invoke("flyTransition", hoverTime);
    }

    void flyTransition()
    {
        ae.init(stabTransitionSprites, 15, false);

        // stopFlying is reached through this animation callback, not a timer.
        ae.cb = stopFlying;
    }

    void stopFlying()
    {
        // Gravity is set to a fixed 10, not restored to whatever it was before the hover.
        rb.gravityScale = 10;

        state = STATE.DOWN;

        ae.init(stabSprites, 15, true);
    }

    // Pull Out

    private void pullOutWait()
    {
        // PULLOUT blocks walking, trigger turns and take-off. It lasts 0.5 s of bounce sprites,
        // then 0.3 s of pull-out sprites, before startWalking.
        state = STATE.PULLOUT;

        ae.init(bounceSprites, 15, false);

        Invoke("pullOut", 0.5f);
    }

    private void pullOut()
    {
        ae.init(pulloutSprites, 15, false);

        Invoke("startWalking", 0.3f);
    }

    // Turn Around

    void OnTriggerEnter2D(Collider2D coll)
    {

        // Wall contact reverses it only while walking, so a dive or hover ignores walls.
        if (state != STATE.WALKING) return;

        LayerMask sceneMask = LayerMask.GetMask("scenery");
        LayerMask cloudMask = LayerMask.GetMask("CloudPlatform");

        if (RalnozoUtils.IsLayerInMask(sceneMask, coll.gameObject.layer) || RalnozoUtils.IsLayerInMask(cloudMask, coll.gameObject.layer))
        {
            switchDirection();
        }
    }

    void OnTriggerStay2D(Collider2D coll)
    {

        // Runs on every step of contact; the delay counter keeps this from flipping back and
        // forth.
        if (state != STATE.WALKING) return;

        LayerMask sceneMask = LayerMask.GetMask("scenery");
        LayerMask cloudMask = LayerMask.GetMask("CloudPlatform");

        if (RalnozoUtils.IsLayerInMask(sceneMask, coll.gameObject.layer) || RalnozoUtils.IsLayerInMask(cloudMask, coll.gameObject.layer))
        {
            switchDirection();
        }
    }

    void switchDirection()
    {
        // The turn is skipped while airborne or within 10 steps of the last turn.
        if (delay == 0 && (rightGrounded || leftGrounded))
        {
            Vector3 scale = transform.localScale;
            scale.x *= -1;

            transform.localScale = scale;

            goingRight = !goingRight;

            delay = 10;
        }
    }

    /// <summary>
    /// Launches it upward at 200 with gravityScale 100 and disables all child colliders, so it
    /// falls through the level. Setting neb.dead stops FixedUpdate from steering it.
    /// </summary>
    public void InvincibilityContact()
    {
        if (rb)
        {
            rb.mass = 1;
            rb.velocity = new Vector2(0f, 200f);
            rb.angularVelocity = 0;
            rb.gravityScale = 100;
            rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        }
        SoundManager.instance.playSound("enemy_hit3", .8f);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(.2f, 3f, 100);
        ScreenFlash.instance.flashScreen();
        // Stops any pending hover, flyTransition, pullOut or startWalking call, so no later step
        // can change its state.
        CancelInvoke();
        neb.dead = true;
        ae.enabled = false;
        Collider2D[] coll = gameObject.GetComponentsInChildren<Collider2D>();
        foreach(Collider2D c in coll)
        {
            c.enabled = false;
        }
        sr.sprite = deadSprite;
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // The player decides whether this contact is lethal.
        if (coll.collider.tag == "Player" && Player.instance.ShouldNewEnemyKillPlayer())
        {
            Player.instance.StartDeath(false);
        }
    }

    private void DeathEffects()
    {
        //Sound & screen flash
        SoundManager.instance.playSound("enemy_hit3", .8f);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(.2f, 3f, 100);
        ScreenFlash.instance.flashScreen();
    }

    /// <summary>
    /// Same launch-and-fall-through as InvincibilityContact; isKinematic is cleared so the velocity
    /// takes effect.
    /// </summary>
    private void Die()
    {
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        CancelInvoke();
        neb.dead = true;
        rb.gravityScale = 100;
        rb.isKinematic = false;
        rb.velocity = new Vector3(0, 200, 0);
        sr.sprite = deadSprite;
        ae.enabled = false;
        
        //Make this enemy not interact with anything anymore
        Collider2D[] coll = gameObject.GetComponentsInChildren<Collider2D>();
        foreach(Collider2D c in coll)
            c.enabled = false;
    }

    /// <summary>
    /// Effects and death are split so the effects can be shared; here both run in order.
    /// </summary>
    public void RobotFruitContact()
    {
        DeathEffects();
        Die();
    }

    /// <summary>
    /// Freezes it in place without killing it. neb.dead stays false, so FixedUpdate keeps running,
    /// but NONE has no velocity case and startFlying rejects it.
    /// </summary>
    public void MuscleYolkStop()
    {
        state = STATE.NONE;
        CancelInvoke();
        StopMovementCompletely();
    }

    private void StopMovementCompletely()
    {
        if(rb)
        {
            rb.constraints = RigidbodyConstraints2D.FreezeAll;
            rb.mass = 1;
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0;
        }
    }

    /// <summary>
    /// The hit vector is applied only after the shared death effects.
    /// </summary>
    public void MuscleYolkContact(Vector2 hitVector)
    {
        SoundManager.instance.playSound("enemy_hit3", .8f);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(.2f, 3f, 100);
        ScreenFlash.instance.flashScreen();
        DieByMuscleYolkAttack(hitVector);
    }

    private void DieByMuscleYolkAttack(Vector2 hitVector)
    {
        CancelInvoke();
        neb.dead = true;
        ae.enabled = false;
        Collider2D[] coll = gameObject.GetComponentsInChildren<Collider2D>();
        foreach(Collider2D c in coll)
            c.enabled = false;
        // With mass 1 and no gravity, the impulse becomes a straight drift. For example, hitVector
        // (50,0) gives a velocity of 50 to the right, since an impulse changes velocity by impulse
        // divided by mass.
        rb.Sleep();
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.mass = 1;
        rb.gravityScale = 0;
        rb.velocity = Vector3.zero;
        rb.AddForce(hitVector, ForceMode2D.Impulse);
        sr.sprite = deadSprite;
    }

}
