/*
 * Drives a ground enemy that walks back and forth and turns at ledges and walls. When the player
 * is in front and something solid blocks the area ahead, it crouches, leaps up, flips over and
 * slams down. The STATE field decides what updateMovement does each physics tick. Callbacks at the
 * end of animations on the AnimatedElement (jump, finishedRotating, startWalking) and collisions
 * move it to the next state. After a slam it is stuck for two seconds, and only then can a stomp
 * from above kill it. Several public entry points let other objects kill or freeze it.
 */
using UnityEngine;

public class HornedJumper : MonoBehaviour
{
    private NewEnemyBase neb;
    private AppearDisappear ad;
    private SpriteRenderer sr;
    private AnimatedElement ae;
    private Rigidbody2D rb;
    public bool goingRight = true;
    public bool goingUp;
    public LayerMask layermask;
    public GameObject stompEffectPrefab;
    public AnimatedElement puffAnimatedElement;

    public enum STATE
    {
        WALKING, PREPARING, GOING_UP, ROTATE, GOING_DOWN, STUCK, RECOVERING, DYING
    }

    public Sprite[] walkingSprites;
    public Sprite[] upsideSprites;
    public Sprite[] prepareSprites;
    public Sprite[] stuckSprites;
    public Sprite[] recoverySprites;

    public Sprite deadSprite;

    private STATE state;
    public int walkingFPS;

    private bool jumping;
    public Vector2 leftBottomPoint;
    public Vector2 rightTopPoint;
    /// <summary>
    /// Countdown in physics ticks that stops switchDirection from flipping again; each turn sets it
    /// to 10.
    /// </summary>
    private int delay;

    private EnemyPlayerHelper eph;
    /// <summary>
    /// Height recorded on entering PREPARING, used to tell whether the leap rose more than 40
    /// units.
    /// </summary>
    private float startingY;

    private void Start()
    {
        ad = GetComponent<AppearDisappear>();
        sr = GetComponent<SpriteRenderer>();
        ae = GetComponent<AnimatedElement>();
        rb = GetComponent<Rigidbody2D>();
        eph = GetComponent<EnemyPlayerHelper>();

        ae.init(walkingSprites, walkingFPS, true);
    }

    private void FixedUpdate()
    {
        // NewEnemyBase is fetched here on the first physics tick, not in Start.
        if (neb == null)
        {
            neb = GetComponent<NewEnemyBase>();
        }
        
        // Se não estiver visible, desliga sprite renderer e ret
        if (ad != null && !ad.isVisible())
        {
            sr.sprite = null;
            return;
        }
        
        if (!neb.dead) updateMovement();
        else
        {
            state = STATE.DYING;
            float playerDiffY = Player.instance.transform.position.y - transform.position.y;
            // Once dead, the body is deactivated after the player is more than Level.chunkMaxSize
            // + 10 units above it.
            if (playerDiffY > Level.chunkMaxSize + 10)
            {
                gameObject.SetActive(false);
            }
        }
    }

