using UnityEngine;

/// <summary>
/// One instance of T at a time: made by Create, or found in the scene when it was placed there.
/// Create does not keep it across scene loads; the loader marks the global ones itself.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T m_instance;

	public static T Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(T)) as T;
			}
			return m_instance;
		}
	}

	public static bool Exists
	{
		get
		{
			return m_instance != null;
		}
	}

	public static T Create()
	{
		if (Instance == null)
		{
			GameObject go = new GameObject(typeof(T).Name);
			T component = go.AddComponent<T>();
			// Awake may already have stored the instance (or a subclass of it).
			if (m_instance == null)
			{
				m_instance = component;
			}
		}
		return m_instance;
	}

	public static void Destroy()
	{
		if (m_instance != null)
		{
			Object.Destroy(m_instance.gameObject);
		}
		m_instance = null;
	}
}
