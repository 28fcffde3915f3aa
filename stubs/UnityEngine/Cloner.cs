// Stand-in for UnityEngine's Instantiate: copies a GameObject hierarchy field by field (part of the Object stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using StandIn;

namespace UnityEngine
{
	// list search by reference (Object.Equals treats destroyed objects as equal to null)
	internal static class Refs
	{
		internal static int IndexOf<T>(List<T> list, T item) where T : class
		{
			for (int i = 0; i < list.Count; i++) if (ReferenceEquals(list[i], item)) return i;
			return -1;
		}
		internal static void Remove<T>(List<T> list, T item) where T : class
		{
			int i = IndexOf(list, item);
			if (i >= 0) list.RemoveAt(i);
		}
	}

	internal static class Cloner
	{
		class RefEq : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> s_Plain = new Dictionary<Type, bool>();

		internal static FieldInfo[] Fields(Type t)
		{
			FieldInfo[] f;
			if (s_Fields.TryGetValue(t, out f)) return f;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
				foreach (FieldInfo fi in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					list.Add(fi);
			f = list.ToArray();
			s_Fields[t] = f;
			return f;
		}

		// A value type whose fields hold no references: copied as is.
		static bool IsPlain(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t.IsPointer) return true;
			if (!t.IsValueType) return false;
			bool p;
			if (s_Plain.TryGetValue(t, out p)) return p;
			s_Plain[t] = true;
			p = true;
			foreach (FieldInfo f in Fields(t)) if (!IsPlain(f.FieldType)) { p = false; break; }
			s_Plain[t] = p;
			return p;
		}

		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || !original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			if (srcGo == null)
			{
				Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				Dictionary<object, object> m = new Dictionary<object, object>(new RefEq());
				m[original] = copy;
				CopyFields(original, copy, m);
				copy.m_Destroyed = false;
				copy.m_Name = original.name + "(Clone)";
				return copy;
			}

