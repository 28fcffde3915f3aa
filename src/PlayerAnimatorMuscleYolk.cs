/*
 * Looks up the animation state of each of the player's frame animations and, while the player is
 * in its small form, swaps each animation for its small counterpart. Reset, update and finished
 * checks all go through GetMuscleStateAnimation, so calls that name the big-form fields drive the
 * small-form ones while small. Each graphics update shows the transformation animation first, then
 * the attack animation, and only otherwise defers to the base animator. RefreshCharacter adds the
 * attack, transformation and small-form sprite sets on top of what the base sets up.
 */
using UnityEngine;

public class PlayerAnimatorMuscleYolk : PlayerAnimatorDefault
{
    /// <summary>
    /// Maps an animation object back to its state. A big-form field and its small counterpart both
    /// give the same state, so either can be passed in. Checks run in order and the first Equals
    /// match wins. With no player, or no match, the result is NONE.
    /// </summary>
    public override AnimState GetAnimStateByFrameAnimation(FrameAnimation frameAnim)
    {
        if (player == null)
        {
            return AnimState.NONE;
        }

        if (frameAnim.Equals(player.running) || frameAnim.Equals(player.smallYolkRunning))
        {
            return AnimState.RUNNING;
        }

        if (frameAnim.Equals(player.slide) || frameAnim.Equals(player.smallYolkSlide))
        {
            return AnimState.SLIDE;
        }

        if (frameAnim.Equals(player.jump) || frameAnim.Equals(player.smallYolkJump))
        {
            return AnimState.JUMP_UP;
        }

        if (frameAnim.Equals(player.fall) || frameAnim.Equals(player.smallYolkFall))
        {
            return AnimState.JUMP_DOWN;
        }

        if (frameAnim.Equals(player.rolling) || frameAnim.Equals(player.smallYolkRolling))
        {
            return AnimState.ROLLING;
        }

        if (frameAnim.Equals(player.death) || frameAnim.Equals(player.smallYolkDeath))
        {
            return AnimState.DEATH;
        }

        if (frameAnim.Equals(player.respawn) || frameAnim.Equals(player.smallYolkRespawn))
        {
            return AnimState.RESPAWN;
        }

        if (frameAnim.Equals(player.finish) || frameAnim.Equals(player.smallYolkFinish))
        {
            return AnimState.FINISH;
        }

        // Attack and transformation animations have no small-form versions, so each maps from a
        // single field.
        if (frameAnim.Equals(player.dropkick))
        {
            return AnimState.DROPKICK;
        }

        if (frameAnim.Equals(player.punch))
        {
            return AnimState.PUNCH;
        }

        if (frameAnim.Equals(player.piledriver))
        {
            return AnimState.PILEDRIVER;
        }

        if (frameAnim.Equals(player.transformationBigStart))
        {
            return AnimState.TRANSFORMATION_BIG_START;
        }

        if (frameAnim.Equals(player.transformationBigFalling))
        {
            return AnimState.TRANSFORMATION_BIG_FALLING;
        }

        if (frameAnim.Equals(player.transformationBigGrounded))
        {
            return AnimState.TRANSFORMATION_BIG_GROUNDED;
        }

        if (frameAnim.Equals(player.transformationSmallHit))
        {
            return AnimState.TRANSFORMATION_SMALL_HIT;
        }

        if (frameAnim.Equals(player.transformationSmallFalling))
        {
            return AnimState.TRANSFORMATION_SMALL_FALLING;
        }

        if (frameAnim.Equals(player.transformationSmallGrounded))
        {
            return AnimState.TRANSFORMATION_SMALL_GROUNDED;
        }

        // A NONE here makes the small and big tables below fall back to their running animation.
        return AnimState.NONE;
    }

    /// <summary>
    /// Runs the base setup first, then registers the attack, transformation and small-form
    /// animations from their sprite arrays. Only small running, slide, jump and fall get true as
    /// the last argument.
    /// </summary>
    public override void RefreshCharacter()
    {
        base.RefreshCharacter();

        // ATTACKS.
        PlayerInitAnimation(player.dropkick, player.dropkickSprites, 25, false);
        PlayerInitAnimation(player.punch, player.punchSprites, 25, false);
        PlayerInitAnimation(player.piledriver, player.piledriverSprites, 60, false);

        // TRANSFORMATION.
        PlayerInitAnimation(player.transformationBigStart, player.transformationBigStartSprites, 25, false);
        PlayerInitAnimation(player.transformationBigFalling, player.transformationBigFallingSprites, 25, false);
        PlayerInitAnimation(player.transformationBigGrounded, player.transformationBigGroundedSprites, 25, false);
        PlayerInitAnimation(player.transformationSmallHit, player.transformationSmallHitSprites, 25, false);
        PlayerInitAnimation(player.transformationSmallFalling, player.transformationSmallFallingSprites, 25, false);
        PlayerInitAnimation(player.transformationSmallGrounded, player.transformationSmallGroundedSprites, 25, false);

        // SMALL.
        PlayerInitAnimation(player.smallYolkRunning, player.smallYolkRunningSprites, 26, true);
        PlayerInitAnimation(player.smallYolkSlide, player.smallYolkSlideSprites, 20, true);
        PlayerInitAnimation(player.smallYolkJump, player.smallYolkJumpSprites, 20, true);
        PlayerInitAnimation(player.smallYolkFall, player.smallYolkFallSprites, 20, true);
        PlayerInitAnimation(player.smallYolkRolling, player.smallYolkRollingSprites, 30, false);
        PlayerInitAnimation(player.smallYolkDeath, player.smallYolkDeathSprites, 25, false);
        PlayerInitAnimation(player.smallYolkRespawn, player.smallYolkRespawnSprites, 25, false);
        PlayerInitAnimation(player.smallYolkFinish, player.smallYolkFinishSprites, 25, false);
    }

