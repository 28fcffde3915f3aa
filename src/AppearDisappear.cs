/*
 * Plays a spawn effect and a despawn effect as frame animations on targetSpriteRenderer, and
 * tracks progress in EFFECT_STATE. appear() or disappear() rewinds one animation and sets the
 * state. FixedUpdate then advances that animation, marks the point where the object becomes
 * visible or hidden by frame index, and ends in FINISHED or by destroying the object. For
 * appearTime seconds after appear() (sTime), FixedUpdate only rewinds the appearing animation, and
 * isStillInvisible reports that same window.
 */
using UnityEngine;
using DG.Tweening;

public class AppearDisappear : MonoBehaviour
{
    public EFFECT_STATE state;
    public bool shouldPlayAppear;
    public SpriteRenderer targetSpriteRenderer;
    public SpriteRenderer spriteRenderer;
    public Sprite[] appearingSprites;
    public float appearTime = 1.5f;
    public int appearingFPS;
    public Sprite[] disappearingSprites;
    public int disappearingFPS;

    /// <summary>
    /// Start initialises both animations with the third argument false, so IsFinished can become
    /// true and the state machine can end.
    /// </summary>
    protected FrameAnimation appearing = new FrameAnimation();
    protected float sTime;
    protected FrameAnimation disappearing = new FrameAnimation();
    public Sprite emptyFrame;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        appearing.Init(appearingSprites, appearingFPS, false);
        disappearing.Init(disappearingSprites, disappearingFPS, false);
        if (shouldPlayAppear)
        {
            appear();
            if (GetComponent<Ghost>() != null)
            {
                GetComponent<Ghost>().showSprites();
            }
        }

        // The object's own sprite is emptied even when shouldPlayAppear has just started the
        // effect, so nothing shows until animation frames are drawn.
        clearRenderer();
    }

    /// <summary>
    /// The timing guard runs before any state check, so neither animation advances inside the
    /// window. With appearTime 1.5 and appear() at t=10, frames start advancing at t=11.5.
    /// </summary>
    public void FixedUpdate()
    {
        //Nur als Schutz
        if (Time.time - sTime < appearTime)
        {
            appearing.Reset();
            return;
        }

        if (state == EFFECT_STATE.APPEARING_NOT_VISIBLE || state == EFFECT_STATE.APPEARING_VISIBLE)
        {
            appearing.UpdateAnimation(targetSpriteRenderer);
            // Frame index 2 is where the spawn becomes visible. The respawn sound is skipped for
            // objects with ChickenSpawning and when no SoundManager instance exists.
            if (appearing.getIndex() == 2)
            {
                state = EFFECT_STATE.APPEARING_VISIBLE;
                if (GetComponent<ChickenSpawning>() == null && SoundManager.instance)
                {
                    SoundManager.instance.playSoundInRange("enemy_respawn", transform.position, 0.8f, false);
                }
            }

            if (appearing.IsFinished())
                state = EFFECT_STATE.FINISHED;
        }
        else if (state == EFFECT_STATE.DISAPPEARING_VISIBLE || state == EFFECT_STATE.DISAPPEATING_NOT_VISIBLE)
        {
            // While NewEnemyBase.dead is true, the disappearing animation is not advanced, so the
            // index and finish checks below keep seeing its current frame. A NewEnemyBase
            // component must be present on this object.
            if (!GetComponent<NewEnemyBase>().dead)
            {
                disappearing.UpdateAnimation(targetSpriteRenderer);

                // Am Ende des Disappearing werden die Projektile neu gestartet!
                if (disappearing.IsFinished() && GetComponent<OnPath>() != null && GetComponent<Bouncer>() != null && GetComponent<OnPath>().path != null)
                {
                    GetComponent<OnPath>().path.resetStartTime();
                }
            }

            // At frame index 6 the own renderer is emptied, and the state changes to one that
            // isVisible reports as hidden.
            if (disappearing.getIndex() == 6)
            {
                clearRenderer();
                state = EFFECT_STATE.DISAPPEATING_NOT_VISIBLE;
            }

            // Destroying the GameObject is how disappearing ends; the state never becomes FINISHED
            // on this path.
            if (disappearing.IsFinished())
                Destroy(this.gameObject);
        }
    }

    public void appear()
    {
        sTime = Time.time;
        state = EFFECT_STATE.APPEARING_NOT_VISIBLE;
        appearing.Reset();
    }

    public void disappear()
    {
        state = EFFECT_STATE.DISAPPEARING_VISIBLE;
        disappearing.Reset();
    }

    public void clearRenderer()
    {
        spriteRenderer.sprite = null;
    }

    public bool isStillInvisible()
    {
        if(Time.time - sTime < appearTime)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the two NOT_VISIBLE states count as hidden; FINISHED and both VISIBLE states return
    /// true.
    /// </summary>
    public bool isVisible()
    {
        if ((state == EFFECT_STATE.APPEARING_NOT_VISIBLE) || (state == EFFECT_STATE.DISAPPEATING_NOT_VISIBLE))
            return false;

        return true;
    }

    public enum EFFECT_STATE
    {
        FINISHED = 0,
        APPEARING_NOT_VISIBLE = 1,
        APPEARING_VISIBLE = 2,
        DISAPPEARING_VISIBLE = 3,
        DISAPPEATING_NOT_VISIBLE = 4
    }
}
