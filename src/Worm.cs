/*
 * Drives an enemy through a one-way chain of states: it walks while IDLE, freezes when Dangle is
 * called, drops under heavy gravity, and on landing plays recover and birth animations before
 * releasing three flies aimed at the player. AnimatedElement callbacks link the steps (dangle
 * animation to Drop, recover animation to Explode), and Invoke timers space out the fly spawns. A
 * player stomp can kill it only after it has left IDLE and DANGLE, while pet, robot fruit and
 * muscle yolk hits kill it in any state. Once dead, it deactivates when the player rises far
 * enough above it.
 */
using UnityEngine;

public class Worm : MonoBehaviour {
    private NewEnemyBase neb;
    private AppearDisappear ad;
    private SpriteRenderer sr;
    private AnimatedElement ae;
    private Rigidbody2D rb;
    public bool goingRight = true;
    /// <summary>
    /// A countdown in fixed steps, set by switchDirection; while it is above zero, further turns
    /// are ignored.
    /// </summary>
    private int delay;
    /// <summary>
    /// Set when the flies burst out; from then on a stomp cannot kill the worm.
    /// </summary>
    private bool Unkillable;
    /// <summary>
    /// Latches true once the player is seen dying and is never reset, so no later fly spawns
    /// happen.
    /// </summary>
    private bool playerDied = false;
    public GameObject stompEffectPrefab;
    public GameObject fly;
    public AnimatedElement puff;
    public Sprite[] walkingSprites;
    public Sprite[] dangleSprites;
    public Sprite[] fallingSprites;
    public Sprite[] recoverSprites;
    public Sprite[] birthSprites;
    public Sprite deadSprite;
    public float groundDistance = 10f;

    BoxCollider2D _bc2d = null;

    public enum STATE { IDLE, DANGLE, FALL, EXPLODE };
    STATE state;

    // Use this for initialization
    void Start()
    {
        ad = GetComponent<AppearDisappear>();
        sr = GetComponent<SpriteRenderer>();
        ae = GetComponent<AnimatedElement>();
        rb = GetComponent<Rigidbody2D>();
        neb = GetComponent<NewEnemyBase>();
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        // Editor-only lines that mark the landing probe below and the wall probe ahead, mirrored
        // by facing direction.
        Gizmos.DrawLine(transform.position - new Vector3((goingRight ? 10 : -10), 42), transform.position - new Vector3((goingRight ? 10 : -10), 42) - new Vector3(0, 2));
        Gizmos.DrawLine(transform.position + new Vector3((goingRight ? 14 : -14), 0), transform.position + new Vector3((goingRight ? 14 : -14), 0) + new Vector3(0, 2));
    }

    void FixedUpdate()
    {
        if (Player.instance.dying) playerDied = true;
        if (!neb.dead)
        {
            if (delay > 0)
                delay--;
            switch (state)
            {
                case STATE.IDLE:

                    // Casts 2 units upward from a point 14 units ahead at body height; if it finds
                    // no scenery, the worm turns.
                    var ca = Physics2D.Raycast(transform.position + new Vector3((goingRight ? 14 : -14), 0), Vector2.up, 2, LayerMask.GetMask("scenery"));
                    if (ca.collider == null)
                    { switchDirection(); }

                    // Velocity is set again every step, so the walking speed stays at 40 whatever
                    // the collisions do.
                    rb.velocity = goingRight ? Vector2.right * 40 : Vector2.left * 40; break;

                case STATE.DANGLE: rb.velocity = Vector2.zero; break;

                case STATE.FALL:



                    // Two downward probes of 2 units, 5 apart, start 42 below and about 10 behind
                    // the facing side; a hit by either on scenery or a cloud platform counts as
                    // landing.
                    var c = Physics2D.Raycast(transform.position - new Vector3((goingRight ? 10 : -10) + 5, 42), Vector2.down, 2, LayerMask.GetMask("scenery", "CloudPlatform"));
                    var d = Physics2D.Raycast(transform.position - new Vector3((goingRight ? 10 : -10) - 5, 42), Vector2.down, 2, LayerMask.GetMask("scenery", "CloudPlatform"));
                    if(c.collider != null || d.collider != null)
                    {
                        puff.start();
                        // Freezing everything pins the worm where it landed while the recover
                        // animation plays; when that animation finishes, its callback runs
                        // Explode.
                        rb.constraints = RigidbodyConstraints2D.FreezeAll;
                        state = STATE.EXPLODE;
                        ae.init(recoverSprites, 15, false);
                        ae.cb = Explode;
                        SoundManager.instance.playSoundInRange("splat", transform.position, 0.8f, false, 1, true);
                    }

                    break;

                case STATE.EXPLODE: break;
            }

            // A hidden worm still runs the state logic above but gets no animation or sprite; the
            // return skips re-enabling the animator.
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
            float d = Player.instance.transform.position.y - transform.position.y;

            // A dead worm deactivates once the player is more than Level.chunkMaxSize + 10 above
            // it.
            if (d > Level.chunkMaxSize + 10)
            {
                gameObject.SetActive(false);
            }
        }
    }

