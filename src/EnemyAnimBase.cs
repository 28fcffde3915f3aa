/*
 * Plays a frame-animated appear effect when an enemy spawns and a disappear effect that ends by
 * destroying the enemy, both drawn on appearEffectSpriteRenderer. Start sets up both animations,
 * starts the appear effect if enabled, then blanks the enemy's own renderer. FixedUpdate advances
 * whichever effect playingAppear names, but only once appearTime has passed since the last
 * appear() call. StopAll and ResumeAll pause and resume this. The remaining virtual methods are
 * hooks that derived enemy animators override.
 */
using UnityEngine;

public class EnemyAnimBase : MonoBehaviour {

    protected EnemyBase enemyBase;
	protected SpriteRenderer spriteRenderer;

	public GameObject appearingPrefab;
	public GameObject disappearingPrefab;
	public Sprite[] appearingSprites;
	public int appearingFPS;
	public Sprite[] disappearingSprites;
	public int disappearingFPS;
	public Sprite emptyFrame;

	public SpriteRenderer appearEffectSpriteRenderer;

	/// <summary>
	/// Time of the last appear() call; FixedUpdate and isStillInvisible measure the appearTime
	/// delay from it.
	/// </summary>
	protected float sTime;
	/// <summary>
	/// When set, FixedUpdate returns at once, so both effects freeze on their current frame.
	/// </summary>
	private bool stopAll;

    public bool shouldPlayAppear = true;

    public enum EFFECT_STATE
    {
        FINISHED,
        APPEARING_NOT_VISIBLE,
        APPEARING_VISIBLE,
        DISAPPEARING_VISIBLE,
        DISAPPEATING_NOT_VISIBLE
    }

    protected FrameAnimation appearing = new FrameAnimation();
    public float appearTime = 1.5f;
    protected FrameAnimation disappearing = new FrameAnimation();
    /// <summary>
    /// Current effect phase. FINISHED is also the field's default value, so neither effect advances
    /// in FixedUpdate until appear() or disappear() is called.
    /// </summary>
    public EFFECT_STATE playingAppear;

    public virtual void Start()
    {
        enemyBase = GetComponent<EnemyBase>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        appearing.Init(appearingSprites, appearingFPS, false);
        disappearing.Init(disappearingSprites, disappearingFPS, false);

        if (shouldPlayAppear)
        {
           appear();
        }
        // This runs after appear(), so the enemy's own sprite shows emptyFrame while the effect
        // plays on the separate renderer.
        clearRenderer();
    }

    public virtual void Update()
    {
    }

    public virtual void FixedUpdate()
    {
		if (IsStopped ())
		{
			return;
		}
        // Holds the effect at frame 0 for appearTime seconds after appear(). With appearTime 1.5,
        // the animation starts 1.5 s after the call. The check also runs in the disappearing
        // states.
        if (Time.time - sTime < appearTime)
        {
            appearing.Reset();
            return;
        }
        if (playingAppear == EFFECT_STATE.APPEARING_NOT_VISIBLE || playingAppear == EFFECT_STATE.APPEARING_VISIBLE)
        {
            appearing.UpdateAnimation(appearEffectSpriteRenderer,-1);
            // Frame index 2 is the point where the enemy counts as visible, and the respawn sound
            // plays.
            if (appearing.getIndex() == 2)
            {
                playingAppear = EFFECT_STATE.APPEARING_VISIBLE;
				if (GetComponent<ChickenSpawning> () == null && SoundManager.instance)
				{
					SoundManager.instance.playSoundInRange ("enemy_respawn", transform.position, 0.8f, false, 1.0f, true);
				}
			}
            if (appearing.IsFinished())
            {
                playingAppear = EFFECT_STATE.FINISHED;
                
            }
        }
        else
        {
            if (playingAppear == EFFECT_STATE.DISAPPEARING_VISIBLE || playingAppear == EFFECT_STATE.DISAPPEATING_NOT_VISIBLE)
            {
				// A dead enemy does not advance the disappear animation.
				if (!GetComponent<EnemyBase> ().dead)
				{
					disappearing.UpdateAnimation (appearEffectSpriteRenderer, -1);
					// After a full disappear, an enemy on a path restarts that path's timing.
					if (disappearing.IsFinished() && enemyBase.onPath && enemyBase.onPath.path != null)
					{
						enemyBase.onPath.path.resetStartTime();
					}
				}
				// At frame 6 the enemy's own sprite is blanked, before the effect finishes.
				if (disappearing.getIndex() == 6)
				{
					clearRenderer();
					playingAppear = EFFECT_STATE.DISAPPEATING_NOT_VISIBLE;
				}
                if (disappearing.IsFinished())
                {
					// Destroying the whole object ends the disappear sequence, so disappear() is
					// one-way.
					Destroy (gameObject);
                }
            }
        }
    }

    public virtual void updateAnimation()
    {
    }
    public virtual void setAttackAnimation()
    {
    }
    public virtual void setShootingAnimation()
    {
    }
	public virtual void setTurningAnimation()
    {
    }
	public virtual void setIdleAnimation()
    {
    }
    public virtual void setStompAnimation()
    {
    }
    public virtual void setDyingAnimation()
    {
    }

	public virtual void SetDizzyWakeUpAnimation()
	{
	}
    public virtual void preJump()
    {
    }
    public virtual bool isStillStompable()
    {
        return true;
    }
    public virtual float getMult()
    {
        return 1;
    }

    public virtual void extraBackup()
    {

    }
    public virtual void extraReset()
    {

    }

    /// <summary>
    /// Restarts the appearTime delay, so isStillInvisible returns true again for that long.
    /// </summary>
    public virtual void appear()
    {
		sTime = Time.time;
        playingAppear = EFFECT_STATE.APPEARING_NOT_VISIBLE;
        appearing.Reset();
    }

    /// <summary>
    /// Does not touch sTime, so a call within appearTime of appear() is also held back by the
    /// FixedUpdate delay.
    /// </summary>
    public virtual void disappear()
    {
        playingAppear = EFFECT_STATE.DISAPPEARING_VISIBLE;
        disappearing.Reset();
    }

    public void clearRenderer()
    {
        // With no emptyFrame assigned, the current sprite is left as it is.
        if (emptyFrame != null)
        {
			spriteRenderer.sprite = emptyFrame;
        }
    }

    public bool isStillInvisible()
    {
        if (Time.time - sTime < appearTime)
        {
            return true;
        }
        return false;
    }
    public virtual void UseRealTimeForDyingAndStomped()
    {
    }

    public virtual void StopAll()
    {
        stopAll = true;
    }

    public virtual void ResumeAll()
    {
        stopAll = false;
    }

    protected bool IsStopped()
    {
        return stopAll;
    }
}
