/*
 * Golden-yolk variant of the default animator with its own rolling rate, an extra drop animation
 * and an airborne branch that uses only rolling and drop.
 */
using UnityEngine;

public class PlayerAnimatorGoldenYolk : PlayerAnimatorDefault
{
    /// <summary>
    /// Repeats the default setup without calling the base, with rolling at 24 frames per second
    /// instead of 30, then adds drop at 24 with a true flag.
    /// </summary>
    public override void RefreshCharacter()
    {
        PlayerInitAnimation(player.running, player.runningSprites, 26, true);
        PlayerInitAnimation(player.slide, player.slideSprites, 20, true);
        PlayerInitAnimation(player.jump, player.jumpSprites, 20, true);
        PlayerInitAnimation(player.fall, player.fallSprites, 20, true);
        PlayerInitAnimation(player.rolling, player.rollingSprites, 24, false);
        PlayerInitAnimation(player.death, player.deathSprites, player.deathFPS, false);
        PlayerInitAnimation(player.respawn, player.respawnSprites, player.respawnFPS, false);
        PlayerInitAnimation(player.finish, player.finishSprites, player.finishFPS, false);

        PlayerInitAnimation(player.drop, player.dropSprites, 24, true);
    }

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
            // In the air, rolling plays while IsSuperYolkVelocityAscending holds and drop plays
            // otherwise; jump, fall and PlayRollingAnimation are not consulted here.
            if (player.IsSuperYolkVelocityAscending())
            {
                player.UpdateAnim(player.rolling);
            }
            else
            {
                player.UpdateAnim(player.drop);
            }

            player.DeathColliderToOriginalSize();
        }
    }

    public override void ExtraResetRollingAnimation()
    {
        PlayerResetAnimation(player.rolling);
    }
}
