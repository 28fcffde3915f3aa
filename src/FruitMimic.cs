/*
 * Drives an enemy that mimics a fruit. It picks one of six evil fruit animations, matching the
 * fruit found by a rightward raycast when there is one and otherwise choosing at random. Each
 * fixed step while alive, it follows the OnPath path offset from NewEnemyBase's originalPosition,
 * can pause when it reaches a segment endpoint, and bobs its sprite. Player contacts either stomp
 * it or kill the player, and the public entry points kill or freeze it. The dead flag on
 * NewEnemyBase is shared state that stops both movement and collision handling once set.
 */
using UnityEngine;

public class FruitMimic: MonoBehaviour
{
    public GameObject stompEffectPrefab;
    NewEnemyBase neb;
    Rigidbody2D rb;
    /// <summary>
    /// When true, the mimic halts for a while each time it reaches the end of its current path
    /// segment.
    /// </summary>
    public bool DoesStopOnPathPoints = true;
    OnPath op;
    /// <summary>
    /// Position after the previous step's path move. A stop only starts when snapping to an
    /// endpoint moves the mimic away from it, so sitting on the same point does not start another
    /// pause.
    /// </summary>
    protected Vector3 oldPosition;
    private Vector3 oldDifference;

    /// <summary>
    /// Remaining fixed steps of a path pause; movement along the path is skipped while it is
    /// nonzero.
    /// </summary>
    int godelay = 0;
    public Transform sprite;
    private AnimatedElement spriteae;
    public AnimatedElement effect;
    
    Fruit fruit;

    /// <summary>
    /// Level time at which the current pause began, plus 0.05 s; used to shift the path's start
    /// time when the pause ends.
    /// </summary>
    private float pauseTime = 0;
    public bool printing = false;

    Vector3 p;

    /// <summary>
    /// Start (a) and end (b) of the path segment the mimic was on after the previous step.
    /// </summary>
    Vector2 olda;
    Vector2 oldb;

    /// <summary>
    /// Cooldown in fixed steps, set 20 steps longer than a pause, so the reversed-direction stop
    /// test cannot fire again right after resuming.
    /// </summary>
    int cd = 0;

    public Sprite[] apple;
    public Sprite[] banana;
    public Sprite[] cherry;
    public Sprite[] kiwi;
    public Sprite[] orange;
    public Sprite[] strawberry;
    public Sprite[] evilapple;
    public Sprite[] evilbanana;
    public Sprite[] evilcherry;
    public Sprite[] evilkiwi;
    public Sprite[] evilorange;
    public Sprite[] evilstrawberry;

    /// <summary>
    /// Fruit index 0–5 that selects which evil sprite set is used.
    /// </summary>
    int type;

    // Use this for initialization
    void Start()
    {
        neb = GetComponent<NewEnemyBase>();
        op = GetComponent<OnPath>();
        rb = GetComponent<Rigidbody2D>();
		spriteae = sprite.GetComponent<AnimatedElement>();
        
        // The int overload excludes the max, so this yields 0 to 5; a matching fruit found below
        // overrides it.
        type = Random.Range(0, 6);
        //Raycast to determine what fruit to get the type of from, if any
        Collider2D c = Physics2D.Raycast(transform.position, Vector2.right, 600f, LayerMask.GetMask("scenery", "CloudPlatform")).collider;
        if (c != null)
        {
            fruit = c.transform.parent.GetComponentInChildren<Fruit>();
            if (fruit != null)
            {
                // The sixth character of the fruit's object name is read as its type digit;
                // int.Parse throws if that character is not a digit.
                type = int.Parse(fruit.name[5] + "");

            }
            
        }

        // No case matches a type outside 0–5, so init is not called and the animation keeps
        // whatever frames it had.
        switch (type)
        {
            case 1: spriteae.init(evilapple, 8, true); break;
            case 2: spriteae.init(evilbanana, 8, true); break;
            case 3: spriteae.init(evilcherry, 8, true); break;
            case 4: spriteae.init(evilkiwi, 8, true); break;
            case 5: spriteae.init(evilorange, 8, true); break;
            case 0: spriteae.init(evilstrawberry, 8, true); break;
        }

        // In step with the chunk's fruit, once the frames are set (as FixedUpdate does it).
        if (fruit != null)
        {
            sprite.GetComponent<AnimatedElement>().setFrame(sprite.GetComponent<SpriteRenderer>(), fruit.GetComponent<AnimatedElement>().getCurrentFrame()); ;
        }
    }

