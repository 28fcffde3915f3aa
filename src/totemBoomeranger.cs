/*
 * Drives a hopping enemy that throws a spinning axe toward the player and catches it again. In
 * WALKING, FixedUpdate launches a hop whenever the enemy is grounded and its hop cooldown is zero,
 * alternating two hop animations. It switches to THROWING when the player is ahead, within 130
 * units vertically and not blocked by scenery or cloud platforms. The throw is then a timed chain
 * of Target, Throw, the tweened flight, Hold, Flyback and ReturnWalk. Throwing is re-armed only
 * through CanThrow, the catch animation's callback. Wall triggers reverse direction, and two death
 * paths disable the colliders and leave the body to physics.
 */
using UnityEngine;
using DG.Tweening;

public class totemBoomeranger : MonoBehaviour {
	public enum STATE {WALKING, THROWING}

	/// <summary>
	/// Starts as WALKING, the enum's first value.
	/// </summary>
	STATE state;
	public bool goingRight = true;
	
	public bool printing = false;

	NewEnemyBase neb;
	AppearDisappear ad;
	SpriteRenderer sr;
	AnimatedElement ae;
	Rigidbody2D rb;

	/// <summary>
	/// delay and jumpdelay count FixedUpdate steps, not seconds.
	/// </summary>
	int delay = 0;
	int jumpdelay = 0;
	/// <summary>
	/// Geometry of the two downward ground probes, set at plus and minus frontDistance
	/// horizontally.
	/// </summary>
	public float frontDistance;
	public float bottomDistance;
	public float rayLength;
	public float walkSpeed = 15f;
	public bool grounded = false;

	public GameObject axe;
	/// <summary>
	/// Toggles each hop so that hop1Sprites and hop2Sprites alternate.
	/// </summary>
	bool hop = true;
	bool canThrow = true;
	bool seePlayer = false;
	bool spin = false;
	/// <summary>
	/// Set by Target and used later by Throw as the destination of the outward flight.
	/// </summary>
	Vector3 target;

	/// <summary>
	/// True from the launch of a hop until the first step off the ground; while it is set,
	/// switchDirection does nothing.
	/// </summary>
	bool jumping = false;

	public Sprite[] hop1Sprites;
	public Sprite[] hop2Sprites;
	public Sprite[] throwSprites;
	public Sprite[] catchSprites;
	public Sprite deadSprite;

	public GameObject stompEffectPrefab;

