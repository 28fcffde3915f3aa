// Stand-in for what UnityEngine's serializer does to a new script: its serialized fields start empty, not null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace StandIn
{
	internal static class SerializedFields
	{
		/// <summary>Public and [SerializeField] fields that are null get "" (strings), an empty array or list, or a new [Serializable] object, as a script added in the engine has them.</summary>
		internal static void Init(object target, int depth = 0)
		{
			if (depth > 7) return;
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(SerializedFields).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(UnityEngine.SerializeField), false))) continue;
					if (f.GetValue(target) != null) continue;
					object v = Empty(f.FieldType, depth);
					if (v != null) f.SetValue(target, v);
				}
			}
		}

		static object Empty(Type type, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type.IsClass && !type.IsAbstract && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
				&& type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object o = Activator.CreateInstance(type);
				Init(o, depth + 1);
				return o;
			}
			return null;
		}
	}
}
