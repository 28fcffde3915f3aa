/*
 * Moves a flying enemy's Rigidbody2D each physics step along a stored direction and reflects that
 * direction off the "scenery" and "CloudPlatform" layers. FixedUpdate sets the velocity from
 * currentDirection and the velocity field, flips the sprite to face its horizontal travel, caps
 * the fall speed and starts the windup turn. The trigger and collision callbacks, along with other
 * components, call Bounce. Bounce reverses direction components, then ignores further bounces
 * until FixedUpdate's short cooldown clears the bounced flag.
 */
using UnityEngine;

/// <summary>
/// Orientates the enemy depending on the velocity. Enemies could be following the chunky or bouncing around.
/// </summary>
public class EnemyFlying : EnemyBase
{
	[Header("FLYING SETTINGS")]
	public bool shouldFollow;
	public bool shouldBounce;
	public bool boundHorizontally;
	public bool staticWhileTurning;
	public bool useBumpers;
	public Collider2D rightBumper, leftBumper;
	public bool checkSideStay;

	/// <summary>
	/// Not normalized: with the default startingDir (1, 1) and velocity 20, the resulting speed is
	/// about 28.3, not 20.
	/// </summary>
	protected Vector2 currentDirection;
	public Vector2 startingDir = new Vector2 (1.0f, 1.0f);
	public float velocity = 20.0f;
	/// <summary>
	/// Set by Bounce and cleared in FixedUpdate after bounceCooldownTime; while true, further
	/// Bounce calls do nothing.
	/// </summary>
	protected bool bounced;
	public bool shouldAutoRotate = true;
	/// <summary>
	/// Downward speed limit applied after the velocity is set, so both forced and physics-driven
	/// falls are capped.
	/// </summary>
	protected float cappedVelocity = 200.0f;

	private bool canBounce = true;
	private float bounceCooldownTime = 0.05f;

	private float bounceTimer = 0.0f;

	public  bool shouldPlayTurnAnimOnBounce = true;


	public Vector2 CurrentDirection {

		get { 
			return this.currentDirection;
		}

		set {
			this.currentDirection = value;
		}
	}
		

	protected override void Start()
	{
		base.Start();

		// The direction is only seeded here; later it changes only through Bounce or the
		// CurrentDirection setter.
		currentDirection = startingDir;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		Vector3 scale;

		scale = transform.localScale;

		// Any other live state such as TURNING or IDLE is left untouched, so a turn started by
		// Bounce keeps its state until something else ends it.
		if( canUpdatePosition() && !dead && state != STATE.TURNING && state != STATE.IDLE )
		{
			state = STATE.WALKING;
		}

		Vector2 vel = GetComponent<Rigidbody2D>().velocity;

		Vector3 Rot = transform.rotation.eulerAngles;

		// Maps the 0 to 360 Euler angle into about -175 to 185, so both the upright (-5 to 5) and
		// upside-down (175 to 185) windows below are contiguous.
		if (Rot.z > 185)
		{
			Rot.z -= 360;
		}

		//Flip when bounce up/down or bounce left/right
		if (state == STATE.WALKING)
		{
			// Flips only on clear horizontal motion, above half the configured speed; e.g. with
			// velocity 20, vel.x must exceed 10. An upside-down body (near 180 degrees) needs the
			// opposite scale sign to face the same way.
			if (vel.x > velocity / 2)
			{
				if ((scale.x < 0 && RalnozoUtils.withinRange(Rot.z, -5, 5))
					|| (scale.x > 0 && RalnozoUtils.withinRange(Rot.z, 175, 185)))
				{
					scale.x = -scale.x;
				}
			}
			else if (vel.x < -(velocity / 2))
			{
				if ((scale.x > 0 && RalnozoUtils.withinRange(Rot.z, -5, 5))
					|| (scale.x < 0 && RalnozoUtils.withinRange(Rot.z, 175, 185)))
				{
					scale.x = -scale.x;
				}
			}

			transform.localScale = scale;
		}

		// BOUNCE
		if( bounced )
		{
			// Inside FixedUpdate Unity returns the fixed step for Time.deltaTime, so the 0.05 s
			// cooldown lasts a few physics steps.
			bounceTimer += Time.deltaTime;

			if (bounceTimer > bounceCooldownTime)
			{
				bounceTimer = 0.0f;
				bounced = false;
			}
		}

		// When staticWhileTurning is set, a turning enemy keeps whatever velocity the Rigidbody2D
		// already had instead of the scripted one.
		if( state == STATE.WALKING || ( state == STATE.TURNING && !staticWhileTurning ) )
		{
			if (slowed)
			{
				// Slowed enemies move at 1% of normal speed instead of stopping, so their
				// direction stays readable from the velocity.
				vel = currentDirection * velocity * 0.01f;
			}
			else
			{
				vel = currentDirection * velocity;
			}
		}

		// Skipped while the appear effect is in its invisible phase or after death, so physics
		// alone moves the body then.
		if (!dead && this.GetComponent<EnemyAnimBase> ().playingAppear != EnemyAnimBase.EFFECT_STATE.APPEARING_NOT_VISIBLE)
		{
			GetComponent<Rigidbody2D>().velocity = vel;
		}

		if( GetComponent<Rigidbody2D>().velocity.y < -cappedVelocity )
		{
			GetComponent<Rigidbody2D>().velocity = new Vector2( GetComponent<Rigidbody2D>().velocity.x, -cappedVelocity );
		}

		// Acts on the rising edge only, when windingup has just turned true, so the turn animation
		// and SpawnPause coroutine start once per windup.
		if( deltaWindup != windingup && windingup == true )
		{
			state = STATE.TURNING;

			animBase.setTurningAnimation();

			StartCoroutine( SpawnPause() );
		}

		deltaWindup = windingup;

		if (shouldAutoRotate)
		{
			updateRotation();
		}

		if( dead )
		{
			state = STATE.DYING;
		}
	}


