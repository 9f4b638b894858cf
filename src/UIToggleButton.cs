/*
 * Two-state button: each click flips the state, activates the matching object group, deactivates
 * the other, then raises the enable or disable event followed by the toggle event.
 */
using UnityEngine;
using Rules;
using TalviNia;

/// <summary>
/// UIToggleButton is a simple button that toggles between two states, enabled and disabled.
/// </summary>
public class UIToggleButton : MonoBehaviour 
{
	
	public UIEventListener m_uiEventListener;
	
	public bool m_enabled;
	
	public delegate void ButtonEvent(UIToggleButton button);
	/// <summary>
	/// Initialized to empty delegates so they can be invoked before anyone subscribes, as Awake
	/// does.
	/// </summary>
	public ButtonEvent OnEnable = delegate{};
	public ButtonEvent OnDisable = delegate{};
	public ButtonEvent OnToggle = delegate{};
	
	public GameObject[] m_enabledObjects = new GameObject[0];
	public GameObject[] m_disabledObjects = new GameObject[0];
	
	
	public void Awake()
	{
		// Applies the inspector value first so the object groups match it before any click.
		SetEnabled(m_enabled);
		m_uiEventListener.onClick += Toggle;
	}
	
	public void SetEnabled(bool enable)
	{
		m_enabled = enable;
		if(enable)
		{
			SetObjectsEnabled(m_enabledObjects, true);
			SetObjectsEnabled(m_disabledObjects, false);
			OnEnable(this);
		}
		else
		{
			SetObjectsEnabled(m_enabledObjects, false);
			SetObjectsEnabled(m_disabledObjects, true);
			OnDisable(this);
		}
	}
	
	private void SetObjectsEnabled(GameObject[] objects, bool enable)
	{
		int objectCount = objects.Length;
		for(int i = 0; i < objectCount; ++i)
		{
			objects[i].SetActive(enable);
		}
	}
	
	public void Toggle(GameObject source)
	{
		// SetEnabled stores the flipped value again; OnToggle fires after the state-specific
		// event.
		m_enabled = !m_enabled;
		SetEnabled(m_enabled);
		OnToggle(this);
	}
	
	public bool IsEnabled()
	{
		return m_enabled;
	}
}
