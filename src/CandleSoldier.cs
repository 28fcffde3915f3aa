/*
 * Drives a walking candle-topped enemy that patrols platforms, turning at ledges and walls found
 * by raycasts and advancing in 16-unit tweened steps timed to its walk animation. A separate
 * Invoke chain cycles the candle through burning, going out and bursting, and switches its tag
 * between "Spike" and "Untagged". A player landing on it while the candle is not "Spike" bounces
 * off it and kills it; most other player contacts defer to the player's own kill check. Pet, robot
 * fruit and muscle yolk hits reach the same death state through the public methods.
 */
using DG.Tweening;
using UnityEngine;

//Controls Candle Soldier Enemy. Base inspired by Follower.cs
public class CandleSoldier : MonoBehaviour {
	public enum STATE {
		WALKING, UP, HOVER, DOWN, PULLOUT, DEAD
	};

	STATE state;

	NewEnemyBase neb;
	AppearDisappear ad;
	SpriteRenderer sr;
	AnimatedElement ae;

	Rigidbody2D rb;

	public float frontDistance;
	public float rayLength;
	public bool grounded;
	public bool goingRight;
	public bool inBalloon;
	/// <summary>
	/// Countdown in FixedUpdate ticks, set to 10 by switchDirection; while it is above zero further
	/// turns are ignored, so rays and triggers firing in the same few ticks cannot flip the soldier
	/// straight back.
	/// </summary>
	private int delay;

	public bool candleBurning; //Used by Auto Shooter to target checkpoints.

	public Sprite deadSprite;

    public GameObject stompEffectPrefab;

    public AnimatedElement candle;
    public Sprite[] candleFlamesSprites;
    public Sprite[] candleBurstSprites;
    public Sprite[] candleOutSprites;

    /// <summary>
    /// Latch for the step tween: cleared when a step starts and set again once the walk animation
    /// reaches a rest frame range, so each pass outside those ranges gives exactly one step.
    /// </summary>
    bool canMove = true;
    public bool candleOn = true;


    void Start() {
		ad = GetComponent<AppearDisappear> ();
		sr = GetComponent<SpriteRenderer> ();
		ae = GetComponent<AnimatedElement>();
		neb = GetComponent<NewEnemyBase> ();
		// Each candle phase schedules the next with Invoke, so this only picks whether the cycle
		// starts burning or out.
		if (candleOn) {
			CandleIdle ();
		}else{
			CandleOut();
		}
	}
		
	//Ground checking rays
	void OnDrawGizmos(){
		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(transform.position+new Vector3(goingRight?frontDistance:-frontDistance,0),transform.position+new Vector3(goingRight?frontDistance:-frontDistance,-rayLength));
	}


	void FixedUpdate(){

		if (!neb.dead) {
			
			if (delay>0) {
				delay--;
			}
			if (!inBalloon) {
				RaycastHit2D hit;
				// Ground probe: a ray straight down from a point frontDistance ahead; no scenery
				// or cloud platform under it means a ledge, so the soldier turns.
				hit = Physics2D.Raycast (transform.position + new Vector3 (goingRight ? frontDistance : -frontDistance, 0), Vector2.down, rayLength, LayerMask.GetMask ("scenery", "CloudPlatform"));
				if (hit.collider == null) {
					switchDirection ();
				}

				// Wall probes at heights 8 and 24, each frontDistance long in the facing
				// direction; a hit on either turns the soldier.
				hit = Physics2D.Raycast (transform.position + new Vector3 (0, 8), (goingRight ? Vector2.right : Vector2.left), frontDistance, LayerMask.GetMask ("scenery", "CloudPlatform"));
				if (hit.collider != null) {
					switchDirection ();
				}
				hit = Physics2D.Raycast (transform.position + new Vector3 (0, 24), (goingRight ? Vector2.right : Vector2.left), frontDistance, LayerMask.GetMask ("scenery", "CloudPlatform"));
				if (hit.collider != null) {
					switchDirection ();
				}


				// Walk frames 4–7 and 11–16 are rest frames. Outside them one DOMoveX of 16 units
				// over 0.2666s starts: entering frame 8 with canMove true starts a step, and
				// frames 9 and 10 do nothing until frame 11 re-arms the latch.
				if ((ae.getCurrentFrame() >= 4 && ae.getCurrentFrame() <= 7) || (ae.getCurrentFrame() >= 11 && ae.getCurrentFrame() <= 16) ) {
                    canMove = true;
				} else if(canMove) {
                    transform.DOMoveX(transform.position.x+(goingRight ? 16 : -16), 0.2666f);
                    canMove = false;
				}

                // Candle frame 14 makes it stompable and frame 28 makes it harmful again, in
                // addition to the CanKill and CantKill timers.
                if (candle.getCurrentFrame() == 14) {
                    candle.gameObject.tag = "Untagged";
                }else if (candle.getCurrentFrame() == 28) {
                    candle.gameObject.tag = "Spike";
                }
            }

			// While AppearDisappear reports it hidden, both animations stop and both sprites are
			// cleared; visibility turns the animations back on.
			if (ad != null) {
				if (!ad.isVisible()) {
					ae.enabled = false;
					sr.sprite = null;
                    candle.enabled = false;
                    candle.GetComponent<SpriteRenderer>().sprite = null;
                    
				} else {
                    candle.enabled = true;
                    ae.enabled = true;
					
				}
			}
		} else {
			// Once dead, the object deactivates as soon as the player is more than
			// Level.chunkMaxSize + 10 above it.
			float verticalDistance = Player.instance.transform.position.y - transform.position.y;
			if (verticalDistance > Level.chunkMaxSize + 10) {
				gameObject.SetActive (false);
			}
		}
	}

