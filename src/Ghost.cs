/*
 * An enemy that moves sideways each physics step, 0.5 units per step or 0.15 while goingIntoWall
 * is set, mirrored when leftToRight is true. Once it passes x -48 going left or x 272 going right,
 * DOTween fades the sprite and overlay out over one second. It then jumps to x 224 or 0 and fades
 * back in. The overlay shows the overlaySprites frame that matches the ghost animation's current
 * index. Both renderers are blanked while AppearDisappear reports it invisible. Muscle-yolk and
 * robot-fruit hits mark NewEnemyBase dead, which stops the movement loop, then disable its
 * colliders and show deadSprite.
 */
using DG.Tweening;
using UnityEngine;

public class Ghost : MonoBehaviour
{
	protected FrameAnimation ghost = new FrameAnimation();
	private NewEnemyBase neb;

	private AppearDisappear ad;
	private SpriteRenderer sr;
	public SpriteRenderer overlay;

	public Sprite enemyFrame;
	public Sprite[] overlaySprites;
	public Sprite[] ghostSprites;
	public Sprite deadSprite;
	public int ghostFPS;
	private bool goingIntoWall;
	public bool leftToRight;
	public bool debugIsVisible;
	private Rigidbody2D rb;

	private void Awake()
	{
		rb = GetComponent<Rigidbody2D>();
		neb = GetComponent<NewEnemyBase>();
	}

	private void Start()
	{
		ad = GetComponent<AppearDisappear>();
		sr = GetComponent<SpriteRenderer>();
		ghost.Init(ghostSprites, ghostFPS, true);
		if (leftToRight)
		{
			var scale = sr.transform.localScale;
			scale.x *= -1;
			sr.transform.localScale = scale;
		}
	}

	private void FixedUpdate()
	{
		if (neb.dead)
		{
			return;
		}
		var pos = transform.position;
		if (goingIntoWall)
		{
			pos.x -= leftToRight ? -1 * 0.15f : 1 * 0.15f;
		}
		else
		{
			pos.x -= leftToRight ? -1 * 0.5f : 1 * 0.5f;
		}

		if ((!leftToRight && pos.x <= -48) || (leftToRight && pos.x > 272))
		{
			// Checking IsTweening on the renderer keeps the fade-out from restarting on every step
			// while it is already running.
			if (!DOTween.IsTweening(sr))
			{
				sr.DOFade(0, 1f).OnComplete(finished);
				overlay.DOFade(0, 1f);
			}
		}
		transform.position = pos;

		if (ad != null)
		{
			if (!ad.isVisible())
			{
				sr.sprite = null;
				overlay.sprite = null;
				debugIsVisible = false;
			}
			else
			{
				ghost.UpdateAnimation(sr, -1);
				var idx = ghost.getIndex();
				// The index comes from the ghost animation, so overlaySprites needs at least as
				// many entries as ghostSprites.
				overlay.sprite = overlaySprites[idx];
				debugIsVisible = true;
			}
		}
	}

	private void finished()
	{
		var pos = transform.position;
		// The restart points lie inside the -48 to 272 wrap bounds, so a ghost that has just
		// returned is not faded again at once.
		pos.x = leftToRight ? 0 : 224;
		transform.position = pos;
		showSprites();
	}

	public void showSprites()
	{
		if (sr == null)
		{
			sr = GetComponent<SpriteRenderer>();
		}
		if (sr != null)
		{
			sr.DOFade(1, 1f);
		}
		if (overlay != null)
		{
			overlay.DOFade(1, 1f);
		}
	}

	private void OnTriggerStay2D(Collider2D other)
	{
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		goingIntoWall = false;
		ghost.setFramerate(ghostFPS);
	}

	private void OnEnable()
	{
		showSprites();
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
		// High gravity combined with an upward velocity of 200 gives a short hop followed by a
		// fast fall.
		rb.gravityScale = 100;
		rb.isKinematic = false;
		rb.velocity = new Vector3(0, 200, 0);
		rb.mass = 1;
		sr.sprite = deadSprite;
		Collider2D[] cols = GetComponentsInChildren<Collider2D>();
		foreach (Collider2D col in cols)
		{
			col.enabled = false;
		}
	}

	public void RobotFruitContact()
	{
		DeathEffects();
		Die();
	}

	public void MuscleYolkStop()
	{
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
		// This collects only the colliders on this object, not those on its children.
		var cols = GetComponents<Collider2D>();
		foreach (var col in cols)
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
