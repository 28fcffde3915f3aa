/*
 * Drives a cloud enemy through idle, sneeze, chase, rage and hit states, moving it by setting its
 * transform directly. In idle or sneeze, it checks for the player every 0.5 seconds. If the player
 * is in range, it targets the player's position, clamped to the vertical span of the level path.
 * Otherwise it heads back to its start point. Either case starts a sneeze. When the sneeze
 * animation ends, Update switches to chase and spawns sneeze effects. A chase ends in rage near
 * the player, or in idle. The death methods hand movement to the rigidbody by setting neb.dead,
 * which halts both update loops.
 */
using System.Collections.Generic;
using UnityEngine;

public class HomingCloud : MonoBehaviour
{
	public enum HomingCloudState
	{
		idle,
		sneeze,
		chase,
		hit,
		rage
	}

	private AppearDisappear ad;
	public GameObject SneezeParticlePF;
	public GameObject SneezeAnimPF;
	private Vector3 _eu;
	private float _rot;
	private Vector2 _vels;
	private Vector3 _curPos;
	private Vector3 _lastPos;
	private Vector3 _targetPos;
	private float _lastTargetDist;

	public GameObject electrictyAnim;

	private Vector3 _startPos;
	private SpriteRenderer _sr;
	private Sprite[] _curSprites;
	public Sprite[] sneezeSprites;
	public Sprite[] blowSprites;
	public Sprite[] idleSprites;
	public Sprite[] rageSprites;
	public Sprite deadSprite;
	private int _spriteIndex;
	private float _fGap;
	private float _ft;

	public bool canRotate;

	/// <summary>
	/// World-space vertical bounds for targets; equal values, as when there is no path, turn
	/// clamping off.
	/// </summary>
	private float _upperLimitY;
	private float _lowerLimitY;

	private float maxSpeed = 5f, accel = 0.3f, _friction = 0.85f;
	private float _detectionRadius = 16f;
	/// <summary>
	/// Chase speed is held between 0.6 and maxSpeed units per step, and _friction scales velocity
	/// each idle step.
	/// </summary>
	private float _activationRadius = 176f;

	private int fps = 15;
	private float _detectCooldown = 1f;
	private HomingCloudState _state;
	private Rigidbody2D rb;
	private NewEnemyBase neb;

	void Awake()
	{
		rb = GetComponent<Rigidbody2D>();
		neb = GetComponent<NewEnemyBase>();
	}

	void Start()
	{
		ad = GetComponent<AppearDisappear>();

		_startPos = transform.position;

		//Path limits
		OnPath onpath = gameObject.GetComponent<OnPath>();
		if (onpath.path != null)
		{
			List<Vector2> pointList = gameObject.GetComponent<OnPath>().path.getPointList();
			// Shifts the path's vertical span so its first point sits at the cloud's own height.
			// For example, points at y 10, 40 and -5 with the cloud at y 100 give limits 85 and
			// 130.
			float initial = _upperLimitY = _lowerLimitY = pointList[0].y;
			for (int i = 0; i < pointList.Count; i++)
			{
				float h = pointList[i].y;
				if (h > _upperLimitY) _upperLimitY = h;
				else if (h < _lowerLimitY) _lowerLimitY = h;
			}

			_upperLimitY = (_upperLimitY - initial) + transform.position.y;
			_lowerLimitY = (_lowerLimitY - initial) + transform.position.y;
        } else
        {
			Debug.Log("HOMING CLOUD ISSUE: cloud has not got a points list - therefore has no movement limits - add a path to the level");
			_lowerLimitY = _upperLimitY = 0f;
        }
    }

	void OnEnable()
	{
		_vels = new Vector2(0f, 0f);
		_curPos = transform.position;

		// degrees of (0,1) is 90, so the rotation is reset to zero.
		float deg = degrees(new Vector2(0, 1f)) - 90f;
		_eu = transform.eulerAngles;
		_eu.z = deg;
		transform.eulerAngles = _eu;

		_fGap = 1f / (float)fps;
		_ft = _fGap;

		_spriteIndex = 0;
		_sr = gameObject.GetComponent<SpriteRenderer>();
		_state = HomingCloudState.idle;
		_curSprites = idleSprites;
		_sr.sprite = _curSprites[_spriteIndex];

		electrictyAnim.GetComponent<SpriteRenderer>().enabled = false;
	}

