/*
 * Bounces the player off a box-shaped bumper: StartBounce runs the base handling, asks the
 * subclass for a velocity for the struck side, then Bounce applies it and plays the hit feedback.
 */
using UnityEngine;
using DG.Tweening;

public abstract class BoxBumper : BaseBumper
{
    public float _bumpForce = 200;

    public override void StartBounce(Collider2D collider2d, BumperPart.Side side = BumperPart.Side.none)
    {
        base.StartBounce(collider2d, side);
        Bounce(GetPlayerVelocity(side));
    }

    protected virtual void Bounce(Vector3 _velocity)
    {
        Player.instance.GetComponent<Rigidbody2D>().velocity = _velocity;
        Player.instance.jumped = true;
        // Sets the allowance to one below its maximum, e.g. 1 when MaxJumpAllowance is 2.
        Player.instance.JumpAllowance = Player.instance.MaxJumpAllowance - 1;

        _bounced = true;
        SoundManager.instance.playSound("bumper_hit_1", 0.8f);
       

        _seq = DOTween.Sequence();

        // EndBounce runs when the 0.5-second punch scale finishes.
        _seq.Append(targetTweenTransform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.5f, 10, .5f))
            .OnComplete(EndBounce);

        _spriteRenderer.sprite = sprites.hit;
        _t = _hitDisplayLength;
    }

    protected abstract Vector3 GetPlayerVelocity(BumperPart.Side _side = BumperPart.Side.none);
}
