// Stand-in for UnityEngine's Collision2D, ContactPoint2D and RaycastHit2D (plain data filled by Physics2D).
namespace UnityEngine
{
	/// <summary>Sent with OnCollision*2D to the object of otherCollider (this side); collider is the other side.</summary>
	public class Collision2D
	{
		internal Collider2D m_Collider, m_OtherCollider;
		internal Rigidbody2D m_Rigidbody, m_OtherRigidbody;
		internal Vector2 m_RelativeVelocity;
		internal ContactPoint2D[] m_Contacts = new ContactPoint2D[0];

		public Collider2D collider { get { return m_Collider; } }
		public Collider2D otherCollider { get { return m_OtherCollider; } }
		public Rigidbody2D rigidbody { get { return m_Rigidbody; } }
		public Rigidbody2D otherRigidbody { get { return m_OtherRigidbody; } }
		/// <summary>The other body's object, or the other collider's object when it has no body.</summary>
		public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider != null ? m_Collider.gameObject : null; } }
		public Transform transform { get { GameObject go = gameObject; return go != null ? go.transform : null; } }
		/// <summary>
		/// Hands out its one stored array, so changes to it show in later reads; Unity's contacts
		/// builds a new array on each read.
		/// </summary>
		public ContactPoint2D[] contacts { get { return m_Contacts; } }
		public int contactCount { get { return m_Contacts.Length; } }
		public Vector2 relativeVelocity { get { return m_RelativeVelocity; } }
		/// <summary>
		/// Always true in this stub; in Unity it is false when the collision response has been
		/// turned off, as an effector can do.
		/// </summary>
		public bool enabled { get { return true; } }
	}

	public struct ContactPoint2D
	{
		internal Vector2 m_Point, m_Normal, m_RelativeVelocity;
		internal float m_Separation;
		internal Collider2D m_Collider, m_OtherCollider;
		internal Rigidbody2D m_Rigidbody, m_OtherRigidbody;

		public Vector2 point { get { return m_Point; } }
		/// <summary>Points from collider (the other side) towards otherCollider (this side).</summary>
		public Vector2 normal { get { return m_Normal; } }
		public float separation { get { return m_Separation; } }
		public Vector2 relativeVelocity { get { return m_RelativeVelocity; } }
		public Collider2D collider { get { return m_Collider; } }
		public Collider2D otherCollider { get { return m_OtherCollider; } }
		public Rigidbody2D rigidbody { get { return m_Rigidbody; } }
		public Rigidbody2D otherRigidbody { get { return m_OtherRigidbody; } }
	}

	public struct RaycastHit2D
	{
		internal Collider2D m_Collider;
		internal Vector2 m_Point, m_Normal, m_Centroid;
		internal float m_Distance, m_Fraction;

		public Collider2D collider { get { return m_Collider; } }
		public Vector2 point { get { return m_Point; } set { m_Point = value; } }
		public Vector2 normal { get { return m_Normal; } set { m_Normal = value; } }
		public Vector2 centroid { get { return m_Centroid; } set { m_Centroid = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public float fraction { get { return m_Fraction; } set { m_Fraction = value; } }
		public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
	}
}