	/// <summary>
	/// Any trigger overlap with scenery or cloud platforms reverses the horizontal direction only:
	/// the normal is (-dx, 0), so y is kept and x flips, unless dx is 0.
	/// </summary>
	private void OnTriggerEnter2D( Collider2D coll )
	{
		LayerMask scenery_mask = LayerMask.GetMask( "scenery" );

		LayerMask cloudplatform_mask = LayerMask.GetMask( "CloudPlatform" );


		if( RalnozoUtils.IsLayerInMask( scenery_mask, coll.gameObject.layer ) ||
			RalnozoUtils.IsLayerInMask( cloudplatform_mask, coll.gameObject.layer ) )
		{
			Bounce( currentDirection, currentDirection * new Vector2( -1.0f, 0.0f ) );
		}
	}

	/// <summary>
	/// Same horizontal reversal as on enter, repeated every physics step while overlapping, but
	/// only when checkSideStay is set. The bounce cooldown limits how often it fires.
	/// </summary>
	private void OnTriggerStay2D( Collider2D coll )
	{
		if( !checkSideStay )
		{
			return;
		}

		LayerMask scenery_mask = LayerMask.GetMask( "scenery" );

		LayerMask cloudplatform_mask = LayerMask.GetMask( "CloudPlatform" );


		// If we're colliding with the actual scenery
		if( RalnozoUtils.IsLayerInMask( scenery_mask, coll.gameObject.layer ) ||
			RalnozoUtils.IsLayerInMask( cloudplatform_mask, coll.gameObject.layer ) )
		{
			Bounce( currentDirection, currentDirection * new Vector2( -1.0f, 0.0f ) );
		}
	}

	private void OnCollisionEnter2D (Collision2D coll)
	{
		base.OnCollisionEnter2D(coll);

		// With bumpers in use, solid collisions neither bounce the enemy nor lower a FlyingFollow
		// spawner.
		if (!useBumpers)
		{
			LayerMask scenery_mask = LayerMask.GetMask("scenery");

			LayerMask cloudplatform_mask = LayerMask.GetMask("CloudPlatform");


			// If we're colliding with the actual scenery
			if (RalnozoUtils.IsLayerInMask(scenery_mask, coll.gameObject.layer) ||
				RalnozoUtils.IsLayerInMask(cloudplatform_mask, coll.gameObject.layer))
			{
                if (shouldBounce)
                {
                    // Bounce flips every axis where the normal is nonzero, so a slanted contact
                    // normal reverses both x and y.
                    Vector2 normal = coll.contacts[0].normal;

                    if (!coll.enabled)
                    {
                        normal = Vector2.down;
                    }

                    // Overrides any contact normal with a purely horizontal one, so only x flips
                    // and vertical travel continues.
                    if (boundHorizontally)
                    {
                        normal = new Vector2(currentDirection.x * -1.0f, 0).normalized;
                    }

                    Bounce(currentDirection, normal);
                }
			}
				

            //lowering spawners on cloud collision. fireballs will stay high
            if (GetComponent<FlyingFollow>() != null)
            {
                // Only cloud-platform hits start the lowering coroutine, and not while one is
                // already lowering, so repeated contacts start it once.
                if (RalnozoUtils.IsLayerInMask(cloudplatform_mask, coll.gameObject.layer))
                {
                    if (!GetComponent<FlyingFollow>().lowering)
                    {
                        //resetting to patrol, snap to ground
                        StartCoroutine(GetComponent<FlyingFollow>().ResetToLoweredPatrol(1));
                    }
                }
            }
        }
	}

	/// <summary>
	/// Reflects current_dir axis by axis: a component flips when the matching normal component is
	/// nonzero. For example, normal (0, -1) turns (1, 1) into (1, -1). Callers may pass a direction
	/// other than currentDirection, such as a normalized velocity.
	/// </summary>
	public void Bounce( Vector2 current_dir, Vector2 normal )
	{
		if( !bounced )
		{
            if (gameObject.name.Contains("fireskull"))
            {
                SoundManager.instance.playSoundInRange("fire_skull", transform.position, 0.8f, false, 1f, true);
            }


			// Entering TURNING here also stops the FixedUpdate check from setting WALKING again.
			if( shouldPlayTurnAnimOnBounce )
			{
				state = STATE.TURNING;

				animBase.setTurningAnimation();
			}


			currentDirection = new Vector2( ( normal.x == 0 ) ? current_dir.x : current_dir.x * -1, ( normal.y == 0 ) ? current_dir.y : current_dir.y * -1 );

			Debug.DrawLine( transform.position, transform.position + RalnozoUtils.Vector2to3( currentDirection ) * 100, Color.magenta, 1.0f );

			bounced = true;
		}
	}

	/// <summary>
	/// Reports the cooldown flag, true from a bounce until the cooldown ends.
	/// </summary>
	public bool IsBouncing()
	{
		return bounced;
	}

	/// <summary>
	/// Makes sure a Rigidbody2D exists and is stopped with rotation frozen before the base kill
	/// logic runs on it.
	/// </summary>
	protected override void KillByInvincibility()
	{
		if( !rb )
		{
			gameObject.AddComponent<Rigidbody2D>();

			rb = GetComponent<Rigidbody2D>();
		}

		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		rb.mass = 1;
		rb.velocity = Vector2.zero;
		rb.angularVelocity = 0;

		base.KillByInvincibility();
	}
}