    // ANIMATIONS.

    // Transformation.
    private FrameAnimation GetCurrentTransformationAnimation()
    {
        // Comparing player with false uses Unity's object-to-bool conversion, so a missing or
        // destroyed player gives null. A target state of NONE, or any unlisted value, also gives
        // null.
        if (player == false) return null;

        switch (player.muscleYolkTargetState)
        {
            default:
            case MuscleYolk.TransformationState.NONE:
                break;
            case MuscleYolk.TransformationState.BIG:
                return GetCurrentTransformationBigAnimation();
            case MuscleYolk.TransformationState.SMALL:
                return GetCurrentTransformationSmallAnimation();
        }

        return null;
    }

    private FrameAnimation GetCurrentTransformationBigAnimation()
    {
        // Any big state other than START and GROUNDED falls through to the falling animation.
        switch (player.muscleYolkBigState)
        {
            case MuscleYolk.BigState.START:
                return player.transformationBigStart;
            default:
            case MuscleYolk.BigState.FALLING:
                return player.transformationBigFalling;
            case MuscleYolk.BigState.GROUNDED:
                return player.transformationBigGrounded;
        }
    }

    private FrameAnimation GetCurrentTransformationSmallAnimation()
    {
        // In the same way, any small state other than HIT and GROUNDED shows the falling
        // animation.
        switch (player.muscleYolkSmallState)
        {
            case MuscleYolk.SmallState.HIT:
                return player.transformationSmallHit;
            default:
            case MuscleYolk.SmallState.FALLING:
                return player.transformationSmallFalling;
            case MuscleYolk.SmallState.GROUNDED:
                return player.transformationSmallGrounded;
        }
    }

    // Attack.
    private FrameAnimation GetCurrentAttackAnimation()
    {
        // Gives the animation for the current attack. It returns null when there is no player or
        // the attack is NONE or unlisted.
        if (player == false) return null;

        switch (player.muscleYolkCurrentAttack)
        {
            default:
            case MuscleYolk.Attack.NONE:
                break;
            case MuscleYolk.Attack.DROPKICK:
                return player.dropkick;
            case MuscleYolk.Attack.PUNCH:
                return player.punch;
            case MuscleYolk.Attack.PILEDRIVER:
                return player.piledriver;
        }

        return null;
    }

    // GRAPHICS.
    public override void UpdateGraphics()
    {
        // Transformation outranks attacking. If both are true, only the transformation animation
        // is updated, and the normal base animation runs only when neither is.
        if (player.IsMuscleYolkTransforming())
        {
            UpdateThisAnimation(GetCurrentTransformationAnimation());
            return;
        }

        if (player.IsMuscleYolkAttacking())
        {
            UpdateThisAnimation(GetCurrentAttackAnimation());
            return;
        }

        // normal
        base.UpdateGraphics();
    }

    /// <summary>
    /// Each reset goes through the PlayerResetAnimation override. Attacks map to themselves in both
    /// form tables, so the same objects are reset in either form.
    /// </summary>
    public override void ResetAttackAnimations()
    {
        // Attack.
        PlayerResetAnimation(player.dropkick);
        PlayerResetAnimation(player.punch);
        PlayerResetAnimation(player.piledriver);
    }

    public override void ResetTransformationAnimations()
    {
        // Transformation animations also resolve to themselves in either form, so all six are
        // reset directly.
        PlayerResetAnimation(player.transformationBigStart);
        PlayerResetAnimation(player.transformationBigFalling);
        PlayerResetAnimation(player.transformationBigGrounded);
        PlayerResetAnimation(player.transformationSmallHit);
        PlayerResetAnimation(player.transformationSmallFalling);
        PlayerResetAnimation(player.transformationSmallGrounded);
    }

    /// <summary>
    /// Checks the form-specific animation, so while small the finished flag comes from
    /// smallYolkRolling rather than rolling. The death and respawn checks below work the same way.
    /// </summary>
    public override bool IsPlayerRollingFinished()
    {
        return GetMuscleStateAnimation(player.rolling).IsFinished();
    }

    public override bool IsPlayerDeathFinished()
    {
        return GetMuscleStateAnimation(player.death).IsFinished();
    }

    public override bool IsPlayerRespawnFinished()
    {
        return GetMuscleStateAnimation(player.respawn).IsFinished();
    }

