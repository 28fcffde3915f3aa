/*
 * Flipper variant for a vertical wall. It counts the player as on it only on the chosen side of
 * its position, and only within a vertical band around the pivot. It pushes horizontally toward
 * that side.
 */
using System;
using UnityEngine;

public class VerticalFlipper : Flipper
{
	
	public enum VerticalDirection { LEFT, RIGHT };

	[Header("Vertical Flipper Params")]
	public VerticalDirection flipDirection = VerticalDirection.LEFT;

	private const Single SPRITE_HEIGHT = 50;
	private const Single SPRITE_HEIGHT_OFFSET = 16;

	protected override Boolean IsTouchingPlayer()
	{
		return Player.instance.IsTouchingThisFlipper(this);
	}

	protected override Boolean IsPlayerOnFlipper()
	{
		if (!Player.instance)
		{
			return false;
		}

		// LEFT requires the player's x at or left of the flipper, RIGHT at or right.
		if (flipDirection.Equals(VerticalDirection.LEFT))
		{
			if (Player.instance.transform.position.x > transform.position.x)
			{
				return false;
			}
		}

		if (flipDirection.Equals(VerticalDirection.RIGHT))
		{
			if (Player.instance.transform.position.x < transform.position.x)
			{
				return false;
			}
		}

		// With the pivot at y=100, the band runs from 34 up to 116, ends included.
		if (Player.instance.transform.position.y > GetTopPosition() || Player.instance.transform.position.y < GetBottomPosition())
		{
			return false;
		}

		return true;
	}

	protected override Single GetHorizontalFlipForce()
	{
		switch (flipDirection)
		{
			case VerticalDirection.LEFT:
			// Any unlisted value is treated like LEFT, giving negative horizontal force.
			default:
				return -flipForce.x;
			case VerticalDirection.RIGHT:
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

	private Single GetBottomPosition()
	{
		return pivotPoint.position.y - SPRITE_HEIGHT - SPRITE_HEIGHT_OFFSET;
	}
}
