/*
 * Shared definitions for enemy bots: a colour tag, a serializable timing struct that gates
 * collider toggling during an animation, and a lifecycle state enum.
 */
using UnityEngine;

public class EnemyBot
{
	public enum Color
	{
		RED,
		BLUE
	}

	[System.Serializable]
	public struct Animation
	{
		public float totalTime;
		public float toggleCollidersTime;
		[HideInInspector]
		public bool canToggleColliders;

		/// <summary>
		/// Init must run before use; a default struct has canToggleColliders false, so
		/// ShouldToggleColliders would never return true.
		/// </summary>
		public void Init()
		{
			canToggleColliders = true;
		}

		/// <summary>
		/// The comparison is strict, so a time exactly equal to toggleCollidersTime still returns
		/// false.
		/// </summary>
		public bool ShouldToggleColliders(float time)
		{
			if (!canToggleColliders)
			{
				return false;
			}

			return time > toggleCollidersTime;
		}

		/// <summary>
		/// Also strict: the animation counts as finished only once time exceeds totalTime.
		/// </summary>
		public bool IsFinish(float time)
		{
			return time > totalTime;
		}
	}

	public enum State
	{
		INITIAL,
		ON_WALKING,
		TURNING_OFF,
		OFF_IDLE,
		TURNING_ON
	}
}
