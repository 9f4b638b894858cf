// Stands in for Unity's UnityEngine (Unity 4 API): GameObject, its components, activation, tags and messages.
using System;
using System.Collections.Generic;
using UnityEngine.Headless;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_dontDestroyOnLoad;
		internal bool m_template;
		// A prefab saved inactive ('!' on its root): its copies start inactive, as in Unity.
		internal bool m_templateInactive;
		string m_tag = "Untagged";
		int m_layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			m_template = EngineLoop.BuildingTemplate;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!m_template)
			{
				EngineLoop.Register(this);
			}
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public string tag
		{
			get { return m_tag; }
			// Any string is accepted here, unlike Unity, which raises an error for a tag not
			// defined in the tag manager; CompareTag likewise only compares strings.
			set { m_tag = value; }
		}

		public int layer
		{
			get { return m_layer; }
			// Any value is stored here, unlike Unity, which logs an error for a layer outside 0 to
			// 31.
			set { m_layer = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_tag == tag;
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (was != activeInHierarchy)
			{
				EngineLoop.HierarchyActiveChanged(this, !was);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return m_transform;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (required != null && GetComponent(required) == null)
					{
						AddComponent(required);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			EngineLoop.ComponentAdded(c);
			return c;
		}

		public Component AddComponent(string className)
		{
			Type t = TypeResolver.Component(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: no component type named " + className);
				return null;
			}
			return AddComponent(t);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_components)
			{
				if (c is T)
				{
					result.Add((T)(object)c);
				}
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			List<Component> found = Collect(typeof(T), false);
			return found.Count > 0 ? (T)(object)found[0] : default(T);
		}

		public Component GetComponentInChildren(Type type)
		{
			List<Component> found = Collect(type, false);
			return found.Count > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = Collect(typeof(T), includeInactive);
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++)
			{
				result[i] = (T)(object)found[i];
			}
			return result;
		}

		List<Component> Collect(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			if (includeInactive || activeInHierarchy)
			{
				CollectInChildren(this, type, includeInactive, result);
			}
			return result;
		}

		static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> result)
		{
			foreach (Component c in go.m_components)
			{
				if (type.IsInstanceOfType(c))
				{
					result.Add(c);
				}
			}
			foreach (Transform child in go.m_transform.m_children)
			{
				if (includeInactive || child.m_gameObject.m_activeSelf)
				{
					CollectInChildren(child.m_gameObject, type, includeInactive, result);
				}
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			EngineLoop.SendMessage(this, methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			EngineLoop.SendMessage(this, methodName, value, options);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public static GameObject Find(string name)
		{
			return EngineLoop.Find(name, false);
		}

		/// <summary>
		/// An undefined tag gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in EngineLoop.Objects)
			{
				if (go.m_tag == tag && go.activeInHierarchy)
				{
					result.Add(go);
				}
			}
			return result.ToArray();
		}
	}
}
