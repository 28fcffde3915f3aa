// Stand-in for UnityEngine's ScriptableObject (a plain data asset).
using System;

namespace UnityEngine
{
	[Serializable]
	public class ScriptableObject : Object
	{
		public ScriptableObject() { m_Name = ""; }

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
		public static ScriptableObject CreateInstance(Type type)
		{
			// Unity also calls Awake and OnEnable here; this does not.
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.m_Name = "";
			StandIn.SerializedFields.Init(o);
			return o;
		}
	}
}