    void Explode()
    {
        ae.init(birthSprites, 30, false);
        // Reshapes the first box collider to a 32 by 32 square for the birth pose; the flies come
        // 0.685 seconds later.
        GetComponents<BoxCollider2D>()[0].offset = new Vector2(-4, -27);
        GetComponents<BoxCollider2D>()[0].size = new Vector2(32, 32);
        Invoke("SpawnFlies", 0.685f);
    }

    void SpawnFlies()
    {
        // A worm killed during the birth delay spawns nothing.
        if(!neb.dead)
         {
            ScreenFlash.instance.flashScreen();
            Unkillable = true;
            Shake.Instance.DoShakeRotation(0.2f, 3f, 100);
            // GetComponent returns a single collider, so only that one box is switched off here.
            GetComponent<BoxCollider2D>().enabled = false;
            SoundManager.instance.playSoundInRange("wooly_trunky_fire_big", transform.position, 0.8f, false, 1, true);
            if (!playerDied)
            {
                // Integer Random.Range excludes its upper bound, so the jitter is -4 to 3
                // horizontally and 0 to 3 vertically, subtracted from a point 6 above the worm.
                var x = new Vector2((float)Random.Range(-4, 4), (float)Random.Range(0, 4));

                GameObject f = Instantiate(fly, transform.position - new Vector3(0, -6) - (Vector3)x, Quaternion.identity);
                // The starting velocity points from the worm toward the player at a speed of 200.
                f.GetComponent<Rigidbody2D>().velocity = ((Player.instance.transform.position - transform.position).normalized * 200);

                Vector2 tmp = Player.instance.transform.position - new Vector3(0, -6) - (Vector3)x;

                // The target x handed to the Fly is clamped to the range 0 to 222.
                if (tmp.x < 0)
                    tmp.x = 0;

                if (tmp.x > 222)
                    tmp.x = 222;

				f.GetComponent<Fly>().playerPos = tmp;

                // Mirrors the fly when the player is to the worm's right.
                if (Player.instance.transform.position.x > transform.position.x)
                {
                    f.transform.localScale = new Vector3(-1, 1, 1);
                }

                // The other two flies follow at 0.1 and 0.2 seconds; each is skipped if the player
                // has started dying in the meantime.
                Invoke("Fly1", 0.1f);
                Invoke("Fly2", 0.2f);
            }
        }
    }

