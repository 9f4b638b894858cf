/*
 * On click, while the component is enabled, hands its shop setup to session data.
 * m_uiEventListener must be assigned before Awake subscribes to it.
 */
using UnityEngine;

public class LinkedShopItemButton : MonoBehaviour
{
	public	UIEventListener m_uiEventListener;
	public SessionData.ItemShopScreenSetup itemShopScreenSetup = new SessionData.ItemShopScreenSetup();

	public void Awake()
	{
		m_uiEventListener.onClick += OnButtonPressed;
	}

	public void Update()
	{
	
	}

	public void OnButtonPressed(GameObject source)
	{
		if(enabled == true)
		{
			Singleton<GameManager>.Instance.SessionData.itemShopScreenSetup = itemShopScreenSetup;
		}
	}
}
