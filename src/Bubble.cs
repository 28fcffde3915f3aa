/*
 * A bounce bubble that runs a four-state cycle in FixedUpdate. While ACTIVE it animates and either
 * follows a moving OnPath or bobs near its start position. A player touch bursts it and gives the
 * player a jump, and the finished burst leads to INACTIVE. After 5 seconds a reappear animation
 * returns it to ACTIVE. Each FrameAnimation is Reset on entering its state so it plays from its
 * first frame.
 */
using UnityEngine;

public class Bubble : MonoBehaviour
{
	protected enum STATE
	{
		ACTIVE,
		BURSTING,
		INACTIVE,
		REAPPEARING
	}

	protected STATE state;

	protected SpriteRenderer sr;
	public Sprite[] bubbleSprites;
    public int bubbleFPS;

    public Sprite[] bubbleBurstSprites;
    public int bubbleBurstFPS;

    public Sprite[] bubbleReappearSprites;
    public int bubbleReappearFPS;

	protected FrameAnimation bubble = new FrameAnimation();
    protected FrameAnimation bubbleBurst = new FrameAnimation();
    protected FrameAnimation bubbleReappear = new FrameAnimation();

	protected float inactiveStartTime;

    protected Vector3 originalPosition;

    public Vector2 offset = Vector2.zero;

	void Start()
	{
		state = STATE.ACTIVE;
		sr = GetComponent<SpriteRenderer>();

		bubble.Init(bubbleSprites, bubbleFPS, true);
        bubbleBurst.Init(bubbleBurstSprites, bubbleBurstFPS, false);
        bubbleReappear.Init(bubbleReappearSprites, bubbleReappearFPS, false);

        originalPosition = transform.localPosition;
	}

	void FixedUpdate()
	{
        OnPath path = GetComponent<OnPath>();

		if(state == STATE.ACTIVE)
		{
			bubble.UpdateAnimation(sr, -1);
            if (path != null && path.path != null && path.path.speed != 0)
            {
                Vector3 pos = new Vector3(path.path.getPosition().x + offset.x, path.path.getPosition().y + offset.y, 0.0f);
                transform.localPosition = pos;
            }
            else
            {
                // Without a moving path the bubble sits 2 units right of its start and bobs by up
                // to 2 units. The phase shifts by x/16, so bubbles at x 0 and x 32 are 2 radians
                // apart. The int cast truncates y to whole units.
                transform.localPosition = new Vector3(originalPosition.x + 2.0f, (int)(originalPosition.y + Mathf.Sin(Time.timeSinceLevelLoad * 7.0f + originalPosition.x / 16.0f) * 2.0f), 
                                                         originalPosition.z);
            }
		}
		else if(state == STATE.BURSTING)
		{
			bubbleBurst.UpdateAnimation(sr, -1);

			if(bubbleBurst.IsFinished())
			{
				state = STATE.INACTIVE;
				inactiveStartTime = Time.time;
			}
		}
		else if(state == STATE.INACTIVE)
		{
			// The 5 seconds are counted from when the burst animation finished, not from the
			// touch.
			if(Time.time - inactiveStartTime > 5.0f)
			{
				state = STATE.REAPPEARING;
                bubbleReappear.Reset();
			}
		}
		else if(state == STATE.REAPPEARING)
		{
            if (path != null && path.path != null && path.path.speed != 0)
            {
                // resetStartTime is called on every fixed step of the reappear animation, not
                // once.
                path.path.resetStartTime();
                Vector3 pos = new Vector3(path.path.getPosition().x + offset.x, path.path.getPosition().y + offset.y, 0.0f);
                transform.localPosition = pos;
            }
            bubbleReappear.UpdateAnimation(sr, -1);

            if(bubbleReappear.IsFinished())
			{
				state = STATE.ACTIVE;
				bubble.Reset();
			}
		}
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
        Debug.Log("BUBBLE COLLISION");
    }

	void OnTriggerEnter2D(Collider2D other)
	{
		// Only an ACTIVE bubble reacts, so it cannot be triggered again while it bursts, waits or
		// reappears.
		if(state == STATE.ACTIVE && other.gameObject.tag == "Player")
		{
            Player.instance.doJump(false);
            Player.instance.ReplenishJumpCount();
			bubbleBurst.Reset();
			state = STATE.BURSTING;

            SoundManager.instance.playSound("bubble", 0.8f, false, 1.0f);
		}
	}
}
