/*
 * A flying enemy driven by a state machine. In LEFT or RIGHT it flies at HorizontalSpeed and bobs
 * around its spawn height. FallWait pins it horizontally and plays the alert animation, then drops
 * it one second later. AscendWait runs when the fall ends: it shakes the screen, freezes the enemy
 * and plays the stuck animation. Three seconds later the enemy climbs back to StartingY and picks
 * a random direction. These timed steps are chained through Invoke by method name. Hit handlers
 * kill it by marking NewEnemyBase dead, which stops FixedUpdate.
 */
using UnityEngine;

public class IceDropper : MonoBehaviour
{

	public float HorizontalSpeed = 50;
	/// <summary>
	/// FallAcceleration and AscentDeceleration are subtracted from vertical velocity once per
	/// FixedUpdate, not scaled by time. At 20 per step, a fall from rest reaches the
	/// TerminalVelocity cap of 300 after 15 steps.
	/// </summary>
	public float FallAcceleration = 20;
	public float TerminalVelocity = 300;
	public float AscentStartSpeed = 300;
	public float AscentDeceleration = 12;
	public float AscentMinSpeed = 50;
	public float StartingY;
	/// <summary>
	/// This is added to vertical velocity on each flying step. Its sign flips once the height
	/// passes StartingY plus or minus DriftDistance, which produces the bob.
	/// </summary>
	public float VerticalDrift = 0.1f;
	public float DriftDistance = 0.5f;
	public Sprite[] flyingSprites;
	public int flyingFPS;
	public int ascendingFPS;
	public Sprite[] alertSprites;
	public int alertFPS;
	public Sprite[] droppingSprites;
	public int droppingFPS;
	public Sprite[] stareSprites;
	public int stareFPS;
	public Sprite[] stuckSprites;
	public int stuckFPS;
	/// <summary>
	/// Set only between AscendAnimationWait and Ascend, so the stuck frames begin after the first
	/// half-second pause.
	/// </summary>
	bool animateStuck;
	public Sprite deadSprite;

	protected FrameAnimation flyingAnimation = new FrameAnimation();
	protected FrameAnimation alertAnimation = new FrameAnimation();
	protected FrameAnimation droppingAnimation = new FrameAnimation();
	protected FrameAnimation stareAnimation = new FrameAnimation();
	protected FrameAnimation stuckAnimation = new FrameAnimation();


	/// <summary>
	/// NONE, set by MuscleYolkStop, matches no FixedUpdate case, so nothing in the state machine
	/// moves the enemy again.
	/// </summary>
	public enum STATE
	{
		LEFT,
		RIGHT,
		FALLING,
		ASCENDING,
		PREFALLING,
		PREASCENDING,
		NONE
	}

	private AppearDisappear ad;
	private SpriteRenderer sr;
	private Rigidbody2D rb;
	private NewEnemyBase neb;
	public GameObject puffObject;
	public GameObject shineObject;

	public bool printing;
	public STATE state;

	// Use this for initialization
	void Start()
	{
		sr = GetComponent<SpriteRenderer>();
		ad = GetComponent<AppearDisappear>();
		rb = GetComponent<Rigidbody2D>();
		neb = GetComponent<NewEnemyBase>();
		flyingAnimation.Init(flyingSprites, flyingFPS, true);
		alertAnimation.Init(alertSprites, alertFPS, false);
		droppingAnimation.Init(droppingSprites, droppingFPS, true);
		stareAnimation.Init(stareSprites, stareFPS, true);
		stuckAnimation.Init(stuckSprites, stuckFPS, false);
		StartingY = transform.position.y;
		// Shine reschedules itself every four seconds. If the enemy is dead, or AppearDisappear
		// has not reached FINISHED when Shine runs, the cycle stops for good.
		Invoke("Shine", 4f);
	}

	private void Shine()
	{
		if (!GetComponent<NewEnemyBase>().dead && GetComponent<AppearDisappear>().state == AppearDisappear.EFFECT_STATE.FINISHED)
		{
			if (state == STATE.LEFT || state == STATE.RIGHT)
			{
				shineObject.GetComponent<AnimatedElement>().start();
			}
			Invoke("Shine", 4f);
		}
	}


