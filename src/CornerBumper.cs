/*
 * Overrides the launch velocity for corner bumpers: starting from the player's current velocity,
 * the struck side decides which components are replaced by multiples of _bumpForce.
 */
using DG.Tweening;
using UnityEngine;

public class CornerBumper : BoxBumper
{
	public enum CornerType
	{
		ne,
		nw,
		se,
		sw
	}

	public CornerType _type;

	protected override Vector3 GetPlayerVelocity(BumperPart.Side _side = BumperPart.Side.none)
	{
		Vector3 newVelocity = Player.instance.GetComponent<Rigidbody2D>().velocity;

		// Sides not listed, such as none, return the current velocity unchanged; btm only sets y,
		// pushing down at half force.
		switch (_side)
		{
			case BumperPart.Side.btm:
				newVelocity.y = _bumpForce * -0.5f;
				break;
			case BumperPart.Side.left:
				newVelocity.x = _bumpForce * -1f;
				newVelocity.y = _bumpForce * 0.5f;
				break;
			case BumperPart.Side.right:
				newVelocity.x = _bumpForce * 1f;
				newVelocity.y = _bumpForce * 0.5f;
				break;
			case BumperPart.Side.top_left:
				newVelocity.x = _bumpForce * -1f;
				newVelocity.y = _bumpForce * 1f;
				break;
			case BumperPart.Side.top_right:
				newVelocity.x = _bumpForce * 1f;
				newVelocity.y = _bumpForce * 1f;
				break;
		}

		return newVelocity;
	}
}
