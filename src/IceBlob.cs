/*
 * Controls a hopping enemy that crouches, jumps forward and lands again whenever it is grounded
 * and its cooldown has run out. Each physics tick it probes the ground with casts below its edges
 * and a short ray ahead, and it turns around at walls. It also spawns skid particles while sliding
 * fast and keeps its last horizontal velocity for a push away from walls. The state goes from IDLE
 * through READYJUMP and PREJUMP in the same tick, to JUMP once the crouch animation calls Jump,
 * and back to IDLE on landing. A player coming down on it kills it; other player contact kills the
 * player.
 */
using UnityEngine;

public class IceBlob : MonoBehaviour
{
    private NewEnemyBase neb;
    private AppearDisappear ad;
    private SpriteRenderer sr;
    private AnimatedElement ae;
    private Rigidbody2D rb;
    public bool goingRight = true;
    private bool goingDown = true;

    public GameObject stompEffectPrefab;
    public GameObject skidParticle;

    public enum STATE
    {
        IDLE, PREJUMP, JUMP, READYJUMP
    }

    public bool rightGrounded = false;
    public bool leftGrounded = false;
    public float halfWidth;
    public float groundDistance;
    private bool grounded = false;
    private STATE state = STATE.IDLE;

    //Sprites
    public Sprite[] prepJumpSprites;
    public Sprite[] jumpDownSprites;
    public Sprite[] jumpUpSprites;
    public Sprite deadSprite;

    private bool hitWall = false;
    public int skidTime = 15;
    /// <summary>
    /// Last horizontal velocity, kept at a magnitude of at least 50 in the facing direction before
    /// it is read for the push away from a wall.
    /// </summary>
    private float lastNonZeroVelocity = 0f;
    
    public bool printing = false;

    private int delay = 0;
    /// <summary>
    /// Ticks left before it may jump again; landing sets it to 40.
    /// </summary>
    private int jumpCooldown = 0;
    private int skidDelay = 0;

    #region methodCalls
    void Start()
    {
        ad = GetComponent<AppearDisappear>();
        sr = GetComponent<SpriteRenderer>();
        ae = GetComponent<AnimatedElement>();
        rb = GetComponent<Rigidbody2D>();
        neb = GetComponent<NewEnemyBase>();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;

        Gizmos.DrawLine(transform.position - new Vector3(halfWidth, 0), transform.position - new Vector3(halfWidth, groundDistance));
        Gizmos.DrawLine(transform.position + new Vector3(halfWidth, 0), transform.position + new Vector3(halfWidth, -groundDistance));
        Gizmos.DrawLine(transform.position + new Vector3(halfWidth * (goingRight ? 1 : -1),     1),
                        transform.position + new Vector3(halfWidth * (goingRight ? 1 : -1) + (goingRight ? 1.5f : -1.5f),   1));
    }

