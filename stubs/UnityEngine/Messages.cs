// Stands in for Unity's UnityEngine: how the engine finds and calls script messages (Awake, Update,
// SendMessage targets ...) by name on methods of any access, base classes included.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Headless
{
	internal static class Messages
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, MethodInfo[]> s_cache = new Dictionary<string, MethodInfo[]>();

		/// <summary>The most derived methods of that name, fewest parameters first.</summary>
		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo[] found;
			if (!s_cache.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Declared))
					{
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						{
							list.Add(m);
						}
					}
					if (list.Count > 0)
					{
						break;
					}
				}
				list.Sort((a, b) => a.GetParameters().Length - b.GetParameters().Length);
				found = list.ToArray();
				s_cache[key] = found;
			}
			return found;
		}

		internal static MethodInfo Find(Type type, string name, object value, bool hasArg)
		{
			MethodInfo none = null;
			MethodInfo one = null;
			foreach (MethodInfo m in Methods(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					none = none ?? m;
				}
				else if (hasArg && one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					one = m;
				}
			}
			return value == null ? (none ?? one) : (one ?? none);
		}

		internal static object Call(MonoBehaviour target, string name)
		{
			return Invoke(target, name, null, false);
		}

		/// <summary>Calls the message; an exception is logged and the caller goes on.</summary>
		internal static object Invoke(MonoBehaviour target, string name, object value, bool hasArg)
		{
			MethodInfo m = Find(target.GetType(), name, value, hasArg);
			if (m == null)
			{
				return null;
			}
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
			}
			return null;
		}
	}
}
