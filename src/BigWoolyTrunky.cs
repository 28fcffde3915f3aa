/*
 * Drives a walking enemy that patrols ledge to ledge and fires large snowballs at a player it
 * faces within a vertical band. FixedUpdate probes the ground under both edges and the space
 * ahead, checks the player's height, and then moves or animates according to `state`. A shot is a
 * timed chain of Invoke calls: ShootWait, then Shoot, ShootComplete, ShootPause and Cooldown, each
 * re-checking `Dead` where it matters. Stomps and the public contact handlers all end in one of
 * the two death routines, which set `Dead` and disable every collider; FixedUpdate's dead branch
 * later deactivates the fallen body.
 */
using UnityEngine;

public class BigWoolyTrunky : MonoBehaviour
{
    public enum STATE
    {
        LEFT,
        RIGHT,
        SHOOTING,
        SHOOTWAIT,
        DEAD,
    };

    /// <summary>
    /// Starts as RIGHT, while the sprite's localScale starts at whatever the prefab has; the two
    /// are brought into line the first time a turn assigns a scale.
    /// </summary>
    public STATE state = STATE.RIGHT;

    AppearDisappear ad;
    SpriteRenderer sr;

    public bool printing;

    /// <summary>
    /// Once set, FixedUpdate only runs its fall-out check, and Shoot, ShootPause, ShootWait and
    /// ChangeDirection do nothing.
    /// </summary>
    bool Dead = false;

    public GameObject stompEffectPrefab;

    /// <summary>
    /// Compared only with the vertical gap between this enemy and the player; horizontal distance
    /// plays no part in detection.
    /// </summary>
    public float detectionDistance = 180;

    public float halfWidth;

    public float Speed = 20;

    public float groundDistance;
    public bool rightGrounded;
    public bool leftGrounded;

    public Vector2 SnowballSpawn;
    public GameObject Snowball;
    public float SnowballSpeed = 200;

    public Sprite[] walkingSprites;
    public int walkingFPS;

    public Sprite[] shootingSprites;
    public int shootingFPS;

    public Sprite deadSprite;

    public bool canShoot = true;
    /// <summary>
    /// Set each physics step from a ray cast ahead at snowball height; a shot is only started while
    /// this is false, meaning the ray hit no scenery.
    /// </summary>
    public bool roomToShoot = true;

    protected FrameAnimation walkingAnimation = new FrameAnimation();
    protected FrameAnimation shootingAnimation = new FrameAnimation();

    /// <summary>
    /// Reset to true at the start of every live FixedUpdate, so ChangeDirection can flip the walker
    /// at most once per physics step.
    /// </summary>
    private bool _canChangeDirection;
    
    Rigidbody2D rb2d;

    void Start ()
    {
        sr = GetComponent<SpriteRenderer>();
        ad = GetComponent<AppearDisappear>();

        rb2d = GetComponent<Rigidbody2D>();

        walkingAnimation.Init(walkingSprites, walkingFPS, true);
        shootingAnimation.Init(shootingSprites, shootingFPS, false);

        _canChangeDirection = true;
    }

    /// <summary>
    /// Starts a shot only from a walking state. With the delays below, the snowball spawns 0.625 s
    /// in, walking resumes at 1.25 s, and canShoot returns at 3.25 s.
    /// </summary>
    public void ShootWait()
    {
        if (state == STATE.LEFT || state == STATE.RIGHT)
        {
            if(!Dead)
            {
                canShoot = false;
                shootingAnimation.Reset();
                state = STATE.SHOOTING;
                SoundManager.instance.playSoundInRange("wooly_trunky_birth", transform.position, 0.8f, false, 1, true);

                Invoke("Shoot", 0.625f);
                Invoke("ShootComplete", 1);
            }
        }
    }

