// Stand-in for the Unity engine's player loop: the host drives it (scenes, frames, input queue, object registry).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
	public static class Engine
	{
		/// <summary>Folder that holds the save files (PlayerPrefs); Application.persistentDataPath.</summary>
		public static string SavePath = "save";
		/// <summary>Folder answering http(s) requests of WWW: &lt;folder&gt;/&lt;host&gt;/&lt;path&gt;; null = real HTTP.</summary>
		public static string ServerFolder;
		/// <summary>Folder holding the native plug-in's two cloud save slots; null = no cloud (loadData is not answered).</summary>
		public static string CloudFolder;
		/// <summary>The date the server folder stand-in's clock shows (the time of day stays the machine's); null = the machine's date.</summary>
		public static DateTime? ServerDate;
		/// <summary>Set by Application.Quit: RunSeconds stops.</summary>
		public static bool QuitRequested;

		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> s_DelayedDestroys = new List<KeyValuePair<float, Object>>();
		static readonly List<TapEntry> s_Taps = new List<TapEntry>();
		static readonly List<KeyValuePair<float, KeyCode>> s_Keys = new List<KeyValuePair<float, KeyCode>>();
		static readonly List<KeyValuePair<float, string>> s_Types = new List<KeyValuePair<float, string>>();
		static readonly List<float> s_Pauses = new List<float>();
		static bool s_Paused;
		static string s_PendingScene;
		static int s_Loading;
		static bool s_Started;
		static TapEntry s_CurTap;
		static List<GameObject> s_TapHits = new List<GameObject>();

		class InvokeEntry { public MonoBehaviour target; public string method; public float time; }
		class TapEntry { public float time; public float x, y; public float hold, until; public int stage; }

		// ---------------------------------------------------------------- host API
		public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

		public static void Start(string firstScene)
		{
			PlayerPrefs.Load();
			s_Started = true;
			LoadSceneNow(firstScene);
		}

		/// <summary>Runs one frame of 1/60 s (times Time.timeScale for game time).</summary>
		public static void Step()
		{
			Time.BeginFrame();
			ApplyInput();
			ApplyPause();
			RunStarts();
			if (Time.timeScale > 0f)
			{
				while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
				{
					Time.s_FixedTime += Time.fixedDeltaTime;
					Time.s_InFixed = true;
					try
					{
						ForEachActive("FixedUpdate");
						try { Physics2D.Simulate(Time.fixedDeltaTime); } catch (Exception e) { Debug.LogException(e); }
					}
					finally { Time.s_InFixed = false; }
				}
			}
			ForEachActive("Update");
			RunInvokes();
			RunCoroutines(false);
			ForEachActive("LateUpdate");
			RunCoroutines(true);
			RunDestroys();
			if (s_PendingScene != null)
			{
				string n = s_PendingScene;
				s_PendingScene = null;
				LoadSceneNow(n);
			}
		}

		/// <summary>Runs frames until this much unscaled game time has passed (or Application.Quit).</summary>
		public static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Round(seconds * 60.0);
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		/// <summary>A tap at game time T; with a hold, the finger stays down (OnMouseDrag every frame) that many seconds before the release.</summary>
		public static void QueueTap(float time, float x = 540f, float y = 300f, float hold = 0f)
		{
			int at = s_Taps.Count;
			while (at > 0 && s_Taps[at - 1].time > time) at--;
			s_Taps.Insert(at, new TapEntry { time = time, x = x, y = y, hold = hold });
		}
		public static void QueueKey(float time, KeyCode key) { s_Keys.Add(new KeyValuePair<float, KeyCode>(time, key)); }
		public static void QueueType(float time, string text) { s_Types.Add(new KeyValuePair<float, string>(time, text)); }
		/// <summary>The player leaves the app at game time T and comes back on the next frame.</summary>
		public static void QueuePause(float time) { s_Pauses.Add(time); }

		/// <summary>End of the run: OnApplicationQuit to every behaviour, then PlayerPrefs saved.</summary>
		public static void Shutdown()
		{
			// Only OnApplicationQuit goes out, to each awoken behaviour not yet destroyed, and
			// then the prefs are saved; Unity also disables and destroys the objects when it
			// quits, so OnDisable and OnDestroy do not run here.
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken) CallMessage(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>For tests: destroys every object now (kept ones too), clears queues and time; scene registrations stay; prefs reloaded.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
			s_DestroyQueue.Clear(); s_DelayedDestroys.Clear(); s_Taps.Clear(); s_Keys.Clear(); s_Types.Clear(); s_Pauses.Clear();
			s_PendingScene = null; s_CurTap = null; s_TapHits.Clear(); s_Loading = 0;
			QuitRequested = false; s_Paused = false;
			s_Version++;
			Time.ResetAll();
			Input.ResetAll();
			TouchScreenKeyboard.s_Current = null;
			SceneManager.s_ActiveName = "";
			PlayerPrefs.Load();
		}

		// Runs a builder as a scene load does: Awake/OnEnable of the objects it makes run after it returns, so fields set by the builder are in place.
		static void Build(Action build)
		{
			s_Loading++;
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_Loading--; }
			if (s_Loading == 0) AwakePending();
		}

		/// <summary>Makes a GameObject with a RectTransform (UI, placed in screen pixels).</summary>
		public static GameObject CreateUIObject(string name, Transform parent, float x, float y, float width, float height)
		{
			GameObject go = new GameObject(name);
			RectTransform rt = go.AddComponent<RectTransform>();
			if (parent != null) rt.SetParent(parent, false);
			rt.position = new Vector3(x, y, 0f);
			rt.sizeDelta = new Vector2(width, height);
			return go;
		}

		/// <summary>A blank placeholder sprite with a name, size in world units.</summary>
		public static Sprite BlankSprite(string name, float width = 1f, float height = 1f) { return Sprite.Create(name, width, height); }

		// ---------------------------------------------------------------- registry
		internal static void RegisterGameObject(GameObject go) { s_Objects.Add(go); s_Version++; }

		// FindObjectsOfType results, valid while no object, component, parent or active state changed
		internal static int s_Version;
		static readonly Dictionary<Type, KeyValuePair<int, Array>>[] s_Found = { new Dictionary<Type, KeyValuePair<int, Array>>(), new Dictionary<Type, KeyValuePair<int, Array>>() };

		internal static T[] Find<T>(bool includeInactive) where T : class
		{
			Dictionary<Type, KeyValuePair<int, Array>> cache = s_Found[includeInactive ? 1 : 0];
			KeyValuePair<int, Array> hit;
			if (!cache.TryGetValue(typeof(T), out hit) || hit.Key != s_Version)
			{
				List<T> list = new List<T>();
				CollectComponents(list, typeof(T), includeInactive);
				hit = new KeyValuePair<int, Array>(s_Version, list.ToArray());
				cache[typeof(T)] = hit;
			}
			return (T[])((T[])hit.Value).Clone();
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			for (int i = 0; i < s_Objects.Count; i++)
				if (!s_Objects[i].m_Destroyed) yield return s_Objects[i];
		}

		internal static IEnumerable<Component> AllComponents(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectComponents(list, type, includeInactive);
			return list;
		}

		/// <summary>Every live component assignable to T (on active GameObjects unless includeInactive), in hierarchy order.</summary>
		internal static void CollectComponents<T>(List<T> list, Type type, bool includeInactive) where T : class
		{
			for (int i = 0; i < s_Objects.Count; i++)
			{
				GameObject go = s_Objects[i];
				if (go.m_Destroyed || go.m_Transform.m_Parent != null) continue;
				CollectFrom(go, list, type, includeInactive);
			}
		}

		static void CollectFrom<T>(GameObject go, List<T> list, Type type, bool includeInactive) where T : class
		{
			if (!includeInactive && !go.m_ActiveSelf) return;
			List<Component> cs = go.m_Components;
			for (int j = 0; j < cs.Count; j++)
			{
				Component c = cs[j];
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c as T);
			}
			List<Transform> ch = go.m_Transform.m_Children;
			for (int k = 0; k < ch.Count; k++)
				if (!ch[k].m_GameObject.m_Destroyed) CollectFrom(ch[k].m_GameObject, list, type, includeInactive);
		}

		internal static void ComponentAdded(Component c)
		{
			s_Version++;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			s_Behaviours.Add(mb);
			if (s_Loading == 0 && c.m_GameObject.activeInHierarchy) Wake(mb);
		}

		internal static void RegisterClones(List<GameObject> clones)
		{
			s_Version++;
			foreach (GameObject go in clones)
			{
				s_Objects.Add(go);
				foreach (Component c in go.m_Components) if (c is MonoBehaviour) s_Behaviours.Add((MonoBehaviour)c);
			}
			if (s_Loading > 0) return;
			foreach (GameObject go in clones)
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour && !((MonoBehaviour)c).m_Awoken) Wake((MonoBehaviour)c);
			}
		}

		static void AwakePending()
		{
			for (int i = 0; i < s_Behaviours.Count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (!mb.m_Destroyed && !mb.m_Awoken && mb.m_GameObject.activeInHierarchy) Wake(mb);
			}
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallMessage(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) CallMessage(mb, "OnEnable");
		}

		internal static void ParentChanged(GameObject go) { s_Version++; }

		internal static void ActivationChanged(GameObject go, bool active)
		{
			s_Version++;
			List<GameObject> list = new List<GameObject>();
			CollectActive(go, list);
			foreach (GameObject g in list)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					if (active)
					{
						if (s_Loading > 0 || !g.activeInHierarchy) continue;
						Wake(mb);
					}
					else
					{
						if (mb.m_Awoken && mb.m_Enabled) CallMessage(mb, "OnDisable");
						StopAllCoroutines(mb);
					}
				}
			}
		}

		static void CollectActive(GameObject go, List<GameObject> list)
		{
			if (go.m_Destroyed) return;
			list.Add(go);
			foreach (Transform t in go.m_Transform.m_Children)
				if (t.m_GameObject.m_ActiveSelf) CollectActive(t.m_GameObject, list);
		}

		// ---------------------------------------------------------------- messages
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Methods.TryGetValue(type, out byName)) { byName = new Dictionary<string, MethodInfo[]>(); s_Methods[type] = byName; }
			MethodInfo[] ms;
			if (byName.TryGetValue(name, out ms)) return ms;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					bool hidden = false; // an override lower down already counts
					foreach (MethodInfo o in list)
						if (o.GetParameters().Length == m.GetParameters().Length && (o.GetParameters().Length == 0 || o.GetParameters()[0].ParameterType == m.GetParameters()[0].ParameterType)) hidden = true;
					if (!hidden) list.Add(m);
				}
			}
			ms = list.ToArray();
			byName[name] = ms;
			return ms;
		}

		static MethodInfo Pick(MonoBehaviour mb, string name, object arg, out object[] args)
		{
			MethodInfo zero = null, one = null;
			foreach (MethodInfo m in Methods(mb.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (zero == null) zero = m; }
				else if (one == null && (arg == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(arg))) one = m;
				else if (one == null && arg == null) one = m;
			}
			if (arg != null && one != null) { args = new object[] { arg }; return one; }
			if (zero != null) { args = null; return zero; }
			if (one != null)
			{
				Type pt = one.GetParameters()[0].ParameterType;
				args = new object[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
				return one;
			}
			args = null;
			return null;
		}

		static readonly Dictionary<Type, Dictionary<string, Func<MonoBehaviour, object>>> s_Fast = new Dictionary<Type, Dictionary<string, Func<MonoBehaviour, object>>>();

		// a compiled caller for the parameterless method of that name, or null
		static Func<MonoBehaviour, object> Fast(Type type, string name)
		{
			Dictionary<string, Func<MonoBehaviour, object>> byName;
			if (!s_Fast.TryGetValue(type, out byName)) { byName = new Dictionary<string, Func<MonoBehaviour, object>>(); s_Fast[type] = byName; }
			Func<MonoBehaviour, object> f;
			if (byName.TryGetValue(name, out f)) return f;
			MethodInfo m = null;
			foreach (MethodInfo x in Methods(type, name)) if (x.GetParameters().Length == 0) { m = x; break; }
			if (m != null)
			{
				try
				{
					var p = System.Linq.Expressions.Expression.Parameter(typeof(MonoBehaviour), "b");
					var call = System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Convert(p, m.DeclaringType), m);
					System.Linq.Expressions.Expression body = m.ReturnType == typeof(void)
						? (System.Linq.Expressions.Expression)System.Linq.Expressions.Expression.Block(call, System.Linq.Expressions.Expression.Constant(null, typeof(object)))
						: System.Linq.Expressions.Expression.Convert(call, typeof(object));
					f = System.Linq.Expressions.Expression.Lambda<Func<MonoBehaviour, object>>(body, p).Compile();
				}
				catch (Exception)
				{
					MethodInfo mm = m;
					f = b => { try { return mm.Invoke(b, null); } catch (TargetInvocationException e) { throw e.InnerException ?? e; } };
				}
			}
			byName[name] = f;
			return f;
		}

		/// <summary>Calls a message by name on one behaviour (any access level). Returns false if it has no such method.</summary>
		internal static bool CallMessage(MonoBehaviour mb, string name, object arg = null)
		{
			if (arg == null)
			{
				Func<MonoBehaviour, object> f = Fast(mb.GetType(), name);
				if (f != null)
				{
					object r = null;
					try { r = f(mb); }
					catch (Exception e) { Debug.LogException(e); return true; }
					IEnumerator routine = r as IEnumerator;
					if (routine != null && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, routine);
					return true;
				}
			}
			object[] args;
			MethodInfo m = Pick(mb, name, arg, out args);
			if (m == null) return false;
			Invoke(m, mb, args);
			return true;
		}

		static void Invoke(MethodInfo m, MonoBehaviour target, object[] args)
		{
			object r = null;
			try { r = m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
			catch (Exception e) { Debug.LogException(e); return; }
			IEnumerator routine = r as IEnumerator;
			if (routine != null && !target.m_Destroyed && target.m_GameObject.activeInHierarchy) StartCoroutine(target, routine);
		}

		internal static bool SendMessageTo(GameObject go, string name, object value)
		{
			if (go == null || go.m_Destroyed) return false;
			bool any = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				any |= CallMessage(mb, name, value);
			}
			return any;
		}

		static void ForEachActive(string message)
		{
			int n = s_Behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (mb.m_Destroyed || !mb.m_Started || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) continue;
				Func<MonoBehaviour, object> f = Fast(mb.GetType(), message);
				if (f == null) continue;
				try { f(mb); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void RunStarts()
		{
			for (int i = 0; i < s_Behaviours.Count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (mb.m_Destroyed || mb.m_Started || !mb.m_Awoken || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) continue;
				mb.m_Started = true;
				CallMessage(mb, "Start");
			}
		}

		// ---------------------------------------------------------------- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		static readonly object s_EndOfFrame = new object();
		static readonly object s_NextFrame = new object();

		static void Advance(Coroutine c)
		{
			if (c.m_Done) return;
			if (c.m_Owner.m_Destroyed) { Finish(c); return; }
			c.m_Wait = null;
			bool more;
			try { more = c.m_Routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (c.m_Done) return; // stopped from inside
			if (!more) { Finish(c); return; }
			object y = c.m_Routine.Current;
			if (y is WaitForSeconds) { c.m_Wait = y; c.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds; }
			else if (y is WaitForEndOfFrame) c.m_Wait = s_EndOfFrame;
			else if (y is Coroutine) { c.m_Wait = y; Coroutine child = (Coroutine)y; if (child.m_Done) c.m_Wait = s_NextFrame; else child.m_WaitedBy = c; }
			else if (y is WWW) c.m_Wait = y;
			else if (y is IEnumerator)
			{
				Coroutine child = StartCoroutine(c.m_Owner, (IEnumerator)y);
				if (child.m_Done) c.m_Wait = s_NextFrame; else { c.m_Wait = child; child.m_WaitedBy = c; }
			}
			else { c.m_Wait = s_NextFrame; c.m_WaitUntil = Time.frameCount; }
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			Coroutine parent = c.m_WaitedBy;
			c.m_WaitedBy = null;
			if (parent != null && !parent.m_Done && parent.m_Wait == c) Advance(parent);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			for (int i = 0; i < s_Coroutines.Count; i++)
			{
				Coroutine c = s_Coroutines[i];
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed) { c.m_Done = true; continue; }
				object w = c.m_Wait;
				bool ready;
				if (w == s_EndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (w == s_NextFrame) ready = Time.frameCount > (int)c.m_WaitUntil;
				else if (w is WaitForSeconds) ready = Time.time >= c.m_WaitUntil - 1e-4f;
				else if (w is Coroutine) ready = ((Coroutine)w).m_Done;
				else if (w is WWW) ready = ((WWW)w).isDone;
				else ready = true;
				if (ready) Advance(c);
			}
			if (!endOfFrame) return;
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine, IEnumerator e)
		{
			foreach (Coroutine c in s_Coroutines)
				if (c.m_Owner == (object)owner && !c.m_Done && ((routine != null && c == (object)routine) || (e != null && c.m_Routine == e))) c.m_Done = true;
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines) if (c.m_Owner == (object)owner) c.m_Done = true;
		}

		// ---------------------------------------------------------------- Invoke
		internal static void AddInvoke(MonoBehaviour mb, string method, float delay)
		{
			s_Invokes.Add(new InvokeEntry { target = mb, method = method, time = Time.time + Math.Max(0f, delay) });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			s_Invokes.RemoveAll(e => e.target == (object)mb && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			foreach (InvokeEntry e in s_Invokes) if (e.target == (object)mb && (method == null || e.method == method)) return true;
			return false;
		}

		static void RunInvokes()
		{
			if (s_Invokes.Count == 0) return;
			float now = Time.time;
			List<InvokeEntry> due = new List<InvokeEntry>();
			foreach (InvokeEntry e in s_Invokes) if (e.time <= now + 1e-4f) due.Add(e);
			if (due.Count == 0) return;
			due.Sort((a, b) => a.time.CompareTo(b.time));
			foreach (InvokeEntry e in due)
			{
				if (!s_Invokes.Remove(e)) continue; // cancelled meanwhile
				if (e.target.m_Destroyed) continue;
				object[] args;
				MethodInfo m = Pick(e.target, e.method, null, out args);
				if (m == null || args != null) { Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called."); continue; }
				Invoke(m, e.target, null);
			}
		}

		// ---------------------------------------------------------------- destroy
		internal static void QueueDestroy(Object obj, float t)
		{
			if (t <= 0f) { if (Refs.IndexOf(s_DestroyQueue, obj) < 0) s_DestroyQueue.Add(obj); }
			else s_DelayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}

		static void RunDestroys()
		{
			for (int i = s_DelayedDestroys.Count - 1; i >= 0; i--)
				if (s_DelayedDestroys[i].Key <= Time.time + 1e-4f) { s_DestroyQueue.Add(s_DelayedDestroys[i].Value); s_DelayedDestroys.RemoveAt(i); }
			while (s_DestroyQueue.Count > 0)
			{
				Object[] q = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in q) if (!o.m_Destroyed) DestroyNow(o);
			}
			Compact();
		}

		static void Compact()
		{
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Invokes.RemoveAll(e => e.target.m_Destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			s_Version++;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> all = new List<GameObject>();
				CollectAll(go, all);
				if (go.activeInHierarchy)
				{
					List<GameObject> active = new List<GameObject>();
					CollectActive(go, active);
					foreach (GameObject g in active)
						foreach (Component c in g.m_Components.ToArray())
						{
							MonoBehaviour mb = c as MonoBehaviour;
							if (mb != null && !mb.m_Destroyed && mb.m_Awoken && mb.m_Enabled) CallMessage(mb, "OnDisable");
						}
				}
				foreach (GameObject g in all)
					foreach (Component c in g.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.m_Destroyed && mb.m_Awoken) CallMessage(mb, "OnDestroy");
					}
				Transform p = go.m_Transform.m_Parent;
				if (p != null) Refs.Remove(p.m_Children, go.m_Transform);
				foreach (GameObject g in all)
				{
					g.m_Destroyed = true;
					foreach (Component c in g.m_Components) c.m_Destroyed = true;
				}
				s_Version++;
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null && mb.m_Awoken)
				{
					if (mb.m_Enabled && mb.m_GameObject.activeInHierarchy) CallMessage(mb, "OnDisable");
					CallMessage(mb, "OnDestroy");
				}
				comp.m_Destroyed = true;
				if (comp.m_GameObject != null) Refs.Remove(comp.m_GameObject.m_Components, comp);
				s_Version++;
				return;
			}
			obj.m_Destroyed = true;
		}

		static void CollectAll(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.m_Transform.m_Children) CollectAll(t.m_GameObject, list);
		}

		// ---------------------------------------------------------------- scenes
		internal static void RequestScene(string name) { s_PendingScene = name; }

		static void LoadSceneNow(string name)
		{
			Action build;
			if (name == null || !s_Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			Console.WriteLine("[scene] " + name);
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
			Compact();
			s_Coroutines.RemoveAll(c => c.m_Done || c.m_Owner.m_Destroyed);
			s_Invokes.RemoveAll(e => e.target.m_Destroyed);
			SceneManager.s_ActiveName = name;
			Time.s_LevelLoadTime = Time.s_Time;
			Build(build);
			SceneManager.RaiseLoaded(name);
		}

		// ---------------------------------------------------------------- input
		// As on Android: leaving, OnApplicationFocus(false) then OnApplicationPause(true); back a frame later, OnApplicationPause(false) then OnApplicationFocus(true).
		static void ApplyPause()
		{
			if (s_Paused)
			{
				s_Paused = false;
				SendToActive("OnApplicationPause", false);
				SendToActive("OnApplicationFocus", true);
				return;
			}
			int i = s_Pauses.FindIndex(t => t <= Time.unscaledTime + 1e-4f);
			if (i < 0) return;
			s_Pauses.RemoveAt(i);
			s_Paused = true;
			SendToActive("OnApplicationFocus", false);
			SendToActive("OnApplicationPause", true);
		}

		static void SendToActive(string message, bool arg)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy) CallMessage(mb, message, arg);
		}

		static void ApplyInput()
		{
			Input.BeginFrame();
			float now = Time.unscaledTime;
			for (int i = s_Keys.Count - 1; i >= 0; i--)
				if (s_Keys[i].Key <= now + 1e-4f) { Input.PressKey(s_Keys[i].Value); s_Keys.RemoveAt(i); }
			for (int i = 0; i < s_Types.Count; i++)
				if (s_Types[i].Key <= now + 1e-4f) { TypeText(s_Types[i].Value); s_Types.RemoveAt(i); i--; }

			if (s_CurTap != null && s_CurTap.stage >= 2) { s_CurTap = null; Input.SetTouch(false, TouchPhase.Ended, Vector2.zero); }
			if (s_CurTap != null)
			{
				s_CurTap.stage++;
				if (s_CurTap.stage == 2 && now < s_CurTap.until - 1e-4f) s_CurTap.stage = 1;
				Vector2 pos = new Vector2(s_CurTap.x, s_CurTap.y);
				if (s_CurTap.stage == 1)
				{
					Input.SetMouse(true, false, false, pos);
					Input.SetTouch(true, TouchPhase.Stationary, pos);
					foreach (GameObject go in s_TapHits) SendMessageTo(go, "OnMouseDrag", null);
				}
				else
				{
					Input.SetMouse(false, false, true, pos);
					Input.SetTouch(true, TouchPhase.Ended, pos);
					List<GameObject> still = HitColliders(pos);
					foreach (GameObject go in s_TapHits)
					{
						SendMessageTo(go, "OnMouseUp", null);
						if (still.Contains(go)) SendMessageTo(go, "OnMouseUpAsButton", null);
						SendMessageTo(go, "OnMouseExit", null);
					}
					s_TapHits.Clear();
					ClickButtons(pos);
				}
			}
			else if (s_Taps.Count > 0 && s_Taps[0].time <= now + 1e-4f)
			{
				s_CurTap = s_Taps[0];
				s_Taps.RemoveAt(0);
				s_CurTap.until = now + s_CurTap.hold;
				Vector2 pos = new Vector2(s_CurTap.x, s_CurTap.y);
				Input.SetMouse(true, true, false, pos);
				Input.SetTouch(true, TouchPhase.Began, pos);
				s_TapHits = HitColliders(pos);
				// Only OnMouseDown goes out on the press; no OnMouseEnter or OnMouseOver is sent,
				// which Unity sends while the pointer is over the collider.
				foreach (GameObject go in s_TapHits) SendMessageTo(go, "OnMouseDown", null);
			}
		}

		static List<GameObject> HitColliders(Vector2 screen)
		{
			List<GameObject> hits = new List<GameObject>();
			// Mouse events go through every camera; the one drawn last (highest depth) covers the others
			Camera cam = Camera.main;
			foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.targetTexture == null && (cam == null || c.depth > cam.depth)) cam = c;
			if (cam == null) return hits;
			Vector3 w = cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
			// Only 2D colliders are tested, and only by their axis-aligned bounds, so every
			// enabled collider whose box holds the point is hit and all overlapping ones get the
			// messages; Unity raycasts against the collider shapes, 3D ones too, and sends to the
			// hit it picks per camera.
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!c.enabled) continue;
				Bounds b = c.bounds;
				if (w.x < b.min.x || w.x > b.max.x || w.y < b.min.y || w.y > b.max.y) continue;
				if (!hits.Contains(c.gameObject)) hits.Add(c.gameObject);
			}
			return hits;
		}

		static void ClickButtons(Vector2 screen)
		{
			// Every interactable, enabled Button whose rect holds the release point is clicked,
			// taking position as the centre and sizeDelta times lossyScale as the size; Unity's
			// event system clicks only the topmost target, and only when the press and release
			// land on the same object.
			foreach (UnityEngine.UI.Button b in Object.FindObjectsOfType<UnityEngine.UI.Button>())
			{
				if (!b.interactable || !b.enabled) continue;
				RectTransform rt = b.transform as RectTransform;
				if (rt == null) continue;
				Vector3 p = rt.position, s = rt.lossyScale;
				float hw = Math.Abs(rt.sizeDelta.x * s.x) / 2f, hh = Math.Abs(rt.sizeDelta.y * s.y) / 2f;
				if (screen.x < p.x - hw || screen.x > p.x + hw || screen.y < p.y - hh || screen.y > p.y + hh) continue;
				try { b.onClick.Invoke(); } catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void TypeText(string text)
		{
			TouchScreenKeyboard k = TouchScreenKeyboard.s_Current;
			if (k != null && k.active && !k.done)
			{
				k.text = text;
				k.m_Done = true;
				k.m_Active = false;
				return;
			}
			foreach (UnityEngine.UI.InputField f in Object.FindObjectsOfType<UnityEngine.UI.InputField>())
			{
				if (!f.enabled) continue;
				f.text = text;
				try { f.onValueChanged.Invoke(text); } catch (Exception e) { Debug.LogException(e); }
				return;
			}
			Debug.LogWarning("[type] nothing to type into: " + text);
		}
	}
}
