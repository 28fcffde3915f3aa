/*
 * A balloon the player can ride. Landing on top near its centre in OnCollisionStay2D pins the
 * player to playerPos and sets moving. The candle animation (first ride only) leads to flameBurst,
 * whose callback Flame calls Rise to switch moving to rising. While moving or rising, FixedUpdate
 * holds the player at playerPos and drives the balloon up at 70 until the player jumps or dies,
 * which ends the ride. FixedUpdate also hops away from walls, caps fall speed, and switches the
 * tag between Default and Untagged and the layer between walkableEnemy and passableEnemy as the
 * state changes; delay, floatdelay and jumpdelay count down in physics steps.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class HotAirBalloon : MonoBehaviour {
	private Rigidbody2D rb;
	public bool printing;
	private bool rising;
	private bool moving;
	public Transform playerPos;
	private int delay;
	private int floatdelay;
	private int jumpdelay;
	private bool wall;

	public AnimatedElement candle;
	public AnimatedElement flame;

	public CandleSoldier soldier;
	public AppearDisappear soldierad;

	public BoxCollider2D box;
	private NewEnemyBase neb;
	private AppearDisappear ad;
	private SpriteRenderer sr;
	private AnimatedElement ae;
	public Sprite[] candleFlamesSprites;
	public Sprite[] candleBurstSprites;
	public Sprite[] candleOutSprites;
	public SpriteRenderer balloon;
	private bool candleDown;
	private bool emptyrespawn;
    private bool playerdied;
    /// <summary>
    /// Half-width, in units, of the zone above the balloon where player contact is handled;
    /// boarding itself needs the player within 14 of the centre.
    /// </summary>
    public int layerRange = 27;

	// Use this for initialization
	void Start () {
		rb = GetComponent<Rigidbody2D> ();
		neb = GetComponent<NewEnemyBase> ();
		ad = GetComponent<AppearDisappear> ();
		sr = GetComponent<SpriteRenderer> ();
		ae = GetComponent<AnimatedElement> ();
		neb.originalPosition = transform.position;
		// Without a soldier the candle counts as already down, so boarding goes straight to
		// flameBurst.
		if (soldier != null) {
			soldierad.appear ();
			soldier.CandleOut ();
		} else {
			candleDown = true;
		}
	}

	// Update is called once per frame
	void FixedUpdate () {
		if (delay > 0) {
			delay--;
		}
		if (floatdelay > 0) {
			floatdelay--;
		}
		if (jumpdelay > 0) {
			jumpdelay--;
		}
        // Scenery within 40 to the right at 12 below the centre plus ground within 24 below pushes
        // the balloon up and to the left, unless the player is detected within 30 on both sides.
        // The next block mirrors this.
        if (Physics2D.Raycast(transform.position - new Vector3(0f, 12f), Vector2.right, 40f, LayerMask.GetMask(new string[]
	    {
	        "scenery"
	    })).collider != null) {
			if (Physics2D.Raycast (transform.position - new Vector3 (0f, 12f), Vector2.left, 30f, LayerMask.GetMask (new string[] {
				"player"
			})).collider == null || Physics2D.Raycast (transform.position - new Vector3 (0f, 12f), Vector2.right, 30f, LayerMask.GetMask (new string[] {
				"player"
			})).collider == null) {
				if (Physics2D.Raycast (transform.position, Vector2.down, 24f, LayerMask.GetMask (new string[] {
					"scenery", "CloudPlatform"
				})).collider != null) {
					rb.AddForce (Vector2.left * 2000f + Vector2.up * 3000f);
				}
			}
		}
        if (Physics2D.Raycast(transform.position - new Vector3(0f, 12f), Vector2.left, 40f, LayerMask.GetMask(new string[]
        {
            "scenery"
        })).collider != null)
        {
            if (Physics2D.Raycast(transform.position - new Vector3(0f, 12f), Vector2.left, 30f, LayerMask.GetMask(new string[]
                {
                    "player"
                })).collider == null || Physics2D.Raycast(transform.position - new Vector3(0f, 12f), Vector2.right, 30f, LayerMask.GetMask(new string[]
                {
                    "player"
                })).collider == null)
            {
                if (Physics2D.Raycast(transform.position, Vector2.down, 24f, LayerMask.GetMask(new string[]
                {
                    "scenery", "CloudPlatform"
                })).collider != null)
                {
                    rb.AddForce(Vector2.right * 2000f + Vector2.up * 3000f);
                }
            }
        }
        // Scenery within 25 on either side while the player is within 30 on either side puts the
        // balloon in wall mode, tagged Default and stopped; wall is cleared only once no scenery
        // is that close.
        if (Physics2D.Raycast(transform.position - new Vector3(0f, 12f), Vector2.left, 25f, LayerMask.GetMask(new string[]
            {
                "scenery"
            })).collider != null || Physics2D.Raycast(transform.position - new Vector3(0f, 12f), Vector2.right, 25f, LayerMask.GetMask(new string[]
                {
                    "scenery"
                })).collider != null) {
			if (Physics2D.Raycast (transform.position - new Vector3 (0f, 12f), Vector2.left, 30f, LayerMask.GetMask (new string[] {
				"player"
			})).collider != null || Physics2D.Raycast (transform.position - new Vector3 (0f, 12f), Vector2.right, 30f, LayerMask.GetMask (new string[] {
				"player"
			})).collider != null) {
				this.gameObject.tag = "Default";
				this.wall = true;
				this.rb.velocity = Vector2.zero;
			}
		} else {
            
			this.wall = false;
			if (this.gameObject.tag != "Untagged") {
                this.gameObject.tag = "Untagged";
			}
		}
        // Airborne (no ground within 20) and rising: X is frozen, the box collider turns on and
        // the tag is Default. Outside wall mode, any other case frees X, turns the box off and
        // untags.
        if (Physics2D.Raycast (transform.position, Vector2.down, 20f, LayerMask.GetMask(new string[]
         {
             "scenery", "CloudPlatform"
         })).collider == null && !wall && rising) {
			rb.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
			box.enabled = true;
			this.gameObject.tag = "Default";
		} else if (!wall) {
			rb.constraints = RigidbodyConstraints2D.FreezeRotation;
			box.enabled = false;
			this.gameObject.tag = "Untagged";
		}
		// An empty balloon waits out the player's death, then returns to its original position at
		// rest on the first step the player is no longer dying.
		if (Player.instance.dying && soldier == null) {
			emptyrespawn = true;
		} else if (emptyrespawn) {
			emptyrespawn = false;
			transform.position = neb.originalPosition;
			rb.velocity = Vector2.zero;
		}
		if (printing) {
			print (rb.velocity.y);
		}
		// Falling speed is capped at 50.
		if (rb.velocity.y < -50) {
			rb.velocity = new Vector2(rb.velocity.x,-50);
		}
		// Once delay runs out the balloon goes back to walkableEnemy; while delay runs, the tag
		// stays Untagged.
		if (delay == 0) {
			gameObject.layer = LayerMask.NameToLayer ("walkableEnemy");
		}

		if (delay != 0) {
			this.gameObject.tag = "Untagged";
		}
		// For 6 steps after a dismount the player keeps one jump allowance.
		if (jumpdelay != 0) {
            Player.instance.JumpAllowance = 1;
        }
        // Stops the player's tweens, such as the boarding DOMove, on death; nothing in this class
        // sets playerdied back to false.
        if (Player.instance.dying)
        {
            playerdied = true;
            Player.instance.transform.DOKill();
        }
		// During a ride the player is pinned to playerPos with zero velocity while the balloon
		// climbs at 70.
		if (rising || moving) {
			Player.instance.transform.position = this.playerPos.position;
			rb.velocity = new Vector2 (0f, 70f);
			Player.instance.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
			this.gameObject.tag = "Untagged";
			// A jump ends the ride only once rising, not during the candle sequence; a death ends
			// it at any point. The player is launched by a silent jump, and the balloon and flame
			// go out. delay = 30 blocks boarding again, and jumpdelay = 6 keeps the jump
			// allowance.
			if ((Player.instance.jumped && this.rising && !this.moving) || Player.instance.dying) {
				Player.instance.Stuck = false;
				Player.instance.jumped = false;
				Player.instance.PlayRollingAnimation = false;
				Player.instance.JumpAllowance = 0;
				Player.instance.doSilentJump (true);
				Player.instance.jumped = true;
				Player.instance.PlayRollingAnimation = true;
				this.rising = false;
				this.moving = false;
				this.balloon.enabled = false;
				flame.init (candleOutSprites, 15, false);
				rb.constraints = RigidbodyConstraints2D.FreezeRotation;
				box.enabled = false;
				Player.instance.Stuck = false;
				gameObject.layer = LayerMask.NameToLayer ("passableEnemy");
                delay = 30;
                jumpdelay = 6;
			}
		} else if (soldier != null) {
			if (soldier.candleBurning) {
				this.balloon.enabled = true;
				rb.velocity = new Vector2 (0f, 70f);
			} else {
				this.balloon.enabled = false;
			}
		}
		// Anything within 5 above a point 105 over the centre stops the balloon, unless it is
		// tagged Spike.
		if (Physics2D.Raycast (transform.position + new Vector3 (0, 105f), Vector2.up, 5f, LayerMask.GetMask (new string[] {
			"scenery", "CloudPlatform"
		})).collider != null) {
			if (Physics2D.Raycast (transform.position + new Vector3 (0, 105f), Vector2.up, 5f, LayerMask.GetMask (new string[] {
				"scenery", "CloudPlatform"
			})).collider.tag != "Spike") {
				rb.velocity = Vector2.zero;
			}
		}
		// While AppearDisappear reports it hidden, the sprite, balloon, candle and soldier are
		// switched off.
		if (ad != null) {
			if (!ad.isVisible ()) {
				ae.enabled = false;
				sr.sprite = null;
				balloon.gameObject.SetActive (false);
				candle.gameObject.SetActive (false);
				if (soldier != null) {
					soldier.gameObject.SetActive (false);
				}
				return;
			} else {
				balloon.gameObject.SetActive (true);
				candle.gameObject.SetActive (true);
				ae.enabled = true;
				if (soldier != null) {
					soldier.gameObject.SetActive (true);
				}
			}
		}
	}
		
	private void Reenable() {
		// Re-enables every Collider2D on this object.
		Collider2D[] colliders = GetComponents<Collider2D> ();
		foreach (Collider2D col in colliders) {
			col.enabled = true;
		}
	}

	private void Candle() {

	}

	private void flameBurst(){
		// Runs only during a ride. The burst sprites play once, Flame runs when they finish, and
		// the balloon sprite shows 0.05 s later through Invoke by method name.
		if (rising || moving) {
			flame.init (candleBurstSprites, 15, false);
			flame.cb = new AnimatedElement.Callback (Flame);
			Invoke ("Balloon", 0.05f);
		}
	}

	private void Flame() {
		if (rising || moving) {
            // The check blocks rising only when a death has been recorded and the player is still
            // dying.
            if (!playerdied || !Player.instance.dying)
            {
                Rise();
                flame.init(candleFlamesSprites, 15, true);
            }
		}
	}

	private void Balloon() {
		if (rising || moving) {
			balloon.enabled = true;
		}
	}

	private void Rise() {
        if (!playerdied || !Player.instance.dying)
        {
            // Turns the boarding phase into the rising phase and refills the player's jumps.
            moving = false;
            rising = true;
            Player.instance.ReplenishJumpCount();
            Player.instance.Stuck = true;
        }
	}

	private void OnCollisionStay2D (Collision2D collision){
		ContactPoint2D[] contacts = collision.contacts;
		// If any contact's otherCollider is tagged Cloud, the whole collision is ignored.
		for (int i = 0; i < contacts.Length; i++) {
			ContactPoint2D col = contacts [i];
			if (col.otherCollider.tag == "Cloud") {
				return;
			}
		}
		if (collision.gameObject.tag.Contains ("Player") && !Player.instance.dying) {
			if (this.delay == 0) {
				// The player is above and within layerRange horizontally. Within 14 of the centre
				// and not already rising, the player boards; farther out, the balloon is only
				// tagged Default. E.g. with layerRange 27, an offset of 10 boards and an offset of
				// 20 only retags.
				if (Player.instance.transform.position.y > transform.position.y && 
				        Player.instance.transform.position.x > transform.position.x - layerRange &&
					    Player.instance.transform.position.x < transform.position.x + layerRange) {
					if (Player.instance.transform.position.x > transform.position.x - 14f && 
					        Player.instance.transform.position.x < transform.position.x + 14f && 
					        !rising) {
						
	                    Player.instance.Stuck = true;
	                    Player.instance.transform.DOMove (this.playerPos.transform.position, 0.1f, true);
						this.rb.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
						this.moving = true;
						gameObject.tag = "Untagged";
						// The candle animation plays on the first boarding only, with flameBurst
						// as its callback; later boardings call flameBurst at once.
						if (!candleDown) {
							this.candleDown = true;
							candle.start ();
							candle.cb = new AnimatedElement.Callback (flameBurst);
						} else {
							flameBurst ();
						}
						if (!wall) {
							gameObject.tag = "Untagged";
						}
					} else {
						gameObject.tag = "Default";
					}
				} else if (!wall) {
					gameObject.tag = "Untagged";
				}
			}
			// A player more than 23 below and within 29 horizontally pushes the balloon up.
			if (Player.instance.transform.position.y < transform.position.y - 23f) {
				if (Player.instance.transform.position.x > transform.position.x - 29f) {
					if (Player.instance.transform.position.x < transform.position.x + 29f) {
						rb.AddForce (Vector2.up * 40000f);
					}
				}
			}
		}
		return;
	}

	void OnTriggerStay2D(Collider2D coll) {
		// Overlapping a Player or Cloud trigger, or a Default one while not rising, hops the
		// balloon up at most once every 30 steps.
		if (coll.tag == "Player" || coll.tag == "Cloud" || (coll.tag == "Default" && !rising)) {
			if (floatdelay == 0 && !rising) {
				rb.AddForce (Vector2.up * 40000f);
				if (printing) {
					print ("hop");
				}
				floatdelay = 30;
			}
		}
	}
}
