/*
 * A laser turret that cycles through INACTIVE, APPEARING, ANNIHILATING and DISAPPEARING, then back
 * to INACTIVE. appear() starts a cycle only from INACTIVE. Once the opening frames finish, the
 * blast and back blast start and the loop sound plays. Firing ends when the gun's path segment has
 * been traversed, after three seconds when there is no moving path, or when the player is dying or
 * respawning; the closing frames then stop the blasts. Every physics step also places the gun on
 * its OnPath path plus offset and localOffset, or at offset alone when it has no moving path.
 */
using System;
using UnityEngine;

public class LaserGun : MonoBehaviour
{
    protected enum STATE
    {
        INACTIVE, APPEARING, ANNIHILATING, DISAPPEARING
    }
    protected STATE state;
    protected SpriteRenderer sr;

    protected float startTime;
    protected float progress;

    public GameObject blast;
    public GameObject backBlast;
    public GameObject blastDisappear;

    public Sprite[] appearingSprites;
    public int appearingFPS;
    public Sprite[] annihilatingSprites;
    public int annihilatingFPS;
    public Sprite[] disappearingSprites;
    public int disappearingFPS;

    public Vector2 offset;
    public Vector2 localOffset;

    protected FrameAnimation appearing = new FrameAnimation();
    protected FrameAnimation annihilating = new FrameAnimation();
    protected FrameAnimation disappearing = new FrameAnimation();

    #region Inspector utilities
    /// <summary>
    /// These context-menu helpers reorder the frame arrays by sprite name with numbers compared by
    /// value, so a name ending in 2 precedes one ending in 10.
    /// </summary>
    [ContextMenu("Sort appearing Sprites")]
    private void sort1()
    {
        Array.Sort(appearingSprites, new AlphanumComparatorFast());
    }
    [ContextMenu("Sort annihilating Sprites")]
    private void sort2()
    {
        Array.Sort(annihilatingSprites, new AlphanumComparatorFast());
    }
    [ContextMenu("Sort disappearing Sprites")]
    private void sort3()
    {
        Array.Sort(disappearingSprites, new AlphanumComparatorFast());
    }
    #endregion

