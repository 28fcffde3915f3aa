/*
 * Plays frame animations for a walking enemy, choosing one each physics step from the shared enemy
 * state. Finished non-looping clips write nextState back into that state, and the stomp and
 * wake-up clips also call back into the enemy. The public Swap and set methods replace or restart
 * individual clips and are called by enemy logic, for example when a trigger swaps the idle
 * frames. Playback waits until the appear time has passed and the appear effect is visible.
 */
using UnityEngine;

public class EnemyAnimWalking : EnemyAnimBase
{
    float startTime;
    protected FrameAnimation dying = new FrameAnimation();
    public Sprite[] dyingSprites;
    public int dyingFPS;

    protected FrameAnimation stomped = new FrameAnimation();
    public Sprite[] stompedSprites;
    public int stompedFPS;

    public Sprite[] walkingSprites;
    public int walkingFPS;
    protected FrameAnimation walking = new FrameAnimation();
    public FrameAnimation Walking
    {
        get { return walking; }
    }

    public Sprite[] turningSprites;
    public int turningFPS;
    protected FrameAnimation turning = new FrameAnimation();
    public bool looping = true;

    public Sprite[] idleSprites;
    public int idleFPS;
    protected FrameAnimation idle = new FrameAnimation();

    public Sprite[] dizzySprites;
    public int dizzyFPS;
    protected FrameAnimation dizzy = new FrameAnimation();

    public Sprite[] dizzyWakeSprites;
    public int dizzyWakeFPS;
    protected FrameAnimation dizzyWakeUp = new FrameAnimation();

    public EnemyBase.STATE nextState;

    public GameObject stompEffectPrefab;
    public Vector3 stompEffectOffset;

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        startTime = Time.time;
        turning.Init(turningSprites, turningFPS, false);
        walking.Init(walkingSprites, walkingFPS, true);
        dying.Init(dyingSprites, dyingFPS, false);
        // Stomped is the only clip set up with a fourth Init argument.
        stomped.Init(stompedSprites, stompedFPS, false, true);
        idle.Init(idleSprites, idleFPS, looping);
        dizzy.Init(dizzySprites, dizzyFPS, true);
        dizzyWakeUp.Init(dizzyWakeSprites, dizzyWakeFPS, false);
    }

    // Update is called once per frame
    public override void FixedUpdate()
    {
        // A stopped animator also skips the base update, so the appear effect does not advance
        // either.
        if (IsStopped())
        {
            return;
        }

        base.FixedUpdate();
        // Until appearTime has passed since sTime, no state clip advances and the sprite keeps
        // whatever the base update drew.
        if (Time.time - sTime < appearTime)
        {
            return;
        }
        if (playingAppear == EnemyAnimBase.EFFECT_STATE.APPEARING_NOT_VISIBLE
            || playingAppear == EnemyAnimBase.EFFECT_STATE.DISAPPEATING_NOT_VISIBLE)
        {
            return;
        }
        if (enemyBase.state == EnemyBase.STATE.WALKING)
        {
            // A looping walk never finishes here, so only a non-looping walk hands control to
            // nextState.
            if (walking.IsFinished() && walking.Looping == false)
            {
                enemyBase.state = nextState;
            }
            else
            {
                walking.UpdateAnimation(spriteRenderer);
            }
        }
        else if (enemyBase.state == EnemyBase.STATE.STOMPED)
        {
            stomped.UpdateAnimation(spriteRenderer);
            // Stomp ends from the animation side: the enemy's endStomped runs once the clip
            // finishes.
            if (stomped.IsFinished())
            {
                enemyBase.endStomped();
            }
        }
        else if (enemyBase.state == EnemyBase.STATE.DYING)
        {
            // Dying has no exit here; the clip plays and holds, and any later change is left to
            // other code.
            dying.UpdateAnimation(spriteRenderer);
        }
        else if (enemyBase.state == EnemyBase.STATE.TURNING)
        {
            // The finished check comes before the update, so the state changes on the step after
            // the last frame is shown.
            if (turning.IsFinished())
            {
                enemyBase.state = nextState;
            }
            else
            {
                turning.UpdateAnimation(spriteRenderer);
            }
        }
        else if (enemyBase.state == EnemyBase.STATE.IDLE)
        {
            if (idle.IsFinished() && idle.Looping == false)
            {
                enemyBase.state = nextState;
            }
            else
            {
                idle.UpdateAnimation(spriteRenderer);
            }
        }
        else if (enemyBase.state == EnemyBase.STATE.DIZZY)
        {
            // Dizzy loops with no exit here; leaving it needs SetDizzyWakeUpAnimation and a change
            // to DIZZY_WAKEUP from elsewhere.
            dizzy.UpdateAnimation(spriteRenderer);
        }
        else if (enemyBase.state == EnemyBase.STATE.DIZZY_WAKEUP)
        {
            if (dizzyWakeUp.IsFinished())
            {
                // Walking, turning, idle and wake-up all share the single nextState field, so it
                // must be set before one of those clips ends.
                enemyBase.state = nextState;
                enemyBase.EndMuscleYolkDizzy();
            }
            else
            {
                dizzyWakeUp.UpdateAnimation(spriteRenderer);
            }
        }
    }

    public void SwapWalkSprites(Sprite[] newSprites, int fps, bool loop)
    {
        // Reset runs before Init on the same animation object, so playback restarts on the new
        // frames.
        walking.Reset();
        walking.Init(newSprites, fps, loop);
    }

    public void SwapWalkSprites(Sprite[] newSprites, int fps)
    {
        walking.Reset();
        walking.Init(newSprites, walkingFPS, true);
    }

    public void SwapTurnSprites(Sprite[] newSprites, int fps)
    {
        turning.Reset();
        turning.Init(newSprites, fps, false);
    }

    public void SwapIdleSprites(Sprite[] newSprites, int fps)
    {
        // The two-argument form always loops, so an idle swapped this way never finishes on its
        // own.
        SwapIdleSprites(newSprites, fps, true);
    }

    public void SwapIdleSprites(Sprite[] newSprites, int fps, bool loop)
    {
        idle.Reset();
        idle.Init(newSprites, fps, loop);
    }

    public override void setStompAnimation()
    {
        stomped.Reset();
        // Each stomp also spawns one effect at the enemy position plus stompEffectOffset; the clip
        // itself advances only while the state is STOMPED.
        Instantiate(stompEffectPrefab, transform.position + stompEffectOffset, Quaternion.identity);
    }

    public override void setIdleAnimation()
    {
        // These set methods only restart a clip; it plays once the enemy state selects it in
        // FixedUpdate.
        idle.Reset();
    }

    public override void setTurningAnimation()
    {
        turning.Reset();
    }

    public override void setDyingAnimation()
    {
        dying.Reset();
    }

    public override void SetDizzyWakeUpAnimation()
    {
        dizzyWakeUp.Reset();
    }

    public override void UseRealTimeForDyingAndStomped()
    {
        // Only the stomped and dying clips get ActivateRealTime; the other clips are left as they
        // are.
        stomped.ActivateRealTime();
        dying.ActivateRealTime();
    }
}
