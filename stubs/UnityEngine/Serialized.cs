// Stands in for Unity's UnityEngine: which fields Unity serializes (what the inspector, scenes, prefabs
// and Instantiate carry).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Headless
{
	internal static class Serialized
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		/// <summary>Public fields not [NonSerialized] and private ones with [SerializeField], of a type Unity serializes,
		/// declared below Unity's own classes.</summary>
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (!s_fields.TryGetValue(type, out found))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object) && t.Namespace != "UnityEngine"; t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(Declared))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
						{
							continue;
						}
						if (IsSerializable(f.FieldType, true))
						{
							list.Add(f);
						}
					}
				}
				found = list.ToArray();
				s_fields[type] = found;
			}
			return found;
		}

		internal static bool IsSerializable(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
			}
			if (t.IsGenericType)
			{
				return allowCollection && t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0], false);
			}
			if (t.IsValueType)
			{
				return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
			}
			return IsSerializableClass(t);
		}

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
				&& t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		internal static object New(Type t)
		{
			return Activator.CreateInstance(t, true);
		}

		internal static Type ElementType(Type t)
		{
			return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
		}

		internal static bool IsCollection(Type t)
		{
			return t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		/// <summary>An array or List of the field's type holding these items.</summary>
		internal static object MakeCollection(Type t, IList items)
		{
			Type element = ElementType(t);
			if (t.IsArray)
			{
				Array a = Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					a.SetValue(items[i], i);
				}
				return a;
			}
			IList list = (IList)New(t);
			foreach (object item in items)
			{
				list.Add(item);
			}
			return list;
		}
	}
}
