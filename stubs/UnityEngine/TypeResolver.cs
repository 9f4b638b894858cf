// Stands in for Unity's UnityEngine: how the engine finds a script class by name (scene files, AddComponent(string)).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Headless
{
	internal static class TypeResolver
	{
		static readonly Dictionary<string, Type> s_cache = new Dictionary<string, Type>();

		/// <summary>A component type by short name (when unique) or namespace-qualified name; null if none.</summary>
		internal static Type Component(string name)
		{
			Type found;
			if (s_cache.TryGetValue(name, out found))
			{
				return found;
			}
			try
			{
				Assembly.Load("Game");
			}
			catch (Exception)
			{
			}
			List<Type> matches = new List<Type>();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type t in Types(a))
				{
					if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsGenericTypeDefinition && (t.FullName == name || t.Name == name))
					{
						if (t.FullName == name)
						{
							matches.Clear();
							matches.Add(t);
							break;
						}
						matches.Add(t);
					}
				}
				if (matches.Count == 1 && matches[0].FullName == name)
				{
					break;
				}
			}
			if (matches.Count > 1)
			{
				Debug.LogError("Component name " + name + " is ambiguous: qualify it with its namespace");
				return null;
			}
			found = matches.Count == 1 ? matches[0] : null;
			if (found != null)
			{
				s_cache[name] = found;
			}
			return found;
		}

		static Type[] Types(Assembly a)
		{
			try
			{
				return a.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types;
			}
		}
	}
}