    private void updateMovement()
    {
        LayerMask myLayerMask = LayerMask.GetMask("scenery", "CloudPlatform");
        // Starting from the current velocity keeps the y component from gravity unless a state
        // below overrides it.
        Vector3 movingVec = rb.velocity;

        if (delay > 0) delay--;

        if (state == STATE.WALKING)
        {
            // Probe box just ahead of and below the feet; the x offsets scale with localScale.x so
            // it mirrors with facing, e.g. scale 1 spans x+13 to x+15 and y-25 to y-15. No ground
            // there means a ledge, so it turns.
            Vector2 botLeftCorner = (Vector2) transform.position 
                + new Vector2(transform.localScale.x * 13, -25f);
            Vector2 botRightCorner = (Vector2) transform.position 
                + new Vector2(transform.localScale.x * 15, -15f);
            Collider2D colliderBelow = Physics2D.OverlapArea(botLeftCorner, botRightCorner, myLayerMask);
            Debug.DrawLine(botLeftCorner, botRightCorner, Color.blue);
            if (colliderBelow == null && state == STATE.WALKING)
            {
                switchDirection();
            }
            // Walking speed of 20 in the facing direction is reapplied every tick.
            movingVec.x = goingRight ? 20 : -20;
        }

        // Stands still while crouching, stuck or recovering.
        if (state == STATE.PREPARING || state == STATE.RECOVERING || state == STATE.STUCK)
        {
            movingVec.x = 0;
        }
        
        // Attack trigger: the player is ahead and some scenery or cloud platform lies inside the
        // box from leftBottomPoint to rightTopPoint.
        if (eph != null && eph.isPlayerInFront(goingRight))
        {
            Vector2 leftCorner = (Vector2) transform.position + leftBottomPoint;
            Vector2 rightCorner = (Vector2) transform.position + rightTopPoint;
            Collider2D collider = Physics2D.OverlapArea(leftCorner, rightCorner, myLayerMask);
            Debug.DrawLine(leftCorner, rightCorner, Color.red);
            if (collider != null && state == STATE.WALKING)
            {
                // jump is only ever called through this callback, so the step from PREPARING to
                // GOING_UP depends on the prepare animation handing control back.
                ae.cb = jump;
                ae.init(prepareSprites, 15, false);
                state = STATE.PREPARING;
                startingY = transform.position.y;
            }
        }

        // At the top of the leap, when vertical velocity turns negative, it flips over for the
        // slam if it rose more than 40 units; otherwise it goes back to walking.
        if(state == STATE.GOING_UP && movingVec.y < 0)
        {
            goingUp = false;
            if (transform.position.y - startingY > 40)
            {
                state = STATE.ROTATE;
                ae.cb = finishedRotating;
                ae.init(upsideSprites, 20, false);
            }
            else
            {
                state = STATE.WALKING;
                startWalking();
            }
            movingVec.x = 0;
        }

        if (state == STATE.ROTATE)
        {
            // Velocity is overwritten every tick, so while the flip animation plays it drifts
            // upward at a fixed 29.43 instead of falling.
            movingVec.y = 9.81f * 3f;
        }

        if (state == STATE.GOING_DOWN)
        {
            // Speeds the fall by 20% per tick, capped at 500 either way; e.g. -100 becomes -120,
            // then -144.
            movingVec.y = movingVec.y * 1.2f;
            movingVec.y = Mathf.Clamp(movingVec.y, -500.0f, 500.0f);
        }
        
        rb.velocity = movingVec;
    }

    private void finishedRotating()
    {
        // Colliders move up 3.5 for the upside-down pose, and recover moves them back by the same
        // amount, so the two must stay paired.
        state = STATE.GOING_DOWN;
        
        foreach (var collider2D in GetComponents<Collider2D>())
        {
            collider2D.offset +=  new Vector2(0, 3.5f);
        }
    }

    private void jump()
    {
        Vector3 movVec = rb.velocity;
        
        movVec.y = 400;
        // Horizontal push follows facing: a localScale.x of -1 gives -90.
        movVec.x = 90 * Vector2.right.x * transform.localScale.x;
        rb.velocity = movVec;
        state = STATE.GOING_UP;
    }

    private void recover()
    {
        foreach (var collider2D in GetComponents<Collider2D>())
        {
            collider2D.offset +=  new Vector2(0, -3.5f);
        }
        
        // Control returns to walking when the recovery animation calls startWalking; the upward
        // 150 gives a small hop.
        ae.cb = startWalking;
        ae.init(recoverySprites, 20, false);
        Vector3 movVec = rb.velocity;

        movVec.y = 150;
        rb.velocity = movVec;
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Walls only turn it while walking, and delay limits OnTriggerStay2D, which fires
        // repeatedly, to one turn per 10 ticks.
        if (state != STATE.WALKING) return;
        LayerMask sceneryMask = LayerMask.GetMask("scenery");
        LayerMask cloudPlatformMask = LayerMask.GetMask("CloudPlatform");
        if (RalnozoUtils.IsLayerInMask(sceneryMask, coll.gameObject.layer) ||
            RalnozoUtils.IsLayerInMask(cloudPlatformMask, coll.gameObject.layer))
        {
            switchDirection();
        }
    }
    
    private void OnTriggerStay2D(Collider2D coll)
    {
        if (state != STATE.WALKING) return;
        LayerMask sceneryMask = LayerMask.GetMask("scenery");
        LayerMask cloudPlatformMask = LayerMask.GetMask("CloudPlatform");
        if (RalnozoUtils.IsLayerInMask(sceneryMask, coll.gameObject.layer) ||
            RalnozoUtils.IsLayerInMask(cloudPlatformMask, coll.gameObject.layer))
        {
            switchDirection();
        }
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.collider.tag == "Player")
        {
            // It can only be stomped while stuck, and only with the player above its centre. Any
            // other player contact kills the player when ShouldNewEnemyKillPlayer allows it.
            if (state == STATE.STUCK)
            {
                if (Player.instance.transform.position.y > transform.position.y &&
                    !GetComponent<NewEnemyBase>().dead)
                {
                    die();
                    SoundManager.instance.playSound("enemy_hit3", .8f, false, 1f);
                    PlayerStomp();
                    Shake.Instance.DoShakeRotation(0.2f, 3f, 100);
                    ScreenFlash.instance.flashScreen();
                }
                else if(Player.instance.ShouldNewEnemyKillPlayer()) Player.instance.StartDeath(false);
            }
            else if(Player.instance.ShouldNewEnemyKillPlayer())
            {
                Player.instance.StartDeath(false);
            }
        }