    void StartBob()
    {
        sprite.GetComponent<AnimatedElement>().started = true;
    }


    private void FixedUpdate()
    {

        // Once dead, nothing below runs: no path movement and no bobbing.
        if (!neb.dead)
        {
            if (godelay > 0)
            {
                godelay--;
                // When the pause finishes, the path's start time is pushed forward by the paused
                // time so it resumes where it stopped instead of jumping ahead. Example: a stop at
                // t=10 gives pauseTime 10.05, and ending at t=17.2 adds 7.15 s.
                if (godelay <= 0)
                {
                    float delay = Time.timeSinceLevelLoad - pauseTime;

					// path paused - extend time past pause delay
					if (op != null && op.path != null) {
						op.path.addToStartTime(delay);
					}

					// clear stopped time buffer
                    pauseTime = 0;
                }
            }

            if (cd > 0)
            {
                cd--;
            }
            
            // The fruit lookup is retried each step until one is found, for chunks whose fruit is
            // not present at Start.
            Collider2D c = Physics2D.Raycast(transform.position, Vector2.right, 600f, LayerMask.GetMask("scenery", "CloudPlatform")).collider;
            if (c != null)
            {
                if (fruit == null) { 
                    fruit = c.transform.parent.GetComponentInChildren<Fruit>();
                    if (fruit != null)
                    {
                        type = int.Parse(fruit.name[5] + "");
                        switch (type)
                        {
                            case 1: spriteae.init(evilapple, 8, true); break;
                            case 2: spriteae.init(evilbanana, 8, true); break;
                            case 3: spriteae.init(evilcherry, 8, true); break;
                            case 4: spriteae.init(evilkiwi, 8, true); break;
                            case 5: spriteae.init(evilorange, 8, true); break;
                            case 0:
                            default: spriteae.init(evilstrawberry, 8, true); break;
                        }
                        // Unlike Start, the frame is reset to 0 instead of matching the fruit's
                        // current frame.
                        sprite.GetComponent<AnimatedElement>().setFrame(sprite.GetComponent<SpriteRenderer>(), 0);

                    }
                }
                
            }
            
            // Moves only along a path that has nonzero speed, and only when no pause is running.
            if (op != null && op.path != null && op.path.speed != 0 && godelay == 0)
            {
                bool ok = false;

				p = (Vector3)op.path.getPosition ();
                // A float differs from itself only when it is NaN, so ok becomes true for any NaN
                // component and the move is skipped for this step.
                if (p.x != p.x) { ok = true; }
                if (p.y != p.y) { ok = true; }
                if (p.z != p.z) { ok = true; }


				if (ok == false && godelay == 0)
				{
                    if (printing)
                        op.path.debugPoints();

                    // Path positions are offsets from the enemy's original position.
                    transform.position = neb.originalPosition + p;

                    if (printing)
                        print(oldb + " - " + p.Vector3to2());

                    if (DoesStopOnPathPoints)
                    {
                        // The new point counts as reaching an endpoint when it is within 1 unit in
                        // both x and y of the previous segment's end b, or of its start a when the
                        // path runs reversed. The reversed case also requires the cooldown to have
                        // expired.
                        if (
                                (!op.path.isReversed() && // normal direction
                                    p.Vector3to2().x + 1f >= oldb.x && p.Vector3to2().x - 1f <= oldb.x &&
                                    p.Vector3to2().y + 1f >= oldb.y && p.Vector3to2().y - 1f <= oldb.y
                                ) ||
                                (op.path.isReversed() && // reversed direction
                                    p.Vector3to2().x + 1f >= olda.x && p.Vector3to2().x - 1f <= olda.x &&
                                    p.Vector3to2().y + 1f >= olda.y && p.Vector3to2().y - 1f <= olda.y &&
                                    godelay == 0 &&
                                    cd == 0
                                )
                               )
                        {

                            //set to old position
                            if (!op.path.isReversed())
                            {
                                transform.position = neb.originalPosition + oldb.Vector2to3();
                            }
                            else
                            {
                                transform.position = neb.originalPosition + olda.Vector2to3();
                            }

                            // Pauses only if snapping changed the position from the last step; a
                            // pause of 360 fixed steps is about 7.2 s at Unity's default 0.02 s
                            // step.
                            if (transform.position.x != oldPosition.x || transform.position.y != oldPosition.y)
                            {
                                godelay = 360;
                                cd = godelay + 20;
                                if (printing)
                                    print("stop");
                                pauseTime = Time.timeSinceLevelLoad + 0.05f;
                            }
                        }
                    }

                    if (printing)
                        op.path.debugPoints();

                    Vector3 v1 = transform.parent.transform.position + p;

                    if (v1.x != v1.x) { v1.x = -1000; }
				    if (v1.y != v1.y) { v1.y = 0; }

                    // Recorded after moving, so the next step's endpoint test compares against the
                    // segment the mimic is on now.
                    olda = op.path.getSegment(op.path.getCurrentTime()).a;
                    oldb = op.path.getSegment(op.path.getCurrentTime()).b;

					oldPosition = transform.position;
                    
                }
            }
            // Bobs the sprite with a period of about 0.9 s (2π/7). The int cast truncates toward
            // zero, so y stays between 0 and 4 in whole units; for example, sin 0.8 gives 1.6,
            // which casts to 1, so y is 3.
            sprite.localPosition = new Vector3(2, (int)(Mathf.Sin(Time.timeSinceLevelLoad * 7f) * 2f) + 2, 1f);
        }
    }