	void FixedUpdate()
	{

		if (Player.instance == null) return;
		if (neb.dead) return;
		// While the player dies, the hit state plays, and Update then returns the cloud to idle
		// when that animation ends.
		if (Player.instance.dying)
		{
			updateState(HomingCloudState.hit);
			return;
		}

		_lastPos = _curPos;
		_curPos = transform.position;


		if (_state == HomingCloudState.idle || _state == HomingCloudState.sneeze)
		{

			float yDiff = ((transform.position.y) - (Player.instance.transform.position.y));

			//find player to follow
			if (_detectCooldown > 0)
			{
				_detectCooldown -= Time.deltaTime;
			}
			else
			{
				bool targetingPlayer = false;

				// yDiff is the cloud's height minus the player's, so the player must be less than
				// 190 below or 208 above the cloud.
				if (yDiff < 190f && yDiff > -_detectionRadius * 13f) 
				{
					if (Player.instance.transform.position.x > 18f)
					{
						if (Player.instance.transform.position.x < 210f)
						{
							_targetPos = Player.instance.transform.position ;
							
							_detectCooldown = 0.5f;
							if (_upperLimitY != _lowerLimitY)
							{
								if (_targetPos.y > _upperLimitY) _targetPos.y = _upperLimitY;
								else if (_targetPos.y < _lowerLimitY) _targetPos.y = _lowerLimitY;
							}

							// updateState ignores a repeat of the current state, so retargeting
							// mid-sneeze doesn't restart the animation.
							updateState(HomingCloudState.sneeze);

							Vector3 scale = transform.localScale;
							// The sprite is flipped to -1 when the target lies to the right, and
							// to 1 otherwise.
							scale.x = _targetPos.x > _curPos.x ? -1f : 1f;
							transform.localScale = scale;

							targetingPlayer = true;
						}
					}
				}

				if (!targetingPlayer)
				{
					// The return sneeze starts only once; afterwards the target already equals the
					// start point.
					if (_targetPos != _startPos)
					{
						_targetPos = _startPos;

						updateState(HomingCloudState.sneeze);
						Vector3 scale = transform.localScale;
						scale.x = _targetPos.x > _curPos.x ? -1f : 1f;
						transform.localScale = scale;
					}


					_detectCooldown = 0.5f;
				}

			}
		}

		if (_state == HomingCloudState.chase)
		{
			moveToTarget();
		}
		else if (_state == HomingCloudState.idle)
		{
			floatyLightMovement();
		}
		else if (_state == HomingCloudState.sneeze)
		{
			sneezeMovement();
		}
		else if (_state == HomingCloudState.rage)
		{
			floatyLightMovement();
		}

		if (ad != null)
		{
			if (!ad.isVisible())
			{
				_sr.enabled = false;
			}
			else
			{
				// A hidden sprite that becomes visible again resets straight to idle. This
				// bypasses updateState, so no sound plays, and it clears velocity and the
				// electricity sprite.
				if (!_sr.enabled)
				{
					_state = HomingCloudState.idle;
					_curSprites = idleSprites;
					_spriteIndex = 0;
					_sr.sprite = _curSprites[_spriteIndex];
					_vels = new Vector2();
					electrictyAnim.GetComponent<SpriteRenderer>().enabled = false;
					_sr.enabled = true;
				}
			}
		}
	}

