using System;
using System.Collections.Generic;
using UnityEngine;
using Rules;
using TalviNia;
using Tutorial;

/// <summary>
/// Base of the menu screens: the scene's object named "ScreenContext". It raises the screen's
/// rules events, and moves to the scene bound to a button when that button calls TransitionScreen.
/// </summary>
public class ScreenContext : NGUIHelper
{
	/// <summary>
	/// The screen's popup manager, checked when the screen starts.
	/// </summary>
	[Serializable]
	public class PopupValidator
	{
		public PopupUIManager m_popupManager;

		public void CheckPopupsHaveBeenSetupCorrectly()
		{
			if (m_popupManager == null)
			{
				Debug.LogError("<!> The screen has no PopupUIManager set in its PopupValidator");
			}
		}
	}

	private static ScreenContext s_instance;

	public PopupValidator m_popupValidator = new PopupValidator();
	/// <summary>
	/// The buttons that leave the screen, and the scene of each at the same position.
	/// </summary>
	public GameObject[] m_transitionButtons = new GameObject[0];
	public string[] m_transitionScenes = new string[0];

	protected GameManager m_gameManager;
	protected RulesHandle m_rulesHandle;

	private Dictionary<GameObject, string> m_overriddenTransitions = new Dictionary<GameObject, string>();

	/// <summary>
	/// The current screen, or null outside the menus.
	/// </summary>
	public static ScreenContext Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(ScreenContext)) as ScreenContext;
			}
			return s_instance;
		}
	}

	public virtual void Awake()
	{
		s_instance = this;
		m_gameManager = Singleton<GameManager>.Instance;
		m_rulesHandle = gameObject.GetComponent<RulesHandle>();
		if (m_rulesHandle == null)
		{
			m_rulesHandle = gameObject.AddComponent<RulesHandle>();
		}
	}

	/// <summary>
	/// Collects the screen's elements, applies the scene's rules status and raises the entry
	/// events.
	/// </summary>
	public override void Start()
	{
		base.Start();
		m_popupValidator.CheckPopupsHaveBeenSetupCorrectly();

		string level = Application.loadedLevelName;
		Status status = RulesManager.Instance().GetByName<Status>(level, false);
		if (status != null)
		{
			m_rulesHandle.RulesMixin.AddStatus(status, gameObject, gameObject);
		}
		m_rulesHandle.FireEvent("play_screen_music", gameObject, AudioTarget());

		int enterSceneCount = RulesEventsTracker.GetEventCount(level, "enter_scene");
		m_rulesHandle.FireEventWithArgs("enter_scene", gameObject, gameObject, new string[] { "enterSceneCount" }, new object[] { enterSceneCount });
		TutorialManager.TrySendEvent("enter_scene");

		m_gameManager.OnPreTransitionScene += transitionSceneEvent_OnPreTransitionScene;
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Messages sent by the rules (SEND_SCREEN_MESSAGE); screens handle their own.
	/// </summary>
	public virtual void ScreenMessageReciever(string message)
	{
	}

	/// <summary>
	/// Goes to the scene bound to the button, or to the one a rule put in its place.
	/// </summary>
	public virtual void TransitionScreen(GameObject source)
	{
		string sceneName = null;
		if (source != null && !m_overriddenTransitions.TryGetValue(source, out sceneName))
		{
			int index = Array.IndexOf(m_transitionButtons, source);
			if (index >= 0 && index < m_transitionScenes.Length)
			{
				sceneName = m_transitionScenes[index];
			}
		}

		if (string.IsNullOrEmpty(sceneName))
		{
			Debug.LogError("<!> No scene is bound to " + (source != null ? source.name : "null"));
			return;
		}
		Singleton<GameManager>.Instance.TransitionScene(sceneName, false);
	}

	public void OverrideTransitionData(GameObject button, string sceneName)
	{
		m_overriddenTransitions[button] = sceneName;
	}

	public void RestoreTransitionData(GameObject button)
	{
		m_overriddenTransitions.Remove(button);
	}

	public virtual void Unlock(UnlockType unlockType)
	{
	}

	public void FireScreenEvent(string eventName)
	{
		FireScreenEvent(eventName, gameObject);
	}

	public void FireScreenEvent(string eventName, GameObject source)
	{
		if (m_rulesHandle == null)
		{
			m_rulesHandle = gameObject.GetComponent<RulesHandle>();
		}
		m_rulesHandle.FireEvent(eventName, source != null ? source : gameObject, gameObject);
	}

	/// <summary>
	/// Raises the exit event once, as the screen is left.
	/// </summary>
	protected void transitionSceneEvent_OnPreTransitionScene()
	{
		m_rulesHandle.FireEvent("exit_scene", AudioTarget());
		Singleton<GameManager>.Instance.OnPreTransitionScene -= transitionSceneEvent_OnPreTransitionScene;
	}

	/// <summary>
	/// Screen music and exit events go to the audio controller's object.
	/// </summary>
	private GameObject AudioTarget()
	{
		return AudioController.DoesInstanceExist() ? AudioController.Instance.gameObject : gameObject;
	}
}
