/*
 * Picks the player's velocity after hitting a bar bumper by struck side, keeping any component a
 * case leaves alone.
 */
using UnityEngine;
using DG.Tweening;

public class BarBumper : BoxBumper
{
    protected override Vector3 GetPlayerVelocity(BumperPart.Side _side = BumperPart.Side.none)
    {
        Vector3 _velocity = Player.instance.GetComponent<Rigidbody2D>().velocity;

        // none, top_left and top_right match no case and return the velocity unchanged; at the
        // default force of 200, a top hit sets y to 300.
        switch (_side)
        {
            case BumperPart.Side.btm:
                _velocity.y = _bumpForce * -0.5f;
                break;
            case BumperPart.Side.left:
                _velocity.x = _bumpForce * -1f;
                _velocity.y = _bumpForce * 0.5f;
                break;
            case BumperPart.Side.right:
                _velocity.x = _bumpForce * 1f;
                _velocity.y = _bumpForce * 0.5f;
                break;
            case BumperPart.Side.top:
                _velocity.y = _bumpForce * 1.5f;
                break;
        }
        return _velocity;
    }
}