	void Update()
	{
		if (neb.dead) return;
		bool update = false;


		_ft -= Time.deltaTime;
		// Each loop pass advances one frame per 1/15 second elapsed. Running off the end of the
		// sheet triggers the state's transition.
		while (_ft < 0)
		{
			_spriteIndex += 1;
			_ft += _fGap;
			update = true;
		}

		if (update)
		{
			if (_spriteIndex >= _curSprites.Length)
			{
				if (_state == HomingCloudState.idle)
				{
					_spriteIndex = 0;
				}
				else if (_state == HomingCloudState.chase)
				{
					// A looping chase restarts at frame 2, skipping the first two blow frames.
					_spriteIndex = 2;
				}
				else if (_state == HomingCloudState.sneeze)
				{
					updateState(HomingCloudState.chase);
					addSneezAnim();
					sneezeParticleManager();

				}
				else if (_state == HomingCloudState.rage)
				{
					updateState(HomingCloudState.idle);
				}
				else if (_state == HomingCloudState.hit)
				{
					updateState(HomingCloudState.idle);
				}
			}

			// Every transition above resets the index through updateState, so this stays in range.
			_sr.sprite = _curSprites[_spriteIndex];
		}
	}

	void sneezeParticleManager()
	{

		// Four puffs are spawned, spaced one _vels step apart, starting 6 units below the centre.
		// They fire at delays of 0 to 0.15 seconds.
		Vector3 startPos = transform.position;
		startPos.y -= 6f;
		startPos.x += _vels.x;
		startPos.y += _vels.y;

		//particle direction and speed
		Vector2 reversedVel = new Vector2(_vels.x * -0.5f, _vels.y * -0.5f);
		float vSpeed = reversedVel.magnitude;
		reversedVel = reversedVel.normalized;
		reversedVel *= vSpeed;

		//up and dowm pos vels
		float angle = degrees(_vels) - 180f;
		angle += 15f;
		Vector2 topVel = RalnozoUtils.vectorFromAngle(angle, vSpeed, vSpeed);


		//start point
		addSneezeParticles(reversedVel, startPos);

		//second dot
		startPos.x += _vels.x;
		startPos.y += _vels.y;
		addSneezeParticles(topVel, startPos, 0.05f);

		angle -= 30f;
		topVel = RalnozoUtils.vectorFromAngle(angle, vSpeed, vSpeed);

		//third dot
		startPos.x += _vels.x;
		startPos.y += _vels.y;
		addSneezeParticles(topVel, startPos, 0.1f);

		//fourth dot
		startPos.x += _vels.x;
		startPos.y += _vels.y;
		addSneezeParticles(reversedVel, startPos, 0.15f);
	}

	void sneezeMovement()
	{


		// _vels gathers acceleration toward the target for the puff layout. The position itself
		// coasts on 0.85 times the last step's displacement, so the cloud glides to a stop.
		Vector2 velocity = new Vector2(_targetPos.x - _curPos.x, _targetPos.y - _curPos.y);
		velocity = velocity.normalized;
		velocity *= accel;

		_vels.x += velocity.x;
		_vels.y += velocity.y;

		Vector2 lastVel = new Vector2(_curPos.x - _lastPos.x, _curPos.y - _lastPos.y);
		lastVel *= _friction;

		_curPos.x += lastVel.x;
		_curPos.y += lastVel.y;


		transform.position = _curPos;
	}

	private void addSneezeParticles(Vector2 vels, Vector3 pos, float startDelay = 0f)
	{
		GameObject g = Object.Instantiate(SneezeParticlePF) as GameObject;
		HomingCloudSneezeParticle sp = g.GetComponent<HomingCloudSneezeParticle>();
		sp.init(vels, pos, startDelay);
	}

	private void addSneezAnim()
	{
		GameObject g = Object.Instantiate(SneezeAnimPF) as GameObject;
		Vector3 v3 = transform.position;
		v3.y -= 6;
		g.transform.position = v3;
	}