    private void FixedUpdate()
    {
        if (!neb.dead)
        {
            if (delay > 0) delay--;
            if (jumpCooldown > 0) jumpCooldown--;
            if (skidDelay > 0) skidDelay--;

            // Raises small values to 50 in the facing direction before the IDLE case reads this
            // tick, e.g. 10 becomes 50 while facing right.
            if(Mathf.Abs(lastNonZeroVelocity) < 50)
            {
                lastNonZeroVelocity = goingRight ? 50 : -50;
            }

            // Rays of length groundDistance straight down from each side edge, halfWidth from the
            // centre.
            rightGrounded = Physics2D.Raycast(transform.position + new Vector3(halfWidth, 0f),  Vector2.down, groundDistance, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;
            leftGrounded  = Physics2D.Raycast(transform.position - new Vector3(halfWidth, 0f),  Vector2.down, groundDistance, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;
            // A cast distance of 0 makes this an overlap test of a box 2*halfWidth wide and
            // groundDistance tall at the centre.
            grounded      = Physics2D.BoxCast(transform.position, new Vector2(halfWidth * 2, groundDistance), 0, Vector2.down, 0.0f, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;
            // Wall check: a 1.5 unit ray forward from the leading edge, 1 unit above the centre.
            if (Physics2D.Raycast(transform.position + new Vector3(halfWidth * (goingRight ? 1 : -1), 1),
                                    goingRight ? Vector2.right : Vector2.left, 1.5f, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null)
            {
                if (state == STATE.JUMP || state == STATE.IDLE)
                {
                    if (grounded)
                    {
                        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                        // Adding -v/1.25 leaves 20% of the horizontal speed, e.g. 100 becomes 20;
                        // hitWall then asks the IDLE case for a push.
                        rb.velocity += new Vector2(-rb.velocity.x / 1.25f, 0);
                        goingRight = !goingRight;
                        delay = 10;

                        if (printing) print("raycast forward detect");
                        hitWall = true;
                        if (printing) print("raycast forward detect hit wall");
                    }
                }
            }
            switch (state)
            {
                case STATE.IDLE:
                    if (hitWall && grounded)
                    {
                        if (printing) print("hitwall grounded");
                        hitWall = false;
                        // Pushes away from the wall with half the last velocity, reversed, e.g. 80
                        // gives a force of -40.
                        rb.AddForce(new Vector2(-lastNonZeroVelocity / 2f, 0));
                    }
                    if (grounded && jumpCooldown == 0)
                    {
                        getReady();
                    }
                    break;
                case STATE.JUMP:
                    // Switches to the falling sprites once, at the moment vertical velocity turns
                    // negative.
                    if (rb.velocity.y < 0 && !goingDown)
                    {
                        goingDown = true;
                        ae.init(jumpDownSprites, 15, false);
                    }
                    // Landing returns to IDLE with a 40 tick cooldown before the next jump.
                    if (grounded)
                    {
                        state = STATE.IDLE;
                        jumpCooldown = 40;
                        goingDown = false;
                    }
                    break;
            }

            if (grounded)
            {
                if(Mathf.Abs(rb.velocity.x) > 1)
                {
                    if (skidParticle != null && skidDelay == 0)
                    {
                        // Sliding faster than 50 leaves a skid mark 17.5 units behind, mirrored to
                        // match facing, at most once per skidTime ticks.
                        if(Mathf.Abs(rb.velocity.x) > 50)
                        {
                            var go = Instantiate(skidParticle,
                              transform.position + new Vector3((goingRight ? -1 : 1) * 17.5f, 0, 0),
                              Quaternion.identity);
                            go.transform.localScale = new Vector3(goingRight ? -1 : 1, go.transform.localScale.y, go.transform.localScale.z);
                            skidDelay = skidTime;
                        }
                        
                    }
                }
            }

            if(rb.velocity.x != 0)
            {
                lastNonZeroVelocity = rb.velocity.x;
            }

            // Se não estiver visible, desliga sprite renderer e ret
            if (ad != null)
            {
                if (!ad.isVisible())
                {
                    ae.enabled = false;
                    sr.sprite = null;
                    return;
                }
                
                ae.enabled = true;
            }
        }
        else
        {
            float playerDiffY = Player.instance.transform.position.y - transform.position.y;
            // The dead body is deactivated once the player is more than Level.chunkMaxSize + 10
            // units above it.
            if (playerDiffY > Level.chunkMaxSize + 10)
            {
                gameObject.SetActive(false);
            }
        }
        
    }
    #endregion

    /**********JUMP COMPONENTS************/
    private void getReady()
    {
        // READYJUMP lasts only until preJump replaces it in the same call.
        state = STATE.READYJUMP;
        preJump();
    }

    private void preJump()
    {
        state = STATE.PREJUMP;

        ae.init(prepJumpSprites, 15, false);
        // Jump is reached only through this animation callback.
        ae.cb = Jump;
    }

    private void Jump()
    {
        if (!neb.dead)
        {
            state = STATE.JUMP;
            if (printing) print("JUMP");
            
            ae.init(jumpUpSprites, 15, false);
            // Force in the body's local frame, 4250 forward and 12500 up; the position also shifts
            // 2 units forward.
            rb.AddRelativeForce(new Vector2((goingRight ? 4250 : -4250), 12500));


            transform.localPosition += new Vector3((goingRight ? 2 : -2), 0);
        }
    }

    /**********DIE COMPONENTS*************/
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.tag.Contains("Player") && !neb.dead)
        {
            foreach (ContactPoint2D contactPoint in collision.contacts)
            {
                Debug.DrawLine(contactPoint.point, contactPoint.point + contactPoint.normal * 50, Color.magenta, 1f);
                Debug.DrawLine(contactPoint.point, contactPoint.point + Player.instance.DeltaVelocity.normalized * 50, Color.green, 1f);
                Debug.DrawLine(contactPoint.point, contactPoint.point + contactPoint.normal * 50, Color.magenta, 1f);
                Debug.DrawLine(contactPoint.point, contactPoint.point + Player.instance.DeltaVelocity.normalized * 50, Color.green, 1f);

                // A stomp is either a contact whose normal has no upward part while the player
                // moves more than 0.2 downward, or any contact while the blob rises with the
                // player above it.
                if ((Vector3.Dot(contactPoint.normal, new Vector3(0, -1)) >= 0 &&
                     Vector2.Dot(Player.instance.DeltaVelocity.normalized, Vector2.down) > .2f) ||
                    (rb.velocity.y > 0 && Player.instance.transform.position.y > transform.position.y))
                {
                    SoundManager.instance.playSound("enemy_hit3", .8f, false, 1f);
                    // Este inimigo é passável quando morto
                    gameObject.layer = LayerMask.NameToLayer("passableEnemy");
                    Vector3 playerVelocity = collision.collider.gameObject.GetComponentInParent<Rigidbody2D>().velocity;
                    // Bounces the player up at 300 and 100 sideways in the sign of
                    // CurrentHorizontalVel; Mathf.Sign(0) is 1, so a standing player goes +100.
                    playerVelocity.y = 300;
                    playerVelocity.x = Mathf.Sign(playerVelocity.x) * 100;
                    playerVelocity.x = Mathf.Sign(collision.collider.gameObject.GetComponentInParent<Player>().CurrentHorizontalVel) * 100;
                    collision.collider.gameObject.GetComponentInParent<Rigidbody2D>().velocity = playerVelocity;
                    Instantiate(stompEffectPrefab, Player.instance.transform.position + new Vector3(0, -10, 0), Quaternion.identity);
                    Player.instance.ReplenishJumpCount();
                    Shake.Instance.DoShakeRotation(0.2f, 3, 100);
                    ScreenFlash.instance.flashScreen();
                    Die();
                    // The first stomp contact ends the loop; each non-stomp contact checked before
                    // it calls StartDeath.
                    break;
                }

                else
                {
                    Player.instance.StartDeath(false);
                }
            }
        }
    }

    private void Die()
    {
        // Colliders off, strong gravity and an upward 200 make the body pop up and then fall
        // through the level.
        neb.dead = true;
        ae.enabled = false;
        rb.gravityScale = 100;
        rb.isKinematic = false;
        rb.velocity = new Vector3(0, 200, 0);
        sr.sprite = deadSprite;

        Collider2D[] colliders = GetComponents<Collider2D>();
        foreach(Collider2D col in colliders)
        {
            col.enabled = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Triggers turn it only while it is idle on the ground; enter turns at once, while stay
        // waits for the 10 tick delay.
        if (state == STATE.IDLE && grounded)
        {
            if (printing) print("entered in the state");
            LayerMask sceneryMask = LayerMask.GetMask("scenery");
            LayerMask cloudPlatformMask = LayerMask.GetMask("CloudPlatform");
            if (RalnozoUtils.IsLayerInMask(sceneryMask, coll.gameObject.layer) ||
                RalnozoUtils.IsLayerInMask(cloudPlatformMask, coll.gameObject.layer))
            {
                
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                goingRight = !goingRight;
                rb.velocity += new Vector2(-rb.velocity.x / 1.25f, 0);
                delay = 10;
                if (printing) print("trigger enter");
            }
        }
    }

    private void OnTriggerStay2D(Collider2D coll)
    {
        if (state == STATE.IDLE && grounded)
        {
            LayerMask sceneryMask = LayerMask.GetMask("scenery");
            LayerMask cloudPlatformMask = LayerMask.GetMask("CloudPlatform");
            if (RalnozoUtils.IsLayerInMask(sceneryMask, coll.gameObject.layer) ||
                RalnozoUtils.IsLayerInMask(cloudPlatformMask, coll.gameObject.layer))
            {
                if (delay == 0)
                {
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                    goingRight = !goingRight;
                    rb.velocity += new Vector2(-rb.velocity.x / 1.25f, 0);
                    delay = 10;
                    if (printing) print("trigger stay");
                }
            }
        }
    }
}