	void OnCollisionEnter2D(Collision2D collision)
	{
        // Any tag containing the text Player counts, not only an exact match.
        if (collision.gameObject.tag.Contains("Player"))
        {

            if (!neb.dead)
            {
                

                // Contacts are handled in order until one stomps the enemy or kills the player.
                foreach (ContactPoint2D contact in collision.contacts)
                {
                    // Character contact reporting and debugging lines for reference
                    // ---------------------------------------------------------                    
                    Debug.DrawLine(contact.point, contact.point + (contact.normal * 50), Color.magenta, 1);
                    Debug.DrawLine(contact.point, contact.point + (Player.instance.DeltaVelocity.normalized * 50), Color.green, 1);
                    Debug.DrawLine(contact.point, contact.point + (contact.normal * 50), Color.magenta, 1);
                    Debug.DrawLine(contact.point, contact.point + (Player.instance.DeltaVelocity.normalized * 50), Color.green, 1);

                    // Check contact normil against gravity
                    // ---------------------------------------------------------
                    if (Vector3.Dot(contact.normal, new Vector3(0, -1)) >= 0) // Player stomp
                    {
                        // Colliding with the top of the enemy
                        // ---------------------------------------------------------
                        Vector2 plr_velocity = Player.instance.DeltaVelocity; // Extrapolated space velocity without other forces applied

                        // A stomp needs the player moving mostly downward, with the normalized
                        // velocity's y below -0.2. Example: (100, -50) gives 0.447 and stomps,
                        // while (100, -10) gives about 0.1 and goes to the kill check. Zero
                        // velocity normalizes to zero and never stomps.
                        if (Vector2.Dot(plr_velocity.normalized, Vector2.down) > 0.2f) {

                            SoundManager.instance.playSound("enemy_hit3", 0.8f);
							PlayerStomp ();

							Shake.Instance.DoShakeRotation (0.2f, 3f, 100);
							ScreenFlash.instance.flashScreen ();

                            // Die sets dead, so later collisions are ignored; break skips this
                            // collision's remaining contacts.
                            Die();
                            break;
                        }
                        else // unsuccessful stomp
                        {
							
                            // A top contact without enough downward speed can still kill the
                            // player, if Player allows it.
                            if (Player.instance.ShouldNewEnemyKillPlayer())
                            {
                            Player.instance.StartDeath(false);
                            break;
                            }
							
                        }
                    }
                    else // Player damage
                    {
						
                        // For a side or bottom contact, if the player is not killed, the loop
                        // checks the next contact.
                        if (Player.instance.ShouldNewEnemyKillPlayer())
                        {
                            Player.instance.StartDeath(false);
                            break;
                        }
						
                    }
                }
            }
        }
	}

