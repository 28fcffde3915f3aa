/*
 * Drives a ground enemy that paces between the nearest wall or ledge on each side of it, animates
 * from sprite arrays, fires a projectile at each end of its walk, and can be stunned by player
 * contact or made dizzy from outside. FixedUpdate measures the left and right limits once the body
 * is grounded. It then walks toward the midpoint facing forward, and past it facing backward until
 * its collider edge reaches a limit, where it fires. Update steps the sprite frames, and the end
 * of the fire or stun animation hands control back by clearing the limits or restoring the
 * previous state. The dizzy states skip both the walk logic and updateState until the wake-up
 * animation finishes.
 */
using UnityEngine;
using DG.Tweening;

public class GiantCrab : MonoBehaviour
{
	private AppearDisappear ad;

	public enum State
	{
		walk_forward,
		walk_backward,
		fire,
		stunned,
		dizzy,
		dizzy_wakeup
	}

	private SpriteRenderer _sr;

	public Sprite[] walkForwardSprites;
	public Sprite[] walkBackwardSprites;
	public Sprite[] fireSprites;
	public Sprite[] stunnedSprites;

	private Sprite[] _curSprites;

	public Sprite[] dizzySprites;
	public int dizzyFPS;

	public Sprite[] dizzyWakeUpSprites;
	public int dizzyWakeUpFPS;



	private int _spriteIndex;

	private int fps = 15;

	private float _fGap;
	private float _ft;


	/// <summary>
	/// Walk limits in world X. Both limits being 0 means they are unmeasured, and FixedUpdate then
	/// measures them again.
	/// </summary>
	private float _leftX;
	private float _rightX;
	private float _midX;


	private float _walkSpeed = 30f;
	private int _walkDir = 1;

	private Vector3 _curPos;
	private Vector3 _ls;

	private Vector2 _vels;

	private Rigidbody2D _rb;
	private BoxCollider2D _box;

	public LayerMask detectionMask;

	private float _halfWidth;

	public GameObject FirePuffAnimPF;
	public GameObject BulletPF;
	public Vector2 fireForce;

	private NewEnemyBase neb;

	[Header("Dizzy State")]
	public GameObject dizzyStarsPrefab;
	public Transform dizzyStarsPoint;

	private State _lastState;
	private State _state;

	protected FrameAnimation dizzyAnimation = new FrameAnimation();
	protected FrameAnimation dizzyWakeUpAnimation = new FrameAnimation();

	private string cachedTag = string.Empty;

	// Start is called before the first frame update
	void Start()
	{
		_rb = gameObject.GetComponent<Rigidbody2D>();
		_box = gameObject.GetComponent<BoxCollider2D>();

		// 0.52 of the collider width is used, so a limit counts as reached slightly before the
		// collider edge touches it.
		_halfWidth = _box.bounds.size.x * 0.52f;

		_sr = gameObject.GetComponent<SpriteRenderer>();
		// At 15 fps each frame lasts about 0.0667 s, and _ft counts down to the next frame change.
		_fGap = 1f / (float)fps;
		_ft = _fGap;
		_spriteIndex = 0;

		_curSprites = walkForwardSprites;
		_sr.sprite = _curSprites[0];

		ad = GetComponent<AppearDisappear>();
		neb = GetComponent<NewEnemyBase>();

		dizzyAnimation.Init(dizzySprites, dizzyFPS, true);
		dizzyWakeUpAnimation.Init(dizzyWakeUpSprites, dizzyWakeUpFPS, false);

		// Raise the walk height
		Vector3 newPos = transform.position;
		newPos.y += 16;
		transform.position = newPos;
	}