			// map every GameObject and component of the hierarchy to a fresh, empty copy
			Dictionary<object, object> map = new Dictionary<object, object>(new RefEq());
			List<GameObject> srcs = new List<GameObject>();
			Collect(srcGo, srcs);
			foreach (GameObject g in srcs)
			{
				map[g] = new GameObject(true);
				foreach (Component c in g.m_Components) map[c] = RuntimeHelpers.GetUninitializedObject(c.GetType());
			}
			foreach (GameObject g in srcs)
			{
				CopyFields(g, map[g], map);
				foreach (Component c in g.m_Components) CopyFields(c, map[c], map);
			}
			GameObject root = (GameObject)map[srcGo];
			Transform rt = root.m_Transform;
			rt.m_Parent = null;
			root.m_Name = srcGo.name + "(Clone)";
			root.m_DontDestroy = false;
			List<GameObject> clones = new List<GameObject>();
			foreach (GameObject g in srcs)
			{
				GameObject cg = (GameObject)map[g];
				cg.m_Destroyed = false;
				cg.m_Components.RemoveAll(c => c.m_Destroyed);
				foreach (Component c in cg.m_Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) { mb.m_Awoken = false; mb.m_Started = false; }
				}
				cg.m_Transform.m_Children.RemoveAll(t => t.m_Destroyed || t.m_GameObject.m_Destroyed);
				clones.Add(cg);
			}
			if (placed) { rt.m_LocalPosition = position; rt.m_LocalRotation = rotation; }
			if (parent != null)
			{
				rt.m_Parent = parent;
				parent.m_Children.Add(rt);
				if (placed) { rt.position = position; rt.rotation = rotation; }
			}
			Engine.RegisterClones(clones);
			return (Object)map[original];
		}

		static void Collect(GameObject g, List<GameObject> list)
		{
			if (g.m_Destroyed) return;
			list.Add(g);
			foreach (Transform t in g.m_Transform.m_Children) Collect(t.m_GameObject, list);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			// Every instance field, private ones included, is copied; Unity's Instantiate carries
			// over only serialized fields and leaves the rest at their field initializers' values.
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				if (f.IsInitOnly && f.IsStatic) continue;
				object v = f.GetValue(src);
				f.SetValue(dst, IsPlain(f.FieldType) ? v : Copy(v, map));
			}
		}

		// a delegate bound to an object inside the copied hierarchy is bound to its copy
		static object CopyDelegate(Delegate d, Dictionary<object, object> map)
		{
			// Unity does not serialize plain delegate fields, so its copies get them as their
			// initializers leave them; here each one is kept and rebound wherever its target was
			// copied.
			Delegate result = null;
			bool changed = false;
			foreach (Delegate one in d.GetInvocationList())
			{
				object target;
				Delegate nd = one;
				if (one.Target != null && map.TryGetValue(one.Target, out target))
				{
					nd = Delegate.CreateDelegate(one.GetType(), target, one.Method);
					changed = true;
				}
				result = Delegate.Combine(result, nd);
			}
			return changed ? result : d;
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (IsPlain(t) || v is string || v is Type || v is MemberInfo) return v;
			if (v is Delegate) return CopyDelegate((Delegate)v, map);
			object m;
			if (!t.IsValueType && map.TryGetValue(v, out m)) return m;
			if (v is Object) return v; // outside the copied hierarchy: same reference
			if (t.IsValueType)
			{
				object box = RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, box, map);
				return box;
			}
			if (t.IsArray)
			{
				Array a = (Array)v;
				if (a.Rank != 1) return a.Clone();
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
				return na;
			}
			if (t.IsGenericType)
			{
				Type g = t.GetGenericTypeDefinition();
				if (g == typeof(List<>))
				{
					IList src = (IList)v;
					IList nl = (IList)Activator.CreateInstance(t, src.Count);
					map[v] = nl;
					foreach (object o in src) nl.Add(Copy(o, map));
					return nl;
				}
				// Unity cannot serialize dictionaries, sets, queues, stacks or linked lists, so
				// its clones do not carry their contents; here they are deep copied.
				if (g == typeof(Dictionary<,>))
				{
					IDictionary src = (IDictionary)v;
					IDictionary nd = (IDictionary)Activator.CreateInstance(t);
					map[v] = nd;
					foreach (DictionaryEntry e in src) nd[Copy(e.Key, map)] = Copy(e.Value, map);
					return nd;
				}
				if (g == typeof(HashSet<>) || g == typeof(Queue<>) || g == typeof(Stack<>) || g == typeof(LinkedList<>))
				{
					object items = v;
					if (g == typeof(Stack<>)) { List<object> rev = new List<object>(); foreach (object o in (IEnumerable)v) rev.Insert(0, o); items = rev; }
					Type el = t.GetGenericArguments()[0];
					IList tmp = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(el));
					foreach (object o in (IEnumerable)items) tmp.Add(Copy(o, map));
					object nc = Activator.CreateInstance(t, tmp);
					map[v] = nc;
					return nc;
				}
			}
			// plain serializable class (inspector data, UnityEvent, ...) or a script's own plain object
			// (the engine gives each copy its own, as its field initializer makes it): deep copy;
			// anything else (a tween, a system object) is shared
			if (t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine" || t.Namespace == "UnityEngine.Events" || t.Namespace == "UnityEngine.UI"
				|| (t.Assembly != typeof(Cloner).Assembly && t.Assembly != typeof(object).Assembly && !(t.Namespace != null && t.Namespace.StartsWith("System"))))
			{
				if ((t.Namespace != null && t.Namespace.StartsWith("System")) || v is YieldInstruction || v is WWW) return v;
				object n = RuntimeHelpers.GetUninitializedObject(t);
				// Registering the copy in the map first means two fields that share one object
				// also share one copy; Unity's serializer, without SerializeReference, gives each
				// field its own copy.
				map[v] = n;
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}
	}
}
