/*
 * Animates a key through the same INACTIVE, APPEARING, ONSCREEN and EXPLODING cycle as the skull,
 * started by show() and explode(). The key waits 1.3 s before its appear animation plays. While
 * ONSCREEN it plays a looping rotation, which is the only state here with an ongoing animation.
 */
using UnityEngine;

public class SkullKey : MonoBehaviour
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

    public Sprite[] rotatingSprites;
    public int rotatingFPS;

    // Cache.
    SpriteRenderer sr;
    float showStartTime;

    // Rotation.
    protected FrameAnimation appearing = new FrameAnimation();
    protected FrameAnimation disappear = new FrameAnimation();
    protected FrameAnimation exploding = new FrameAnimation();
    protected FrameAnimation rotating = new FrameAnimation();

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
        // Only the rotation is initialised as looping, so it keeps cycling for as long as the key
        // stays ONSCREEN.
        rotating.Init(rotatingSprites, rotatingFPS, true);
	}

	void FixedUpdate ()
    {
		if (state == STATE.APPEARING)
        {
            // Resetting the appear animation every step for 1.3 s after show holds it on its first
            // frame until then.
            if (Time.time - showStartTime < 1.3f)
            {
				appearing.Reset();
            }
            else
            {
                appearing.UpdateAnimation(sr, -1);

                if (appearing.IsFinished())
                {
                    state = STATE.ONSCREEN;
                    // The reset starts the rotation from its first frame each time the key reaches
                    // ONSCREEN.
                    rotating.Reset();
                }
            }
        }

        else if (state == STATE.ONSCREEN)
        {
            rotating.UpdateAnimation(sr, -1);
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
        if (state == STATE.INACTIVE)
        {
            showStartTime = Time.time;
            state = STATE.APPEARING;

            appearing.Reset();
        }
    }

    public void explode()
    {
        // A key that is INACTIVE or already EXPLODING ignores the call, so its explode animation
        // is not restarted.
        if (state == STATE.ONSCREEN || state == STATE.APPEARING)
        {
            state = STATE.EXPLODING;

            exploding.Reset();
        }
    }
}