	void updateState(State newState)
	{
		if (_state == newState)
			return;

		// Once dizzy, every change requested through here is refused; only the dizzy methods and
		// FixedUpdate set _state directly.
		if (_state.Equals(State.dizzy) || _state.Equals(State.dizzy_wakeup))
			return;

		_lastState = _state;
		_state = newState;

		if (_state == State.walk_forward)
		{
			_curSprites = walkForwardSprites;
			if (_lastState == State.fire)
				_spriteIndex = 0;
		}
		else if (_state == State.walk_backward)
		{
			_curSprites = walkBackwardSprites;
			// Turning from forward to backward keeps _walkDir and the current frame, and only
			// flips the scale, so the crab goes on the same way while facing backwards.
			if (_lastState != State.walk_forward)
				_spriteIndex = 0;
			else
				setScaleX(false);
		}
		else if (_state == State.fire)
		{
			_vels = Vector2.zero;
			_rb.velocity = _vels;
			_curSprites = fireSprites;
			_spriteIndex = 0;
			_ft = _fGap;
			// The direction reverses at each edge, but not when fire resumes after a stun, so it
			// is not flipped twice.
			if (_lastState != State.stunned)
				_walkDir *= -1;
		}
		else if (_state == State.stunned)
		{
			_vels = Vector2.zero;
			_rb.velocity = _vels;
			_curSprites = stunnedSprites;;
			_spriteIndex = 0;
			_ft = _fGap;
		}
		if (_spriteIndex < _curSprites.Length)
			_sr.sprite = _curSprites[_spriteIndex];
	}

	void setXprops()
	{
		float lowY = _box.bounds.min.y;
		// Wall rays run one unit below the top and eight above the bottom, and the ground probe
		// starts two below the bottom.
		_leftX = getX((lowY - 2f), (lowY + 8f), _box.bounds.max.y - 1f, -1);
		_rightX = getX((lowY - 2f), (lowY + 8f), _box.bounds.max.y - 1f, 1);
		_midX = _leftX + (_rightX - _leftX) * (0.5f);
	}

	/// <summary>
	/// Returns the X of the nearest limit along xDir, capped at 200 units: the closest wall hit by
	/// either horizontal ray, or the first ground gap found by stepping 16 units at a time. For
	/// example, ground at +16 and +32 but not at +48 gives x + 48 when no wall is nearer.
	/// </summary>
	float getX(float groundY, float lowY, float highY, int xDir)
	{
		float curr = 200f;
		RaycastHit2D h;

		// Look for wall
		h = Physics2D.Raycast(new Vector2(transform.position.x, highY), new Vector2(xDir, 0f), 200f, detectionMask);
		if (h.collider != null)
		{
			if (h.distance < curr)
				curr = h.distance;
		}

		h = Physics2D.Raycast(new Vector2(transform.position.x, lowY), new Vector2(xDir, 0f), 200f, detectionMask);
		if (h.collider != null)
		{
			if (h.distance < curr)
				curr = h.distance;
		}

		// Look for ground
		bool isGround = true;
		Vector2 pos = new Vector2(transform.position.x, (groundY - 2f));
		float dist = 0f;
		// The gap search runs only when there is ground within 2 units below groundY.
		h = Physics2D.Raycast(new Vector2(transform.position.x, groundY), new Vector2(0, -1f), 2, detectionMask);
		if (h.collider != null)
		{
			while (isGround)
			{
				pos.x += xDir * 16f;
				dist = pos.x - transform.position.x;
				Collider2D resCol = Physics2D.OverlapCircle(pos, 4f, detectionMask);
				if (resCol == null) // Detect if it's not Ground
					isGround = false;
			}
			if (Mathf.Abs(dist) < curr)
				curr = Mathf.Abs(dist);
		}

		return transform.position.x + (curr * xDir);
	}

	bool onGround(float groundY)
	{
		RaycastHit2D h;
		// The body counts as grounded when a surface lies within 4 units below groundY.
		h = Physics2D.Raycast(new Vector2(transform.position.x, groundY), new Vector2(0, -1f), 96, detectionMask);
		if (h.collider != null)
		{
			if (h.distance < 4f)
				return true;
		}
		return false;
	}

