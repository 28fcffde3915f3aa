/*
 * Drives a walking enemy that patrols at Speed, reverses at ledges and, when its public ShootWait
 * is called, stops to fire a snowball the way it faces. Facing is held in three places that each
 * turn updates together: state (LEFT/RIGHT), the sign of transform.localScale.x, and the
 * PlayerTrigger cast direction and offset. Shooting is a chain of Invoke timers: Shoot at 0.725 s,
 * ShootComplete at 1 s, then ShootPause 0.25 s later resumes walking through ChangeDirection. The
 * Dead flag stops movement and the pending shot timers from acting. Stomps, pets, robot fruit and
 * muscle-yolk hits each end in one of two death routines.
 */
using UnityEngine;

public class WoolyTrunky : MonoBehaviour
{
    public enum STATE { LEFT, RIGHT, SHOOTING, SHOOTWAIT, DEAD }
    private AppearDisappear ad;
    private SpriteRenderer sr;
    private Rigidbody2D rb2d;
    public STATE state = STATE.RIGHT;
    public bool printing;
    /// <summary>
    /// Death flag checked by the behaviour here; both death routines also copy it into
    /// NewEnemyBase.dead.
    /// </summary>
    private bool Dead;

    public GameObject stompEffectPrefab;
    public float Speed = 20, SnowballSpeed = 200;
    public float halfWidth, groundDistance;
    public bool rightGrounded, leftGrounded;

    /// <summary>
    /// Snowball spawn offset from the trunk's position; x is mirrored by the facing sign and z is
    /// fixed at 1.
    /// </summary>
    public Vector2 SnowballSpawn;
    public GameObject Snowball;
    
    //Animation
    public Sprite[] walkingSprites;
    public int walkingFPS;
    protected FrameAnimation walkingAnimation = new FrameAnimation();

    public Sprite[] shootingSprites;
    public int shootingFPS;
    protected FrameAnimation shootingAnimation = new FrameAnimation();
    
    public Sprite deadSprite;

    private void Start() {
        sr = GetComponent<SpriteRenderer>();
        ad = GetComponent<AppearDisappear>();
        rb2d = GetComponent<Rigidbody2D>();
        walkingAnimation.Init(walkingSprites, walkingFPS, true);
        shootingAnimation.Init(shootingSprites, shootingFPS, false);
        // Starts true so the first turn is allowed.
        _canChangeDirection = true;
    }

    public void ShootWait() {
        // Only a walking state can start a shot, so repeated calls during a shot are ignored. From
        // the call, the snowball comes at 0.725 s and walking resumes at 1.25 s.
        if (state == STATE.LEFT || state == STATE.RIGHT) {
            if (!Dead) {
                shootingAnimation.Reset();
                state = STATE.SHOOTING;
                Invoke("Shoot", 0.725f);
                Invoke("ShootComplete", 1f);
            }
        }
    }

    private void Shoot() {
        if (!Dead) {
            SoundManager.instance.playSoundInRange("trunky_shot", transform.position, 0.8f, false, 1f, true);
            // Worked example: with SnowballSpawn (10, 5) and facing left (scale -1), the snowball
            // spawns at position + (-10, 5, 1) with velocity (-SnowballSpeed, 0).
            GameObject snowball = Instantiate(Snowball, transform.position + new Vector3(SnowballSpawn.x * transform.localScale.x, SnowballSpawn.y, 1), Quaternion.identity);
            snowball.GetComponent<Rigidbody2D>().velocity = new Vector2(transform.localScale.x * SnowballSpeed, 0);
        }

    }

    private void ShootComplete() {
        // Adds the 0.25 s pause after the shooting window before walking resumes.
        Invoke("ShootPause", 0.25f);
    }

    private void ShootPause() {
        if (!Dead) {
            // Sets the state opposite to the current facing so ChangeDirection flips it back.
            // Facing right (scale +1) gives LEFT, which becomes RIGHT with scale (1, 1) and a
            // re-aligned PlayerTrigger cast. If the turn cooldown is still running,
            // ChangeDirection returns early and the state set here stays.
            if (transform.localScale.x > 0) {
                state = STATE.LEFT;
            }
            else {
                state = STATE.RIGHT;
            }
            ChangeDirection();
        }

    }

