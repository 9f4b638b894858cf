/*
 * Drives the reset-progress confirmation popup. Confirming clears local saved data and the
 * persistence cache, asks the online manager to reset player data, and swaps the buttons for a
 * loading indicator. A coroutine then waits for the online reset, reinitializes saved data and
 * restores the popup. Aborting closes it and reopens settings.
 */
using System.Collections;
using TalviNia;
using Rules;
using UnityEngine;

public class ResetProgressHelper : MonoBehaviour
{
	public PopupUIManager m_popupManager;
	public UIButton m_confirmationButton; 
	public UIButton m_cancelButton;
	public GameObject m_loadingIndicator;
	
	private void ResetConfirmed()
	{
		SavedData.ClearPlayerSavedData();
		PersistenceManager.Instance.FlushCache();
		BRADALINOnlineManager.BRADALINInstance.ResetPlayerData();
		m_confirmationButton.gameObject.SetActive(false);
		m_cancelButton.gameObject.SetActive(false);
		m_loadingIndicator.SetActive(true);
		StartCoroutine(ResetFinished());
	}
	
  IEnumerator ResetFinished()
	{
    // Polls once per frame; the flag is cleared afterwards so a later reset waits again.
    while (!BRADALINOnlineManager.BRADALINInstance.PlayerDataReset)
    {
      yield return new WaitForEndOfFrame();
    }
    	
	  BRADALINOnlineManager.BRADALINInstance.PlayerDataReset = false;
		BRADALINOnlineManager.BRADALINInstance.ClearLoginScores();
		Singleton<GameManager>.Instance.SavedData.Initialize();
		m_popupManager.GetPopupByName("confirmation_reset").SetActive(false);
		m_confirmationButton.gameObject.SetActive(true);
		m_cancelButton.gameObject.SetActive(true);
		m_loadingIndicator.SetActive(false);
		yield return null;
	}
	
	private void ResetAborted()
	{
		m_popupManager.ClosePopupDialog("confirmation_reset");
		m_popupManager.GetPopupByName("confirmation_reset").SetActive(false);
		m_popupManager.GetPopupByName("settings").SetActive(true);
	}
}