	void setScaleX(bool faceForwards)
	{
		_ls = transform.localScale;
		// Facing forward gives scale -1 when moving right and +1 when moving left; facing backward
		// mirrors this.
		if (_walkDir > 0)
			_ls.x = (faceForwards ? -1f : 1f);
		else
			_ls.x = (faceForwards ? 1f : -1f);
		transform.localScale = _ls;
	}

	void fireBullet()
	{
		var bullet = Instantiate(BulletPF);
		Vector3 pos = transform.position;
		pos.x += _walkDir * 4f;
		pos.y += 8f;
		bullet.transform.position = pos;

		Vector2 force = fireForce;
		force.x *= _walkDir;

		bullet.GetComponent<Rigidbody2D>().velocity = force;
		// With the walk speed of 30, the torque is random between -3000 and 0.
		bullet.GetComponent<Rigidbody2D>().AddTorque(_walkSpeed * -100f * UnityEngine.Random.value);

		var firePuff = Instantiate(FirePuffAnimPF);
		pos.x += _walkDir * 2f;
		pos.y -= 2f;
		firePuff.transform.position = pos;

		SoundManager.instance.playSoundInRange("trunky_shot", transform.position, 1f);
		SoundManager.instance.playSoundInRange("yolk_fire", transform.position, 0.6f);
	}

	void FixedUpdate()
    {

		// The dizzy loop plays until the delayed wake-up call switches the state; when the wake-up
		// animation ends, normal walking resumes.
		switch (_state)
		{
			case State.dizzy:
				dizzyAnimation.UpdateAnimation(_sr);
				break;
			case State.dizzy_wakeup:
				if(dizzyWakeUpAnimation.IsFinished())
				{
					_state = State.walk_forward;
					EndMuscleYolkDizzy();
				}
				else
				{
					dizzyWakeUpAnimation.UpdateAnimation(_sr);
				}
				break;
		}

		if (_state.Equals(State.dizzy) || _state.Equals(State.dizzy_wakeup))
			return;

		if (_state == State.stunned)
			return;

		// Limits are measured only once the body is grounded, and the walk direction points at the
		// midpoint, so each pass starts toward the middle of the span.
		if (_leftX == 0f && _rightX == 0f)
		{
			if (false == onGround(_box.bounds.min.y - 1f))
				return;
			setXprops();

			if (transform.position.x < _midX)
				_walkDir = 1;
			else
				_walkDir = -1;

			setScaleX(true);

			updateState(State.walk_forward);

		}
		else
		{
			// Fell Off Map, Reset
			if (false == onGround(_box.bounds.min.y))
			{
				_leftX = 0;
				_rightX = 0f;
				_midX = 0f;
				return;
			}
		}

		_curPos = transform.position;

		if (_state == State.walk_backward || _state == State.walk_forward)
		{
			_vels = _rb.velocity;
			// Only X is driven, and the existing Y velocity is kept so gravity still acts.
			_vels.x = _walkDir * _walkSpeed;
			_rb.velocity = _vels;

			if (_state == State.walk_forward)
			{
				if(_walkDir > 0)
				{
					if (_curPos.x > _midX)
						updateState(State.walk_backward);
				}
				else
				{
					if (_curPos.x < _midX)
						updateState(State.walk_backward);
				}
			}
			else if (_state == State.walk_backward)
			{
				if (_walkDir > 0)
				{
					if (_curPos.x + _halfWidth >= _rightX)
					{
						updateState(State.fire);
					}
				}
				else
				{
					if (_curPos.x - _halfWidth <= _leftX)
					{
						updateState(State.fire);
					}
				}
			}
		}


		if (_state == State.dizzy || _state == State.dizzy_wakeup)
		{
			updateState(_state);
		}

		if (ad != null)
		{
			if (!ad.isVisible())
			{
				_sr.enabled = false;
			}
			else
			{
				_sr.enabled = true;
			}
		}
	}

	void Update()
	{
		if (_sr.enabled)
			animate();
	}