    private bool _canChangeDirection;
    /// <summary>
    /// The 0.5 s cooldown starts before the state and Dead checks, so even a call that turns
    /// nothing blocks turns for half a second. Turning happens only from LEFT or RIGHT, and it also
    /// stops the body.
    /// </summary>
    public void ChangeDirection() {
        if(!_canChangeDirection)
            return;
        _canChangeDirection = false;
        Invoke("allowChangeDirection", 0.5f);
        if (state == STATE.LEFT || state == STATE.RIGHT) {
            if (!Dead) {
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                //If we are moving to the left, turn around and head to the right
                if (state == STATE.LEFT) {
                    state = STATE.RIGHT;
                    transform.localScale = new Vector2(1, 1);
                    GetComponent<PlayerTrigger>().m_CastDirection = new Vector2(1, 0);
                    // Keeps the cast offset's x size, takes its sign from the new scale and resets
                    // y to 0. For example, (-12, 3) becomes (12, 0) when turning right.
                    GetComponent<PlayerTrigger>().m_CastOffset = new Vector2(transform.localScale.x * Mathf.Abs(GetComponent<PlayerTrigger>().m_CastOffset.x), 0);
                }
                //If we are moving to the right, turn around and head to the left
                else if (state == STATE.RIGHT) {
                    state = STATE.LEFT;
                    transform.localScale = new Vector2(-1, 1);
                    GetComponent<PlayerTrigger>().m_CastDirection = new Vector2(-1, 0);
                    GetComponent<PlayerTrigger>().m_CastOffset = new Vector2(transform.localScale.x * Mathf.Abs(GetComponent<PlayerTrigger>().m_CastOffset.x), 0);
                }
            }
        }

    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position + new Vector3(SnowballSpawn.x * transform.localScale.x,SnowballSpawn.y,1), 3.5f);
        Gizmos.DrawLine(transform.position - new Vector3(halfWidth, 0), transform.position - new Vector3(halfWidth, groundDistance));
        Gizmos.DrawLine(transform.position + new Vector3(halfWidth, 0), transform.position + new Vector3(halfWidth, -groundDistance));
    }

    private void FixedUpdate() {
        // With printing set, pressing J calls Die directly.
        if (printing)
            if (Input.GetKeyDown(KeyCode.J))
                Die();

        if (!Dead) {
            // Rays go down from each side edge against scenery and cloud platforms; OnDrawGizmos
            // draws them.
            rightGrounded = Physics2D.Raycast(transform.position + new Vector3(halfWidth, 0), Vector2.down, groundDistance, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;
            leftGrounded = Physics2D.Raycast(transform.position - new Vector3(halfWidth, 0), Vector2.down, groundDistance, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;

            switch (state) {
                case STATE.LEFT:
                    GetComponent<Rigidbody2D>().velocity = new Vector2(-Speed, 0);
                    walkingAnimation.UpdateAnimation(sr);
                    
                    // Ledge turns here bypass ChangeDirection and its cooldown. Only the leading
                    // side's ray is checked, so the trunk reverses as soon as that ray finds no
                    // ground.
                    if (!leftGrounded) {
                        state = STATE.RIGHT;
                        transform.localScale = new Vector2(1, 1);
                        GetComponent<PlayerTrigger>().m_CastDirection = new Vector2(1, 0);
                        GetComponent<PlayerTrigger>().m_CastOffset = new Vector2(transform.localScale.x * Mathf.Abs(GetComponent<PlayerTrigger>().m_CastOffset.x), 0);
                    }
                    break;
                case STATE.RIGHT:
                    GetComponent<Rigidbody2D>().velocity = new Vector2(Speed, 0);
                    walkingAnimation.UpdateAnimation(sr);

                    if (!rightGrounded) {
                        state = STATE.LEFT;
                        transform.localScale = new Vector2(-1, 1);
                        GetComponent<PlayerTrigger>().m_CastDirection = new Vector2(-1, 0);
                        GetComponent<PlayerTrigger>().m_CastOffset = new Vector2(transform.localScale.x * Mathf.Abs(GetComponent<PlayerTrigger>().m_CastOffset.x), 0);
                    }
                    break;
                case STATE.SHOOTING:
                    // Shooting and waiting hold the body still every step.
                    GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    shootingAnimation.UpdateAnimation(sr);
                    break;
                case STATE.SHOOTWAIT:
                    GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    break;
            }
            // Only the renderer is toggled when out of view; movement keeps running.
            if (ad != null) {
                if (!ad.isVisible())
                    sr.enabled = false;
                else
                    sr.enabled = true;
            }
        }
        else {
            // A dead trunk is deactivated once the player is more than Level.chunkMaxSize + 10
            // above it.
            float dist = Player.instance.transform.position.y - transform.position.y;
            if (dist > Level.chunkMaxSize + 10f)
                gameObject.SetActive(false);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        if (printing)
            print(collision.gameObject.name);
        if (collision.gameObject.tag.Contains("Player") && !Dead) {
            //Die if hit head by the player
            foreach (ContactPoint2D hit in collision.contacts) {
                // A stomp needs a contact normal with non-positive y and the player moving within
                // about 78 degrees of straight down (dot > 0.2). Any other contact asks the player
                // whether it should die, once per such contact.
                if ((Vector3.Dot(hit.normal, new Vector3(0, -1))) >= 0 && (Vector2.Dot(Player.instance.DeltaVelocity.normalized, Vector2.down) > 0.2f) ) {
                    //play a sound
                    SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1f);
                    PlayerStomp();
                    Shake.Instance.DoShakeRotation(0.2f, 3, 100);
                    ScreenFlash.instance.flashScreen();
                    Die();
                    break;
                } else if (Player.instance.ShouldNewEnemyKillPlayer())
                    Player.instance.StartDeath(false);
            }
        }
    }

    private void PlayerStomp() {
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Instantiate(stompEffectPrefab, Player.instance.transform.position + new Vector3(0, -10, 0), Quaternion.identity);
        Player.instance.Stomp(300f, true);
    }

    private void Die() {
        // Assigning FreezeRotation replaces any position freeze left by MuscleYolkStop, so the
        // upward launch at 200 under gravityScale 100 can move the body with all colliders off.
        Dead = true;
        GetComponent<NewEnemyBase>().dead = true;
        GetComponent<Rigidbody2D>().gravityScale = 100;
        GetComponent<Rigidbody2D>().isKinematic = false;
        GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        GetComponent<Rigidbody2D>().velocity = new Vector3(0, 200, 0);
        GetComponent<SpriteRenderer>().sprite = deadSprite;
        var cols = GetComponents<Collider2D>();
        foreach (var collider in cols) {
            collider.enabled = false;            
        }
    }

    private void allowChangeDirection() {
        // Invoked 0.5 s after each accepted ChangeDirection call.
        _canChangeDirection = true;
    }
    
    private void DeathEffects() {
    	// Same sound, layer change, shake and flash as a stomp, without the player bounce.
    	SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1f);
		gameObject.layer = LayerMask.NameToLayer("passableEnemy");
		Shake.Instance.DoShakeRotation(0.2f, 3, 100);
		ScreenFlash.instance.flashScreen();
    }
    
    public void petAttack() {
    	// Both external kill hooks run the shared effects, then the standard upward death launch.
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
    
    private void StopMovementCompletely() {
        // The state is left unchanged, so the walking logic keeps writing velocity each step while
        // the frozen constraints hold the body in place.
        if (rb2d) {
            rb2d.constraints = (RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation);
            rb2d.mass = 1.0f;
            rb2d.velocity = Vector2.zero;
            rb2d.angularVelocity = 0f;
        }
    }

    public void MuscleYolkContact(Vector2 hitVector) {
        // Runs the DeathEffects steps inline, then the impulse-driven death.
        SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1f);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(0.2f, 3, 100);
        ScreenFlash.instance.flashScreen();
        DieByMuscleYolkAttack(hitVector);
    }
    
    private void DieByMuscleYolkAttack(Vector2 hitVector) {
        // Unlike Die, gravity is 0 and velocity is cleared before the impulse, so the corpse moves
        // only as hitVector pushes it.
        Dead = true;
        GetComponent<NewEnemyBase>().dead = true;
        var cols = GetComponents<Collider2D>();
        foreach (var collider in cols) {
            collider.enabled = false;            
        }
        rb2d.Sleep();
        rb2d.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb2d.mass = 1.0f;
        rb2d.gravityScale = 0;
        rb2d.velocity = Vector3.zero;
        rb2d.AddForce(hitVector, ForceMode2D.Impulse);
        sr.sprite = deadSprite;
    }
}
