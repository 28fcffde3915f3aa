using System;
using UnityEngine;

/// <summary>
/// Floor flipper that throws a player standing on it up and to its facing side. The paddle lies
/// from its pivot toward flipDirection; the player's heels report the touch (Heels).
/// </summary>
public class HorizontalFlipper : Flipper
{

	public enum HorizontalDirection { LEFT, RIGHT };

	[Header("Horizontal Flipper Params")]
	public HorizontalDirection flipDirection = HorizontalDirection.RIGHT;

	private const Single SPRITE_WIDTH = 50;
	private const Single SPRITE_WIDTH_OFFSET = 16;
	private const Single SPRITE_HEIGHT_OFFSET = 16;

	protected override Boolean IsPlayerOnFlipper()
	{
		if (!Player.instance)
		{
			return false;
		}

		// The player must stand above the pivot, on the paddle's face.
		if (Player.instance.transform.position.y < pivotPoint.position.y)
		{
			return false;
		}

		if (Player.instance.transform.position.x < GetLeftPosition() || Player.instance.transform.position.x > GetRightPosition())
		{
			return false;
		}

		return true;
	}

	protected override Single GetHorizontalFlipForce()
	{
		switch (flipDirection)
		{
			case HorizontalDirection.LEFT:
				return -flipForce.x;
			case HorizontalDirection.RIGHT:
			// Any value other than LEFT pushes right.
			default:
				return flipForce.x;
		}
	}

	protected override Single GetVerticalFlipForce()
	{
		return flipForce.y;
	}

	protected override Single GetTopPosition()
	{
		return pivotPoint.position.y + SPRITE_HEIGHT_OFFSET;
	}

	/// <summary>
	/// The band spans 16 behind the pivot to 66 ahead of it in flipDirection, 82 units in all, as
	/// the vertical flipper's band does along its height.
	/// </summary>
	private Single GetLeftPosition()
	{
		if (flipDirection.Equals(HorizontalDirection.LEFT))
		{
			return pivotPoint.position.x - SPRITE_WIDTH - SPRITE_WIDTH_OFFSET;
		}
		return pivotPoint.position.x - SPRITE_WIDTH_OFFSET;
	}

	private Single GetRightPosition()
	{
		if (flipDirection.Equals(HorizontalDirection.LEFT))
		{
			return pivotPoint.position.x + SPRITE_WIDTH_OFFSET;
		}
		return pivotPoint.position.x + SPRITE_WIDTH + SPRITE_WIDTH_OFFSET;
	}
}
