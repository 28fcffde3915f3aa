/*
 * Drives a hopping enemy that keeps jumping in its facing direction, turns at walls and becomes
 * alerted when the player is ahead and in range. FixedUpdate counts down timers, runs the ground
 * and wall casts, sets the facing and advances a small state machine. From IDLE on the ground it
 * calls getReady, which may play an alert animation and defer preJump through Invoke. preJump
 * hands Jump to the animation callback, and JUMP returns to IDLE on landing. Player contacts
 * either kill the blob by stomp or may kill the player, and public hooks let other objects kill or
 * freeze it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ValentinesBlob : MonoBehaviour
{
    /// <summary>
    /// PREJUMP and READYJUMP have no case in FixedUpdate's switch, so in those states the blob only
    /// waits for the pending Invoke or the animation callback to move it on.
    /// </summary>
    public enum STATE { IDLE, PREJUMP, JUMP, READYJUMP };
    private NewEnemyBase neb;
    private AppearDisappear ad;
    private SpriteRenderer sr;
    private AnimatedElement ae;
    private Rigidbody2D rb;
    private EnemyPlayerHelper eph;
    private NewEnemyPlayerHelper neph;
    public GameObject stompEffectPrefab;

    public bool goingRight = true;
    /// <summary>
    /// Marks that the fall sprites have been started for the current jump, so ae.init for them runs
    /// only once per descent.
    /// </summary>
    private bool goingDown = true;
    public bool rightGrounded, leftGrounded;
    public float halfWidth, groundDistance;
    private bool grounded;
    private STATE state;

    public Sprite[] prepJumpSprites, readyJumpSprites, jumpDownSprites, jumpUpSprites;
    public Sprite[] alertSprites;
    public Sprite deadSprite;
    public GameObject heartParticle;
    /// <summary>
    /// Countdown in physics steps between heart particles; it is reset to 18 after each heart.
    /// </summary>
    private int heartTimer;
    public bool printing;
    private bool seePlayer;

    private void Start() {
        ad = GetComponent<AppearDisappear>();
        sr = GetComponent<SpriteRenderer>();
        ae = GetComponent<AnimatedElement>();
        rb = GetComponent<Rigidbody2D>();
        neb = GetComponent<NewEnemyBase>();
        eph = GetComponent<EnemyPlayerHelper>();
        neph = GetComponent<NewEnemyPlayerHelper>();
    }

    private void OnDrawGizmos() {
        // Draws the two edge ground rays that FixedUpdate casts, halfWidth either side of the
        // centre and groundDistance long.
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(transform.position - new Vector3(halfWidth, 0), transform.position - new Vector3(halfWidth, groundDistance));
        Gizmos.DrawLine(transform.position + new Vector3(halfWidth, 0), transform.position + new Vector3(halfWidth, -groundDistance));
    }

    /// <summary>
    /// These count down once per physics step while alive. delay limits trigger-stay flips to one
    /// per 10 steps, and seeDelay keeps seePlayer true for 120 steps after the player leaves range.
    /// </summary>
    private int delay, alertDelay, seeDelay;
    /// <summary>
    /// Set when the alert animation plays. It is cleared only after the player has been out of
    /// range for seeDelay and the blob is grounded.
    /// </summary>
    private bool alerted;

    private void FixedUpdate() {
        if (!neb.dead) {
            if (heartTimer > 0)
                heartTimer--;
            if (delay > 0)
                delay--;
            if (alertDelay > 0)
                alertDelay--;
            if (seeDelay > 0)
                seeDelay--;
            // The box cast has zero distance, so it only tests overlap with a box 2*halfWidth wide
            // and groundDistance tall centred on the blob.
            rightGrounded = Physics2D.Raycast(transform.position + new Vector3(halfWidth, 0), Vector2.down, groundDistance, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;
            leftGrounded = Physics2D.Raycast(transform.position - new Vector3(halfWidth, 0), Vector2.down, groundDistance, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;
            grounded = Physics2D.BoxCast(transform.position, new Vector2(halfWidth * 2, groundDistance), 0, Vector2.down, 0, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;
            //Check for a wall in the direction the blob is heading, if one is hit while grounded, flip direction
            if (Physics2D.Raycast(transform.position + new Vector3(0, 8), goingRight ? Vector2.right : Vector2.left, 30, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null && grounded) {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                goingRight = !goingRight;
                // Setting delay here also stops OnTriggerStay2D from flipping the blob straight
                // back during the next 10 steps.
                delay = 10;
            }
            //emit particles when the blob is alerted
            if (heartTimer == 0) {
                if (eph.isPlayerInFront(true) || eph.isPlayerInFront(false)) {
                    if (alerted) {
                        // Random.Range with ints excludes the upper bound, so facing right the
                        // heart spawns 10 to 19 units ahead (15 plus -5..4) and 2 below, then
                        // rises at 25.
                        GameObject heart = Instantiate(heartParticle, transform.position + new Vector3((goingRight ? 1 : -1) * 15 + Random.Range(-5, 5), -2), Quaternion.identity);
                        heart.GetComponent<Rigidbody2D>().velocity = new Vector3(0, 25, 0);
                        heartTimer = 18;
                    }
                }
            }
            // While the player is in range, seePlayer is refreshed every step. Once out of range
            // it lingers for 120 physics steps before it and the grounded alert reset apply.
            if (neph.isPlayerInRange()) {
                seePlayer = true;
                seeDelay = 120;
            }
            else if (seeDelay == 0) {
                seePlayer = false;
                if (grounded)
                    alerted = false;
            }
            //make the blob face the player
            if (seePlayer && eph.isPlayerInFront(true) && alerted) {
                // Unlike the wall flips, this sets the x scale to exactly 1 or -1, so the blob
                // lands on the player's side whatever its previous scale was.
                goingRight = true;
                Vector3 temp = transform.localScale;
                temp.x = 1;
                transform.localScale = temp;
            }
            else if (seePlayer && eph.isPlayerInFront(false) && alerted) {
                goingRight = false;
                Vector3 temp = transform.localScale;
                temp.x = -1;
                transform.localScale = temp;
            }
            switch (state) {
                case STATE.IDLE:
                    // Landing in IDLE starts the next cycle at once. getReady switches to
                    // READYJUMP, so this branch runs once per landing.
                    if (grounded) {
                        getReady();
                    }
                    break;
                case STATE.JUMP:
                    // Switches to the falling sprites the first step vertical velocity turns
                    // negative.
                    if (rb.velocity.y < 0 && !goingDown) {                        
                        goingDown = true;
                        ae.init(jumpDownSprites, 15, false);
                    }
                    if (grounded) {
                        state = STATE.IDLE;
                        goingDown = false;
                    }
                    break;
            }
            // When out of view, the animator is stopped and the sprite cleared, and both are
            // restored as soon as it is visible again.
            if (ad != null) {
                if (!ad.isVisible()){ 
                    ae.enabled = false;
                    sr.sprite = null;
                    return;
                }else {
                    ae.enabled = true;
                }
            }
        }
        else {
            // A dead blob is deactivated once the player is more than Level.chunkMaxSize + 10
            // above it.
            float dist = Player.instance.transform.position.y - transform.position.y;
            if (dist > Level.chunkMaxSize + 10f)
                gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only the first sighting waits: player ahead, in range and not yet alerted plays the alert
    /// sprites and sound and defers preJump by 0.7 s. Every other case calls preJump directly.
    /// Setting READYJUMP first keeps the IDLE case from re-entering while it waits.
    /// </summary>
    private void getReady() {
        state = STATE.READYJUMP;
        if (eph.isPlayerInFront(true) || eph.isPlayerInFront(false)) {
            if (!alerted) {
                if (neph.isPlayerInRange()) {
                    ae.init(alertSprites, 15, false);
                    alerted = true;
                    SoundManager.instance.playSoundInRange("squid_up", transform.position, 0.8f, false, 1f, true);
                    Invoke("preJump", 0.7f);
                }
                else {
                    preJump();
                }
            }
            else {
                preJump();
            }
        }
        else {
            preJump();
        }
    }

    /// <summary>
    /// Plays the crouch sprites, passing 20 instead of 15 to ae.init when the player is ahead. It
    /// then hands Jump to ae.cb, the only route into Jump in this class.
    /// </summary>
    private void preJump() {
        state = STATE.PREJUMP;
        if ((eph.isPlayerInFront(true) || eph.isPlayerInFront(false)))
            ae.init(prepJumpSprites, 20, false);
        else
            ae.init(prepJumpSprites, 15, false);
        ae.cb = Jump;
    }

    /// <summary>
    /// Does nothing once dead, which covers a callback arriving after the blob was killed
    /// mid-crouch.
    /// </summary>
    private void Jump() {
        if (!neb.dead) {
            state = STATE.JUMP;
            ae.init(jumpUpSprites, 15, false);
            //Jump further and higher when alerted and facing the player
            if (eph.isPlayerInFront(true) || eph.isPlayerInFront(false)) {
                if (alerted) {
                    // The force is relative to the body's rotation. Alerted with the player ahead
                    // it is (±5000, 22000), otherwise (±4000, 15000), with the sign from
                    // goingRight.
                    rb.AddRelativeForce(new Vector2(goingRight ? 5000 : -5000, 22000));
                }
                else {
                    rb.AddRelativeForce(new Vector2(goingRight ? 4000 : -4000, 15000));
                }
            }
            else {
                rb.AddRelativeForce(new Vector2(goingRight ? 4000 : -4000, 15000));
            }
            // Also nudges the blob 2 units forward before physics applies the force.
            transform.localPosition += new Vector3(goingRight ? 2 : -2, 0);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject.tag.Contains("Player") && !neb.dead) {
            //Die if hit on the head by the player or rising into a player above
            foreach (ContactPoint2D hit in collision.contacts) {
                // Editor debug rays, each kept for one second: the contact normal in magenta and
                // the player's movement direction in green.
                Debug.DrawLine(hit.point, hit.point + new Vector2(hit.normal.x, hit.normal.y) * 50, Color.magenta, 1);
                Debug.DrawLine(hit.point, hit.point + Player.instance.DeltaVelocity.normalized * 50, Color.green, 1);

                Debug.DrawLine(hit.point, hit.point + new Vector2(hit.normal.x, hit.normal.y) * 50, Color.magenta, 1);
                Debug.DrawLine(hit.point, hit.point + Player.instance.DeltaVelocity.normalized * 50, Color.green, 1);

                // && binds tighter than ||. A stomp is either a contact normal with non-positive y
                // while the player's motion points within about 78 degrees of straight down (dot >
                // 0.2), or any contact while the blob is rising with the player above it.
                if ((Vector3.Dot(hit.normal, new Vector3(0, -1))) >= 0 && (Vector2.Dot(Player.instance.DeltaVelocity.normalized, Vector2.down) > 0.2f) || (rb.velocity.y > 0 && Player.instance.transform.position.y > transform.position.y)) {
                    //play a sound
                    SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1f);
                    PlayerStomp();
                    Shake.Instance.DoShakeRotation(0.2f, 3, 100);
                    ScreenFlash.instance.flashScreen();
                    // The loop stops after Die, so the remaining contacts cannot also kill the
                    // player.
                    Die();
                    break;
                }
                //The player hits blob and restarts game
                else if (Player.instance.ShouldNewEnemyKillPlayer())
                    Player.instance.StartDeath(false);
            }
        }
    }

    /// <summary>
    /// Moves the blob to the passableEnemy layer, spawns the stomp effect 10 units below the player
    /// and calls Player.Stomp with 300 and true.
    /// </summary>
    private void PlayerStomp() {
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Instantiate(stompEffectPrefab, Player.instance.transform.position + new Vector3(0, -10, 0), Quaternion.identity);
        Player.instance.Stomp(300f, true);
    }

    /// <summary>
    /// Sets neb.dead first so FixedUpdate, Jump and the collision handler stop their live logic. It
    /// then launches the dead sprite upward at 200 under gravityScale 100 with every collider off,
    /// so it falls through the level until FixedUpdate deactivates it.
    /// </summary>
    private void Die() {
        neb.dead = true;
        ae.enabled = false;
        rb.gravityScale = 100;
        rb.isKinematic = false;
        rb.velocity = new Vector3(0, 200, 0);
        sr.sprite = deadSprite;
        var cols = GetComponents<Collider2D>();
        foreach (var collider in cols) {
            collider.enabled = false;
        }
    }

    /// <summary>
    /// Hitting scenery or a cloud platform while grounded and idle or waiting to jump reverses
    /// direction at once, regardless of delay.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D coll) {
        if (state == STATE.IDLE || (state == STATE.READYJUMP)) {
            if (grounded) {
                if(printing)
                    print("entered in the state");
                //Change direction
                LayerMask wall = LayerMask.GetMask("scenery"),
                    cloud = LayerMask.GetMask("CloudPlatform");
                if ((RalnozoUtils.IsLayerInMask(wall, coll.gameObject.layer)) || (RalnozoUtils.IsLayerInMask(cloud, coll.gameObject.layer))) {
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                    goingRight = !goingRight;
                    delay = 10;
                }
            }
        }
    }

    /// <summary>
    /// Repeats the entry check every step of an overlap but only flips when delay has run out, so a
    /// long overlap turns the blob at most once per 10 steps.
    /// </summary>
    private void OnTriggerStay2D(Collider2D coll) {
        if (state == STATE.IDLE || (state == STATE.READYJUMP)) {
            if (grounded) {
                if (printing)
                    print("stay in the state");
                //Change direction
                LayerMask wall = LayerMask.GetMask("scenery"),
                    cloud = LayerMask.GetMask("CloudPlatform");
                if ((RalnozoUtils.IsLayerInMask(wall, coll.gameObject.layer)) || (RalnozoUtils.IsLayerInMask(cloud, coll.gameObject.layer))) {
                    if (delay == 0) {
                        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                        goingRight = !goingRight;
                        delay = 10;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Same sound, layer change, shake and flash as a stomp, but without the player bounce.
    /// </summary>
    private void DeathEffects() {
        SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1f);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(0.2f, 3, 100);
        ScreenFlash.instance.flashScreen();
    }
    
    /// <summary>
    /// Both external kill hooks run the shared effects, then the standard upward death launch.
    /// </summary>
    public void petAttack() {
        DeathEffects();
		Die();
    }

    public void RobotFruitContact() {
        DeathEffects();
		Die();
    }
    
    public void MuscleYolkStop() {
        StopMovementCompletely();
    }
    
    /// <summary>
    /// Freezes position and rotation and zeroes velocities without marking the blob dead, so
    /// timers, casts and states keep running. It is skipped if no Rigidbody2D was found.
    /// </summary>
    private void StopMovementCompletely() {
        if (rb) {
            rb.constraints = (RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation);
            rb.mass = 1.0f;
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0f;
        }
    }

    /// <summary>
    /// Runs the DeathEffects steps inline, then a death driven by the given impulse.
    /// </summary>
    public void MuscleYolkContact(Vector2 hitVector) {
        SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1f);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(0.2f, 3, 100);
        ScreenFlash.instance.flashScreen();
        DieByMuscleYolkAttack(hitVector);
    }
    
    /// <summary>
    /// Unlike Die, gravity is 0 and velocity is cleared before the impulse, so with colliders off
    /// the corpse moves only as hitVector pushes it.
    /// </summary>
    private void DieByMuscleYolkAttack(Vector2 hitVector) {
        neb.dead = true;
        ae.enabled = false;
        var cols = GetComponents<Collider2D>();
        foreach (var collider in cols) {
            collider.enabled = false;
        }
        rb.Sleep();
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.mass = 1.0f;
        rb.gravityScale = 0;
        rb.velocity = Vector3.zero;
        rb.AddForce(hitVector, ForceMode2D.Impulse);
        sr.sprite = deadSprite;
    }
}