   /// <summary>
   /// Plays the burst animation with CandleIdle set as the candle's cb, and makes the candle
   /// harmful 0.4s later.
   /// </summary>
   void CandleBurst() {
       
       if (!neb.dead) {
            candle.init(candleBurstSprites, 15);
            candle.cb = CandleIdle;
            Invoke("CantKill", 0.4f);
        }
    }

    /// <summary>
    /// Burning phase: sets candleBurning, loops the flame sprites and goes out after 3s.
    /// </summary>
    void CandleIdle() {
        if (!neb.dead) {
            candleBurning = true;
            candle.init(candleFlamesSprites, 15, true);
            Invoke("CandleOut", 3f);
        }
    }

    /// <summary>
    /// The neb null check lets this run even if Start has not yet fetched NewEnemyBase. Makes the
    /// candle stompable after 0.4s and bursts it again after 3s.
    /// </summary>
    public void CandleOut() {

        if (neb != null && !neb.dead) {
            candleBurning = false;
            candle.init(candleOutSprites, 15);
            Invoke("CanKill", 0.4f);
            Invoke("CandleBurst", 3f);
        }
    }

    private void CanKill() {
        candle.tag = "Untagged";
    }

    private void CantKill() {
        candle.tag = "Spike";
    }


	void OnTriggerEnter2D(Collider2D coll){
		if (!inBalloon) {
			LayerMask mask = LayerMask.GetMask ("scenery");
			LayerMask cpmask = LayerMask.GetMask ("CloudPlatform");
			if (RalnozoUtils.IsLayerInMask (mask, coll.gameObject.layer) || RalnozoUtils.IsLayerInMask (cpmask, coll.gameObject.layer)) {
				switchDirection ();
			}
		}
	}

	void OnTriggerStay2D(Collider2D coll){
		if (!inBalloon) {
			LayerMask mask = LayerMask.GetMask ("scenery");
			LayerMask cpmask = LayerMask.GetMask ("CloudPlatform");
			if (RalnozoUtils.IsLayerInMask (mask, coll.gameObject.layer) || RalnozoUtils.IsLayerInMask (cpmask, coll.gameObject.layer)) {
				switchDirection ();
			}
		}
	}

	void switchDirection(){
		// Turns only when the delay has run out and the enemy is visible. DOKill stops any
		// half-done step so it does not keep moving the old way.
		if (delay==0 && ad.isVisible()) {
			transform.DOKill ();
			Vector3 newScale = transform.localScale;
			newScale.x = -newScale.x;
			transform.localScale = newScale;
            goingRight = !goingRight;
			delay = 10;
		}
	}

