// Stands in for Unity's UnityEngine: builds scenes (Scenes/NAME.scene) and prefabs (Resources/PATH.prefab) from
// text, one statement a line ('#' starts a comment line):
//   Path/Of/Object: ComponentType, ComponentType        an object (parents made as needed) with its components
//   !Path/Of/Object: ComponentType                      the same, inactive (a prefab's root: its copies too)
//   Path/Of/Object.ComponentType.field = Other/Path     a reference: that object, or its component of the field's type
//   Path/Of/Object.ComponentType.field = prefab:Path    a prefab from Resources (or its component of the field's type)
//   Path/Of/Object.ComponentType.field = value          a string, number, bool or enum; an array or List takes a, b, c
//   Path/Of/Object.ComponentType.list[0].field = value  a field of a [Serializable] object in a field or collection
//   Path/Of/Object.tag = Hud                            also .layer = Ground (a layer name or number)
//   Path/Of/Object.position = 0, 0, 120                 the inspector's Position (local to the parent)
// Component types are short class names, or namespace-qualified (TalviNia.Popup). A prefab's root is the first
// object's root. After the lines, every serialized field still empty gets what a blank Unity scene gives it: ""
// for a string, an empty array or List, a new [Serializable] object, placeholder art, and for a GameObject or
// component reference a new blank child object named after the field carrying that component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine.Headless
{
	public static class SceneFile
	{
		const int MaxBlankDepth = 2;
		const int MaxNesting = 7;

		/// <summary>Builds the file's objects and returns its roots. A template (prefab) stays out of the scene, inactive.</summary>
		internal static List<GameObject> Load(string path, bool template)
		{
			Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
			List<GameObject> roots = new List<GameObject>();
			List<KeyValuePair<int, string>> assignments = new List<KeyValuePair<int, string>>();
			string[] lines = File.ReadAllLines(path);
			string where = Path.GetFileName(path) + " line ";
			List<MonoBehaviour> outer = EngineLoop.BeginBuild(template);
			try
			{
				for (int n = 0; n < lines.Length; n++)
				{
					string line = lines[n].Trim();
					if (line.Length == 0 || line.StartsWith("#"))
					{
						continue;
					}
					int eq = line.IndexOf('=');
					int colon = line.IndexOf(':');
					if (eq >= 0 && (colon < 0 || eq < colon))
					{
						assignments.Add(new KeyValuePair<int, string>(n, line));
						continue;
					}
					bool inactive = line.StartsWith("!");
					string objectPath = (colon < 0 ? line : line.Substring(0, colon)).TrimStart('!').Trim();
					GameObject go = Declare(objectPath, objects, roots);
					if (inactive)
					{
						go.m_activeSelf = false;
					}
					if (colon >= 0)
					{
						foreach (string typeName in line.Substring(colon + 1).Split(','))
						{
							if (typeName.Trim().Length == 0)
							{
								continue;
							}
							Type t = TypeResolver.Component(typeName.Trim());
							if (t == null)
							{
								Debug.LogError(where + (n + 1) + ": no component type " + typeName.Trim());
							}
							else
							{
								go.AddComponent(t);
							}
						}
					}
				}
				Func<string, GameObject> lookup = p =>
				{
					GameObject found;
					return objects.TryGetValue(p.Trim(), out found) ? found : null;
				};
				foreach (KeyValuePair<int, string> a in assignments)
				{
					string line = a.Value;
					int eq = line.IndexOf('=');
					string error = Assign(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim(), lookup);
					if (error != null)
					{
						Debug.LogError(where + (a.Key + 1) + ": " + error);
					}
				}
				foreach (GameObject go in new List<GameObject>(objects.Values))
				{
					foreach (Component c in go.m_components.ToArray())
					{
						Fill(c, 0);
					}
				}
				if (template && roots.Count > 0)
				{
					roots[0].m_templateInactive = !roots[0].m_activeSelf;
					roots[0].m_activeSelf = false;
				}
			}
			finally
			{
				EngineLoop.EndBuild(outer, template);
			}
			return roots;
		}

		static GameObject Declare(string path, Dictionary<string, GameObject> objects, List<GameObject> roots)
		{
			GameObject go;
			if (objects.TryGetValue(path, out go))
			{
				return go;
			}
			int slash = path.LastIndexOf('/');
			go = new GameObject(path.Substring(slash + 1));
			if (slash < 0)
			{
				roots.Add(go);
			}
			else
			{
				Attach(go, Declare(path.Substring(0, slash), objects, roots));
			}
			objects[path] = go;
			return go;
		}

		static void Attach(GameObject child, GameObject parent)
		{
			child.m_transform.m_parent = parent.m_transform;
			parent.m_transform.m_children.Add(child.m_transform);
		}

		/// <summary>What the inspector does: sets PATH.Component.field (or PATH.tag / PATH.layer) on a scene object,
		/// inactive ones included. Returns what was set, or the error.</summary>
		public static string Set(string target, string value)
		{
			string error = Assign(target, value, p => EngineLoop.Find(p, true));
			return error ?? target + " = " + value;
		}

		static string Assign(string lhs, string rhs, Func<string, GameObject> lookup)
		{
			for (int dot = lhs.IndexOf('.'); dot > 0; dot = lhs.IndexOf('.', dot + 1))
			{
				GameObject go = lookup(lhs.Substring(0, dot));
				if (go == null)
				{
					continue;
				}
				string rest = lhs.Substring(dot + 1);
				if (rest == "tag")
				{
					go.tag = rhs;
					return null;
				}
				if (rest == "layer")
				{
					int layer;
					go.layer = int.TryParse(rhs, out layer) ? layer : LayerMask.NameToLayer(rhs);
					return null;
				}
				if (rest == "position")
				{
					string[] xyz = rhs.Split(',');
					if (xyz.Length != 3)
					{
						return "a position is x, y, z: " + rhs;
					}
					go.transform.localPosition = new Vector3(float.Parse(xyz[0], CultureInfo.InvariantCulture), float.Parse(xyz[1], CultureInfo.InvariantCulture), float.Parse(xyz[2], CultureInfo.InvariantCulture));
					return null;
				}
				// The component type is the shortest prefix that names one; after it comes the field, or a
				// path into [Serializable] objects: field.inner, list[2].inner.
				for (int last = rest.IndexOf('.'); last > 0; last = rest.IndexOf('.', last + 1))
				{
					Type type = TypeResolver.Component(rest.Substring(0, last));
					if (type == null)
					{
						continue;
					}
					Component c = go.GetComponent(type);
					if (c == null)
					{
						return lhs.Substring(0, dot) + " has no " + type.Name;
					}
					return AssignPath(c, rest.Substring(last + 1).Split('.'), rhs, lookup);
				}
			}
			return "no object, component or field for " + lhs;
		}

		static string AssignPath(object target, string[] path, string rhs, Func<string, GameObject> lookup)
		{
			for (int i = 0; ; i++)
			{
				string name = path[i];
				int index = -1;
				int bracket = name.IndexOf('[');
				if (bracket > 0 && name.EndsWith("]"))
				{
					index = int.Parse(name.Substring(bracket + 1, name.Length - bracket - 2), CultureInfo.InvariantCulture);
					name = name.Substring(0, bracket);
				}
				FieldInfo field = Array.Find(Serialized.Fields(target.GetType()), f => f.Name == name);
				if (field == null || (index >= 0 && !Serialized.IsCollection(field.FieldType)))
				{
					return target.GetType().Name + " has no serialized field " + path[i];
				}
				Type type = index >= 0 ? Serialized.ElementType(field.FieldType) : field.FieldType;
				bool end = i == path.Length - 1;
				if (!end && !Serialized.IsSerializableClass(type))
				{
					return path[i] + " holds no [Serializable] object";
				}
				object value = field.GetValue(target);
				IList list = null;
				if (index >= 0)
				{
					// An index past the end grows the collection, as the inspector's size does.
					list = new List<object>();
					foreach (object item in (IList)value ?? new object[0])
					{
						list.Add(item);
					}
					while (list.Count <= index)
					{
						list.Add(Serialized.IsSerializableClass(type) ? Serialized.New(type) : null);
					}
					value = list[index];
				}
				if (end)
				{
					string error;
					value = Convert(rhs, type, lookup, out error);
					if (error != null)
					{
						return error;
					}
				}
				else if (value == null)
				{
					value = Serialized.New(type);
				}
				if (list != null)
				{
					list[index] = value;
					field.SetValue(target, Serialized.MakeCollection(field.FieldType, list));
				}
				else
				{
					field.SetValue(target, value);
				}
				if (end)
				{
					return null;
				}
				target = value;
			}
		}

		static object Convert(string text, Type type, Func<string, GameObject> lookup, out string error)
		{
			error = null;
			if (Serialized.IsCollection(type))
			{
				List<object> items = new List<object>();
				foreach (string part in text.Split(','))
				{
					if (part.Trim().Length > 0)
					{
						items.Add(Convert(part.Trim(), Serialized.ElementType(type), lookup, out error));
						if (error != null)
						{
							return null;
						}
					}
				}
				return Serialized.MakeCollection(type, items);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object found = null;
				if (text.StartsWith("prefab:"))
				{
					found = Resources.Load(text.Substring(7).Trim(), typeof(GameObject));
				}
				else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				{
					found = lookup(text);
				}
				else
				{
					found = Resources.Load(text, type);
				}
				GameObject go = found as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(type))
				{
					found = go.GetComponent(type);
				}
				if (found == null || !type.IsInstanceOfType(found))
				{
					error = "no " + type.Name + " at " + text;
				}
				return found;
			}
			try
			{
				if (type == typeof(string))
				{
					return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
				}
				if (type.IsEnum)
				{
					return Enum.Parse(type, text, true);
				}
				if (type == typeof(bool))
				{
					return bool.Parse(text);
				}
				if (type.IsPrimitive)
				{
					return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
				}
			}
			catch (Exception e)
			{
				error = "'" + text + "' is no " + type.Name + ": " + e.Message;
				return null;
			}
			error = "a " + type.Name + " can't be written as text";
			return null;
		}

		static void Fill(Component c, int depth)
		{
			if (!(c is MonoBehaviour))
			{
				return;
			}
			FillFields(c, c.GetType(), c.m_gameObject, depth, 0);
		}

		static void FillFields(object target, Type type, GameObject owner, int depth, int nesting)
		{
			foreach (FieldInfo f in Serialized.Fields(type))
			{
				object value = f.GetValue(target);
				object filled = FillValue(value, f.FieldType, f.Name, owner, depth, nesting);
				if (!ReferenceEquals(filled, value))
				{
					f.SetValue(target, filled);
				}
			}
		}

		static object FillValue(object value, Type type, string name, GameObject owner, int depth, int nesting)
		{
			if (type == typeof(string))
			{
				return value ?? "";
			}
			if (Serialized.IsCollection(type))
			{
				if (value == null)
				{
					return Serialized.MakeCollection(type, new object[0]);
				}
				Type element = Serialized.ElementType(type);
				if (Serialized.IsSerializableClass(element) && nesting < MaxNesting)
				{
					IList list = (IList)value;
					for (int i = 0; i < list.Count; i++)
					{
						list[i] = FillValue(list[i], element, name, owner, depth, nesting + 1);
					}
				}
				return value;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				if ((Object)value != null)
				{
					return value;
				}
				if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				{
					return BlankChild(type, name, owner, depth);
				}
				return Resources.Placeholder(type, name);
			}
			if (Serialized.IsSerializableClass(type) && nesting < MaxNesting)
			{
				if (value == null)
				{
					value = Serialized.New(type);
				}
				FillFields(value, type, owner, depth, nesting + 1);
			}
			return value;
		}

		static object BlankChild(Type type, string name, GameObject owner, int depth)
		{
			if (depth >= MaxBlankDepth || type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
			{
				return null;
			}
			GameObject child = new GameObject(name);
			Attach(child, owner);
			if (type == typeof(GameObject))
			{
				return child;
			}
			Component c = child.AddComponent(type);
			foreach (Component added in child.m_components.ToArray())
			{
				Fill(added, depth + 1);
			}
			return c;
		}
	}
}
