/*
 * Base for player animators. Init stores the player and then calls the subclass's
 * RefreshCharacter, so subclasses can rely on the player being set there. Subclasses supply the
 * per-state reset and update methods. The base maps the player's FrameAnimation fields back to
 * AnimState values and wraps FrameAnimation init, reset and update calls in helpers that can be
 * overridden. Optional hooks for attacks, transformations and rolling do nothing by default.
 */
using System;
using UnityEngine;

public abstract class PlayerAnimatorBase
{
    /// <summary>
    /// Values after FIREBLAST (attacks and transformations) are never returned by the base mapping;
    /// an override in a subclass has to produce them.
    /// </summary>
    public enum AnimState
    {
        NONE = 0,

        RUNNING = 1,

        JUMP_UP = 2,

        JUMP_DOWN = 3,

        ROLLING = 4,

        SLIDE = 5,

        DEATH = 6,

        RESPAWN = 7,

        FINISH = 8,

        DROP = 9,

        FIREBLAST = 10,

        DROPKICK = 11,

        PUNCH = 12,

        PILEDRIVER = 13,

        TRANSFORMATION_BIG_START = 14,

        TRANSFORMATION_BIG_FALLING = 15,

        TRANSFORMATION_BIG_GROUNDED = 16,

        TRANSFORMATION_SMALL_HIT = 17,

        TRANSFORMATION_SMALL_FALLING = 18,

        TRANSFORMATION_SMALL_GROUNDED = 19,

        Length
    }

    /// <summary>
    /// Null until Init runs; the IsPlayer...Finished checks dereference it, so they need Init to
    /// have run first.
    /// </summary>
    protected Player player;

    protected bool holdFrame = false;

    public abstract void RefreshCharacter();

    public abstract void ResetRollingAnimation();
    
    public abstract void UpdateDeathAnimation();

    public abstract void ResetRespawnAnimation();

    public abstract void UpdateRespawnAnimation();

    public abstract void UpdateFinishAnimation();

    public abstract void UpdateThisAnimation(FrameAnimation anim);

    public abstract void ResetDeathAnimation();

    public abstract void ResetFinishAnimation();

    public abstract void UpdateGraphics();

    public abstract void SetStickySlimeSprite();

    public abstract void SetIceSlideSprite();

    /// <summary>
    /// Checks the player's animations in a fixed order and returns the first one that Equals
    /// matches, or NONE if none match. A null frameAnim throws, because Equals is called on it.
    /// </summary>
    public virtual PlayerAnimatorBase.AnimState GetAnimStateByFrameAnimation(FrameAnimation frameAnim)
    {
        if (player == null)
        {
            return AnimState.NONE;
        }

        if (frameAnim.Equals(player.running))
        {
            return AnimState.RUNNING;
        }
        else if (frameAnim.Equals(player.slide))
        {
            return AnimState.SLIDE;
        }
        else if (frameAnim.Equals(player.jump))
        {
            return AnimState.JUMP_UP;
        }
        else if (frameAnim.Equals(player.fall))
        {
            return AnimState.JUMP_DOWN;
        }
        else if (frameAnim.Equals(player.rolling))
        {
            return AnimState.ROLLING;
        }
        else if (frameAnim.Equals(player.death))
        {
            return AnimState.DEATH;
        }
        else if (frameAnim.Equals(player.respawn))
        {
            return AnimState.RESPAWN;
        }
        else if (frameAnim.Equals(player.finish))
        {
            return AnimState.FINISH;
        }
        else if (frameAnim.Equals(player.drop))
        {
            return AnimState.DROP;
        }
        else if (frameAnim.Equals(player.fireblast))
        {
            return AnimState.FIREBLAST;
        }
        else
        {
            return AnimState.NONE;
        }
    }

    public void Init(Player _player)
    {
        this.player = _player;
        // Called after the assignment, so RefreshCharacter sees the new player.
        RefreshCharacter();
    }

    /// <summary>
    /// Empty hooks: subclasses may override them or not, and callers can invoke them on any
    /// animator.
    /// </summary>
    public virtual void ExtraResetRollingAnimation()
	{
    }

    public virtual void ResetAttackAnimations()
	{
    }

    public virtual void ResetTransformationAnimations()
	{
    }

    public virtual bool IsPlayerRollingFinished()
    {
        return player.rolling.IsFinished();
    }

    public virtual bool IsPlayerDeathFinished()
    {
        return player.death.IsFinished();
    }

    public virtual bool IsPlayerRespawnFinished()
    {
        return player.respawn.IsFinished();
    }

    protected void PlayerInitAnimation(FrameAnimation frameAnimation, Sprite[] sprites, float fps, bool loop)
    {
        frameAnimation.Init(sprites, fps, loop);
    }

    protected virtual void PlayerResetAnimation(FrameAnimation frameAnimation)
    {
        frameAnimation.Reset();
    }

    protected virtual void PlayerUpdateAnimation(FrameAnimation frameAnimation)
    {
        frameAnimation.UpdateAnimation();
    }

    protected virtual void PlayerUpdateAnimation(FrameAnimation frameAnimation, SpriteRenderer spriteRend)
    {
        // Forwards -1 as the holdFrame argument, so callers without a hold value share the
        // three-argument path.
        PlayerUpdateAnimation(frameAnimation, spriteRend, -1);
    }

    /// <summary>
    /// Inside this method, the holdFrame parameter shadows the field of the same name.
    /// </summary>
    protected virtual void PlayerUpdateAnimation(FrameAnimation frameAnimation, SpriteRenderer spriteRend, int holdFrame)
    {
        frameAnimation.UpdateAnimation(spriteRend, holdFrame);
    }
}
