/*
 * Opens a fixed store page address through Application.OpenURL when OpenStore runs.
 */
using UnityEngine;

public class OpenStoreHelper : MonoBehaviour
{
	public TalviNia.PopupUIManager m_popupManager;

	void OpenStore()
	{
		Application.OpenURL("market://details?id=com.example.app");
	}
}