	public void FallWait()
	{
		// Only a flying enemy can start a fall. Calls in any other state are ignored, so repeated
		// triggers during a drop do nothing.
		if (state == STATE.LEFT || state == STATE.RIGHT)
		{
			GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX;
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			alertAnimation.Reset();
			shineObject.GetComponent<AnimatedElement>().stop();
			shineObject.GetComponent<AnimatedElement>().reset();
			shineObject.GetComponent<AnimatedElement>().setFrame(shineObject.GetComponent<SpriteRenderer>(), shineObject.GetComponent<AnimatedElement>().animationSprites.Count - 1);
			state = STATE.PREFALLING;
			// Fall runs one second later; during that second FixedUpdate plays the alert
			// animation.
			Invoke("Fall", 1);
		}
	}

	private void Fall()
	{
		droppingAnimation.Reset();
		state = STATE.FALLING;
		SoundManager.instance.playSoundInRange("dropper_fall", transform.position, 0.8f, false, 1, true);
	}

	public void AscendWait()
	{
		if (state == STATE.FALLING)
		{
			if (puffObject != null)
			{
				puffObject.GetComponent<AnimatedElement>().start();
			}
			SoundManager.instance.playSoundInRange("blade_impact", transform.position, 0.8f, false, 1, true);
			Shake.Instance.DoShakeRotation(damping: 100);
			state = STATE.PREASCENDING;
			GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePosition;
			sr.sprite = stuckSprites[0];
			// AscendAnimationWait runs half a second later and starts the stuck frames. Ascend
			// follows 2.5 seconds after that.
			Invoke("AscendAnimationWait", .5f);
		}
	}

	private void AscendAnimationWait()
	{
		stuckAnimation.Reset();
		animateStuck = true;
		Invoke("Ascend", 2.5f);
	}

	private void Ascend()
	{
		animateStuck = false;
		GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX;
		flyingAnimation.Init(flyingSprites, ascendingFPS, true);
		// Starts at AscentStartSpeed and loses AscentDeceleration each step until it hits the
		// AscentMinSpeed floor. With the defaults, 300 drops to 60 after 20 steps and is clamped
		// to 50 on the 21st.
		GetComponent<Rigidbody2D>().velocity = new Vector2(0, (float)AscentStartSpeed);
		SoundManager.instance.playSoundInRange("charger_retract2", transform.position, 0.8f, false, 1, true);
		state = STATE.ASCENDING;


	}

	public void ChangeDirection(Vector2 pos)
	{
		// Mid-drop and mid-climb the request is ignored. In any other state, including PREFALLING
		// and NONE, it zeroes velocity and moves away from pos. For example, an enemy at x 120
		// given pos x 100 goes RIGHT.
		if (state != STATE.FALLING && state != STATE.PREASCENDING && state != STATE.ASCENDING)
		{
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			if (transform.position.x > pos.x)
			{
				state = STATE.RIGHT;
			}
			else
			{
				state = STATE.LEFT;
			}
		}
	}