	void animate()
	{
		if (_state.Equals(State.dizzy) || _state.Equals(State.dizzy_wakeup))
			return;

		bool flip = false;
		_ft -= Time.deltaTime;
		while (_ft < 0)
		{
			_spriteIndex++;
			_ft += _fGap;
			flip = true;
		}

		if (flip)
		{
			// The bullet is released when the fire animation reaches frame index 13.
			if (_state == State.fire && _spriteIndex == 13)
				fireBullet();
			if (_spriteIndex >= _curSprites.Length)
			{
				if (_state == State.stunned)
				{
					// The stun animation ends by returning to the state that was active before the
					// stun.
					_spriteIndex = 0;
					updateState(_lastState);
					return;
				}
				if (_state == State.fire)
				{
					// Clearing the limits leaves _spriteIndex past the end. FixedUpdate then
					// measures again and enters walk_forward, which resets the index because the
					// last state was fire.
					_leftX = 0;
					_rightX = 0f;
					_midX = 0f;
					return;
				}
				_spriteIndex = 0;
			}
			_sr.sprite = _curSprites[_spriteIndex];
		}
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.tag.Contains("Player"))
		{
			SoundManager.instance.playSound("enemy_hit3");
			Vector3 pushVel = collision.collider.gameObject.GetComponentInParent<Rigidbody2D>().velocity;
			pushVel.y = 300f;
			pushVel.x = Mathf.Sign(pushVel.x) * 100f;
			// The player bounces up at 300 and sideways at 100 in the sign of its own horizontal
			// velocity; Mathf.Sign returns 1 for zero.
			pushVel.x = Mathf.Sign(collision.collider.gameObject.GetComponentInParent<Player>().CurrentHorizontalVel) * 100f;
			collision.collider.gameObject.GetComponentInParent<Rigidbody2D>().velocity = pushVel;
			Player.instance.ReplenishJumpCount();
			updateState(State.stunned);
		}
	}

	#region Muscle Yellowb
	public virtual void MuscleYolkStop()
	{
		StopMovementCompletely();
	}

	void StopMovementCompletely()
	{
		// FreezeAll holds position and rotation; ResumeMovement restores only the rotation freeze.
		_rb.constraints = RigidbodyConstraints2D.FreezeAll;

		_rb.mass = 1f;
		_rb.velocity = Vector3.zero;
		_rb.angularVelocity = 0f;
	}

	void ResumeMovement()
	{
		_rb.constraints = RigidbodyConstraints2D.FreezeRotation;
	}

	public void MuscleYolkDizzy()
	{
		SoundManager.instance.playSound("enemy_hit3");
		Shake.Instance.DoShakeRotation();
		ScreenFlash.instance.flashScreen();
		neb.ToggleDizzy(true);
		// Setting _state directly avoids updateState, and the tag is cached so EndMuscleYolkDizzy
		// can restore it.
		_state = State.dizzy;
		cachedTag = gameObject.tag;
		gameObject.tag = "Default";
		CreateDizzyStars();
		// After EnemyBase.DIZZY_TIME the wake-up animation starts, matching the lifetime given to
		// the dizzy stars.
		DOVirtual.DelayedCall(EnemyBase.DIZZY_TIME, MuscleYolkDizzyWakeUp);

	}

	void CreateDizzyStars()
	{
		GameObject go = Instantiate(dizzyStarsPrefab, dizzyStarsPoint.position, Quaternion.identity);
		DizzyStars m = go.GetComponent<DizzyStars>();
		m.Init(EnemyBase.DIZZY_TIME);
	}

	void MuscleYolkDizzyWakeUp()
	{
		dizzyWakeUpAnimation.Reset();
		_state = State.dizzy_wakeup;
	}

	public void EndMuscleYolkDizzy()
	{
		// Restores the tag cached when the dizzy state began and unfreezes position, leaving
		// _state as FixedUpdate set it.
		gameObject.tag = cachedTag;
		neb.ToggleDizzy(false);
		ResetStates();
		ResumeMovement();
	}

	void ResetStates()
	{
		
	}
	#endregion
}
