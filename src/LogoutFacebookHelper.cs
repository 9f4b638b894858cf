/*
 * Handles the two answers of the logout_facebook popup. Confirming stores a Logout flag of 1 in
 * PlayerPrefs and logs out through OnlineManager. Both answers close the popup and deactivate its
 * object.
 */
using UnityEngine;

public class LogoutFacebookHelper : MonoBehaviour
{
	public TalviNia.PopupUIManager m_popupManager;

	void LogoutConfirmed()
	{
		// facebook logout ************
		PlayerPrefs.SetInt("Logout", 1);
		Singleton<OnlineManager>.Instance.Logout("f:");		
		// close popup
		m_popupManager.ClosePopupDialog("logout_facebook");
		GameObject popup = m_popupManager.GetPopupByName("logout_facebook");
		popup.SetActive(false);
	}
	
	void LogoutAborted()
	{
		//close popup
		m_popupManager.ClosePopupDialog("logout_facebook");
		GameObject popup = m_popupManager.GetPopupByName("logout_facebook");
		popup.SetActive(false);
	}
}
