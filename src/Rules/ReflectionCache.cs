/*
 * Builds per-type descriptions for the XML reader and caches them in the shared Instance.
 * GetTypeEntry reflects a type on its first request, stores the entry in m_typeEntries, and
 * returns that same entry on every later call. Members are public instance fields and public
 * properties that can be read and written and take no index, each carrying get and set delegates
 * and found by exact name. Methods are grouped by name so overloads sit side by side, and
 * GetPrimitiveType tags enums and a fixed set of built-in types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rules
{
	/// <summary>
	/// Type information the XML reader needs, gathered once per type: public fields and settable
	/// properties, public methods by name, the parameterless constructor and the primitive kind.
	/// </summary>
	public class ReflectionCache
	{
		/// <summary>
		/// GetPrimitiveType returns UNDEFINED for every type it does not match, such as classes and
		/// generic lists.
		/// </summary>
		public enum PrimitiveType
		{
			UNDEFINED,
			INT,
			BOOL,
			FLOAT,
			DOUBLE,
			STRING,
			ENUM,
			UINT32,
			INT64,
			UINT64,
		}

		public class MemberEntry
		{
			public string name;
			public Type type;
			public PrimitiveType primitiveType;
			/// <summary>
			/// Bound to FieldInfo.GetValue or PropertyInfo.GetValue; it takes the owning instance
			/// and returns the member's value boxed.
			/// </summary>
			public Func<object, object> GetValue;
			public Action<object, object> SetValue;
			public MemberInfo memberInfo;

			/// <summary>
			/// Null when the member lacks the attribute; Attribute.GetCustomAttribute throws
			/// AmbiguousMatchException when the member has several.
			/// </summary>
			public T GetAttribute<T>() where T : Attribute
			{
				return (T)Attribute.GetCustomAttribute(memberInfo, typeof(T));
			}

			public List<T> GetAttributes<T>() where T : Attribute
			{
				List<T> list = new List<T>();
				foreach (Attribute a in Attribute.GetCustomAttributes(memberInfo, typeof(T)))
				{
					list.Add((T)a);
				}
				return list;
			}
		}

		public class MethodEntry
		{
			public ParameterInfo[] parameterInfo;
			public Func<object, object[], object> Invoke;
		}

		public class TypeEntry
		{
			public Type type;
			public string name;
			public PrimitiveType primitiveType;
			public List<MemberEntry> members = new List<MemberEntry>();
			/// <summary>
			/// The ordinal comparer matches names case-sensitively and independently of culture.
			/// </summary>
			public Dictionary<string, MemberEntry> membersByName = new Dictionary<string, MemberEntry>(StringComparer.Ordinal);
			/// <summary>
			/// A list per name, because overloads share a name; each overload gets its own entry
			/// with its parameters.
			/// </summary>
			public Dictionary<string, List<MethodEntry>> methodsByName = new Dictionary<string, List<MethodEntry>>(StringComparer.Ordinal);
			/// <summary>
			/// Stays null for abstract types and for reference types without a parameterless
			/// constructor.
			/// </summary>
			public Func<object> InvokeDefaultConstructor;

			public T GetAttribute<T>() where T : Attribute
			{
				return (T)Attribute.GetCustomAttribute(type, typeof(T));
			}
		}

		public static readonly ReflectionCache Instance = new ReflectionCache();

		private Dictionary<Type, TypeEntry> m_typeEntries = new Dictionary<Type, TypeEntry>();

		public TypeEntry GetTypeEntry(Type t)
		{
			TypeEntry te;
			if (!m_typeEntries.TryGetValue(t, out te))
			{
				te = new TypeEntry();
				te.type = t;
				te.name = GetFriendlyTypeName(t);
				te.primitiveType = GetPrimitiveType(t);
				// The entry is cached before its members are filled in; the members are added to
				// this same object.
				m_typeEntries[t] = te;

				foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					FieldInfo field = fi;
					AddMember(te, field, field.FieldType, field.GetValue, field.SetValue);
				}

				// Properties missing a getter or setter, and indexers such as List's Item, are
				// skipped.
				foreach (PropertyInfo pi in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
				{
					PropertyInfo property = pi;
					if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
					{
						AddMember(te, property, property.PropertyType, property.GetValue, property.SetValue);
					}
				}

				// GetMethods also returns inherited public methods such as ToString and the get_
				// and set_ accessors of properties.
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public))
				{
					MethodInfo method = mi;
					MethodEntry entry = new MethodEntry();
					entry.parameterInfo = method.GetParameters();
					entry.Invoke = method.Invoke;

					List<MethodEntry> list;
					if (!te.methodsByName.TryGetValue(method.Name, out list))
					{
						list = new List<MethodEntry>();
						te.methodsByName[method.Name] = list;
					}
					list.Add(entry);
				}

				// Value types can always be default-constructed through Activator; reference types
				// need a declared parameterless constructor, which may be non-public.
				if (t.IsValueType)
				{
					te.InvokeDefaultConstructor = () => Activator.CreateInstance(t);
				}
				else if (!t.IsAbstract)
				{
					ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					if (ci != null)
					{
						te.InvokeDefaultConstructor = () => ci.Invoke(null);
					}
				}
			}
			return te;
		}

		private static void AddMember(TypeEntry te, MemberInfo info, Type type, Func<object, object> getValue, Action<object, object> setValue)
		{
			MemberEntry me = new MemberEntry();
			me.name = info.Name;
			me.type = type;
			me.primitiveType = GetPrimitiveType(type);
			me.memberInfo = info;
			me.GetValue = getValue;
			me.SetValue = setValue;
			te.members.Add(me);
			te.membersByName[me.name] = me;
		}

		private static PrimitiveType GetPrimitiveType(Type t)
		{
			if (t.IsEnum) return PrimitiveType.ENUM;
			// Only exact matches count, so a nullable int or a short falls through to UNDEFINED.
			if (t == typeof(int)) return PrimitiveType.INT;
			if (t == typeof(bool)) return PrimitiveType.BOOL;
			if (t == typeof(float)) return PrimitiveType.FLOAT;
			if (t == typeof(double)) return PrimitiveType.DOUBLE;
			if (t == typeof(string)) return PrimitiveType.STRING;
			if (t == typeof(uint)) return PrimitiveType.UINT32;
			if (t == typeof(long)) return PrimitiveType.INT64;
			if (t == typeof(ulong)) return PrimitiveType.UINT64;
			return PrimitiveType.UNDEFINED;
		}

		/// <summary>
		/// The C# spelling of a type, e.g. "List&lt;Status&gt;" rather than "List`1".
		/// </summary>
		public static string GetFriendlyTypeName(Type t)
		{
			if (!t.IsGenericType)
			{
				return t.Name;
			}

			// Type.Name holds the CLR spelling, so List<Status> gives "List`1" cut to "List" plus
			// "<Status>", and Dictionary<string,int> gives "Dictionary<String,Int32>"; arguments
			// that are themselves generic are expanded the same way.
			string name = t.Name.Substring(0, t.Name.IndexOf('`'));
			List<string> args = new List<string>();
			foreach (Type arg in t.GetGenericArguments())
			{
				args.Add(GetFriendlyTypeName(arg));
			}
			return name + "<" + string.Join(",", args.ToArray()) + ">";
		}

		public object StringToEnum(Type t, string s)
		{
			// Enum.Parse is case-sensitive here, also accepts numeric strings and comma-separated
			// names, and throws ArgumentException for an unknown name.
			return Enum.Parse(t, s);
		}

		public T StringToEnum<T>(string s)
		{
			return (T)StringToEnum(typeof(T), s);
		}
	}
}
