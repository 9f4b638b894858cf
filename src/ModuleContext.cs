/*
 * Keeps a static registry from object name to module and, for each module, a map from child name
 * to child object. Awake registers the module and builds its map. OnDestroy drops the registry
 * entry only while it still points at this instance. GetModule falls back to a scene search when
 * the registry has no live entry. Element lookups rebuild the map on a miss, so children added
 * later are still found. The Get methods log an error on a miss, while the Try methods stay
 * silent.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the UI modules: a widget whose parts are its named children (elements). Modules are
/// found by their object name through GetModule.
/// </summary>
public class ModuleContext : MonoBehaviour
{
	private static Dictionary<string, ModuleContext> s_modules = new Dictionary<string, ModuleContext>();

	private Dictionary<string, GameObject> m_elements;

	/// <summary>
	/// Inactive modules are only returned when includeInactive is set.
	/// </summary>
	public static ModuleContext GetModule(string name, bool includeInactive = false)
	{
		ModuleContext module = null;
		// A destroyed module compares equal to null under Unity's equality, so a stale entry also
		// triggers the scene search; the module that search finds is not stored in the registry.
		if (!s_modules.TryGetValue(name, out module) || module == null)
		{
			module = null;
			foreach (ModuleContext found in FindObjectsOfType(typeof(ModuleContext)))
			{
				if (found.name == name)
				{
					module = found;
					break;
				}
			}
		}
		if (module != null && !includeInactive && !module.gameObject.activeInHierarchy)
		{
			module = null;
		}
		if (module == null)
		{
			Debug.LogError("<!> Module " + name + " not found");
		}
		return module;
	}

	public static T GetModule<T>(string name) where T : ModuleContext
	{
		return GetModule(name) as T;
	}

	public virtual void Awake()
	{
		Initialize();
	}

	public virtual void OnDestroy()
	{
		ModuleContext registered;
		// A newer module with the same name may have overwritten the entry, and its registration
		// is left in place.
		if (s_modules.TryGetValue(name, out registered) && registered == this)
		{
			s_modules.Remove(name);
		}
	}

	/// <summary>
	/// Registers the module and collects its elements; the nearest child of a name wins.
	/// </summary>
	protected void Initialize()
	{
		// The last module to initialize under a name owns the entry, and each rebuild from
		// TryGetElement registers this module again.
		s_modules[name] = this;
		m_elements = new Dictionary<string, GameObject>();
		// Breadth-first walk: if a direct child and a grandchild are both named Label, the direct
		// child is dequeued first and kept. The module's own object is never added as an element.
		Queue<Transform> open = new Queue<Transform>();
		open.Enqueue(transform);
		while (open.Count > 0)
		{
			Transform parent = open.Dequeue();
			foreach (Transform child in parent)
			{
				if (!m_elements.ContainsKey(child.name))
				{
					m_elements.Add(child.name, child.gameObject);
				}
				open.Enqueue(child);
			}
		}
	}

	public GameObject TryGetElement(string elementName)
	{
		GameObject element = null;
		// A map not built yet, a missing name or a destroyed element all lead to one rebuild of
		// the map.
		if (m_elements == null || !m_elements.TryGetValue(elementName, out element) || element == null)
		{
			// Children may have been added or renamed since the last look.
			Initialize();
			// Still null after the rebuild when no child carries the name.
			m_elements.TryGetValue(elementName, out element);
		}
		return element;
	}

	public T TryGetElement<T>(string elementName) where T : Component
	{
		GameObject element = TryGetElement(elementName);
		return element != null ? element.GetComponent<T>() : null;
	}

	public GameObject GetElement(string elementName)
	{
		GameObject element = TryGetElement(elementName);
		if (element == null)
		{
			Debug.LogError("<!> " + name + " has no element " + elementName);
		}
		return element;
	}

	public T GetElement<T>(string elementName) where T : Component
	{
		GameObject element = GetElement(elementName);
		return element != null ? element.GetComponent<T>() : null;
	}

	public T GetElementComponent<T>(string elementName) where T : Component
	{
		return GetElement<T>(elementName);
	}

	public bool HasElement(string elementName)
	{
		return TryGetElement(elementName) != null;
	}

	public void SetElementActive(string elementName, bool active)
	{
		// Unlike TrySetElementActive, this expects the element to exist.
		GetElement(elementName).SetActive(active);
	}

	public void TrySetElementActive(string elementName, bool active)
	{
		GameObject element = TryGetElement(elementName);
		if (element != null)
		{
			element.SetActive(active);
		}
	}

	public ModuleContext GetModuleContext(string elementName)
	{
		return GetElement<ModuleContext>(elementName);
	}

	public SpriteController GetSpriteController(string elementName)
	{
		return GetElement<SpriteController>(elementName);
	}

	public UICounterDisplay GetUICounterDisplay(string elementName)
	{
		return GetElement<UICounterDisplay>(elementName);
	}

	public UISlider GetSlider(string elementName)
	{
		return GetElement<UISlider>(elementName);
	}

	public LocaliseLabel GetLocaliseLabel(string elementName)
	{
		return GetElement<LocaliseLabel>(elementName);
	}

	public void SetAndLocaliseLabel(string elementName, string locID)
	{
		GetLocaliseLabel(elementName).DoLocaliseLabel(locID);
	}

	/// <summary>
	/// Applies the label's case format to its current text.
	/// </summary>
	public void FormatLocaliseLabel(string elementName)
	{
		GetLocaliseLabel(elementName).FormatText();
	}
}
