using UnityEngine;

/// <summary>
/// Walks along the surface under its feet at velocity and turns at walls and, unless
/// shouldJumpOffCliffs is set, at ledges. With shouldCrawlWalls it climbs walls and wraps around
/// ledges instead, on to walls and ceilings; while it clings it has no gravity and is pressed
/// against its surface. Facing is held in goingRight and mirrored in localScale.x.
/// </summary>
public class EnemyWalking : EnemyBase
{
	[Header("WALKING SETTINGS")]
	public float velocity = 20.0f;
	public bool shouldJumpOffCliffs = false;
	public bool shouldCrawlWalls = false;
	public bool crawlingCeiling = false;
	public bool autoRotate = true;
	public bool grounded;

	// Rays start at the pivot, which is at the feet: walls are looked for up to wallCheckDistance
	// ahead, ledges cliffCheckDepth below a point cliffCheckAhead in front.
	public float wallCheckDistance = 10f;
	public float cliffCheckAhead = 8f;
	public float cliffCheckDepth = 10f;

	protected float groundCheckDistance = 4f;
	protected float stickVelocity = 20.0f;
	// Gravity of the body while it walks on a floor, put back when it stops clinging.
	protected float walkingGravity;
	// Cleared by each quarter turn: an edge counts only once the walker has reached its new
	// surface, which the pressing brings it to.
	protected bool touchedSurface = true;

	protected bool backupShouldCrawlWalls;
	protected bool backupCrawlingCeiling;
	protected bool backupAutoRotate;

	protected override void Start()
	{
		base.Start();

		if (rb)
		{
			walkingGravity = rb.gravityScale;
		}
		orientate();
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		if (rb == null)
		{
			return;
		}

		// The sprite faces the walking direction: a positive x scale faces right.
		Vector3 s = transform.localScale;
		if (goingRight)
		{
			if (s.x < 0) { s.x = -s.x; }
		}
		else
		{
			if (s.x > 0) { s.x = -s.x; }
		}
		transform.localScale = s;

		// Standing counts while the pivot or the back foot has a surface under it.
		grounded = IsSurfaceBelow(0f, groundCheckDistance) || IsSurfaceBelow(-cliffCheckAhead, groundCheckDistance);

		if (dead)
		{
			return;
		}

		// A stomp, an attack or a shot ends with the walker walking again. IDLE, TURNING and the
		// dizzy states are left to the animation and to the helper components that set them.
		if (canUpdatePosition() && CanStateBeWalking())
		{
			state = STATE.WALKING;
		}

		bool clinging = IsClinging();
		UpdateGravity(clinging);

		bool hidden = animBase != null && animBase.playingAppear == EnemyAnimBase.EFFECT_STATE.APPEARING_NOT_VISIBLE;
		bool settled = IsRotationSettled();

		if (state == STATE.WALKING && canUpdatePosition() && !hidden && settled && (grounded || clinging))
		{
			CheckSurroundings(clinging);
		}

		float along = 0;
		if (state == STATE.WALKING && canUpdatePosition() && !hidden && settled)
		{
			along = velocity;
		}

		Vector2 forward = GetForward();
		Vector2 up = transform.TransformDirection(Vector3.up);
		if (clinging)
		{
			// Pressed against the surface under its feet, whatever way that faces.
			rb.velocity = forward * along - up * stickVelocity;
		}
		else if (grounded)
		{
			// On a floor only the horizontal speed is driven; gravity keeps the vertical one.
			Vector2 v = rb.velocity;
			v.x = forward.x * along;
			rb.velocity = v;
		}

		if (autoRotate)
		{
			updateRotation();
			SnapRotation();
		}
	}

	/// <summary>
	/// Ahead of a wall it turns, or with shouldCrawlWalls climbs it. Past a ledge it turns, or with
	/// shouldCrawlWalls wraps around it, or with shouldJumpOffCliffs walks off.
	/// </summary>
	protected void CheckSurroundings(bool clinging)
	{
		if (IsWallAhead())
		{
			if (shouldCrawlWalls && autoRotate)
			{
				// A quarter turn toward the wall: counter-clockwise when walking to the local right.
				RotateQuarter(goingRight ? 90 : -90);
			}
			else
			{
				TurnAround();
			}
			return;
		}

		if (shouldCrawlWalls && autoRotate)
		{
			// Wraps only once the pivot has passed the edge, so the turn is made over the corner.
			if (IsSurfaceBelow(0f, groundCheckDistance))
			{
				touchedSurface = true;
			}
			else if (touchedSurface)
			{
				RotateQuarter(goingRight ? -90 : 90);
			}
		}
		else if (!shouldJumpOffCliffs || clinging)
		{
			if (!IsSurfaceBelow(cliffCheckAhead, cliffCheckDepth))
			{
				TurnAround();
			}
		}
	}

