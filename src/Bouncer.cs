/*
 * A bouncing enemy that runs once per physics step. Unless it is mid-bounce, it follows its OnPath
 * path. It hides while AppearDisappear reports it invisible and launches the player when the
 * player is within 30 units. Each bounce plays bounceSprites once. The end callback restores the
 * idle sprites and pushes the path's start time back by the seconds spent bouncing, so the path
 * resumes from where it paused. numHits counts bounces that come within 30 steps of each other:
 * bounces 17 to 20 launch more weakly, and later ones do nothing until the counter clears.
 */
using UnityEngine;

public class Bouncer : MonoBehaviour
{
	public int fruitID;
	private NewEnemyBase neb;

	private AppearDisappear ad;
	private SpriteRenderer sr;
	private AnimatedElement ae;
	private OnPath op;
	private bool hit;
	private float hitTime;
	public Sprite enemyFrame;
	public Sprite[] idleSprites;
	public Sprite[] bounceSprites;
	private int numHits;
	private int hitdelay;

	private void Start()
	{
		ad = GetComponent<AppearDisappear>();
		sr = GetComponent<SpriteRenderer>();
		ae = GetComponent<AnimatedElement>();
		op = GetComponent<OnPath>();
	}

	private void FixedUpdate()
	{
		if (hitdelay > 0)
		{
			hitdelay--;
		}
		if (hitdelay == 0)
		{
			numHits = 0;
		}
		if (neb == null)
		{
			neb = GetComponent<NewEnemyBase>();
		}
		if (!hit && op != null && op.path != null && op.path.speed != 0)
		{
			var pos = new Vector3(op.path.getPosition().x + 8, op.path.getPosition().y - 8, 0);
			// NaN never equals itself, so these tests catch a NaN path coordinate and replace it
			// with a fixed value.
			if (pos.x != pos.x)
			{
				pos.x = -1000;
			}
			if (pos.y != pos.y)
			{
				pos.y = 0;
			}
			// With a NewEnemyBase, the path is taken as relative to originalPosition. For example,
			// a path point of (100, 50) becomes the offset (108, 42).
			transform.position = (neb == null) ? pos : (neb.originalPosition + pos);
		}

		if (ad != null)
		{
			if (!ad.isVisible())
			{
				ae.enabled = false;
				sr.sprite = null;
				return;
			}
			else
			{
				ae.enabled = true;
			}
		}
		updatePlayerCollision();
	}

	private void updatePlayerCollision()
	{
		var dir = Player.instance.transform.position - transform.position;
		// Upward offsets are doubled and downward ones halved. A player 10 units straight above
		// gets a vertical velocity of 200.
		if (dir.magnitude < 30 && numHits < 20)
		{
			if (dir.y > 0)
			{
				dir.y *= 2;
			}
			else
			{
				dir.y *= 0.5f;
			}

			Player.instance.GetComponent<Rigidbody2D>().velocity = 10 * dir;
			if (numHits > 15)
			{
				Player.instance.GetComponent<Rigidbody2D>().velocity = 4 * dir;
			}
			Player.instance.jumped = true;
			Player.instance.JumpAllowance = Player.instance.MaxJumpAllowance - 1;
			SoundManager.instance.playSoundInRange("rubber", transform.position, 0.8f, false, 1, true);
			SoundManager.instance.playSoundInRange("beast_trigger", transform.position, 0.8f, false, 1, true);
			ae.init(bounceSprites, 40, false);
			ae.cb = bounceFinished;
			hit = true;
			numHits++;
			hitdelay = 30;
			if (hitTime == 0) { hitTime = Time.timeSinceLevelLoad; }
		}
	}

	private void OnCollisionEnter2D(Collision2D coll)
	{
		if (Equals(coll.collider.tag, "Player"))
		{
			Debug.Log("BOUNCER Collision HIT!");
			var dir = coll.collider.transform.position - transform.position;
			Debug.Log(10 * dir);
			if (dir.y > 0)
			{
				dir.y *= 1.5f;
			}

			Player.instance.GetComponent<Rigidbody2D>().velocity = 10 * dir;
			Player.instance.jumped = true;
			Player.instance.JumpAllowance = Player.instance.MaxJumpAllowance - 1;
			ae.init(bounceSprites, 40, false);
			ae.cb = bounceFinished;
			hit = true;
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		Debug.Log("BOUNCER HIT!");
	}

	private void bounceFinished()
	{
		ae.init(idleSprites, 10, true);
		hit = false;
		var hitSeconds = Time.timeSinceLevelLoad - hitTime;
		if (op != null && op.path != null)
		{
			op.path.addToStartTime(hitSeconds);
		}
		hitTime = 0;
	}
}