    private void Start()
    {
        startTime = Time.time;

        sr = GetComponent<SpriteRenderer>();

        state = STATE.INACTIVE;

        appearing.Init(appearingSprites, appearingFPS, false);
        annihilating.Init(annihilatingSprites, annihilatingFPS, true);
        disappearing.Init(disappearingSprites, disappearingFPS, false);

        // The blast's collider starts disabled and is switched on only when the firing phase
        // begins.
        if (blast)
        {
            blast.GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    /// <summary>
    /// Time.time at which firing began, used for the three-second cutoff when the gun has no moving
    /// path.
    /// </summary>
    private float annihilationStartTime;

    private void FixedUpdate()
    {
        OnPath path = GetComponent<OnPath>();

        // Follow the OnPath or stay still, depending of the state
        if (state == STATE.INACTIVE)
        {
            // A path counts only when it exists and has non-zero speed. Resetting its start time
            // every step holds the gun at whatever getPosition reports right after a reset,
            // instead of letting it advance while idle.
            if (path != null && path.path != null && path.path.speed != 0.0f)
            {
                path.path.resetStartTime();

                Vector3 pos = new Vector3(path.path.getPosition().x + offset.x + localOffset.x, path.path.getPosition().y + offset.y + localOffset.y, 0.0f);
                transform.localPosition = pos;
            }
            else
            {
                Vector3 pos = new Vector3(offset.x, offset.y, 0.0f);
                transform.localPosition = pos;
            }
        }
        else if (state == STATE.APPEARING)
        {
            appearing.UpdateAnimation(sr);

            if (appearing.IsFinished())
            {
                // Switching to firing restarts that animation, resets progress to 0 for the path
                // walk, and turns on the blast's collider together with its animation.
                state = STATE.ANNIHILATING;
                SoundManager.instance.playSoundInRange("laser_loop", transform.position, 0.8f, true, 1f, true);
                annihilating.Reset();

                progress = 0;
                annihilationStartTime = Time.time;

                if (blast)
                {
                    blast.GetComponent<AnimatedElement>().start();
                    blast.GetComponent<BoxCollider2D>().enabled = true;
                }
                if (backBlast)
                {
                    backBlast.GetComponent<AnimatedElement>().start();
                }
            }

            if (path != null && path.path != null && path.path.speed != 0.0f)
            {
                path.path.resetStartTime();

                Vector3 pos = new Vector3(path.path.getPosition().x + offset.x + localOffset.x, path.path.getPosition().y + offset.y + localOffset.y, 0.0f);
                transform.localPosition = pos;
            }
            else
            {
                Vector3 pos = new Vector3(offset.x, offset.y, 0.0f);
                transform.localPosition = pos;
            }
        }
        else if (state == STATE.ANNIHILATING)
        {
            annihilating.UpdateAnimation(sr);

            if (path != null && path.path != null && path.path.speed != 0.0f)
            {
                // progress counts physics steps since firing began and serves as the position
                // along segment 0, so the gun moves one unit of progress per step until the
                // segment reports finished.
                Vector3 pos = new Vector3(path.path.getPositionOnSegment(progress, 0).x +
                                          offset.x + localOffset.x, path.path.getPositionOnSegment(progress, 0).y +
                                          offset.y + localOffset.y, 0.0f);
                transform.localPosition = pos;

                if (path.path.isPositionOnSegmentFinished(progress, 0))
                {
                    SoundManager.instance.stopSound("laser_loop");
                    SoundManager.instance.playSoundInRange("laser_finish", transform.position, 0.8f, false, 1f, true);
                    state = STATE.DISAPPEARING;
                    disappearing.Reset();

                    if (blastDisappear)
                    {
                        blastDisappear.GetComponent<AnimatedElement>().start();
                    }
                }

                // The increment comes after the finish check, so that check sees the same value
                // used for this step's position.
                progress += 1f;

            }
            else if (Time.time - annihilationStartTime > 3.0f && !IsInvoking("disappear"))
            {
                // With no moving path, the beam lasts three seconds and disappear runs half a
                // second after that.
                SoundManager.instance.stopSound("laser_loop");
                SoundManager.instance.playSoundInRange("laser_finish", transform.position, 0.8f, false, 1f, true);

                // This branch runs once while the disappear call is pending; disappear ignores
                // repeats once DISAPPEARING.
                Invoke("disappear", 0.5f);
            }
            
            // Player death or respawn cuts the beam short the same way, and IsInvoking keeps the
            // call from being scheduled twice.
            if ((Player.instance.dying || Player.instance.respawning) && !IsInvoking("disappear"))
            {
                SoundManager.instance.stopSound("laser_loop");
                SoundManager.instance.playSoundInRange("laser_finish", transform.position, 0.8f, false, 1f, true);

                Invoke("disappear", 0.5f);
            }
        }
        else if (state == STATE.DISAPPEARING)
        {
            disappearing.UpdateAnimation(sr);

            // The blasts are stopped on every step while the closing animation is at frame 0 or 1,
            // so they end as the closing frames begin.
            if (disappearing.getIndex() <= 1)
            {
                if (blast)
                {
                    killBlast();
                }
                if (backBlast)
                {
                    backBlast.GetComponent<AnimatedElement>().stop();
                }
            }

            if (disappearing.IsFinished())
            {
                // Back in INACTIVE, appear can start a new cycle.
                state = STATE.INACTIVE;
            }
        }
    }

    /// <summary>
    /// Stops the blast animation and disables its collider; it does nothing when no blast is
    /// assigned.
    /// </summary>
    public void killBlast()
    {
        if (blast)
        {
            blast.GetComponent<AnimatedElement>().stop();
            blast.GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    public void disappear()
    {
        // Once closing has begun, further calls do nothing. This method stops the loop sound, and
        // callers play the finishing sound themselves.
        if (state != STATE.DISAPPEARING)
        {
            SoundManager.instance.stopSound("laser_loop");

            state = STATE.DISAPPEARING;
            disappearing.Reset();

            if (blastDisappear)
            {
                blastDisappear.GetComponent<AnimatedElement>().start();
            }
        }
    }

    public void appear()
    {
        // Calls outside INACTIVE are ignored, which lets LaserGunController call this on every
        // physics step while the player is in range.
        if (state == STATE.INACTIVE)
        {
            SoundManager.instance.playSound("laser_start");

            state = STATE.APPEARING;
            appearing.Reset();
            progress = 0;
        }
    }

    private void OnEnable()
    {
        // sr is still null on the first enable because Start has not run yet; on later enables,
        // clearing the sprite hides the last shown frame.
        if (sr != null)
        {
            sr.sprite = null;
        }

        // Re-enabling always returns the gun to INACTIVE with the blast off, whatever state it was
        // in when disabled.
        state = STATE.INACTIVE;
        progress = 0;

        killBlast();
    }
}