	/// <summary>
	/// Turns through the TURNING state when a walking animation can play it; that animation hands
	/// back to its nextState when done.
	/// </summary>
	protected void TurnAround()
	{
		changeDirection();

		if (directionChanged && animBase is EnemyAnimWalking)
		{
			state = STATE.TURNING;
			animBase.setTurningAnimation();
		}
	}

	protected bool IsClinging()
	{
		return crawlingCeiling || (shouldCrawlWalls && GetOrientation() != 0);
	}

	protected void UpdateGravity(bool clinging)
	{
		if (clinging)
		{
			if (rb.gravityScale != 0)
			{
				walkingGravity = rb.gravityScale;
				rb.gravityScale = 0;
			}
		}
		else if (rb.gravityScale == 0 && walkingGravity != 0)
		{
			rb.gravityScale = walkingGravity;
		}
	}

	protected Vector2 GetForward()
	{
		return transform.TransformDirection(goingRight ? Vector3.right : Vector3.left);
	}

	protected bool IsWallAhead()
	{
		int layerMask = LayerMask.GetMask("scenery", "CloudPlatform");
		Vector3 up = transform.TransformDirection(Vector3.up);
		Vector2 dir = GetForward();
		// Two rays, low and at mid height of a tile, so steps of either height count as walls.
		RaycastHit2D hit = Physics2D.Raycast(transform.position + up * 2.2f, dir, wallCheckDistance, layerMask);
		RaycastHit2D hit2 = Physics2D.Raycast(transform.position + up * 8f, dir, wallCheckDistance, layerMask);
		Debug.DrawRay(transform.position + up * 2.2f, dir * wallCheckDistance, Color.blue);
		Debug.DrawRay(transform.position + up * 8f, dir * wallCheckDistance, Color.blue);

		return (hit.collider != null) || (hit2.collider != null);
	}

	/// <summary>
	/// Casts down along the walker's own down, from 2 units above the feet at a point ahead units
	/// in front, so on a wall or a ceiling it looks at that surface.
	/// </summary>
	protected bool IsSurfaceBelow(float ahead, float depth)
	{
		int layerMask = LayerMask.GetMask("scenery", "CloudPlatform");
		Vector3 up = transform.TransformDirection(Vector3.up);
		Vector3 origin = transform.position + (Vector3)(GetForward() * ahead) + up * 2f;
		RaycastHit2D hit = Physics2D.Raycast(origin, -up, depth, layerMask);
		Debug.DrawRay(origin, -up * depth, Color.green);

		return hit.collider != null;
	}

	/// <summary>
	/// The surface the walker stands on, as its rotation rounded to 0, 90, 180 or 270.
	/// </summary>
	protected float GetOrientation()
	{
		float o = Mathf.Round(transform.rotation.eulerAngles.z / 90f) * 90f;
		return Mathf.Repeat(o, 360f);
	}

	protected bool IsRotationSettled()
	{
		if (!autoRotate)
		{
			return true;
		}
		return Mathf.Abs(AngleBetween(transform.rotation.eulerAngles.z, targetRotation)) < 1f;
	}

	/// <summary>
	/// Turns at once a quarter from the current surface, about the pivot at the feet, so the body
	/// never sweeps through the corner it turns around.
	/// </summary>
	protected void RotateQuarter(float delta)
	{
		float target = Mathf.Repeat(GetOrientation() + delta, 360f);
		targetRotation = target;
		transform.rotation = Quaternion.Euler(0, 0, target);
		touchedSurface = false;
		crawlingCeiling = target == 180;
	}

	/// <summary>
	/// Once within a degree of the target the rotation is set exactly, so a surface's angle never
	/// drifts to just under 360.
	/// </summary>
	protected void SnapRotation()
	{
		float c = transform.rotation.eulerAngles.z;
		if (Mathf.Abs(AngleBetween(c, targetRotation)) < 1f)
		{
			float t = Mathf.Repeat(targetRotation, 360f);
			targetRotation = t;
			transform.rotation = Quaternion.Euler(0, 0, t);

			if (shouldCrawlWalls)
			{
				crawlingCeiling = t == 180;
			}
		}
	}

	protected float AngleBetween(float from, float to)
	{
		return Mathf.Repeat(to - from + 180f, 360f) - 180f;
	}

	/// <summary>
	/// A walker that starts on a ceiling hangs upside down.
	/// </summary>
	protected override void orientate()
	{
		if (crawlingCeiling)
		{
			targetRotation = 180;
			transform.rotation = Quaternion.Euler(0, 0, 180);
		}
	}

	public override void backup()
	{
		base.backup();

		backupShouldCrawlWalls = shouldCrawlWalls;
		backupCrawlingCeiling = crawlingCeiling;
		backupAutoRotate = autoRotate;
	}

	public override void reset()
	{
		base.reset();

		shouldCrawlWalls = backupShouldCrawlWalls;
		crawlingCeiling = backupCrawlingCeiling;
		autoRotate = backupAutoRotate;
		grounded = false;
		touchedSurface = true;
		orientate();
	}
}
