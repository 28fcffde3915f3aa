/*
 * Plays a frame animation from an inspector sprite list and FPS, drawing each frame onto the
 * object's SpriteRenderer every FixedUpdate while started. Start fetches the renderer, can reverse
 * the list, then calls init unless ignoreInitStart is set. When a non-looping run finishes, a
 * one-shot callback fires and flags choose whether to hide the renderer, rewind and stop, or
 * destroy the object. Update stands in for FixedUpdate when the time scale is zero.
 */
using System.Collections.Generic;
using UnityEngine;


public class AnimatedElement : MonoBehaviour
{
	public bool looping = true;
	protected FrameAnimation anim = new FrameAnimation();

	public List<Sprite> animationSprites;
	public int animationFPS;
    public bool playBackwards;
    public bool resetAtEnd;
    public bool destroyAtEnd;
    public bool disableOnFinish;
    public bool disableSpriteRenderererWhenNotActive;
    public bool stopOnEnabled;
    /// <summary>
    /// Defaults to true, so playback begins once init has run; stop and start toggle it.
    /// </summary>
    public bool started = true;
    protected SpriteRenderer sr;

    public int currentFrame;

    public bool ignoreInitStart;
    public bool useNormalUpdateWhenTimeScaleZero;
    public bool useRealTime;

    public delegate void Callback();
    /// <summary>
    /// Invoked once when a non-looping animation finishes, then cleared, so it must be reassigned
    /// for each run.
    /// </summary>
    public Callback cb;

    // Use this for initialization
    void Start () 
	{	
		sr = GetComponent<SpriteRenderer>();
        if( playBackwards )
        {
            // Runs before init so the array snapshot takes the reversed order; Reverse mutates the
            // list in place, so a second call restores it.
            reverse();
        }

        if (!ignoreInitStart)
        {
            init();
        }

        // With this flag the renderer's visibility mirrors started.
        if (disableSpriteRenderererWhenNotActive && !started)
        {
            sr.enabled = false;
        }else if(disableSpriteRenderererWhenNotActive && started)
        {
            sr.enabled = true;
        }

    }
    public void init( )
    {
        if (!useRealTime)
        {

            // ToArray copies the list, so later edits to animationSprites only apply after another
            // init.
            init(animationSprites.ToArray(), animationFPS, looping);
        }
        else
        {

            init(animationSprites.ToArray(), animationFPS, looping, true);
        }
    }

    public void init( Sprite[] sprites, int fps, bool looping = false )
    {
		// The renderer is fetched here too, so init called before this component's Start still has
		// one.
		sr = GetComponent<SpriteRenderer>();

		this.looping = looping;

        anim.Init( sprites, fps, looping );
    }

    public void init(Sprite[] sprites, int fps, bool looping, bool realTime)
    {
        sr = GetComponent<SpriteRenderer>();

        this.looping = looping;

        anim.Init(sprites, fps, looping, realTime);
    }

    void Update()
    {
        // Unity skips FixedUpdate at time scale zero, so Update drives the animation instead.
        if(useNormalUpdateWhenTimeScaleZero && Time.timeScale == 0)
        {
            FixedUpdate();
        }
    }

	public void FixedUpdate ()
    {
        if (started)
        {
			anim.UpdateAnimation( sr, -1 );

            currentFrame = anim.Index;

            if (!looping && anim.IsFinished() )
            {
                if( cb != null )
                {
                    cb();
                    cb = null;
                }
                if(disableOnFinish)
                {
                    sr.enabled = false;
                }
                // Rewinds and draws the first frame, then stops; isFinished then returns false.
                if ( resetAtEnd )
                {
                    anim.Reset();
                    anim.UpdateAnimation(sr, -1);
                    started = false;
                }
                if ( destroyAtEnd )
                {
                    Destroy( this.gameObject );
                }
            }
        }
	}

    public void reset()
    {
        anim.Reset();
    }

	public void start()
	{
		reset();			
		started = true;
        if(disableSpriteRenderererWhenNotActive && sr != null)
        {
            sr.enabled = true;
        }
	}

    public void start(float starting_frame)
    {
        reset();
        started = true;
        // Reset runs first so the jump starts from a clean state.
        anim.setAnimationToFrame(starting_frame);
        if (disableSpriteRenderererWhenNotActive && sr != null)
        {
            sr.enabled = true;
        }
    }

    public void stop()
	{
		started = false;
		if(disableSpriteRenderererWhenNotActive && sr != null)
		{
			sr.enabled = false;
		}
	}

    public void reverse()
    {
        animationSprites.Reverse();
    }

    public void setColor( Color c )
	{
		sr.color = c;
	}

	/// <summary>
	/// Returns false while stopped, even if the animation has reached its end.
	/// </summary>
	public bool isFinished()
	{
        if( !started )
        {
            return false;
        }

		return anim.IsFinished();
	}

	public int getCurrentFrame()
	{
		return anim.Index;
	}

    private void OnEnable()
    {
        // OnEnable can run before Start, when sr is still null, hence the null checks here and in
        // stop.
        if(stopOnEnabled)
        {
            stop();

            if (sr != null)
            {
                sr.sprite = null;
            }
        }
    }

    public void setFrame( SpriteRenderer sr, int i )
    {
        anim.setAnimationAndSpriteToFrame( sr, i );
    }

    /// <summary>
    /// Keeps the current FPS, looping and real-time settings.
    /// </summary>
    public void ReplaceFrames(Sprite[] frames)
    {
        init(frames, animationFPS, looping, useRealTime);
    }
}
