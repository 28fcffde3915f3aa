/*
 * Drives one skull sprite through a small state machine for the lock controller. show() moves it
 * from INACTIVE to APPEARING, and explode() moves it from APPEARING or ONSCREEN to EXPLODING.
 * FixedUpdate plays the matching animation and switches to ONSCREEN or INACTIVE when it finishes,
 * and isOnScreen reports ONSCREEN.
 */
using UnityEngine;

public class Skull : MonoBehaviour
{
	// Inspector.
	public int enemyIndex;
	public STATE state;

    public Sprite[] appearSprites;
    public int appearFPS;

    public Sprite[] disappearSprites;
    public int disappearFPS;

    public Sprite[] explodingSprites;
    public int explodingFPS;

    // Cache.
    SpriteRenderer sr;
    float showStartTime;

    protected FrameAnimation appearing = new FrameAnimation();
    protected FrameAnimation disappear = new FrameAnimation();
    protected FrameAnimation exploding = new FrameAnimation();

	public enum STATE
    {
        INACTIVE, APPEARING, ONSCREEN, EXPLODING, DISAPPEARING,
    };
	
	void Start ()
    {
        sr = GetComponent<SpriteRenderer>();

        appearing.Init(appearSprites, appearFPS, false);
        disappear.Init(disappearSprites, disappearFPS, false);
        exploding.Init(explodingSprites, explodingFPS, false);
	}

	void FixedUpdate ()
    {
		if (state == STATE.APPEARING)
        {
            // For the first 0.5 s after show the appear animation is reset every step, which holds
            // it at its start until that pause is over.
            if (Time.time - showStartTime < 0.5f)
            {
				appearing.Reset();
            }
            else
            {
                appearing.UpdateAnimation(sr, -1);

                if (appearing.IsFinished())
                    state = STATE.ONSCREEN;
            }
        }

        else if (state == STATE.EXPLODING)
        {
            exploding.UpdateAnimation(sr, -1);

            if (exploding.IsFinished())
                state = STATE.INACTIVE;
        }
	}

    public void show()
    {
        Debug.Log("state:" + state);
        // Calls in any other state are ignored, so repeated show() calls do not restart the
        // animation.
        if (state == STATE.INACTIVE)
        {
            Debug.Log("->skull show");
            showStartTime = Time.time;
            state = STATE.APPEARING;

            appearing.Reset();
        }
    }

    public void explode()
    {
        // Exploding from APPEARING cuts the appear animation short; every other state ignores the
        // call.
        if (state == STATE.ONSCREEN || state == STATE.APPEARING)
        {
            state = STATE.EXPLODING;

            exploding.Reset();
        }
    }

    public bool isOnScreen()
    {
        return state == STATE.ONSCREEN;
    }
}