    protected override void PlayerResetAnimation(FrameAnimation frameAnimation)
    {
        // Redirects the reset to the current form's animation. Both PlayerUpdateAnimation
        // overloads below do the same before calling the base.
        base.PlayerResetAnimation(GetMuscleStateAnimation(frameAnimation));
    }

    protected override void PlayerUpdateAnimation(FrameAnimation frameAnimation)
    {
        base.PlayerUpdateAnimation(GetMuscleStateAnimation(frameAnimation));
    }
    protected override void PlayerUpdateAnimation(FrameAnimation frameAnimation, SpriteRenderer spriteRend, int holdFrame)
    {
        base.PlayerUpdateAnimation(GetMuscleStateAnimation(frameAnimation), spriteRend, holdFrame);
    }

    private FrameAnimation GetMuscleStateAnimation(FrameAnimation frameAnimation)
    {
        // Only the small form substitutes. The animation is mapped back to a state, then looked up
        // in the small table. Example: player.jump while small gives JUMP_UP and so smallYolkJump,
        // and passing smallYolkJump gives the same result. An animation that maps to NONE comes
        // back as smallYolkRunning through the table's default.
        if (player.IsMuscleYolkSmallState())
        {
            AnimState animState = GetAnimStateByFrameAnimation(frameAnimation);
            return GetSmallYolkAnimation(animState);
        }
        return frameAnimation;
    }

    /// <summary>
    /// Picks the table from an explicit transformation state rather than the player's current form.
    /// SMALL uses the small table, and every other value, NONE included, uses the big one.
    /// </summary>
    private FrameAnimation GetMuscleStateAnimation(FrameAnimation frameAnimation, MuscleYolk.TransformationState transformationState)
    {
        AnimState animState = GetAnimStateByFrameAnimation(frameAnimation);
        switch (transformationState)
        {
            case MuscleYolk.TransformationState.SMALL:
                return GetSmallYolkAnimation(animState);
            default:
                return GetBigYolkAnimation(animState);
        }
    }

    /// <summary>
    /// Unmatched states, NONE among them, fall back to small running. Attack and transformation
    /// states return the shared fields, because those have no small versions.
    /// </summary>
    private FrameAnimation GetSmallYolkAnimation(AnimState animState)
    {
        switch (animState)
        {
            default:
            case AnimState.RUNNING:
                return player.smallYolkRunning;
            case AnimState.JUMP_UP:
                return player.smallYolkJump;
            case AnimState.JUMP_DOWN:
                return player.smallYolkFall;
            case AnimState.ROLLING:
                return player.smallYolkRolling;
            case AnimState.SLIDE:
                return player.smallYolkSlide;
            case AnimState.DEATH:
                return player.smallYolkDeath;
            case AnimState.RESPAWN:
                return player.smallYolkRespawn;
            case AnimState.FINISH:
                return player.smallYolkFinish;
            case AnimState.DROPKICK:
                return player.dropkick;
            case AnimState.PUNCH:
                return player.punch;
            case AnimState.PILEDRIVER:
                return player.piledriver;
            case AnimState.TRANSFORMATION_BIG_START:
                return player.transformationBigStart;
            case AnimState.TRANSFORMATION_BIG_FALLING:
                return player.transformationBigFalling;
            case AnimState.TRANSFORMATION_BIG_GROUNDED:
                return player.transformationBigGrounded;
            case AnimState.TRANSFORMATION_SMALL_HIT:
                return player.transformationSmallHit;
            case AnimState.TRANSFORMATION_SMALL_FALLING:
                return player.transformationSmallFalling;
            case AnimState.TRANSFORMATION_SMALL_GROUNDED:
                return player.transformationSmallGrounded;
        }
    }

    /// <summary>
    /// Mirrors the small table for the big form, with unmatched states falling back to running.
    /// </summary>
    private FrameAnimation GetBigYolkAnimation(AnimState animState)
    {
        switch (animState)
        {
            default:
            case AnimState.RUNNING:
                return player.running;
            case AnimState.JUMP_UP:
                return player.jump;
            case AnimState.JUMP_DOWN:
                return player.fall;
            case AnimState.ROLLING:
                return player.rolling;
            case AnimState.SLIDE:
                return player.slide;
            case AnimState.DEATH:
                return player.death;
            case AnimState.RESPAWN:
                return player.respawn;
            case AnimState.FINISH:
                return player.finish;
            case AnimState.DROPKICK:
                return player.dropkick;
            case AnimState.PUNCH:
                return player.punch;
            case AnimState.PILEDRIVER:
                return player.piledriver;
            case AnimState.TRANSFORMATION_BIG_START:
                return player.transformationBigStart;
            case AnimState.TRANSFORMATION_BIG_FALLING:
                return player.transformationBigFalling;
            case AnimState.TRANSFORMATION_BIG_GROUNDED:
                return player.transformationBigGrounded;
            case AnimState.TRANSFORMATION_SMALL_HIT:
                return player.transformationSmallHit;
            case AnimState.TRANSFORMATION_SMALL_FALLING:
                return player.transformationSmallFalling;
            case AnimState.TRANSFORMATION_SMALL_GROUNDED:
                return player.transformationSmallGrounded;
        }
    }
}
