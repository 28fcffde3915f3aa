// Stand-in for UnityEngine's Transform (plain hierarchy and TRS maths, no rendering).
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
		internal Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
		internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		internal void TakeOver(Transform old)
		{
			m_Parent = old.m_Parent;
			m_Children = old.m_Children;
			m_LocalPosition = old.m_LocalPosition;
			m_LocalRotation = old.m_LocalRotation;
			m_LocalScale = old.m_LocalScale;
			foreach (Transform c in m_Children) c.m_Parent = this;
			if (m_Parent != null) m_Parent.m_Children[Refs.IndexOf(m_Parent.m_Children, old)] = this;
			old.m_Children = new List<Transform>();
		}

		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z); }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies local scales per axis and ignores rotation, so under a rotated, non-uniformly
		/// scaled parent it can differ from Unity's value.
		/// </summary>
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale); } }

		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_LocalPosition + m_LocalRotation * Mul(m_LocalScale, p);
			return m_Parent == null ? v : m_Parent.TransformPoint(v);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(m_LocalRotation) * (local - m_LocalPosition), m_LocalScale);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v)
		{
			Vector3 r = m_LocalRotation * Mul(m_LocalScale, v);
			return m_Parent == null ? r : m_Parent.TransformVector(r);
		}
		public Vector3 InverseTransformVector(Vector3 v)
		{
			Vector3 local = m_Parent == null ? v : m_Parent.InverseTransformVector(v);
			return Div(Quaternion.Inverse(m_LocalRotation) * local, m_LocalScale);
		}

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
		}
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent) return;
			for (Transform t = p; t != null; t = t.m_Parent) if (t == this) return;
			GameObject go = m_GameObject;
			bool before = go.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (m_Parent != null) Refs.Remove(m_Parent.m_Children, this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			Engine.ParentChanged(go);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				if (p != null) { Vector3 ps = p.lossyScale; m_LocalScale = Div(ws, ps); } else m_LocalScale = ws;
			}
			bool after = go.activeInHierarchy;
			if (before != after) Engine.ActivationChanged(go, after);
		}
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		/// <summary>
		/// Out of range throws ArgumentOutOfRangeException from the list; Unity throws
		/// UnityException instead.
		/// </summary>
		public Transform GetChild(int index) { return m_Children[index]; }
		/// <summary>
		/// A root transform always reports 0 here; Unity gives its order among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() { return m_Parent == null ? 0 : Refs.IndexOf(m_Parent.m_Children, this); }
		/// <summary>
		/// On a root these do nothing; Unity reorders the scene's root objects.
		/// </summary>
		public void SetAsLastSibling() { if (m_Parent != null) { Refs.Remove(m_Parent.m_Children, this); m_Parent.m_Children.Add(this); } }
		public void SetAsFirstSibling() { if (m_Parent != null) { Refs.Remove(m_Parent.m_Children, this); m_Parent.m_Children.Insert(0, this); } }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }
		public Transform Find(string n)
		{
			Transform cur = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in cur.m_Children) if (!c.m_Destroyed && c.m_GameObject.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}
		/// <summary>
		/// Iterates a snapshot, so reparenting or destroying children mid-loop skips none; Unity's
		/// enumerator reads the live child list by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }
	}

	public sealed class RectTransform : Transform
	{
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
		internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public RectTransform() { }

		// The host places UI in screen pixels with anchors at the parent's centre: anchoredPosition is the local x,y.
		public Vector2 anchoredPosition
		{
			get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
			set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
		}
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
		public Rect rect { get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); } }
	}
}
