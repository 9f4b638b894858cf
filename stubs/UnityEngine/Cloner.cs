// Stands in for Unity's UnityEngine: Instantiate's deep copy of an object hierarchy, its components and their
// serialized fields, with references inside the copy pointed at the copy's own objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Headless
{
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null)
			{
				// Logs an error and returns null; Unity throws an ArgumentException for a null
				// original.
				Debug.LogError("Instantiate: the object to instantiate is null");
				return null;
			}
			Component component = original as Component;
			GameObject source = component != null ? component.m_gameObject : original as GameObject;
			if (source == null)
			{
				return original.CloneAsset();
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<MonoBehaviour> outer = EngineLoop.BeginBuild(false);
			GameObject clone;
			try
			{
				clone = CopyHierarchy(source, null, map);
				clone.name = source.name + "(Clone)";
				clone.m_activeSelf = source.m_template ? !source.m_templateInactive : source.m_activeSelf;
				if (place)
				{
					clone.m_transform.position = position;
					clone.m_transform.rotation = rotation;
				}
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component)
					{
						CopyFields(pair.Key, pair.Value, map);
					}
				}
			}
			finally
			{
				EngineLoop.EndBuild(outer, false);
			}
			return component != null ? map[component] : clone;
		}

		static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			map[source.m_transform] = copy.m_transform;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.m_activeSelf = source.m_activeSelf;
			Transform t = copy.m_transform;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			t.localPosition = source.m_transform.localPosition;
			t.localRotation = source.m_transform.localRotation;
			t.localScale = source.m_transform.localScale;
			foreach (Component c in source.m_components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.m_gameObject = copy;
				if (c is Behaviour)
				{
					((Behaviour)cc).m_enabled = ((Behaviour)c).m_enabled;
				}
				copy.m_components.Add(cc);
				map[c] = cc;
				EngineLoop.ComponentAdded(cc);
			}
			foreach (Transform child in source.m_transform.m_children)
			{
				CopyHierarchy(child.m_gameObject, t, map);
			}
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			if (from is MonoBehaviour)
			{
				foreach (FieldInfo f in Serialized.Fields(from.GetType()))
				{
					f.SetValue(to, Copy(f.GetValue(from), map, 0));
				}
				return;
			}
			// Unity's own components: their state lives in the stand-in's fields.
			for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (!f.IsInitOnly)
					{
						f.SetValue(to, Copy(f.GetValue(from), map, 0));
					}
				}
			}
		}

		static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsValueType || t == typeof(string) || depth > 7)
			{
				return value;
			}
			if (Serialized.IsCollection(t))
			{
				List<object> items = new List<object>();
				foreach (object item in (IEnumerable)value)
				{
					items.Add(Copy(item, map, depth + 1));
				}
				return Serialized.MakeCollection(t, items);
			}
			if (Serialized.IsSerializableClass(t))
			{
				object copy = Serialized.New(t);
				foreach (FieldInfo f in Serialized.Fields(t))
				{
					f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
				}
				return copy;
			}
			return value;
		}
	}
}