    void Fly1()
    {
        if (!playerDied)
        {
            var x = new Vector2(-(float)Random.Range(0, 4), (float)Random.Range(0, 4));
            // Spawns 10 right of and 4 below the worm; the jitter pushes it a further 0 to 3 right
            // and 0 to 3 down.
            GameObject f = Instantiate(fly, transform.position - new Vector3(-10, 4) - (Vector3)x, Quaternion.identity);
            f.GetComponent<Rigidbody2D>().velocity = ((Player.instance.transform.position - transform.position).normalized * 200);
            f.GetComponent<Fly>().playerPos = (Vector2)(Player.instance.transform.position - new Vector3(-10, 4) - (Vector3)x);

            if (Player.instance.transform.position.x > transform.position.x)
            {
                f.transform.localScale = new Vector3(-1, 1, 1);
            }
        }
    }

    void Fly2()
    {
        if (!playerDied)
        {
            var x = new Vector2((float)Random.Range(0, 4), (float)Random.Range(0, 4));
            // The mirror of Fly1: it spawns 10 left of and 4 below the worm, with jitter pushing
            // it further left and down.
            GameObject f = Instantiate(fly, transform.position - new Vector3(10, 4) - (Vector3)x, Quaternion.identity);
            f.GetComponent<Rigidbody2D>().velocity = ((Player.instance.transform.position - transform.position).normalized * 200);
            f.GetComponent<Fly>().playerPos = (Vector2)(Player.instance.transform.position - new Vector3(10, 4) - (Vector3)x);

            if (Player.instance.transform.position.x > transform.position.x)
            {
                f.transform.localScale = new Vector3(-1, 1, 1);
            }
            SoundManager.instance.playSoundInRange("sawblade", transform.position, 0.8f, false, 1, true);
            // Marking the worm dead only after the third fly hands it to the deactivation branch
            // in FixedUpdate.
            neb.dead = true;
        }
    }

    public void Dangle()
    {
        // Only a walking worm can start dangling; calls in any other state are ignored.
        if (state == STATE.IDLE)
        {
            state = STATE.DANGLE;
            // The collider reshape waits half a second into the animation; Drop runs when the
            // dangle animation ends.
            Invoke("updateBoxToDangle", 0.5f);
            ae.init(dangleSprites, 15, false);
            ae.cb = Drop;
        }
    }

    void updateBoxToDangle()
    {
        GetComponents<BoxCollider2D>()[0].offset = new Vector2(-10, -25);
        GetComponents<BoxCollider2D>()[0].size = new Vector2(10, 36);
    }

    void Drop()
    {
        ae.init(fallingSprites, 15, false);
        SoundManager.instance.playSoundInRange("wooly_trunky_birth", transform.position, 0.8f, false, 1, true);
        state = STATE.FALL;
        // Releasing the position constraints while rotation stays frozen lets gravity scaled to 75
        // pull the worm straight down.
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.mass = 10f;
        rb.gravityScale = 75f;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // Turning on contact applies only while the worm is walking.
        if (state != STATE.IDLE)
            return;

        LayerMask scenery = LayerMask.GetMask("scenery");
        LayerMask passablePlatform = LayerMask.GetMask("CloudPlatform");

        // Both enter and stay call switchDirection, whose delay limits continuous contact to one
        // flip every 10 fixed steps.
        bool sceneryCollision = RalnozoUtils.IsLayerInMask(scenery, coll.gameObject.layer);
        bool passablePlatformCollision = RalnozoUtils.IsLayerInMask(passablePlatform, coll.gameObject.layer);

        if (sceneryCollision || passablePlatformCollision)
        { switchDirection(); }
    }

    void OnTriggerStay2D(Collider2D coll)
    {
        if (state != STATE.IDLE)
            return;

        LayerMask scenery = LayerMask.GetMask("scenery");
        LayerMask passablePlatform = LayerMask.GetMask("CloudPlatform");

        bool sceneryCollision = RalnozoUtils.IsLayerInMask(scenery, coll.gameObject.layer);
        bool passablePlatformCollision = RalnozoUtils.IsLayerInMask(passablePlatform, coll.gameObject.layer);

        if (sceneryCollision || passablePlatformCollision)
        { switchDirection(); }
    }

