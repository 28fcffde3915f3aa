/*
 * Rolls a large snowball sideways at a fixed speed and caps its vertical speed until it breaks. It
 * breaks when Hit is called, which happens 3.2 seconds after Start or on touching a spike.
 * Breaking turns off its circle colliders, freezes the body, and plays the one-shot hit animation,
 * after which the object is destroyed. While unbroken, it kills the player on contact.
 */
using UnityEngine;

public class BigSnowball : MonoBehaviour {

    SpriteRenderer sr;
    public bool goingRight = false;
    public float speed = 40;
    public float terminalVelocity = 400;
    bool dead;
    bool onGround;
    public Sprite[] rollingSprites;
    public int rollingFPS;
    public Sprite[] backRollingSprites;
    public int backRollingFPS;
    public Sprite[] hitSprites;
    public int hitFPS;
    protected FrameAnimation rollingAnimation = new FrameAnimation();
    protected FrameAnimation backRollingAnimation = new FrameAnimation();
    protected FrameAnimation hitAnimation = new FrameAnimation();

    // Use this for initialization
    void Start () {
        sr = GetComponent<SpriteRenderer>();
        rollingAnimation.Init(rollingSprites, rollingFPS, true);
        backRollingAnimation.Init(backRollingSprites, backRollingFPS, true);
        hitAnimation.Init(hitSprites, hitFPS, false);
        // The timed Hit may fire after a spike has already broken the ball; the dead flag makes
        // that second call do nothing.
        Invoke("Hit", 3.2f);
    }

    public void Hit()
    {
        if (!dead)
        {
            dead = true;
            SoundManager.instance.playSoundInRange("snowball_big", transform.position, 0.8f, false, 1f, true);
            Shake.Instance.DoShakeRotation(0.2f, 1.5f, 100);
            // With the colliders off and position frozen, the broken ball can no longer touch the
            // player or spikes while its hit animation plays.
            foreach (CircleCollider2D c in GetComponents<CircleCollider2D>())
            {
                c.enabled = false;
            }
            GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePosition;
            hitAnimation.Reset();
        }
    }

    void Cooldown()
    {

    }
	
	// Update is called once per frame
	void FixedUpdate () {
        if (!dead)
        {
            // The ray is one collider radius long from the centre, so it reaches just past the
            // bottom of the ball; scenery and cloud platforms both count as ground.
            onGround = Physics2D.Raycast(transform.position + new Vector3(0, 0), Vector2.down, GetComponent<CircleCollider2D>().radius, LayerMask.GetMask(new string[] { "scenery", "CloudPlatform" })).collider != null;
            if (onGround)
            {
                // Vertical speed is zeroed on the ground, so the ball rolls along the floor rather
                // than bouncing.
                GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, 0);
            }
            if (goingRight)
            {
                rollingAnimation.UpdateAnimation(sr);
                // The child stomper's x scale is set to ±1 every step to match the rolling
                // direction.
                GetComponentInChildren<GroundedStomper>().transform.localScale = new Vector2(1, 1);
                GetComponent<Rigidbody2D>().velocity = new Vector2(speed, GetComponent<Rigidbody2D>().velocity.y);
            }
            else
            {
                backRollingAnimation.UpdateAnimation(sr);
                GetComponentInChildren<GroundedStomper>().transform.localScale = new Vector2(-1, 1);
                GetComponent<Rigidbody2D>().velocity = new Vector2(-speed, GetComponent<Rigidbody2D>().velocity.y);
            }
            // Vertical speed is kept within ±terminalVelocity: with the default 400, 450 becomes
            // 400 and -500 becomes -400.
            if (GetComponent<Rigidbody2D>().velocity.y > terminalVelocity)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, terminalVelocity);
            }
            else if (GetComponent<Rigidbody2D>().velocity.y < -terminalVelocity)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, -terminalVelocity);
            }
        }
        else
        {
            hitAnimation.UpdateAnimation(sr);
            // The hit animation is created non-looping, so it finishes and the object is
            // destroyed.
            if (hitAnimation.IsFinished())
            {
                Destroy(gameObject);
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag.Contains("Player"))
        {
            if (dead == false)
            {
                Player.instance.StartDeath(false);
            }
        }
        // Spikes are handled both here and in OnTriggerEnter2D, so both solid and trigger spike
        // colliders break the ball.
        if (collision.gameObject.tag.Contains("Spike"))
        {
            if (dead == false)
            {
                Hit();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag.Contains("Spike"))
        {
            if (dead == false)
            {
                Hit();
            }
        }
    }
}