    void Shoot()
    {
        if (!Dead)
        {
            // The spawn offset's x is mirrored by the facing sign; with SnowballSpawn (30, 10) and
            // localScale.x -1 the ball appears 30 units left and 10 up, pushed 1 unit along z.
            GameObject _ball = Instantiate(Snowball, transform.position + new Vector3(SnowballSpawn.x * transform.localScale.x, SnowballSpawn.y, 1), Quaternion.identity);
            // Horizontal only: facing left with SnowballSpeed 200 gives velocity (-200, 0).
            _ball.GetComponent<Rigidbody2D>().velocity = new Vector2(transform.localScale.x * SnowballSpeed, 0);
            SoundManager.instance.playSoundInRange("wooly_trunky_fire_big", transform.position, 0.8f, false, 1, true);
            if (transform.localScale.x > 0)
            {
                _ball.GetComponent<BigSnowball>().goingRight = true;
            }
            else
            {
                _ball.GetComponent<BigSnowball>().goingRight = false;
            }
        }
    }

    void ShootComplete()
    {
        Invoke("ShootPause", 0.25f);
    }

    /// <summary>
    /// Sets the walk state opposite to the facing, so ChangeDirection flips it back: facing right
    /// gives LEFT, which ChangeDirection turns into RIGHT with scale (1, 1), resuming the walk in
    /// the direction the enemy was already facing.
    /// </summary>
    void ShootPause()
    {
        if (!Dead)
        {
            if (transform.localScale.x > 0)
            {
                state = STATE.LEFT;
            }
            else
            {
                state = STATE.RIGHT;
            }

            ChangeDirection();
            // canShoot stays false for these 2 s, so a player still in view is not fired at again
            // straight away.
            Invoke("Cooldown", 2);
        }
    }

    void Cooldown()
    {
        canShoot = true;
    }

    /// <summary>
    /// Only flips while walking and alive; the zeroed velocity is replaced by the new walk speed on
    /// the next FixedUpdate.
    /// </summary>
    public void ChangeDirection()
    {
        if (!_canChangeDirection) return;
        _canChangeDirection = false;
        if (state == STATE.LEFT || state == STATE.RIGHT)
        {
            if (!Dead)
            {
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                if (state == STATE.LEFT)
                {
                    state = STATE.RIGHT;
                    transform.localScale = new Vector2(1, 1);
                }
                else if (state == STATE.RIGHT)
                {
                    state = STATE.LEFT;
                    transform.localScale = new Vector2(-1, 1);
                }
            }
        }
    }

    /// <summary>
    /// Draws the editor-only guides: the snowball spawn point, both ground probes, the shot line
    /// cast, and two fixed 250-unit lines in the facing direction.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position + new Vector3(SnowballSpawn.x * transform.localScale.x, SnowballSpawn.y, 1), 3.5f);

        Gizmos.DrawLine(transform.position - new Vector3(halfWidth, 0), transform.position - new Vector3(halfWidth, groundDistance));
        Gizmos.DrawLine(transform.position + new Vector3(halfWidth, 0), transform.position + new Vector3(halfWidth, -groundDistance));

        Gizmos.DrawLine(transform.position + new Vector3(0, 20), transform.position + new Vector3(250 * transform.localScale.x, 20));

        Gizmos.DrawLine(transform.position - new Vector3(0, detectionDistance), new Vector3(transform.position.x + 250 * transform.localScale.x, transform.position.y - detectionDistance));