        LayerMask sceneryMask = LayerMask.GetMask("scenery", "CloudPlatform");
        if (RalnozoUtils.IsLayerInMask(sceneryMask, coll.collider.gameObject.layer))
        {
            if (state == STATE.GOING_DOWN)
            {
                // The slam lands: a mass of 10000 keeps the player from pushing it, and recover
                // runs two seconds later.
                ae.init(stuckSprites, 10, true);
                state = STATE.STUCK;
                SoundManager.instance.playSound("wooly_beast_impact", .8f, false, 1f);
                Shake.Instance.DoShakeRotation(0.2f, 1.5f, 100);
                rb.mass = 10000;
                Invoke("recover", 2);
                puffAnimatedElement.start();
            }

            if (state == STATE.GOING_DOWN)
            {
                foreach (var collider2D in GetComponents<Collider2D>())
                {
                    collider2D.offset +=  new Vector2(0, -3.5f);
                }

                startWalking();   
            }
        }
        
    }

    private void PlayerStomp()
    {
        Instantiate(stompEffectPrefab, Player.instance.transform.position + new Vector3(0, -10, 0), Quaternion.identity);
        Player.instance.Stomp(300f, true);
    }

    private void startWalking()
    {
        // Restores the normal mass after the 10000 used while stuck.
        rb.mass = 100f;
        state = STATE.WALKING;
        ae.init(walkingSprites, walkingFPS, true);
    }

    private void switchDirection()
    {
        if (delay == 0)
        {
            Vector3 newScale = transform.localScale;
            newScale.x = -newScale.x;
            transform.localScale = newScale;
            goingRight = !goingRight;
            delay = 10;
        }
    }

    public void die()
    {
        // Every collider is turned off, and strong gravity plus an upward 200 make the body pop up
        // and then fall through the level.
        Collider2D[] colliders = GetComponents<Collider2D>();
        GetComponent<NewEnemyBase>().dead = true;
        foreach (Collider2D collider2D in colliders)
        {
            collider2D.enabled = false;
        }

        GetComponent<Rigidbody2D>().gravityScale = 100f;
        GetComponent<Rigidbody2D>().isKinematic = false;
        Vector3 velocity = GetComponent<Rigidbody2D>().velocity;
        velocity.y = 200;
        velocity.x = 0;
        GetComponent<Rigidbody2D>().velocity = velocity;

        ae.enabled = false;
        neb.dead = true;

        sr.sprite = deadSprite;
    }

    private void DeathEffects() //put dead stuff here
    {
        SoundManager.instance.playSound("enemy_hit3", .8f, false, 1f);

        // Este inimigo é passável quando morto
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");

        Shake.Instance.DoShakeRotation(0.2f, 3f, 100);
        ScreenFlash.instance.flashScreen();
    }

    public void petAttack()
    {
        DeathEffects();
        die();
    }

    public void RobotFruitContact()
    {
        DeathEffects();
        die();
    }

    public void MuscleYolkStop()
    {
        StopMovementCompletely();
    }

    /// <summary>
    /// Freezes the rigidbody in place.
    /// </summary>
    private void StopMovementCompletely()
    {
        if (rb)
        {
            rb.constraints = RigidbodyConstraints2D.FreezeAll;
            rb.mass = 1;
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0;
        }
    }
    
    public void MuscleYolkContact(Vector2 hitVector)
    {
        SoundManager.instance.playSound("enemy_hit3", .8f, false, 1f);

        // Este inimigo é passável quando morto
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");

        Shake.Instance.DoShakeRotation(0.2f, 3f, 100);
        ScreenFlash.instance.flashScreen();

        DieByMuscleYolkAttack(hitVector);
    }
    
    private void DieByMuscleYolkAttack(Vector2 hitVector)
    {
        neb.dead = true;
        ae.enabled = false;
		
        Collider2D[] colliders = GetComponents<Collider2D>();
        foreach (Collider2D collider2D in colliders)
        {
            collider2D.enabled = false;
        }

        rb.Sleep();
        // With Y frozen and gravity off, the impulse only slides the body along x.
        rb.constraints = RigidbodyConstraints2D.FreezePositionY;
        rb.mass = 1f;
        rb.gravityScale = 0;
        rb.velocity = Vector3.zero;
        rb.AddForce(hitVector, ForceMode2D.Impulse);
        sr.sprite = deadSprite;
    }
}