	void Start () {
		neb = GetComponent<NewEnemyBase>();
		ad = GetComponent<AppearDisappear>();
		sr = GetComponent<SpriteRenderer>();
		ae = GetComponent<AnimatedElement>();
		rb = GetComponent<Rigidbody2D>();
		ae.init(hop1Sprites ,15 ,false);
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		
		//debugging collider rays
		Gizmos.DrawLine(transform.position + new Vector3(goingRight ? frontDistance:-frontDistance ,-bottomDistance), transform.position + new Vector3(goingRight ? frontDistance:-frontDistance ,-bottomDistance-rayLength));
		Gizmos.DrawLine(transform.position + new Vector3(goingRight ? -frontDistance:frontDistance ,-bottomDistance), transform.position + new Vector3(goingRight ? -frontDistance:frontDistance ,-bottomDistance-rayLength));

		//debugging eyesight ray
		if(Player.instance != null){
			// Draws the sight test used in FixedUpdate: the line stops at the blocking hit point,
			// or reaches the player when the line is clear.
			if(Player.instance.transform.position.x > transform.position.x && goingRight || Player.instance.transform.position.x < transform.position.x && !goingRight)
				if(Physics2D.Linecast(transform.position, Player.instance.transform.position, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null) 
					Gizmos.DrawRay(transform.position, RalnozoUtils.Vector2to3(Physics2D.Linecast(transform.position, Player.instance.transform.position, LayerMask.GetMask("scenery", "CloudPlatform")).point) - transform.position);
				else
					Gizmos.DrawRay(transform.position, Player.instance.transform.position - transform.position);
		}
	}
	
	void FixedUpdate () {
		if(delay > 0)
			delay--;

		if(jumpdelay > 0)
			jumpdelay--;

		if(!neb.dead){
			// Grounded if either probe ray hits scenery or a cloud platform.
			grounded = Physics2D.Raycast(transform.position + new Vector3(frontDistance,bottomDistance),Vector2.down,rayLength,LayerMask.GetMask("scenery", "CloudPlatform")).collider != null || Physics2D.Raycast(transform.position + new Vector3(-frontDistance,bottomDistance),Vector2.down,rayLength,LayerMask.GetMask("scenery", "CloudPlatform")).collider != null;

			if(!grounded && jumping)
				jumping = false;

			Vector2 v = rb.velocity;

			switch(state){
				case STATE.WALKING:
					if(grounded && jumpdelay == 0){
						// Replaces the whole velocity; with walkSpeed 15 the hop is (±45, 200).
						v = new Vector2((goingRight ? walkSpeed:-walkSpeed)*3 ,200f);
						
						jumping = true;
						if(hop){
							ae.init(hop1Sprites ,15 ,false);
							hop = !hop;
						}else{
							ae.init(hop2Sprites ,15 ,false);
							hop = !hop;
						}
						jumpdelay = 60;

						SoundManager.instance.playSoundInRange("fire_skull" ,transform.position ,0.8f ,false ,1f ,true);
						SoundManager.instance.playSoundInRange("block_face" ,transform.position ,0.8f ,false ,1f ,true);
					}

					// Counts as ahead when the player's x lies on the side the enemy faces.
					if(Player.instance.transform.position.x > transform.position.x && goingRight || Player.instance.transform.position.x < transform.position.x && !goingRight){
						if(Mathf.Abs(transform.position.y - Player.instance.transform.position.y) < 130){
							if(printing)
								print(Mathf.Abs(transform.position.y - Player.instance.transform.position.y));
							seePlayer = Physics2D.Linecast(transform.position, Player.instance.transform.position, LayerMask.GetMask("scenery", "CloudPlatform")).collider == null;
						}else
							seePlayer = false;
					}else
						seePlayer = false;

					// Target runs 0.4 s later and Throw 1 s later; canThrow stays false until the
					// catch animation calls back.
					if(seePlayer && canThrow){
						state = STATE.THROWING;
						Invoke("Target" ,0.4f);
						Invoke("Throw" ,1f);
						canThrow = false;
					}
					break;
				case STATE.THROWING:
					// While spin is set, between Throw and ReturnWalk, the axe turns 37.5° on each
					// physics step.
					if(spin)
						axe.transform.eulerAngles += new Vector3(0 ,0 ,37.5f);

					// Horizontal motion stops during the throw, but vertical velocity is kept so
					// the enemy can still fall.
					v.x = 0;
					break;
			}

			rb.velocity = v;
		}

		// Runs even after death, so the axe and animation stay hidden whenever AppearDisappear
		// reports the enemy as not visible.
		if(ad != null)
			if(!ad.isVisible()){
				axe.SetActive(false);
				ae.enabled = false;
				sr.sprite = null;
				return;
			}else{
				axe.SetActive(true);
				ae.enabled = true;
			}
	}

	void Target(){
		// Here a = atan(|dy|/|dx|), and the offset works out to 100·(±cos a, sin a), with the sign
		// set by facing. For example, dx = dy = 100 gives (±70.7, 70.7) from the axe. Because
		// absolute values are used, the aim always points upward.
		target = axe.transform.position + new Vector3(Mathf.Sin(Mathf.Atan(Mathf.Abs(Player.instance.transform.position.y - transform.position.y)/Mathf.Abs(Player.instance.transform.position.x - transform.position.x))+Mathf.PI/2)*100 ,Mathf.Cos(Mathf.Atan(Mathf.Abs(Player.instance.transform.position.y - transform.position.y)/Mathf.Abs(Player.instance.transform.position.x - transform.position.x))+Mathf.PI/2)*100*(goingRight ? -1:1))*(goingRight ? 1:-1);

		ae.init(throwSprites ,15 ,false);
	}

	void Throw(){
		axe.GetComponent<SpriteRenderer>().enabled = true;

		SoundManager.instance.playSoundInRange("boomerang_throw" ,transform.position ,0.8f ,false ,1f ,true);

		// The 1 s outward flight eases out, and its completion starts Hold.
		axe.transform.DOMove(target ,1).SetEase(Ease.OutCirc).OnComplete(Hold);

		spin = true;
		axe.GetComponent<BoxCollider2D>().enabled = true;
	}

	void Hold(){
		Invoke("Flyback" ,1f);
	}

	void Flyback(){
		// The return point is 25 units ahead of and 28.8 up from the enemy's current position.
		// ReturnWalk hides the axe at 0.48 s, just before this 0.5 s tween ends.
		axe.transform.DOMove(transform.position + new Vector3(25 * (goingRight ? 1:-1) ,28.8f) ,0.5f).SetEase(Ease.InCirc);

		Invoke("ReturnWalk" ,0.48f);
	}

	void ReturnWalk(){
		axe.GetComponent<BoxCollider2D>().enabled = false;
		axe.GetComponent<SpriteRenderer>().enabled = false;

		ae.init(catchSprites ,15 ,false);
		// The catch animation's callback re-arms throwing.
		ae.cb = CanThrow;

		spin = false;
		// The next hop waits 100 steps after the catch.
		jumpdelay = 100;

		axe.transform.eulerAngles = Vector3.zero;
		state = STATE.WALKING;
	}

	void CanThrow(){
		canThrow = true;
	}
	void OnTriggerEnter2D(Collider2D coll){
		// Turning only happens while walking, so a throw is never interrupted by a direction
		// change.
		if(state != STATE.WALKING)
			return;

		LayerMask sceneryMask = LayerMask.GetMask("scenery");
		LayerMask platformMask = LayerMask.GetMask("CloudPlatform");

		if(printing)
			print(LayerMask.LayerToName(coll.gameObject.transform.parent.gameObject.layer));
		// Ignores colliders whose parent is on the enemy layer, so other enemies do not turn it
		// around.
		if(coll.gameObject.transform.parent != null && coll.gameObject.transform.parent.gameObject.layer == LayerMask.NameToLayer("enemy"))
				return;
			
		if(RalnozoUtils.IsLayerInMask(sceneryMask,coll.gameObject.layer) || RalnozoUtils.IsLayerInMask(platformMask,coll.gameObject.layer)) {
			switchDirection();
		}
	}

	void OnTriggerStay2D(Collider2D coll)
	{
		if(state != STATE.WALKING)
			return;
	
		LayerMask sceneryMask = LayerMask.GetMask("scenery");
		LayerMask platformMask = LayerMask.GetMask("CloudPlatform");
			
		// Stay fires every step while the overlap lasts; the 10-step delay in switchDirection
		// limits how often the enemy flips.
		if(RalnozoUtils.IsLayerInMask(sceneryMask,coll.gameObject.layer) || RalnozoUtils.IsLayerInMask(platformMask,coll.gameObject.layer)) {
			switchDirection();
		}
	}

	void switchDirection(){
		// Flipping is refused mid-jump and within 10 steps of the last flip.
		if(delay == 0){
			if(!jumping){
				if(printing)
					print("switched");
				Vector3 v = transform.localScale;
				v.x = -v.x;
				transform.localScale = v;
				goingRight = !goingRight;

				if(rb != null)
					rb.velocity = new Vector2(0, rb.velocity.y);
				delay = 10;
			}
		}
	}

	void OnCollisionEnter2D(Collision2D collision){
		if(collision.gameObject.tag.Contains("Player") && !neb.dead) {
			float playerY = collision.gameObject.transform.position.y;
			float enemyY = transform.position.y;
			
			// Kill the player when touching the enemy from below
			if(playerY < enemyY && Player.instance.ShouldNewEnemyKillPlayer()) {
				Player.instance.StartDeath(false);
			}
		}
	}
	
	void Die(){
		// Launches the body upward at 200 under gravity scale 100 with every collider off, so it
		// falls through the level.
		neb.dead = true;
		ae.enabled = false;
		rb.gravityScale = 100f;
		rb.isKinematic = false;
		rb.velocity = new Vector3 (0, 200f, 0);
		sr.sprite = deadSprite;
		Collider2D[] coll = GetComponents<Collider2D>();
		foreach (Collider2D c in coll){
			c.enabled = false;
		}
	}
	
	public void MuscleYolkContact(Vector2 hitVector) {
		SoundManager.instance.playSound("enemy_hit3" ,0.8f ,false ,1f);
		// Moving to passableEnemy comes before the death handling; the shake and flash play as
		// feedback for the hit.
		gameObject.layer = LayerMask.NameToLayer("passableEnemy");
		Shake.Instance.DoShakeRotation(0.2f ,3f ,100);
		ScreenFlash.instance.flashScreen();
		DieByMuscleYolkAttack(hitVector);
	}
	
	void DieByMuscleYolkAttack(Vector2 hitVector){
		neb.dead = true;
		ae.enabled = false;
		Collider2D[] coll = GetComponents<Collider2D>();
		foreach (Collider2D c in coll){
			c.enabled = false;
		}
		rb.Sleep();
		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		rb.mass = 1f;
		rb.gravityScale = 0f;
		rb.velocity = Vector3.zero;
		// With mass 1 and velocity zeroed, the impulse makes the velocity equal hitVector, and
		// zero gravity keeps the body flying in that direction.
		rb.AddForce(hitVector ,ForceMode2D.Impulse);
		sr.sprite = deadSprite;
	}
}
