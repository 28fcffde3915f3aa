// Stand-in for UnityEngine's JsonUtility: FromJson fills the serialized fields (public or [SerializeField]) of a new object, as Unity does, also for classes without a parameterless constructor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		/// <summary>
		/// Types derived from MonoBehaviour or ScriptableObject are built like any other class
		/// here, whereas Unity refuses to create them this way.
		/// </summary>
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				return Read(doc.RootElement, type);
			}
		}

		static object Read(JsonElement e, Type type)
		{
			if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
			if (type.IsEnum)
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt64());
			if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				Type item = type.GetElementType();
				List<object> values = ReadItems(e, item);
				Array a = Array.CreateInstance(item, values.Count);
				for (int i = 0; i < values.Count; i++) a.SetValue(values[i], i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object v in ReadItems(e, type.GetGenericArguments()[0])) list.Add(v);
				return list;
			}
			if (e.ValueKind != JsonValueKind.Object) return null;
			// Nested classes are filled whether or not they carry [Serializable], unlike Unity,
			// which leaves fields of non-serializable class types unfilled.
			object o = New(type);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
					JsonElement v;
					if (e.TryGetProperty(f.Name, out v)) f.SetValue(o, Read(v, f.FieldType));
				}
			}
			return o;
		}

		static List<object> ReadItems(JsonElement e, Type item)
		{
			List<object> values = new List<object>();
			if (e.ValueKind == JsonValueKind.Array)
				foreach (JsonElement v in e.EnumerateArray()) values.Add(Read(v, item));
			return values;
		}

		// The parameterless constructor when there is one (field initialisers run), else an object no constructor has run on.
		static object New(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			ConstructorInfo c = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
