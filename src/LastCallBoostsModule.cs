/*
 * Shows an out-of-wax reminder popup before a race and handles buying wax with premium currency.
 * TryDisplay counts down a reminder counter kept in session data and calls Display only when the
 * counter runs out. InstantBuyWax charges the wargear's premium price, credits the wax boost, and
 * reports the result through screen events and a confirmation popup. Both public entry points call
 * Setup first, so Initialize runs once, on first use.
 */
using UnityEngine;
using System.Collections.Generic;

using TalviNia;

public class LastCallBoostsModule : ModuleContext {
	private bool m_setup = false;
	void Setup() {
		if(!m_setup) {
			Initialize();
			m_setup=true;
		}
	}

	public bool TryDisplay() {
		Setup();
		bool bWaxAvailable, bShamanHatAvailable, bTomAvailable, bSmatterAvailable, bYetiFurAvailable, bGhillmukaAvailable;
		GameLogicFunctions.GetBoostUnlocks(out bWaxAvailable, out bShamanHatAvailable, out bTomAvailable, out bSmatterAvailable, out bYetiFurAvailable, out bGhillmukaAvailable);

		int nWax = Singleton <GameManager> .Instance.SavedData.PersistentPlayerData.boosts["w"].Num;

		// Counts down only while wax is unlocked and the stored count of the "w" boost is zero.
		// Example: with reminderCountdown at 2, the first call leaves 1 and returns false. The
		// next call reaches 0, resets the counter to lastCallFrequency from gameplay tuning, shows
		// the popup and returns true.
		if(bWaxAvailable && nWax == 0) {
			Singleton <GameManager> .Instance.SessionData.preRaceScreenSetupData.reminderCountdown--;
			if(Singleton <GameManager> .Instance.SessionData.preRaceScreenSetupData.reminderCountdown <= 0) {
				Singleton <GameManager> .Instance.SessionData.preRaceScreenSetupData.reminderCountdown =
					Singleton<GameplayTuningManager>.Instance.MainGameplayTuningData.gameplayData.lastCallFrequency;
				Display();
				return true;			
			}
		}	
		return false;
	}

	public void Display() {
		Setup();
		// Title, description and price text come from the wax_5_races wargear rule, and every
		// other popup setting comes from the outOfWax popup rule.
		Rules.Wargear w = Rules.RulesManager.Instance().GetByName<Rules.Wargear>("wax_5_races");
		Rules.Popup p = Rules.RulesManager.instance.GetByName<Rules.Popup>("outOfWax");
		string title = LocManager.Instance.GetLocString(w.locName.id);
		string message = LocManager.Instance.GetLocString(w.locDescription.id);

		PopupManager.PopupInfo wInputData = new PopupManager.PopupInfo(
			p.popupType,
			title,
			message,
			w.premiumprice.ToString(),
			string.Empty, //skip
			string.Empty,//supplementaryIconName
			p.lineWidth,
			p.pageLength,
			p.typeText,
			p.trackHistory,
			p.isOverlay,
			p.lifetime,
			p.delaytime,
			p.sfxName,//sfx
			string.Empty, //missingPrereqString

			//can contain these strings "YES NO OK CANCEL FREE_AND_ENTRY TRUE FALSE MISSING_PREREQ
			p.buttons,
			//icon file base name
			p.icon,
			p ); //include Popup rule if you have access.

		
	PopupManager.Instance.RequestPopup(wInputData);
	}

	private void InstantBuyWax() {
		// All open popups in every global popup manager are closed before the purchase is
		// attempted.
		int popupCount = PopupUIManager.GlobalUIPopupManagers.Count;
		for (int loop = 0; loop < popupCount; ++loop)
		{
			PopupUIManager.GlobalUIPopupManagers[loop].CloseAllPopupDialog();
		}
		Rules.Wargear w = Rules.RulesManager.Instance().GetByName<Rules.Wargear>("wax_5_races");
		Rules.KeyValueData cost = new Rules.KeyValueData("cost", "type");
		GameLogicFunctions.AppendPremiumCurrencyToKeyValueData(ref cost, w.premiumprice);

		List<GameLogicFunctions.CostFailType> failedItems;
        // Costs are applied only when CostCheck passes. On success the wax boost count rises by
        // the wargear's numUses. The first screen event is named from the wargear's first slot in
        // lower case followed by _purchased.
        if (GameLogicFunctions.CostCheck(cost, out failedItems))
		{
			GameLogicFunctions.ApplyCosts(cost);

   			PlayerData data = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;
  			data.boosts["w"].Num += w.numUses;

			PurchaseResultsPopup(LocManager.Instance.GetLocString("purchase_id"), w.locName.text, w.locDescription.text, "hud_btn_wax");
			ScreenContext.Instance.FireScreenEvent(w.slots[0].slot.ToString().ToLower() + "_purchased", ScreenContext.Instance.gameObject);
			ScreenContext.Instance.FireScreenEvent("purchase_succeeded", ScreenContext.Instance.gameObject);

			// Refresh the quick purchase button if there is one
			BoostButtonModule boostButton = GameObject.FindObjectOfType<BoostButtonModule>();
			if (boostButton != null)
			{
				boostButton.RefreshButton();
			}
		}
		else
		{
			// When the cost check fails, a buy-more-gold instant buy popup opens with this module
			// passed along, and purchase_failed is fired.
			InstantBuyHelper.CreateInstantBuyPopup("buyMoreGold", "gold_m", 0, this);
			ScreenContext.Instance.FireScreenEvent("purchase_failed", ScreenContext.Instance.gameObject);
		}
	}
	
	private void PurchaseResultsPopup(string title, string description, string extrainfo, string icon)
	{
		// Arguments follow the same order as in Display. They are: line width and page length of
		// 100, no typed text, no history, shown as an overlay, lifetime 3.0, delay -1, no buttons
		// and no popup rule.
		PopupManager.PopupInfo popupInfo = new PopupManager.PopupInfo(	"boost_confirmation",
																		title,
																		description,
																		extrainfo,
																		string.Empty, //skip
																		string.Empty, //supplementaryIconName
																		100,
																		100,
																		false,
																		false,
																		true,
																		3.0f,
																		-1f,
																		string.Empty, //sfx
																		"loc_id", //missingPrereqString
																		//can contain these strings "YES NO OK CANCEL FREE_AND_ENTRY TRUE FALSE MISSING_PREREQ
																		PopupManager.ButtonsEnabled.NONE,
																		//icon file base name
																		icon,
																		null); //include Popup rule if you have access.
		PopupManager.Instance.RequestPopup(popupInfo);
	}
}
