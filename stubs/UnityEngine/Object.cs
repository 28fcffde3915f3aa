// Stand-in for UnityEngine's Object (plain object model: null-when-destroyed, Instantiate by field copy, deferred Destroy).
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
	public class Object
	{
		internal string m_Name;
		internal bool m_Destroyed;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		internal bool IsAlive { get { return !m_Destroyed; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		/// <summary>
		/// The ID here is the runtime hash code, which is not guaranteed to be unique among live
		/// objects, unlike Unity's instance IDs.
		/// </summary>
		public int GetInstanceID() { return GetHashCode(); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, default(Vector3), default(Quaternion)); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, true, position, rotation); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, default(Vector3), default(Quaternion)); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			// Here a child object or component makes its whole hierarchy's root survive loads,
			// whereas Unity only accepts root objects and warns otherwise.
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			// Only components are gathered, so a type that is not a component finds nothing here,
			// unlike Unity, which also searches other loaded objects.
			List<Component> list = new List<Component>();
			Engine.CollectComponents(list, type, false);
			return list.Count > 0 ? list[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.Find<T>(false);
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(Engine.AllComponents(type, false)).ToArray();
		}
		/// <summary>Faster variant for the stand-ins: when includeInactive is true also objects on inactive GameObjects.</summary>
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			return Engine.Find<T>(includeInactive);
		}
	}
}
