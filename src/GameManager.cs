using System.Collections;
using UnityEngine;

/// <summary>
/// Owns the session and saved data and runs scene changes: OnPreTransitionScene, then the exit
/// wipe, then OnTransitionScene and the load, then OnPostTransitionScene once the new scene is in.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	public delegate void TransitionSceneEventHandler();

	public event TransitionSceneEventHandler OnPreTransitionScene;
	public event TransitionSceneEventHandler OnTransitionScene;
	public event TransitionSceneEventHandler OnPostTransitionScene;

	public DebugSettings m_debug = new DebugSettings();

	public string lastSceneName = string.Empty;

	private SavedData m_savedData;
	private SessionData m_sessionData;
	private GameObject m_transitionWipe;
	private bool m_signalledLevelLoads = false;
	private bool m_waitingForSignal = false;
	private string m_nextSceneName;

	public DebugSettings Debug
	{
		get { return m_debug; }
	}

	public SavedData SavedData
	{
		get { return m_savedData; }
	}

	public SessionData SessionData
	{
		get { return m_sessionData; }
	}

	public GameObject TransitionWipe
	{
		get { return m_transitionWipe; }
	}

	/// <summary>
	/// 0 pauses the game.
	/// </summary>
	public float GameSpeed
	{
		get { return Time.timeScale; }
		set { Time.timeScale = value; }
	}

	public void Initialize()
	{
		m_sessionData = new SessionData();
		m_savedData = new SavedData();
	}

	public void Save()
	{
		m_savedData.SaveCampaignData();
	}

	public void UseTransitionWipe(string prefabName, string folder)
	{
		GameObject prefab = AssetManager.Instance.GetAsset(prefabName, folder) as GameObject;
		if (prefab == null)
		{
			UnityEngine.Debug.LogError("Transition wipe " + folder + prefabName + " not found");
			return;
		}
		m_transitionWipe = (GameObject)Instantiate(prefab);
		m_transitionWipe.name = prefabName;
		DontDestroyOnLoad(m_transitionWipe);
	}

	/// <summary>
	/// From now on a scene change waits for the wipe to cover the screen, which calls
	/// SignalBeginLevelLoad.
	/// </summary>
	public void EnableSignalledLevelLoads()
	{
		m_signalledLevelLoads = true;
	}

	/// <summary>
	/// immediate loads without waiting for the wipe (the loader and the splash, before any wipe).
	/// A request made while an earlier one waits for its wipe takes its place.
	/// </summary>
	public void TransitionScene(string sceneName, bool immediate = false)
	{
		m_nextSceneName = sceneName;

		InvokeHandlers(OnPreTransitionScene);

		if (m_signalledLevelLoads && !immediate && WipeEnabled())
		{
			m_waitingForSignal = true;
		}
		else
		{
			BeginLevelLoad();
		}
	}

	public void TransitionToPreviousScene()
	{
		TransitionScene(lastSceneName);
	}

	public void SignalBeginLevelLoad()
	{
		if (m_waitingForSignal)
		{
			m_waitingForSignal = false;
			BeginLevelLoad();
		}
	}

	public void LoadSceneAdditive(string sceneName)
	{
		Application.LoadLevelAdditive(sceneName);
	}

	/// <summary>
	/// Returns the component on this object that implements the named interface, or null.
	/// </summary>
	public object FindInterface(string interfaceName)
	{
		foreach (Component component in GetComponents<Component>())
		{
			if (component.GetType().GetInterface(interfaceName) != null)
			{
				return component;
			}
		}
		return null;
	}

	private bool WipeEnabled()
	{
		if (m_transitionWipe == null || !m_transitionWipe.activeInHierarchy)
		{
			return false;
		}
		TransitionMonitor monitor = m_transitionWipe.GetComponent<TransitionMonitor>();
		return monitor != null && monitor.enabled && monitor.TransitionsEnabled;
	}

	private void BeginLevelLoad()
	{
		lastSceneName = Application.loadedLevelName;
		InvokeHandlers(OnTransitionScene);
		Application.LoadLevel(m_nextSceneName);
		StartCoroutine(PostTransition());
	}

	private IEnumerator PostTransition()
	{
		// The new scene is in once a frame has passed.
		yield return null;
		InvokeHandlers(OnPostTransitionScene);
	}

	/// <summary>
	/// Handlers may unsubscribe while they run: the delegate passed in is a fixed copy of the list.
	/// </summary>
	private void InvokeHandlers(TransitionSceneEventHandler handlers)
	{
		if (handlers != null)
		{
			handlers();
		}
	}
}