	void FixedUpdate()
	{
		if (neb.dead)
		{
			return;
		}

		if (printing)
		{
			print(state);
		}
		switch (state)
		{
			case STATE.LEFT:
				GetComponent<Rigidbody2D>().velocity = new Vector2(-HorizontalSpeed, GetComponent<Rigidbody2D>().velocity.y);
				flyingAnimation.UpdateAnimation(sr, -1);
				break;
			case STATE.RIGHT:
				GetComponent<Rigidbody2D>().velocity = new Vector2(HorizontalSpeed, GetComponent<Rigidbody2D>().velocity.y);
				flyingAnimation.UpdateAnimation(sr, -1);
				break;
			case STATE.FALLING:
				droppingAnimation.UpdateAnimation(sr, -1);
				GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y - FallAcceleration);
				if (GetComponent<Rigidbody2D>().velocity.y < -TerminalVelocity)
				{
					GetComponent<Rigidbody2D>().velocity = new Vector2(0, -TerminalVelocity);
				}
				break;
			case STATE.ASCENDING:
				GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y - AscentDeceleration);
				if (printing)
				{
					print(GetComponent<Rigidbody2D>().velocity);
				}
				if (GetComponent<Rigidbody2D>().velocity.y < AscentMinSpeed)
				{
					GetComponent<Rigidbody2D>().velocity = new Vector2(0, AscentMinSpeed);
				}
				flyingAnimation.UpdateAnimation(sr, -1);
				// On reaching StartingY it snaps to that height, clears vertical speed, lifts the
				// X freeze and picks a direction. Integer Random.Range(0, 2) returns 0 or 1, so
				// LEFT and RIGHT are equally likely.
				if (transform.position.y >= StartingY)
				{
					GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
					transform.position = new Vector2(transform.position.x, StartingY);
					GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, 0);
					if (Random.Range(0, 2) == 0)
					{
						state = STATE.LEFT;
					}
					else
					{
						state = STATE.RIGHT;
					}
					flyingAnimation.Init(flyingSprites, flyingFPS, true);
				}
				break;
			case STATE.PREFALLING:
				alertAnimation.UpdateAnimation(sr, -1);
				break;
			case STATE.PREASCENDING:
				if (animateStuck)
				{
					stuckAnimation.UpdateAnimation(sr, -1);
				}
				break;
		}
		// Drift runs after the switch, so it adds to the velocity the state has just set. With
		// StartingY 100 and DriftDistance 0.5, upward drift turns downward above 100.5.
		if (state == STATE.LEFT || state == STATE.RIGHT)
		{
			if (VerticalDrift > 0)
			{
				GetComponent<Rigidbody2D>().velocity += new Vector2(0, VerticalDrift);
				if (transform.position.y > StartingY + DriftDistance)
				{
					VerticalDrift *= -1;
				}
			}
			else
			{
				GetComponent<Rigidbody2D>().velocity += new Vector2(0, VerticalDrift);
				if (transform.position.y < StartingY - DriftDistance)
				{
					VerticalDrift *= -1;
				}
			}
		}



		// Hiding disables only the renderer, so the animations keep advancing while the enemy is
		// invisible.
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

	private void DeathEffects()
	{
		SoundManager.instance.playSound("enemy_hit3", 0.8f);
		gameObject.layer = LayerMask.NameToLayer("passableEnemy");
		Shake.Instance.DoShakeRotation(damping: 100);
		ScreenFlash.instance.flashScreen();
	}

	private void Die()
	{
		rb.Sleep();
		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		neb.dead = true;
		// High gravity with an upward velocity of 200 gives a short hop before a fast fall.
		// isKinematic is cleared so that physics moves the body.
		rb.gravityScale = 100;
		rb.mass = 1;
		rb.isKinematic = false;
		rb.velocity = new Vector3(0, 200, 0);
		sr.sprite = deadSprite;
		Collider2D[] cols = GetComponentsInChildren<Collider2D>();
		foreach (Collider2D col in cols)
		{
			col.enabled = false;
		}
	}

	/// <summary>
	/// Kills the enemy like Die but without the hit sound, the layer change, sleeping the body or
	/// clearing isKinematic.
	/// </summary>
	public void InvincibilityContact()
	{
		if (rb)
		{
			rb.mass = 1;
			rb.velocity = new Vector2(0, 200);
			rb.angularVelocity = 0;
			rb.gravityScale = 100;
			rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		}
		Shake.Instance.DoShakeRotation(damping: 100);
		ScreenFlash.instance.flashScreen();
		neb.dead = true;
		Collider2D[] cols = GetComponentsInChildren<Collider2D>();
		foreach (Collider2D col in cols)
		{
			col.enabled = false;
		}
		sr.sprite = deadSprite;
	}

	public void RobotFruitContact()
	{
		DeathEffects();
		Die();
	}

	public void MuscleYolkStop()
	{
		state = STATE.NONE;
		StopMovementCompletely();
	}

	private void StopMovementCompletely()
	{
		if (rb)
		{
			rb.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePosition;
			rb.mass = 1;
			rb.velocity = Vector2.zero;
			rb.angularVelocity = 0;
		}
	}

	public void MuscleYolkContact(Vector2 hitVector)
	{
		SoundManager.instance.playSound("enemy_hit3", 0.8f);
		gameObject.layer = LayerMask.NameToLayer("passableEnemy");
		Shake.Instance.DoShakeRotation(damping: 100);
		ScreenFlash.instance.flashScreen();
		DieByMuscleYolkAttack(hitVector);
	}

	private void DieByMuscleYolkAttack(Vector2 hitVector)
	{
		neb.dead = true;
		Collider2D[] cols = GetComponentsInChildren<Collider2D>();
		foreach (Collider2D col in cols)
		{
			col.enabled = false;
		}
		rb.Sleep();
		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		rb.mass = 1;
		rb.gravityScale = 0;
		rb.velocity = Vector3.zero;
		rb.AddForce(hitVector, ForceMode2D.Impulse);
		sr.sprite = deadSprite;
	}
}
