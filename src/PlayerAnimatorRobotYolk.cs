/*
 * Robot-yolk variant that draws a second sprite, a head, on its own renderer over the default body
 * animations. Each of the running, slide, jump, fall and rolling body animations maps to a head
 * animation in an open or closed variant chosen by IsRobotHeadOpen, while death, respawn, finish
 * and fireblast hide the head. A fireblast animation takes priority over the default state choice
 * while the player is firing fruit.
 */
using UnityEngine;

public class PlayerAnimatorRobotYolk : PlayerAnimatorDefault
{
    /// <summary>
    /// The base sets up the body animations first; each head state then gets an open and a closed
    /// animation at the same rate and flag as its body state, plus fireblast at 25.
    /// </summary>
    public override void RefreshCharacter()
    {
        base.RefreshCharacter();

        PlayerInitAnimation(player.robotHeadOpenRunning, player.robotHeadOpenRunningSprites, 26, true);
        PlayerInitAnimation(player.robotHeadCloseRunning, player.robotHeadCloseRunningSprites, 26, true);

        PlayerInitAnimation(player.robotHeadOpenJump, player.robotHeadOpenJumpSprites, 20, true);
        PlayerInitAnimation(player.robotHeadCloseJump, player.robotHeadCloseJumpSprites, 20, true);

        PlayerInitAnimation(player.robotHeadOpenFall, player.robotHeadOpenFallSprites, 20, true);
        PlayerInitAnimation(player.robotHeadCloseFall, player.robotHeadCloseFallSprites, 20, true);

        PlayerInitAnimation(player.robotHeadOpenRolling, player.robotHeadOpenRollingSprites, 30, false);
        PlayerInitAnimation(player.robotHeadCloseRolling, player.robotHeadCloseRollingSprites, 30, false);

        PlayerInitAnimation(player.robotHeadOpenSlide, player.robotHeadOpenSlideSprites, 20, true);
        PlayerInitAnimation(player.robotHeadCloseSlide, player.robotHeadCloseSlideSprites, 20, true);

        PlayerInitAnimation(player.fireblast, player.fireblastSprites, 25, true);
    }

    /// <summary>
    /// Body first, then the head from the same animation, so the head follows whichever body
    /// animation was drawn.
    /// </summary>
    public override void UpdateThisAnimation(FrameAnimation anim)
    {
        PlayerUpdateAnimation(anim, player.spriteRenderer);
        UpdateHeadAnimation(anim);
    }

    public override void SetStickySlimeSprite()
    {
        base.SetStickySlimeSprite();

        UpdateHeadAnimation(player.running, 0);
    }

    public override void SetIceSlideSprite()
    {
        base.SetIceSlideSprite();

        UpdateHeadAnimation(player.running, 7);
    }

    #region Update Animations
    /// <summary>
    /// holdFrame is passed straight to PlayerUpdateAnimation: -1 by default, 0 or 7 from the sprite
    /// setters. Each check compares the given animation with one of the player's body animations;
    /// if it matches none of the five, drop for example, the head is neither enabled nor disabled
    /// and keeps its previous state.
    /// </summary>
    private void UpdateHeadAnimation(FrameAnimation anim, int holdFrame = -1)
    {
        if (!IsAnimUsingRobotHead(anim))
        {
            player.DisableRobotHead();
            return;
        }

        if (anim.Equals(player.running))
        {
            player.EnableRobotHead();
            PlayerUpdateAnimation(GetRobotHeadAnimation(AnimState.RUNNING), player.robotHeadSpriteRenderer, holdFrame);
        }

        if (anim.Equals(player.slide))
        {
            player.EnableRobotHead();
            PlayerUpdateAnimation(GetRobotHeadAnimation(AnimState.SLIDE), player.robotHeadSpriteRenderer, holdFrame);
        }

        if (anim.Equals(player.jump))
        {
            player.EnableRobotHead();
            PlayerUpdateAnimation(GetRobotHeadAnimation(AnimState.JUMP_UP), player.robotHeadSpriteRenderer, holdFrame);
        }

        if (anim.Equals(player.fall))
        {
            player.EnableRobotHead();
            PlayerUpdateAnimation(GetRobotHeadAnimation(AnimState.JUMP_DOWN), player.robotHeadSpriteRenderer, holdFrame);
        }

        if (anim.Equals(player.rolling))
        {
            player.EnableRobotHead();
            PlayerUpdateAnimation(GetRobotHeadAnimation(AnimState.ROLLING), player.robotHeadSpriteRenderer, holdFrame);
        }
    }

    public override void UpdateRespawnAnimation()
    {
        // The base draws only the body through PlayerUpdateAnimation and never runs
        // UpdateHeadAnimation, so the head must be hidden here; the same holds for finish and
        // death below.
        base.UpdateRespawnAnimation(); // It will update player.respawn animation

        player.DisableRobotHead();
    }

    public override void UpdateFinishAnimation()
    {
        base.UpdateFinishAnimation(); // It will update player.finish animation

        player.DisableRobotHead();
    }

    public override void UpdateDeathAnimation()
    {
        base.UpdateDeathAnimation(); // It will update player.death animation

        player.DisableRobotHead();
    }
    #endregion Update Animations

    public override void UpdateGraphics()
    {
        // Fireblast goes through UpdateThisAnimation, whose head step disables the head because
        // IsAnimUsingRobotHead rejects fireblast; the return skips the default state choice.
        if (player.IsFiringFruit())
        {
            UpdateThisAnimation(player.fireblast);
            return;
        }

        base.UpdateGraphics();
    }

    private bool IsAnimUsingRobotHead(FrameAnimation frameAnim)
    {
        if (frameAnim.Equals(player.death) || frameAnim.Equals(player.respawn) || frameAnim.Equals(player.finish) || frameAnim.Equals(player.fireblast))
            return false;
        return true;
    }

    private FrameAnimation GetRobotHeadAnimation(AnimState animState)
    {
        // Unknown states fall through to the running pair. IsRobotHeadOpen is read on every call,
        // so the head can switch between open and closed variants within one state.
        switch (animState)
        {
            case AnimState.RUNNING:
            default:
                return player.IsRobotHeadOpen() ? player.robotHeadOpenRunning : player.robotHeadCloseRunning;
            case AnimState.JUMP_UP:
                return player.IsRobotHeadOpen() ? player.robotHeadOpenJump : player.robotHeadCloseJump;
            case AnimState.JUMP_DOWN:
                return player.IsRobotHeadOpen() ? player.robotHeadOpenFall : player.robotHeadCloseFall;
            case AnimState.ROLLING:
                return player.IsRobotHeadOpen() ? player.robotHeadOpenRolling : player.robotHeadCloseRolling;
            case AnimState.SLIDE:
                return player.IsRobotHeadOpen() ? player.robotHeadOpenSlide : player.robotHeadCloseSlide;
        }
    }
}