	void OnCollisionEnter2D (Collision2D collision) {
		if (collision.gameObject.tag.Contains ("Player") && !neb.dead) {
			ContactPoint2D[] contacts = collision.contacts;
			foreach (ContactPoint2D contact in contacts) {
				Debug.DrawLine (contact.point, contact.point + contact.normal * 50, Color.magenta, 1);
				Debug.DrawLine (contact.point, contact.point + Player.instance.DeltaVelocity.normalized * 50, Color.green, 1);
				Debug.DrawLine (contact.point, contact.point + contact.normal * 50, Color.magenta, 1);
				Debug.DrawLine (contact.point, contact.point + Player.instance.DeltaVelocity.normalized * 50, Color.green, 1);
				//check the contact's normal.y if the player is stomping on it
				if (Vector3.Dot (contact.normal, new Vector3 (0,-1)) >= 0) {
					// The player's motion must point mostly downward: a normalized DeltaVelocity
					// of (0.6, -0.8) gives 0.8 and passes, while (0.99, -0.1) gives 0.1 and counts
					// as a side hit.
					if (Vector2.Dot (Player.instance.DeltaVelocity.normalized, Vector2.down) > 0.2f && candle.gameObject.tag != "Spike" && !Player.instance.IsMuscleYolkBigState()) {
						SoundManager.instance.playSound ("enemy_hit3", 0.8f, false, 1);
						gameObject.layer = LayerMask.NameToLayer ("passableEnemy");
                        Vector3 velocity = collision.collider.gameObject.GetComponentInParent<Rigidbody2D> ().velocity;
						velocity.y = 300;
						velocity.x = Mathf.Sign (velocity.x) * 100f;
						// The bounce direction follows the player's CurrentHorizontalVel.
						// Mathf.Sign(0) is 1, so a player with no horizontal speed is pushed
						// right.
						velocity.x = Mathf.Sign (collision.collider.gameObject.GetComponentInParent<Player>().CurrentHorizontalVel) * 100f;
						collision.collider.gameObject.GetComponentInParent<Rigidbody2D> ().velocity = velocity;
						Instantiate (stompEffectPrefab, Player.instance.transform.position + new Vector3 (0, -10, 0), Quaternion.identity);
						Player.instance.ReplenishJumpCount ();
						Shake.Instance.DoShakeRotation (0.2f, 3, 100);
						ScreenFlash.instance.flashScreen ();
						Die ();
						// Stops the contact loop so later contacts of the same collision cannot
						// run the player kill check on a dead enemy.
						break;
					} else if (Player.instance.ShouldNewEnemyKillPlayer()) {
						Player.instance.StartDeath ();
					}

				} else if (Player.instance.ShouldNewEnemyKillPlayer()) {
					Player.instance.StartDeath ();
				}
			}
		}
	}

	/// <summary>
	/// Adds a Rigidbody2D with gravity 100 and an upward 200 launch, and disables every collider,
	/// so the body pops up and falls through the level. The dead branch of FixedUpdate then
	/// deactivates it.
	/// </summary>
	void Die() {
		rb = gameObject.AddComponent<Rigidbody2D> ();
		if (neb != null) {
			neb.dead = true;
		}

		ae.enabled = false;

		if (rb != null) {
			rb.gravityScale = 100;
			rb.velocity = new Vector3 (0, 200, 0);
		}
		sr.sprite = deadSprite;

		foreach (Collider2D collider in GetComponents<Collider2D> ()) {
			collider.enabled = false;
		}
	}
    /// <summary>
    /// Feedback shared by the non-stomp deaths; it matches the stomp branch without the bounce, the
    /// stomp effect and the jump refill.
    /// </summary>
    private void DeathEffects() {
        SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(0.2f, 3, 100);
        ScreenFlash.instance.flashScreen();
    }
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
    /// Reuses rb if one exists, otherwise adds one, then freezes position and rotation.
    /// </summary>
    void StopMovementCompletely() {
        if (rb == null) {
            rb = gameObject.AddComponent<Rigidbody2D>();
        }
        rb.constraints = RigidbodyConstraints2D.FreezeAll;
        rb.mass = 1;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;
    }

    public void MuscleYolkContact(Vector2 hitVector) {
        DeathEffects();
        DieByMuscleYolkAttack(hitVector);
    }

    /// <summary>
    /// rb must already exist: only Die and StopMovementCompletely create it. Gravity is off and
    /// rotation is frozen, so the impulse from hitVector moves the body in a straight line.
    /// </summary>
    void DieByMuscleYolkAttack(Vector2 hitVector) {
        neb.dead = true;
        sr.sprite = deadSprite;
        ae.enabled = false;
        foreach (Collider2D collider in GetComponents<Collider2D>()) {
            collider.enabled = false;
        }
        rb.Sleep();
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.mass = 1;
        rb.gravityScale = 0;
        rb.velocity = Vector3.zero;
        rb.AddForce(hitVector, ForceMode2D.Impulse);
    }
}