	void moveToTarget()
	{
		_curPos = transform.position;

		// A zero target counts as "none" and stops the chase movement.
		if (_targetPos == Vector3.zero) return;

		float dist = Vector3.Distance(_targetPos, _curPos);
		// The chase ends within 3 units of the target, or when the distance grows after
		// overshooting. _lastTargetDist is zeroed on each sneeze so the first step can't trigger
		// this.
		if (dist < 3 || (_lastTargetDist != 0 && dist > _lastTargetDist))
		{
			float distancePlayer = 200f;
			if (Player.instance != null)
			{
				distancePlayer = new Vector2(Player.instance.transform.position.x - _curPos.x, Player.instance.transform.position.y - _curPos.y).magnitude;
			}
			// Rage when the player is within 160 units, otherwise idle. The cloud still moves this
			// step.
			if (distancePlayer < _detectionRadius * 10f)
			{
				updateState(HomingCloudState.rage);

			}
			else
			{
				updateState(HomingCloudState.idle);
			}
		}
		_lastTargetDist = dist;

		Vector2 towardsTarget = new Vector2(_targetPos.x - _curPos.x, _targetPos.y - _curPos.y);

		// The step is 10% of the remaining offset times 0.95, clamped to 0.6 to 5. A target 100
		// away gives 9.5, capped to 5; one 4 away gives 0.38, raised to 0.6.
		_vels.x = towardsTarget.x * 0.1f;
		_vels.y = towardsTarget.y * 0.1f;


		//cap speed
		_vels *= 0.95f;
		float velsMagnitude = _vels.magnitude;
		if (velsMagnitude > maxSpeed)
		{
			_vels = _vels.normalized;
			_vels *= maxSpeed;
		}
		else if (velsMagnitude < 0.6f)
		{
			_vels = _vels.normalized;
			_vels *= 0.6f;
		}

		_curPos.x += _vels.x;
		_curPos.y += _vels.y;
		transform.position = _curPos;
	}

	void floatyLightMovement()
	{
		if (_targetPos == Vector3.zero)
		{
			_targetPos = _curPos;
		}

		//add acceleration
		Vector2 velocity = (Vector2) (_targetPos - _curPos);
		// Adds up to ±6 of jitter on each axis before normalising, so the cloud wanders when it is
		// near the target. A steady push settles near 0.255 / 0.15 = 1.7 units per step.
		velocity.x += (Random.value * 12f) - 6f;
		velocity.y += (Random.value * 12f) - 6f;
		velocity = velocity.normalized;
		velocity *= accel;

		_vels.x += velocity.x;
		_vels.y += velocity.y;

		_vels *= _friction;
		float velsMagnitude = _vels.magnitude;
		if (velsMagnitude > maxSpeed)
		{
			_vels = _vels.normalized;
			_vels *= maxSpeed;
		}

		_curPos.x += _vels.x;
		_curPos.y += _vels.y;
		transform.position = _curPos;
	}

	void updateState(HomingCloudState newState)
	{
		if (neb.dead) return;
		// A repeated state is ignored, which keeps the running animation and sounds from
		// restarting.
		if (newState == _state)
		{
			return;
		} 
		if (_state == HomingCloudState.rage)
		{
			//added in because have stopped electricity sprite being turned off in update
			electrictyAnim.GetComponent<SpriteRenderer>().enabled = false;
		}

		_state = newState;

		if (_state == HomingCloudState.hit)
		{
			_curSprites = idleSprites;
		}
		else if (_state == HomingCloudState.chase)
		{
			_curSprites = blowSprites;
		}
		else if (_state == HomingCloudState.sneeze)
		{
			_curSprites = sneezeSprites;
			//go as far as target
			_lastTargetDist = 0f;

			float p = Random.value * 0.5f;
			p += 0.5f;
			SoundManager.instance.playSoundInRange("cloud_woosh", transform.position, 0.8f, false, 1f, true);
		}
		else if (_state == HomingCloudState.idle)
		{
			_curSprites = idleSprites;
		}
		else if (_state == HomingCloudState.rage)
		{
			_curSprites = rageSprites;
			electrictyAnim.GetComponent<SpriteRenderer>().enabled = true;

			float p = Random.value * 0.2f;
			p += 0.9f;
			SoundManager.instance.playPitchedSoundInRange("cloud_electric", transform.position, p, 0.8f, false, 1f, true);
		}

		// Restarting the frame timer and index keeps the index within the new sprite array.
		_ft = _fGap;
		_spriteIndex = 0;
		_sr.sprite = _curSprites[_spriteIndex];
	}