    void switchDirection()
    {
        if (delay > 0 || state != STATE.IDLE) return;

        Vector3 scale = transform.localScale;
        // Flips the sprite by negating the x scale and starts a lockout of 10 steps.
        scale.x = -scale.x;
        transform.localScale = scale;
        goingRight = !goingRight;
        delay = 10;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag.Contains("Player") && !neb.dead)
        {
            foreach (ContactPoint2D contact in collision.contacts)
            {
                // A contact whose normal has a y of zero or below counts as a top contact; only
                // those can be stomps.
                if (Vector3.Dot(contact.normal, new Vector3(0, -1)) >= 0)
                {
                    // A stomp needs the player moving mostly downward (dot with down above 0.2)
                    // and the worm falling or exploding before the flies have come out. Otherwise
                    // Player decides whether the touch kills the player.
                    if (Vector2.Dot(Player.instance.DeltaVelocity.normalized, Vector2.down) > 0.2f && !Unkillable && state != STATE.IDLE && state != STATE.DANGLE)
                    {
                        SoundManager.instance.playSound("enemy_hit3", 0.8f, false);
                        PlayerStomp();
                        Shake.Instance.DoShakeRotation(0.2f, 3f, 100);
                        ScreenFlash.instance.flashScreen();
                        Die();
                        // Stops checking the remaining contacts once the worm has died.
                        break;
                    }
                    else if (Player.instance.ShouldNewEnemyKillPlayer())
                    { Player.instance.StartDeath(false); }
                }
                else if (Player.instance.ShouldNewEnemyKillPlayer())
                { Player.instance.StartDeath(false); }
            }
        }
    }

    void PlayerStomp()
    {
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Instantiate(stompEffectPrefab, Player.instance.transform.position + new Vector3(0f, -10f, 0f), Quaternion.identity);
        Player.instance.Stomp();
    }

    void Die()
    {
        // In the dead pose the worm pops up at 200 under gravity scaled to 100 with every collider
        // off, so it falls through scenery until FixedUpdate deactivates it.
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        neb.dead = true;
        ae.enabled = false;
        rb.gravityScale = 100.0f;
        rb.isKinematic = false;
        rb.velocity = new Vector3(0f, 200f, 0f);
        sr.sprite = deadSprite;
        Collider2D[] cols = GetComponents<Collider2D>();
        foreach (Collider2D col in cols)
        {
            col.enabled = false;
        }
    }

    /// <summary>
    /// Shared feedback for the pet and robot fruit kills, run before Die.
    /// </summary>
    void DeathEffects()
    {
        SoundManager.instance.playSound("enemy_hit3", 0.8f, false);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(0.2f, 3f, 100);
        ScreenFlash.instance.flashScreen();
    }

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

    void StopMovementCompletely()
    {
        // Skipped when no Rigidbody2D was found at Start.
        if (rb)
        {
            rb.constraints = RigidbodyConstraints2D.FreezeAll;
            rb.mass = 1f;
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0;
        }
    }

    public void MuscleYolkContact(Vector2 hitVector)
    {
        SoundManager.instance.playSound("enemy_hit3", 0.8f, false);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(0.2f, 3f, 100);
        ScreenFlash.instance.flashScreen();
        DieByMuscleYolkAttack(hitVector);
    }

    void DieByMuscleYolkAttack(Vector2 hitVector)
    {
        // Unlike Die, this zeroes gravity, so the worm drifts along the hit impulse instead of
        // falling. With mass 1, the impulse equals the change in velocity.
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        neb.dead = true;
        ae.enabled = false;
        Collider2D[] cols = GetComponents<Collider2D>();
        foreach (Collider2D col in cols)
        {
            col.enabled = false;
        }
        rb.Sleep();
        rb.mass = 1f;
        rb.gravityScale = 0f;
        rb.velocity = Vector2.zero;
        rb.AddForce(hitVector, ForceMode2D.Impulse);
        sr.sprite = deadSprite;
    }
}
