/*
 * A ground enemy that walks at a fixed speed of 60, turning at ledges and when its trigger touches
 * scenery. When the player comes near, roughly level with it or moderately above, it faces the
 * player and tweens its body to the player's position over half a second, then enters RECOVERING.
 * FixedUpdate runs the ledge check, speed and leap test on every step; jumpFinished is the tween's
 * completion callback.
 */
using UnityEngine;
using DG.Tweening;

public class PunkPig : MonoBehaviour
{
	public enum STATE { WALKING, JUMPING, RECOVERING };
	public STATE state;

    private NewEnemyBase neb;
    private AnimatedElement ae;
	private Rigidbody2D rb;

    public int walkingFPS;
	public Sprite[] walkingSprites;

	private Vector3 targetPoint;
	private Vector3 temp;

    // Initial

    public bool goingRight = true;

	void Start () 
	{
        state = STATE.WALKING;
        ae = GetComponent<AnimatedElement>();
        rb = GetComponent<Rigidbody2D>();
        ae.init(walkingSprites, walkingFPS, true);
        ae.start();
    }

	// Stuff

	void FixedUpdate () 
	{	
		LayerMask mask = LayerMask.GetMask("scenery", "CloudPlatform");
		Vector3 v = rb.velocity;

		// The probe box is 13 to 15 units ahead, mirrored by the sign of localScale.x, and 15 to
		// 25 units below.
		Vector2 checkMin = transform.position + new Vector3(transform.localScale.x * 13, -25);
        Vector2 checkMax = transform.position + new Vector3(transform.localScale.x * 15, -15);
		Collider2D isGroundAhead = Physics2D.OverlapArea(checkMin, checkMax, (int)mask);
		Debug.DrawLine(checkMin, checkMax, Color.blue);

		if (isGroundAhead == null)
		{
			switchDirection();
		}

		// Horizontal speed is overwritten every step in every state, including while the tween
		// moves the body.
		v.x = goingRight ? 60 : -60;
		rb.velocity = v;

        Player p = Player.instance;
        temp = p.transform.position - transform.position;

        // For example, an offset of (40,20) has length about 44.7, under 75; 40 > 20 and 20 > -15,
        // so it leaps. An offset of (10,30) fails, because 10 is not greater than 30.
        if (temp.magnitude < 75 && state == STATE.WALKING &&	Mathf.Abs(temp.x) > temp.y && temp.y > -15) 
		{
			if ((temp.x > 0 && !goingRight) || (temp.x < 0 && goingRight))
			{
				switchDirection();
			}

			targetPoint = p.transform.position;
			// The target is a snapshot of the player's position; DOTween's DOMove drives the
			// rigidbody there in 0.5 s and then calls jumpFinished.
			rb.DOMove(targetPoint, 0.5f).OnComplete(jumpFinished);

			state = STATE.JUMPING;
		}

		// A zero targetPoint means no active leap; jumpFinished resets it.
		if (targetPoint != Vector3.zero) Debug.DrawLine(transform.position, targetPoint, Color.magenta, 0);
	}

	void jumpFinished()
	{
		state = STATE.RECOVERING;
		targetPoint = Vector3.zero;
	}

	// Turn Around

	void switchDirection()
	{
		Vector3 scale = transform.localScale;
		scale.x *= -1;

		transform.localScale = scale;

		goingRight = !goingRight;
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		LayerMask sceneMask = LayerMask.GetMask("scenery");
		LayerMask cloudMask = LayerMask.GetMask("CloudPlatform");

		if (RalnozoUtils.IsLayerInMask(sceneMask, coll.gameObject.layer) || RalnozoUtils.IsLayerInMask(cloudMask, coll.gameObject.layer))
		{
			switchDirection();
		}
	}
}
