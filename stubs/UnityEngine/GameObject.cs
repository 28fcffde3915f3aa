// Stand-in for UnityEngine's GameObject (active state, tag, layer, components, Find, SendMessage).
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal string m_Tag = "Untagged";
		internal int m_Layer;
		internal bool m_DontDestroy;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			m_Name = name;
			Transform t = new Transform();
			t.m_GameObject = this;
			m_Transform = t;
			m_Components.Add(t);
			Engine.RegisterGameObject(this);
			if (components != null) foreach (Type c in components) AddComponent(c);
		}
		// used by the cloner: no transform, not registered
		internal GameObject(bool bare) { }

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		/// <summary>
		/// Any int is stored here, unlike Unity, which rejects layers outside 0 to 31 with an
		/// error.
		/// </summary>
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after) Engine.ActivationChanged(this, after);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			if (c is Transform)
			{
				Transform old = m_Transform;
				Transform nt = (Transform)c;
				nt.TakeOver(old);
				m_Components[Refs.IndexOf(m_Components, old)] = nt;
				m_Transform = nt;
				old.m_Destroyed = true;
				Engine.s_Version++;
				return nt;
			}
			if (c is MonoBehaviour) SerializedFields.Init(c);
			m_Components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			for (int i = 0; i < m_Components.Count; i++)
				if (m_Components[i] is T && !m_Components[i].m_Destroyed) return (T)(object)m_Components[i];
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			for (int i = 0; i < m_Components.Count; i++)
				if (type.IsInstanceOfType(m_Components[i]) && !m_Components[i].m_Destroyed) return m_Components[i];
			return null;
		}
		public Component GetComponent(string type)
		{
			for (int i = 0; i < m_Components.Count; i++)
				if (m_Components[i].GetType().Name == type && !m_Components[i].m_Destroyed) return m_Components[i];
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components) if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			Component c = FindInChildren(typeof(T), includeInactive);
			return c == null ? default(T) : (T)(object)c;
		}
		public Component GetComponentInChildren(Type type) { return FindInChildren(type, false); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(this, list, includeInactive);
			return list.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			Component c = GetComponentInParent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!go.activeInHierarchy) continue;
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>()
		{
			List<T> list = new List<T>();
			// Collects from every ancestor, active or not, unlike Unity, whose parameterless
			// overload skips inactive GameObjects.
			for (Transform t = m_Transform; t != null; t = t.m_Parent) list.AddRange(t.m_GameObject.GetComponents<T>());
			return list.ToArray();
		}

		Component FindInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in m_Transform.m_Children)
			{
				GameObject go = child.m_GameObject;
				if (go.m_Destroyed || (!includeInactive && !go.m_ActiveSelf)) continue;
				c = go.FindInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		static void CollectInChildren<T>(GameObject go, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components) if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
			foreach (Transform child in go.m_Transform.m_Children)
			{
				if (child.m_GameObject.m_Destroyed || (!includeInactive && !child.m_GameObject.m_ActiveSelf)) continue;
				CollectInChildren(child.m_GameObject, list, includeInactive);
			}
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = Broadcast(this, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			if (go.m_Destroyed || !go.activeInHierarchy) return false;
			bool any = Engine.SendMessageTo(go, methodName, parameter);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				any |= Broadcast(child.m_GameObject, methodName, parameter);
			return any;
		}

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Engine.LiveGameObjects())
				{
					if (go.m_Transform.m_Parent != null || go.name != first || !go.activeInHierarchy) continue;
					if (slash < 0) return go;
					Transform t = go.m_Transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.LiveGameObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.LiveGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.LiveGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}
}
