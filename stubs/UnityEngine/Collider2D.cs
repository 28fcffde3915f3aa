// Stand-in for UnityEngine's 2D colliders (each one an axis-aligned box in the world; see Physics2D).
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		public bool isTrigger { get; set; }

		/// <summary>The Rigidbody2D on this object or the nearest parent that has one.</summary>
		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		/// <summary>World box (z 0): the local box through the transform chain, as its axis-aligned hull.</summary>
		public Bounds bounds
		{
			get
			{
				PhysicsBox b = WorldBox();
				return new Bounds(new Vector3((b.x0 + b.x1) * 0.5f, (b.y0 + b.y1) * 0.5f, 0f), new Vector3(b.x1 - b.x0, b.y1 - b.y0, 0f));
			}
		}

		public bool IsTouching(Collider2D collider) { return Physics2D.Touching(this, collider); }
		public bool IsTouchingLayers(int layerMask) { return Physics2D.TouchingLayers(this, layerMask); }

		/// <summary>Local box: centre and size before the transform.</summary>
		internal virtual void LocalBox(out Vector2 center, out Vector2 size) { center = offset; size = Vector2.zero; }

		internal PhysicsBox WorldBox()
		{
			Vector2 c, s;
			LocalBox(out c, out s);
			// the centre and the two half axes, carried up the hierarchy (fast path for no rotation)
			float px = c.x, py = c.y, ax = s.x * 0.5f, ay = 0f, bx = 0f, by = s.y * 0.5f;
			for (Transform t = m_GameObject.m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
			{
				Vector3 sc = t.m_LocalScale;
				px *= sc.x; py *= sc.y; ax *= sc.x; ay *= sc.y; bx *= sc.x; by *= sc.y;
				Quaternion q = t.m_LocalRotation;
				if (q.x != 0f || q.y != 0f || q.z != 0f)
				{
					float m00 = 1f - 2f * (q.y * q.y + q.z * q.z), m01 = 2f * (q.x * q.y - q.w * q.z);
					float m10 = 2f * (q.x * q.y + q.w * q.z), m11 = 1f - 2f * (q.x * q.x + q.z * q.z);
					float tx = m00 * px + m01 * py; py = m10 * px + m11 * py; px = tx;
					tx = m00 * ax + m01 * ay; ay = m10 * ax + m11 * ay; ax = tx;
					tx = m00 * bx + m01 * by; by = m10 * bx + m11 * by; bx = tx;
				}
				px += t.m_LocalPosition.x; py += t.m_LocalPosition.y;
			}
			float hx = Math.Abs(ax) + Math.Abs(bx), hy = Math.Abs(ay) + Math.Abs(by);
			return new PhysicsBox(px - hx, py - hy, px + hx, py + hy);
		}

		internal static void PointsBox(Vector2[] points, Vector2 offset, out Vector2 center, out Vector2 size)
		{
			if (points == null || points.Length == 0) { center = offset; size = Vector2.zero; return; }
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (Vector2 p in points)
			{
				x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y);
			}
			center = new Vector2(offset.x + (x0 + x1) * 0.5f, offset.y + (y0 + y1) * 0.5f);
			size = new Vector2(x1 - x0, y1 - y0);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);
		internal override void LocalBox(out Vector2 center, out Vector2 size) { center = offset; size = this.size; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		/// <summary>
		/// The circle is treated as a square box scaled on each axis by the transform; Unity keeps
		/// it a circle and scales the radius by the larger of the x and y scales.
		/// </summary>
		internal override void LocalBox(out Vector2 center, out Vector2 size) { center = offset; size = new Vector2(radius * 2f, radius * 2f); }
	}

	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = new Vector2[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
		internal override void LocalBox(out Vector2 center, out Vector2 size) { PointsBox(points, offset, out center, out size); }
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = new Vector2[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		internal override void LocalBox(out Vector2 center, out Vector2 size) { PointsBox(points, offset, out center, out size); }
	}

	/// <summary>A world box used by the stand-in physics.</summary>
	internal struct PhysicsBox
	{
		public float x0, y0, x1, y1;
		public PhysicsBox(float x0, float y0, float x1, float y1) { this.x0 = x0; this.y0 = y0; this.x1 = x1; this.y1 = y1; }
		public float Min(int axis) { return axis == 0 ? x0 : y0; }
		public float Max(int axis) { return axis == 0 ? x1 : y1; }
		public bool Same(PhysicsBox b) { return x0 == b.x0 && y0 == b.y0 && x1 == b.x1 && y1 == b.y1; }
		public PhysicsBox Shift(float dx, float dy) { return new PhysicsBox(x0 + dx, y0 + dy, x1 + dx, y1 + dy); }
		public float CenterX { get { return (x0 + x1) * 0.5f; } }
		public float CenterY { get { return (y0 + y1) * 0.5f; } }
	}
}
