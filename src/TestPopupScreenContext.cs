/*
 * Debug screen that shows the popups defined in the rules data. On each Space press it closes open
 * popup dialogs, hides the tagged rewind status elements and clears queued popup requests. It then
 * runs the popup named in popupName once, or else the next popup in the list.
 */
using UnityEngine;
using System.Collections.Generic;
using Rules;

public class TestPopupScreenContext : ScreenContext {

	private int index;
	
	private List<Popup> rulesPopups = new List<Popup>();
	public string popupName = string.Empty;

	public override void Start ()
	{
		base.Start();
		
		rulesPopups = RulesManager.instance.GetAllOfType<Popup>();
	}
	
	// Update is called once per frame
	public override void Update ()
	{
		base.Update();
		
		if (Input.GetKeyDown(KeyCode.Space))
		{

			foreach(TalviNia.PopupUIManager popupManager in TalviNia.PopupUIManager.GlobalUIPopupManagers)
			{
				popupManager.CloseAllPopupDialog();
			}

			var TuneOffs = UIElementTag.GetElements("gameplay_status_rewind").ToArray();
			foreach (var gameObject in TuneOffs)
			{
				gameObject.gameObject.SetActive(false);
			}

			TalviNia.PopupManager.Instance.ClearAllRequests();

			if (!string.IsNullOrEmpty(popupName))
			{
				Popup popup = RulesManager.instance.GetByName<Popup>(popupName);
				Debug.Log("Popup : " + popupName);
				popup.Execute();
				popupName = string.Empty;
			}
			else
			{
				// Wraps around the list, and since index starts at 0 the first press shows entry
				// 1: with three popups, presses show entries 1, 2, 0, 1.
				index = (index + 1)%(rulesPopups.Count);

				Debug.Log("Popup : " + rulesPopups[index].name);
				rulesPopups[index].Execute();
			}
		}
	}
}
