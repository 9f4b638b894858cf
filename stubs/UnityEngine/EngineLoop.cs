// Stands in for Unity's UnityEngine: the engine's own loop (frames, lifecycle messages, deferred Destroy,
// scene loads), which Unity runs natively. The player and the tests drive it through EngineLoop.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Headless
{
	public static class EngineLoop
	{
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_toDestroy = new List<KeyValuePair<Object, float>>();
		static List<MonoBehaviour> s_building;
		static int s_templateDepth;
		static string s_levelToLoad;
		static bool s_levelAdditive;

		/// <summary>Where Debug output goes (standard error by default; null for none).</summary>
		public static TextWriter LogOutput = Console.Error;

		/// <summary>persistentDataPath when set; else GAME_DATA_DIR, else save/ in the working directory.</summary>
		public static string DataDir;

		internal static bool BuildingTemplate { get { return s_templateDepth > 0; } }

		internal static List<GameObject> Objects { get { return new List<GameObject>(s_objects); } }

		/// <summary>The scene's root objects, in creation order.</summary>
		public static List<GameObject> Roots
		{
			get
			{
				List<GameObject> roots = new List<GameObject>();
				foreach (GameObject go in s_objects)
				{
					if (go.m_transform.m_parent == null)
					{
						roots.Add(go);
					}
				}
				return roots;
			}
		}

		/// <summary>Destroys every object and clears the engine's state: time, scene, caches, prefs.</summary>
		public static void Reset()
		{
			DestroyAll();
			s_objects.Clear();
			s_behaviours.Clear();
			s_pendingStart.Clear();
			s_toDestroy.Clear();
			s_building = null;
			s_templateDepth = 0;
			s_levelToLoad = null;
			Coroutines.Clear();
			Invokes.Clear();
			Time.Reset();
			Application.Reset();
			PlayerPrefs.Clear();
			Resources.Clear();
			QualitySettings.Reset();
			Shader.Clear();
			DataDir = null;
		}

		/// <summary>Runs one frame with the key held down (Input.GetKeyDown answers true for it).</summary>
		public static void PressKey(KeyCode key)
		{
			Input.s_pressed = key;
			try
			{
				Frame();
			}
			finally
			{
				Input.s_pressed = KeyCode.None;
			}
		}

		/// <summary>Runs one frame: Starts, Update, coroutines and Invokes, LateUpdate, end of frame,
		/// deferred Destroys, then a requested level load.</summary>
		public static void Frame()
		{
			Time.Advance();
			RunStarts();
			SendToStarted("Update");
			Coroutines.Resume(false);
			Invokes.Run();
			SendToStarted("LateUpdate");
			Coroutines.Resume(true);
			// Deferred Destroys run here after the end-of-frame coroutines, whereas Unity destroys
			// objects after the Update loop but before rendering, so before WaitForEndOfFrame
			// resumes.
			RunDestroys();
			if (s_levelToLoad != null)
			{
				string level = s_levelToLoad;
				s_levelToLoad = null;
				LoadLevelNow(level, s_levelAdditive);
			}
		}

		// Update and LateUpdate: to every script started, enabled and active.
		static void SendToStarted(string message)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_started && mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
				{
					Messages.Call(mb, message);
				}
			}
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Frame();
			}
		}

		/// <summary>The application quits: OnApplicationQuit, every object destroyed, PlayerPrefs saved.</summary>
		public static void Quit()
		{
			SendToAll("OnApplicationQuit");
			DestroyAll();
			PlayerPrefs.Save();
		}

		static void SendToAll(string message)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
				{
					Messages.Call(mb, message);
				}
			}
		}

		// As in Unity, the loaded scene's objects go first, then those kept by DontDestroyOnLoad.
		static void DestroyAll()
		{
			foreach (bool kept in new[] { false, true })
			{
				foreach (GameObject go in s_objects.ToArray())
				{
					if (!go.m_destroyed && go.m_transform.m_parent == null && go.m_dontDestroyOnLoad == kept)
					{
						DestroyNow(go);
					}
				}
			}
		}

		static void RunStarts()
		{
			for (int i = 0; i < s_pendingStart.Count; )
			{
				MonoBehaviour mb = s_pendingStart[i];
				if (mb.m_destroyed)
				{
					s_pendingStart.RemoveAt(i);
				}
				else if (mb.m_awoken && mb.m_enabled && mb.m_gameObject.activeInHierarchy)
				{
					s_pendingStart.RemoveAt(i);
					mb.m_started = true;
					System.Collections.IEnumerator routine = Messages.Call(mb, "Start") as System.Collections.IEnumerator;
					if (routine != null)
					{
						mb.StartCoroutine(routine);
					}
				}
				else
				{
					i++;
				}
			}
		}

		internal static void Register(GameObject go)
		{
			s_objects.Add(go);
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.m_gameObject.m_template)
			{
				return;
			}
			s_behaviours.Add(mb);
			s_pendingStart.Add(mb);
			if (s_building != null)
			{
				s_building.Add(mb);
			}
			else if (c.m_gameObject.activeInHierarchy)
			{
				Activate(mb);
			}
		}

		/// <summary>Objects made between BeginBuild and EndBuild get Awake/OnEnable only at EndBuild.</summary>
		internal static List<MonoBehaviour> BeginBuild(bool template)
		{
			List<MonoBehaviour> outer = s_building;
			s_building = new List<MonoBehaviour>();
			if (template)
			{
				s_templateDepth++;
			}
			return outer;
		}

		internal static void EndBuild(List<MonoBehaviour> outer, bool template)
		{
			List<MonoBehaviour> built = s_building;
			s_building = outer;
			if (template)
			{
				s_templateDepth--;
			}
			foreach (MonoBehaviour mb in built)
			{
				if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
				{
					Activate(mb);
				}
			}
		}

		static void Activate(MonoBehaviour mb)
		{
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Messages.Call(mb, "Awake");
			}
			if (mb.m_enabled && !mb.m_onEnableCalled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
			{
				mb.m_onEnableCalled = true;
				Messages.Call(mb, "OnEnable");
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.m_onEnableCalled)
			{
				mb.m_onEnableCalled = false;
				Messages.Call(mb, "OnDisable");
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.m_awoken || mb.m_destroyed || !mb.m_gameObject.activeInHierarchy)
			{
				return;
			}
			if (mb.m_enabled)
			{
				Activate(mb);
			}
			else
			{
				Deactivate(mb);
			}
		}

		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			if (go.m_template || (s_building != null && active))
			{
				return;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed)
				{
					continue;
				}
				if (active && go.activeInHierarchy)
				{
					Activate(mb);
				}
				else if (!active)
				{
					Deactivate(mb);
					Coroutines.Stop(mb);
				}
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				if (child.m_gameObject.m_activeSelf)
				{
					HierarchyActiveChanged(child.m_gameObject, active);
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_toDestroy.Add(new KeyValuePair<Object, float>(obj, t > 0f ? Time.time + t : float.NegativeInfinity));
		}

		static void RunDestroys()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (KeyValuePair<Object, float> entry in s_toDestroy.ToArray())
				{
					if (entry.Value <= Time.time)
					{
						// By reference: an object already destroyed (by a level load) no longer equals itself.
						s_toDestroy.RemoveAll(e => ReferenceEquals(e.Key, entry.Key));
						DestroyNow(entry.Key);
						any = true;
					}
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy)
				{
					HierarchyActiveChanged(go, false);
				}
				Transform parent = go.m_transform.m_parent;
				DestroyHierarchy(go);
				if (parent != null)
				{
					// By reference: a destroyed object no longer equals itself.
					parent.m_children.RemoveAll(t => ReferenceEquals(t, go.m_transform));
				}
			}
			else if (component is Transform)
			{
				Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject.");
			}
			else if (component != null)
			{
				MonoBehaviour mb = component as MonoBehaviour;
				if (mb != null)
				{
					Deactivate(mb);
					Forget(mb);
				}
				component.m_gameObject.m_components.Remove(component);
				component.m_destroyed = true;
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		static void DestroyHierarchy(GameObject go)
		{
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				DestroyHierarchy(child.m_gameObject);
			}
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					Forget(mb);
				}
				c.m_destroyed = true;
			}
			go.m_destroyed = true;
			s_objects.RemoveAll(o => ReferenceEquals(o, go));
		}

		static void Forget(MonoBehaviour mb)
		{
			Coroutines.Stop(mb);
			Invokes.Cancel(mb, null);
			s_behaviours.Remove(mb);
			s_pendingStart.Remove(mb);
			if (mb.m_awoken)
			{
				Messages.Call(mb, "OnDestroy");
			}
		}

		internal static void RequestLevel(string name, bool additive)
		{
			s_levelToLoad = name;
			s_levelAdditive = additive;
		}

		static void LoadLevelNow(string name, bool additive)
		{
			// Levels are read here from Scenes/<name>.scene beside the program, not from the
			// build's scene list as in Unity; a missing file logs an error and leaves the current
			// scene in place.
			string path = Path.Combine(AppContext.BaseDirectory, "Scenes", name + ".scene");
			if (!File.Exists(path))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded: no file " + path);
				return;
			}
			if (additive)
			{
				SceneFile.Load(path, false);
				return;
			}
			foreach (GameObject root in Roots)
			{
				if (!root.m_dontDestroyOnLoad && !root.m_destroyed)
				{
					DestroyNow(root);
				}
			}
			Application.s_loadedLevelName = name;
			SceneFile.Load(path, false);
		}

		internal static Object[] FindObjects(Type type, bool firstOnly)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					result.Add(go);
				}
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c))
					{
						result.Add(c);
					}
				}
				if (firstOnly && result.Count > 0)
				{
					break;
				}
			}
			return result.ToArray();
		}

		/// <summary>An object by name, or by path ("A/B/C"; a leading '/' starts at a root).</summary>
		public static GameObject Find(string name, bool includeInactive)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed || go.name != parts[parts.Length - 1] || (!includeInactive && !go.activeInHierarchy))
				{
					continue;
				}
				Transform t = go.m_transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.m_parent;
					if (t == null || t.name != parts[i])
					{
						break;
					}
				}
				if (i < 0 && (!name.StartsWith("/") || t.m_parent == null))
				{
					return go;
				}
			}
			return null;
		}

		/// <summary>The object's path from its root, "A/B/C".</summary>
		public static string PathOf(GameObject go)
		{
			string path = go.name;
			for (Transform t = go.m_transform.m_parent; t != null; t = t.m_parent)
			{
				path = t.name + "/" + path;
			}
			return path;
		}

		internal static void SendMessage(GameObject go, string methodName, object value, SendMessageOptions options)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is MonoBehaviour && !c.m_destroyed && Messages.Find(c.GetType(), methodName, value, true) != null)
				{
					received = true;
					Messages.Invoke((MonoBehaviour)c, methodName, value, true);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		internal static void Log(string message, string stackTrace, LogType type)
		{
			// Debug output goes here to LogOutput, standard error unless changed, rather than to
			// Unity's player log or console; every type but Log is written with its type as a
			// prefix.
			TextWriter output = LogOutput;
			if (output != null)
			{
				string prefix = type == LogType.Log ? "" : type + ": ";
				output.WriteLine(prefix + message + (type == LogType.Exception && stackTrace != "" ? "\n" + stackTrace : ""));
			}
			Application.LogCallback callback = Application.s_logCallback;
			if (callback != null)
			{
				try
				{
					callback(message, stackTrace, type);
				}
				catch (Exception e)
				{
					if (output != null)
					{
						output.WriteLine("Exception in log callback: " + e);
					}
				}
			}
		}
	}
}
