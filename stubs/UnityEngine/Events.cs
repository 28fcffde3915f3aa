// Stand-in for UnityEngine.Events (UnityAction delegates and UnityEvent listener lists).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase { }

	/// <summary>Listeners kept in a plain list; the host wires the inspector's persistent calls with AddListener.</summary>
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		internal List<UnityAction> m_Calls = new List<UnityAction>();

		public UnityEvent() { }

		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
		public void RemoveAllListeners() { m_Calls.Clear(); }
		/// <summary>
		/// Always 0 in this stub, unlike Unity, which returns the number of persistent listeners
		/// set in the inspector.
		/// </summary>
		public int GetPersistentEventCount() { return 0; }

		public void Invoke()
		{
			foreach (UnityAction a in m_Calls.ToArray()) if (a != null) a();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		internal List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
		public void RemoveAllListeners() { m_Calls.Clear(); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in m_Calls.ToArray()) if (a != null) a(arg0);
		}
	}
}