        Gizmos.DrawLine(new Vector2(transform.position.x, transform.position.y + SnowballSpawn.y), new Vector2(transform.position.x + (SnowballSpawn.x + 16) * transform.localScale.x, transform.position.y + SnowballSpawn.y));
    }

	void FixedUpdate ()
    {
        if (!Dead) {
            _canChangeDirection = true;
            // Each edge gets its own downward probe at ±halfWidth, hitting only the scenery and
            // CloudPlatform layers; the probe on the walking side decides when to turn back.
            RaycastHit2D hitRight = Physics2D.Raycast(transform.position + new Vector3(halfWidth, 0), Vector2.down, groundDistance, LayerMask.GetMask("scenery", "CloudPlatform"));
            if (hitRight.collider != null)
            {
                rightGrounded = true;
            }
            else
            {
                rightGrounded = false;
            }

            RaycastHit2D hitLeft = Physics2D.Raycast(transform.position - new Vector3(halfWidth, 0), Vector2.down, groundDistance, LayerMask.GetMask("scenery", "CloudPlatform"));
            if (hitLeft.collider != null)
            {
                leftGrounded = true;
            }
            else
            {
                leftGrounded = false;
            }

            // Cast from the body's centre at snowball height, SnowballSpawn.x + 16 units in the
            // facing direction.
            RaycastHit2D hitShootLineCast = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + SnowballSpawn.y), new Vector2(transform.localScale.x, 0), SnowballSpawn.x + 16, LayerMask.GetMask("scenery", "CloudPlatform"));
            if (hitShootLineCast.collider != null)
            {
                roomToShoot = true;
            }
            else
            {
                roomToShoot = false;
            }

            // The window is -20 < (own y − player y) < detectionDistance: with the enemy at y 100
            // and the player at y 0 the gap is 100, inside the default 180; a player more than 20
            // units above is ignored.
            if (transform.position.y - Player.instance.transform.position.y < detectionDistance)
            {
                if (transform.position.y - Player.instance.transform.position.y > -20)
                {
                    if (printing)
                    {
                        print(" " + (Player.instance.transform.position.y + transform.position.y) + ", p" + Player.instance.transform.position.y + ", e" + transform.position.y);
                    }
                    if (printing)
                    {
                        print("player in viewing distance");
                    }
                    
                    if (!roomToShoot)
                    {
                        if (canShoot)
                        {
                            // Shoots only if already facing the player: player to the right needs
                            // a positive localScale.x, to the left a negative one; the enemy does
                            // not turn to aim.
                            if (Player.instance.transform.position.x > transform.position.x)
                            {
                                if (transform.localScale.x > 0)
                                {
                                    ShootWait();
                                }
                            }
                            else
                            {
                                if (transform.localScale.x < 0)
                                {
                                    ShootWait();
                                }
                            }
                        }
                    }
                }
            }


                // SHOOTING and SHOOTWAIT hold the body still, so the enemy only moves while
                // walking.
                switch (state)
                {
                    case STATE.LEFT:
                        GetComponent<Rigidbody2D>().velocity = new Vector2(-Speed, 0);
                        walkingAnimation.UpdateAnimation(sr);
                        //check for platform
                        if (!leftGrounded)
                        {
                            // The leading-edge probe found no ground, so the walker turns around
                            // at the ledge in the same step.
                            state = STATE.RIGHT;
                            transform.localScale = new Vector2(1, 1);
                        }
                        break;
                    case STATE.RIGHT:
                        GetComponent<Rigidbody2D>().velocity = new Vector2(Speed, 0);
                        walkingAnimation.UpdateAnimation(sr);
                        //check for platform
                        if (!rightGrounded)
                        {
                            state = STATE.LEFT;
                            transform.localScale = new Vector2(-1, 1);
                        }
                        break;
                    case STATE.SHOOTING:
                        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                        shootingAnimation.UpdateAnimation(sr);
                        break;
                    case STATE.SHOOTWAIT:
                        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                        break;
                }
                // Sprite visibility follows the AppearDisappear component when one exists; without
                // it the renderer is left alone.
                if (ad != null)
                {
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
        else
        {
            //Should disable wooly trunky if it falls
            float diff = Player.instance.transform.position.y - transform.position.y;
                if (printing) print(GetComponent<Rigidbody2D>().velocity);
                // A dead body keeps falling with its colliders off; once it is more than
                // Level.chunkMaxSize + 10 units below the player the object is deactivated.
                if(diff > Level.chunkMaxSize + 10)
                {
                    transform.gameObject.SetActive(false);
                }
        }
    }

    /// <summary>
    /// Handles contact with any object whose tag contains "Player" while alive: a downward hit is a
    /// stomp that kills this enemy, any other contact may kill the player.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (printing) print(collision.gameObject.name);
        if (collision.gameObject.tag.Contains("Player") && !Dead)
        {
            foreach (ContactPoint2D cont in collision.contacts)
            {
                // Keeps only contacts whose normal has a zero or negative y component.
                if (Vector3.Dot(cont.normal, new Vector3(0, -1)) >= 0)
                {
                    // The player's motion must point mostly down: a normalized delta of (0.9,
                    // -0.44) gives 0.44 and stomps, while (0.99, -0.14) gives 0.14 and does not.
                    if (Vector2.Dot(Player.instance.DeltaVelocity.normalized, Vector2.down) > .2f)
                    {
                        SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1);
                        PlayerStomp();
                        Shake.Instance.DoShakeRotation(0.2f, 3, 100);
                        ScreenFlash.instance.flashScreen();
                        Die();
                        // After a stomp the other contacts are not checked, so none of them can
                        // kill the player or kill the creature again.
                        break;
                    }
                }
                // Reached for every contact that was not a stomp, so the player's death check can
                // run more than once in one collision.
                if(Player.instance.ShouldNewEnemyKillPlayer()) {
                    Player.instance.StartDeath(false);
                }
            }
        }
    }

    /// <summary>
    /// Moving to the passableEnemy layer before the bounce lets the player pass through the body;
    /// the effect spawns 10 units below the player.
    /// </summary>
    void PlayerStomp()
    {
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");

        Instantiate(stompEffectPrefab, Player.instance.transform.position + new Vector3(0, -10, 0), Quaternion.identity);

        Player.instance.Stomp(300, true);
    }

    /// <summary>
    /// Stomp death: the body is launched up at 200 and then falls under heavy gravity.
    /// </summary>
    void Die()
    {
        Dead = true;
        GetComponent<NewEnemyBase>().dead = true;
        GetComponent<Rigidbody2D>().gravityScale = 100;
        GetComponent<Rigidbody2D>().isKinematic = false;
        GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        GetComponent<Rigidbody2D>().velocity = new Vector3(0, 200, 0);
        GetComponent<SpriteRenderer>().sprite = deadSprite;
        Collider2D[] cols = GetComponents<Collider2D>();
        // With every collider off the body drops through the scenery, which is what lets
        // FixedUpdate's dead branch eventually deactivate it.
        foreach (Collider2D _col in cols)
        {
            _col.enabled = false;
        }
    }

    /// <summary>
    /// Same sound, layer change, shake and flash as a stomp, but without bouncing the player.
    /// </summary>
    void DeathEffects()
    {
        SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(0.2f, 3, 100);
        ScreenFlash.instance.flashScreen();
    }

    #region propTips
    /// <summary>
    /// Pet and robot fruit hits both kill straight away, using the stomp death's fall.
    /// </summary>
    public void petAttack()
    {
        DeathEffects();
        Die();
    }

    public void RobotFruitContact()
    {
        DeathEffects();
        Die();
    }

    public void MuscleYolkStop()
    {
        StopMovementCompletely();
    }

    /// <summary>
    /// Freezes both position axes and rotation; skipped if Start has not yet cached the
    /// Rigidbody2D.
    /// </summary>
    void StopMovementCompletely() {
        if (rb2d) {
            rb2d.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
            rb2d.mass = 1.0f;
            rb2d.velocity = Vector2.zero;
            rb2d.angularVelocity = 0.0f;
        }
    }
    /// <summary>
    /// Plays the stomp feedback, then dies by being pushed along hitVector rather than falling.
    /// </summary>
    public void MuscleYolkContact(Vector2 hitVector)
    {
        SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(0.2f, 3, 100);
        ScreenFlash.instance.flashScreen();

        DieByMuscleYolkAttack(hitVector);
    }
    void DieByMuscleYolkAttack(Vector2 hitVector)
    {
        Dead = true;
        GetComponent<NewEnemyBase>().dead = true;
        Collider2D[] cols = GetComponents<Collider2D>();
  
         foreach (Collider2D _col in cols)
         {
             _col.enabled = false;
         }

        rb2d.Sleep();

        // Replacing the constraints with rotation alone undoes any position freeze from
        // MuscleYolkStop, so the impulse can move the body.
        rb2d.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb2d.mass = 1.0f;
        // Zero gravity makes the body travel straight along hitVector instead of dropping like the
        // stomp death.
        rb2d.gravityScale = 0;
        rb2d.velocity = Vector3.zero;
        rb2d.AddForce(hitVector, ForceMode2D.Impulse);
        sr.sprite = deadSprite;
    }
    #endregion
}
