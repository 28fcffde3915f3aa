/*
 * Runs a crab projectile that removes itself when the player is absent or dying, when it barely
 * moves for over 30 frames, or when it touches a "deadly" layer collider. Player contact either
 * kills the player or, on a stomp, bounces them and removes the crab. The onGround flag is cleared
 * each physics step and set by the trigger callbacks, and the child GiantCrabFish reads it.
 */
using DG.Tweening;
using UnityEngine;

public class GiantCrabBullet : MonoBehaviour
{
	public GameObject DissappearAnimPF;
	public float bounceForce = 300f;

	private Rigidbody2D rb;

	private Vector3 _curPos = Vector3.zero;
	private Vector3 _lastPos = Vector3.zero;
	private int _counter = 0;
	/// <summary>
	/// True only while some collider overlaps the trigger, because FixedUpdate clears it before the
	/// trigger callbacks run.
	/// </summary>
	public bool onGround = false;
	private NewEnemyBase neb;
	private GiantCrabFish giantCrabFish;
	/// <summary>
	/// Set by MuscleYolkStop; while true, removeMe ignores every call that isn't forced.
	/// </summary>
	private bool dead;



	void Awake()
	{
		rb = GetComponent<Rigidbody2D>();
		neb = GetComponent<NewEnemyBase>();
		giantCrabFish = GetComponentInChildren<GiantCrabFish>();
	}

	void OnEnable()
	{
		_counter = 0;
		_curPos = Vector3.zero;
		_lastPos = Vector3.zero;
	}

	void FixedUpdate()
	{
		onGround = false;
	}

	void Update()
	{
		if (Player.instance == null || Player.instance.dying)
		{
			removeMe();
			return;
		}

		_curPos = transform.position;
		float dist = Vector3.Distance(_curPos, _lastPos);
		// A frame counts as still when the crab moves under one unit. After 31 consecutive still
		// frames it is removed.
		if (dist < 1f)
		{
			_counter++;
		}
		else
		{
			_counter = 0;
		}

		if (_counter > 30)
		{
			removeMe();
		}


		_lastPos = _curPos;
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		onGround = true;

		if (coll.gameObject.layer == LayerMask.NameToLayer("deadly"))
		{
			onGround = false;
			removeMe();
			return;
		}

		if (coll.gameObject.tag.Contains("Player") || (coll.transform.parent && coll.transform.parent.gameObject != null && coll.transform.parent.gameObject.tag == "Player"))
		{
			GameObject pl = null;
			if (coll.transform.parent && coll.transform.parent.gameObject != null)
			{
				pl = coll.transform.parent.gameObject;
			}
			else
			{
				pl = coll.gameObject;
			}
			onGround = false;
			Vector2 newVelocity = pl.GetComponent<Rigidbody2D>().velocity;

			// Harmful contact: the player's collider is lower than the crab, or the player's
			// velocity change points more than about 78 degrees from straight down (a sideways
			// move gives a dot of 0).
			if (coll.gameObject.transform.position.y < transform.position.y || Vector2.Dot(Player.instance.DeltaVelocity.normalized, Vector2.down) < 0.2f)
			{
				if (Player.instance.ShouldNewEnemyKillPlayer())
				{
					Player.instance.StartDeath();
				}
			}
			else
			{
				// A stomp only bounces when ShouldNewEnemyKillPlayer returns true; otherwise a hit
				// from above does nothing.
				if (!Player.instance.ShouldNewEnemyKillPlayer()) return;

				SoundManager.instance.playSound("enemy_hit3", 0.8f);

				Player.instance.ReplenishJumpCount();
				newVelocity.y = bounceForce;
				newVelocity.x = Mathf.Sign(newVelocity.x) * 100;



				// Mathf.Sign returns 1 for zero, so a player with no horizontal speed is pushed
				// right at 100.
				newVelocity.x = Mathf.Sign(pl.GetComponent<Player>().CurrentHorizontalVel) * 100;
				pl.GetComponent<Rigidbody2D>().velocity = newVelocity;

				removeMe();
			}

		}
	}

	void OnTriggerStay2D(Collider2D coll)
	{
		onGround = true;
	}

	private void removeMe(bool forceDeath = false)
	{
		// forceDeath lets the delayed removal after a muscle yolk hit go through even though dead
		// is set.
		if (dead && !forceDeath) return;

		GameObject g = Object.Instantiate(DissappearAnimPF) as GameObject;
		Vector3 v3 = transform.position;
		v3.y += 4;
		g.transform.position = v3;
		Destroy(gameObject);
	}

	private void DeathEffects()
	{
		SoundManager.instance.playSound("enemy_hit3", 0.8f);
		Player.instance.ReplenishJumpCount();
	}

	public void petAttack()
	{
		DeathEffects();
		removeMe();
	}

	public void RobotFruitContact()
	{
		DeathEffects();
		removeMe();
	}

	public void MuscleYolkStop()
	{
		StopMovementCompletely();
		giantCrabFish.Dead();
		dead = true;
	}

	void StopMovementCompletely()
	{
		if (rb)
		{
			rb.constraints = RigidbodyConstraints2D.FreezeAll;
			rb.mass = 1;
			rb.velocity = Vector2.zero;
			rb.angularVelocity = 0f;
		}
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
		neb.dead = true;
		// All colliders, children included, are disabled so no more triggers fire while the body
		// drifts on the impulse with gravity off.
		Collider2D[] colls = GetComponentsInChildren<Collider2D>();
		for (int i = 0; i < colls.Length; i++)
		{
			colls[i].enabled = false;
		}

		rb.Sleep();
		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		rb.mass = 1;
		rb.gravityScale = 0;
		rb.velocity = Vector3.zero;
		rb.AddForce(hitVector, ForceMode2D.Impulse);
		DOVirtual.DelayedCall(3f, () => { removeMe(true); });
	}
}