	private void removeMe()
	{
		// No sound while the player is gone or dying.
		if (Player.instance != null && !Player.instance.dying)
		{
			SoundManager.instance.playDelayedSound("enemy_hit3", 0.1f, 0.8f);
		}

		Destroy(gameObject);
	}

	float rads(Vector2 v2)
	{
		return Mathf.Atan2(v2.y, v2.x);
	}

	float degrees(Vector2 v2)
	{
		return rads(v2) * 180f / Mathf.PI;
	}

	private void DeathEffects()
	{
		SoundManager.instance.playSound("enemy_hit3", 0.8f);
		gameObject.layer = LayerMask.NameToLayer("passableEnemy");
		Shake.Instance.DoShakeRotation(0.2f, 3f, 100);
		ScreenFlash.instance.flashScreen();
    
	}

	/// <summary>
	/// Launches the cloud upward at 200 under gravity 100, adding a rigidbody if missing. It
	/// disables only this object's colliders, not its children's.
	/// </summary>
	void Die()
	{
		if (!rb)
		{
			gameObject.AddComponent<Rigidbody2D>();
			rb = GetComponent<Rigidbody2D>();
		}
		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		neb.dead = true;
		rb.gravityScale = 100f;
		rb.isKinematic = false;
		rb.velocity = new Vector3(0f, 200f, 0f);
		_sr.sprite = deadSprite;
		Collider2D[] colls = GetComponents<Collider2D>();
		for (int i = 0; i < colls.Length; i++)
		{
			colls[i].enabled = false;
		
		}
	}

	public void InvincibilityContact()
	{
		if (!rb)
		{
			gameObject.AddComponent<Rigidbody2D>();
			rb = GetComponent<Rigidbody2D>();
		}
		rb.mass = 1f;
		rb.velocity = new Vector2(0f, 200f);
		rb.angularVelocity = 0f;
		rb.gravityScale = 100f;
		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		gameObject.layer = LayerMask.NameToLayer("passableEnemy");
		Shake.Instance.DoShakeRotation(0.2f, 3f, 100);
		ScreenFlash.instance.flashScreen();
		SoundManager.instance.playSound("enemy_hit3", 0.8f);
		neb.dead = true;

		// Unlike Die, this also disables child colliders.
		Collider2D[] colls = GetComponentsInChildren<Collider2D>();
		for (int i = 0; i < colls.Length; i++)
		{
			colls[i].enabled = false;
		}

		_sr.sprite = deadSprite;

	}

	public void RobotFruitContact()
	{
		DeathEffects();
		Die();
	}

	/// <summary>
	/// Freezes the rigidbody but leaves neb.dead unset.
	/// </summary>
	public void MuscleYolkStop()
	{
		StopMovementCompletely();
	}

	void StopMovementCompletely()
	{
		if (!rb)
		{
			rb = gameObject.AddComponent<Rigidbody2D>();
		}
		rb.constraints = RigidbodyConstraints2D.FreezeAll;
		rb.mass = 1;
		rb.velocity = Vector2.zero;
		rb.angularVelocity = 0f;
	}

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
		// Setting neb.dead stops both update loops, so the impulse alone moves the cloud.
		neb.dead = true;
		Collider2D[] colls = GetComponentsInChildren<Collider2D>();
		for (int i = 0; i < colls.Length; i++)
		{
			colls[i].enabled = false;
		}
		rb.Sleep();
		rb.constraints =  RigidbodyConstraints2D.FreezeRotation;
		rb.mass = 1;
		rb.gravityScale = 0;
		rb.velocity = Vector3.zero;
		rb.AddForce(hitVector, ForceMode2D.Impulse);
		_sr.sprite = deadSprite;
	}
}
