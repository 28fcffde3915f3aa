// Stand-in for UnityEngine's Rigidbody2D and its enums (plain body moved by Physics2D.Simulate; no rotation).
using System;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

	[Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

	public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float gravityScale { get; set; } = 1f;
		public RigidbodyType2D bodyType { get; set; }
		public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public RigidbodyConstraints2D constraints { get; set; }
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }

		// applied at the next physics step
		internal Vector2 m_Force;
		internal bool m_HasMove;
		internal Vector2 m_MoveTarget;
		internal bool m_HasRotate;
		internal float m_RotateTarget;

		public Vector2 position
		{
			get { return transform.position; }
			set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
		}

		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
		}

		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (bodyType != RigidbodyType2D.Dynamic) return;
			if (mode == ForceMode2D.Impulse) velocity += force / (mass > 0f ? mass : 1f);
			else m_Force += force;
		}

		/// <summary>A force in the body's own axes (turned by its rotation).</summary>
		public void AddRelativeForce(Vector2 relativeForce) { AddRelativeForce(relativeForce, ForceMode2D.Force); }
		public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode) { AddForce(transform.TransformDirection(relativeForce), mode); }

		/// <summary>Ignored: bodies do not rotate.</summary>
		public void AddTorque(float torque) { }

		public void MovePosition(Vector2 position) { m_HasMove = true; m_MoveTarget = position; }
		public void MoveRotation(float angle) { m_HasRotate = true; m_RotateTarget = angle; }

		/// <summary>Clears the body's motion and pending forces (there is no sleeping state: the next step moves it again).</summary>
		public void Sleep() { velocity = Vector2.zero; angularVelocity = 0f; m_Force = Vector2.zero; }
	}
}
