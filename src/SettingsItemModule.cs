/*
 * Cycles one setting through its localized option labels and reports user changes to a registered
 * callback.
 */
using TalviNia;
using UnityEngine;

public class SettingsItemModule : MonoBehaviour
{
	public string ID;
	public string[] LocIDs;
	
	private int m_currentIndex;
	
	public UILabel currentString;
	
	public delegate void OnToggleCallback(int currentSetting);
	private OnToggleCallback m_callback;
	
	public void SetOnToggleCallback(OnToggleCallback callback)
	{
		m_callback = callback;
	}
	
	public void SetCurrentSetting(int index)
	{
		m_currentIndex = index;
		ButtonToggle(0);
	}
	
	public void ButtonToggle(int delta)
	{
		if(LocIDs == null || LocIDs.Length == 0) return;
		
		// Wraps by one step: with three LocIDs, index 0 minus 1 becomes 2, and index 2 plus 1
		// becomes 0.
		m_currentIndex += delta;
		if(m_currentIndex < 0)
		{
			m_currentIndex = LocIDs.Length-1;
		}
		else if(m_currentIndex == LocIDs.Length)
		{
			m_currentIndex = 0;
		}
		
		currentString.text = LocManager.Instance.GetLocString(LocIDs[m_currentIndex]);
		
		// Delta zero only refreshes the label, so SetCurrentSetting never triggers the callback.
		if(m_callback != null && delta != 0)
		{
			m_callback(m_currentIndex);
		}
	}
	
	// signatures for UIButtons
	private void LeftButtonToggle(){ ButtonToggle(-1); }
	private void RightButtonToggle(){ ButtonToggle(1); }
}