	private void PlayerStomp() {
        // Switches the enemy to the passableEnemy layer; the stomp effect spawns 10 units below
        // the player.
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Instantiate(stompEffectPrefab, Player.instance.transform.position + new Vector3(0,-10,0), Quaternion.identity);
        Player.instance.Stomp(300, true);
		
	}

    private void Die()
    {
        // Cancels pending Invoke calls on this component before the death fall.
        CancelInvoke();

		neb.dead = true;

        // Strong gravity with an upward velocity of 200 gives a short hop before a fast fall, and
        // with its colliders disabled the body drops through the scenery.
        rb.gravityScale = 100;
        rb.isKinematic = false;
        rb.velocity = new Vector3(0, 200, 0);

        Collider2D[] cds = GetComponents<Collider2D>();
        foreach (Collider2D cos in cds)
        {
            cos.enabled = false;
        }
        // GetComponents only covers this object, so the sprite child's box collider is disabled
        // separately.
        sprite.GetComponent<BoxCollider2D>().enabled = false;
    }

    /// <summary>
    /// Shared hit feedback for kills that do not come from a stomp.
    /// </summary>
    private void DeathEffects() {
        SoundManager.instance.playSound("enemy_hit3", 0.8f);

        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        
        Shake.Instance.DoShakeRotation(0.2f, 3f, 100);
        ScreenFlash.instance.flashScreen();
    }
	
	/// <summary>
	/// Pet and robot fruit kills both use the same feedback and the same death fall.
	/// </summary>
	public void petAttack() {
        DeathEffects();
        Die();
	}

	public void RobotFruitContact() {
		DeathEffects ();
		Die ();
	}

    public void MuscleYolkStop()
    {
        StopMovementCompletely();
        // Setting dead stops movement and collision handling, while the body stays frozen in place
        // with its colliders still enabled.
        neb.dead = true;
    }

    /// <summary>
    /// Freezes position and rotation and clears both velocities; does nothing if there is no
    /// Rigidbody2D.
    /// </summary>
    void StopMovementCompletely()
    {
        if (rb) {
            rb.constraints = RigidbodyConstraints2D.FreezeAll;
            rb.mass = 1;
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0;
        }
    }

    /// <summary>
    /// Gives the same feedback as DeathEffects, but the death launches the body along hitVector
    /// instead of the upward hop.
    /// </summary>
    public void MuscleYolkContact(Vector2 hitVector)
    {
        SoundManager.instance.playSound("enemy_hit3", 0.8f);

        gameObject.layer = LayerMask.NameToLayer("passableEnemy");

        Shake.Instance.DoShakeRotation(0.2f, 3f, 100);
        ScreenFlash.instance.flashScreen();

        DieByMuscleYolkAttack(hitVector);
    }

    private void DieByMuscleYolkAttack(Vector2 hitVector)
    {
        spriteae.enabled = false;

        Collider2D[] cds = GetComponents<Collider2D>();
        foreach (Collider2D cos in cds)
        {
            cos.enabled = false;
        }

        rb.Sleep();

        // Replaces any FreezeAll from MuscleYolkStop, so the body can move again but cannot
        // rotate.
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.mass = 1f;
        rb.gravityScale = 0f;
        rb.velocity = Vector3.zero;

        // With mass 1, zero gravity and zero starting velocity, the impulse sets the velocity to
        // hitVector, and no gravity bends the path.
        rb.AddForce(hitVector, ForceMode2D.Impulse);
        
    }
}
