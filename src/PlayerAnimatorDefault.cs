/*
 * Drives the default character's sprite animations from the player's movement state.
 * RefreshCharacter sets up each FrameAnimation held on the player, the Reset and Update overrides
 * hand one animation to the base helpers, and UpdateGraphics picks which animation the player
 * draws this frame. Both yolk animators extend this class and reuse these methods through base
 * calls.
 */
using UnityEngine;

public class PlayerAnimatorDefault : PlayerAnimatorBase
{

    /// <summary>
    /// Running, slide, jump and fall get fixed rates and a true flag; rolling gets 30 frames per
    /// second, and death, respawn and finish take their rates from the player's fields, all with a
    /// false flag.
    /// </summary>
    public override void RefreshCharacter()
    {
        PlayerInitAnimation(player.running, player.runningSprites, 26, true);
        PlayerInitAnimation(player.slide, player.slideSprites, 20, true);
        PlayerInitAnimation(player.jump, player.jumpSprites, 20, true);
        PlayerInitAnimation(player.fall, player.fallSprites, 20, true);
        PlayerInitAnimation(player.rolling, player.rollingSprites, 30, false);
        PlayerInitAnimation(player.death, player.deathSprites, player.deathFPS, false);
        PlayerInitAnimation(player.respawn, player.respawnSprites, player.respawnFPS, false);
        PlayerInitAnimation(player.finish, player.finishSprites, player.finishFPS, false);
    }

    #region Update Animations
    public override void ResetRollingAnimation()
    {
        PlayerResetAnimation(player.rolling);
    }

    public override void UpdateDeathAnimation()
    {
        PlayerUpdateAnimation(player.death, player.spriteRenderer);
    }

    public override void ResetRespawnAnimation()
    {
        PlayerResetAnimation(player.respawn);
    }

    public override void UpdateRespawnAnimation()
    {
        PlayerUpdateAnimation(player.respawn, player.spriteRenderer);
    }

    public override void UpdateFinishAnimation()
    {
        PlayerUpdateAnimation(player.finish, player.spriteRenderer);
    }
    #endregion Update Animations

    public override void UpdateThisAnimation(FrameAnimation anim)
    {
        PlayerUpdateAnimation(anim, player.spriteRenderer);
    }

    public override void ResetDeathAnimation()
    {
        PlayerResetAnimation(player.death);       
    }

    public override void ResetFinishAnimation()
    {
        PlayerResetAnimation(player.finish);
    }

    /// <summary>
    /// Both sprite setters draw the running animation with a fixed third argument, 0 here and 7 in
    /// SetIceSlideSprite.
    /// </summary>
    public override void SetStickySlimeSprite()
    {
        PlayerUpdateAnimation(player.running, player.spriteRenderer, 0);
    }

    public override void SetIceSlideSprite()
    {
        PlayerUpdateAnimation(player.running, player.spriteRenderer, 7);
    }

    /// <summary>
    /// Checked in order, so the first match wins: grounded with full jump allowance and not stuck
    /// runs and clears pitchCount; otherwise sliding; otherwise airborne, where an unfinished
    /// rolling animation with PlayRollingAnimation set beats jump while ascending and fall
    /// otherwise. Every branch restores the death collider's size.
    /// </summary>
    public override void UpdateGraphics()
    {
        if (player.bottomColliding && player.IsJumpAllowanceAtMax() && !player.Stuck)
        {
            player.pitchCount = 0;

            player.UpdateAnim(player.running);
            player.DeathColliderToOriginalSize();
        }
        else if (player.IsSliding())
        {
            player.UpdateAnim(player.slide);
            player.DeathColliderToOriginalSize();
        }
        else
        {
            if (!IsPlayerRollingFinished() && player.PlayRollingAnimation)
            {
                player.UpdateAnim(player.rolling);
            }
            else if (player.IsVelocityAscending())
            {
                player.UpdateAnim(player.jump);
            }
            else
            {
                player.UpdateAnim(player.fall);
            }

            player.DeathColliderToOriginalSize();
        }
    }
}
