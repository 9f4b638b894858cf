/*
 * Opens an in-app purchase popup for a store item and runs the purchase when the popup calls back.
 * The static CreateInstantBuyPopup saves the item to buy and an optional last-call module in
 * static fields, fills in localized texts and the store price, and hands the popup to the popup
 * manager. A later InstantBuyCallback reads the saved name, closes all popup dialogs, shows a
 * loading icon with a timeout and starts the purchase. OnPurchaseResults hides the icon and, if
 * the purchase went through, shows the saved module again.
 */
using UnityEngine;
using TalviNia;
using Rules;

public class InstantBuyHelper : MonoBehaviour
{
	/// <summary>
	/// Set by each CreateInstantBuyPopup call and cleared when a purchase result arrives.
	/// </summary>
	static LastCallBoostsModule returnToLastCall = null;
	/// <summary>
	/// Static so that the instance callback buys the item picked by the last static popup call.
	/// </summary>
	static string itemNameToBuy = null;
	
	/// <summary>
	/// Returns the first of the five tiers, in order S to XL, whose numUses is at least the
	/// shortfall, and XXL when none is. For example, with S at 1000 and M at 5000, a shortfall of
	/// 700 picks S and one of 1200 picks M. This gives the smallest tier that covers the shortfall
	/// only if numUses rises from S to XXL.
	/// </summary>
	static void GetAppropriateItemForPriceShortfall(int priceShortfall, string itemName_S, string itemName_M, string itemName_L, string itemName_XL, string itemName_XXL, out string outItemName, out Wargear outItem)
	{
		Wargear small = RulesManager.Instance().GetByName<Wargear>(itemName_S);
		Wargear medium = RulesManager.Instance().GetByName<Wargear>(itemName_M);
		Wargear large = RulesManager.Instance().GetByName<Wargear>(itemName_L);
		Wargear xLarge = RulesManager.Instance().GetByName<Wargear>(itemName_XL);
		Wargear xxLarge = RulesManager.Instance().GetByName<Wargear>(itemName_XXL);
		
		if (priceShortfall <= small.numUses)
		{
			outItemName = itemName_S;
			outItem = small;
		}
		else if (priceShortfall <= medium.numUses)
		{
			outItemName = itemName_M;
			outItem = medium;
		}
		else if (priceShortfall <= large.numUses)
		{
			outItemName = itemName_L;
			outItem = large;
		}
		else if (priceShortfall <= xLarge.numUses)
		{
			outItemName = itemName_XL;
			outItem = xLarge;
		}
		else 
		{
			outItemName = itemName_XXL;
			outItem = xxLarge;
		}

	}
	
	public static void CreateInstantBuyPopup(string basePopup, string featuredItem, int priceShortfall = 0, LastCallBoostsModule returnToLastCall = null)
	{
		// Replaces any module saved by an earlier call, even when the new one is null.
		InstantBuyHelper.returnToLastCall = returnToLastCall;
		// Keeps the requested name, because featuredItem may be swapped for another tier below and
		// the fallback popup is chosen from the original.
		string outBaseItem = featuredItem;
		Rules.Popup instantBuyPopup = RulesManager.Instance().GetByName<Rules.Popup>(basePopup);
        PopupManager.PopupInfo popupInfo = new PopupManager.PopupInfo(instantBuyPopup);
		Wargear buyItem = RulesManager.Instance().GetByName<Wargear>(featuredItem);

		// For credits and gold, a positive shortfall picks the not-enough message. Tickets choose
		// their message by the popup name instead.
		string msgNameID = string.Empty;
		if (featuredItem == "cred_m")
		{
			if (priceShortfall > 0)
			{
				msgNameID = "not_enough_credits_id";
			}
			else
			{
				msgNameID = "buy_more_creds_id";
			}
		}
		else if (featuredItem == "gold_m")
		{
			if (priceShortfall > 0)
			{
				msgNameID = "not_enough_gold_id";
			}
			else
			{
				msgNameID = "buy_more_gold_id";
			}
		}
		else if (featuredItem == "tickets_refill")
		{
			if (basePopup == "notEnoughTickets")
			{
				msgNameID = "not_enough_tickets_id";
			}
			else
			{
				msgNameID = "buy_more_tickets_id";
			}
		}
		else if (featuredItem == "ullr_3_summons")
		{
			msgNameID = "out_of_ullr_summons_id";
		}
		
		popupInfo.extraInfo2 = LocManager.Instance.GetLocString(msgNameID).ToUpper();
		popupInfo.extraInfo2 += "!";
		
		// Swaps both the name and the rules item, so the title, the descriptions and the store
		// lookup all use the tier that covers the shortfall.
		if (priceShortfall > 0)
		{
			if (featuredItem == "cred_m")
			{
				GetAppropriateItemForPriceShortfall(priceShortfall, "cred_s", "cred_m", "cred_l", "cred_xl", "cred_xxl", out featuredItem, out buyItem);
			}
			else if (featuredItem == "gold_m")
			{
				GetAppropriateItemForPriceShortfall(priceShortfall, "gold_s", "gold_m", "gold_l", "gold_xl", "gold_xxl", out featuredItem, out buyItem);
			}
		}
		itemNameToBuy = featuredItem;
		
		// The popup is skipped once the season opener has been bought, though itemNameToBuy has
		// already been set by then.
		if (buyItem.name == "season_opener")
		{
			PlayerData playerData = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;
			if (playerData.hasPurchasedSeasonOpener == true)
			{
				return;
			}
		}
		
        popupInfo.title = LocManager.Instance.GetLocString(buyItem.locName.id);
		Debug.Log("InstantBuy popup title is " + popupInfo.title);

        string descriptionID = string.Empty;
        switch(buyItem.name)
        {
            case "tickets_refill":  descriptionID = "freeride_ticket_refill_description_id"; break;
            case "gold_s":          descriptionID = "gold_s_description_id"; break;
            case "gold_m":          descriptionID = "gold_m_description_id"; break;
            case "gold_l":          descriptionID = "gold_l_description_id"; break;
            case "gold_xl":         descriptionID = "gold_xl_description_id"; break;
            case "gold_xxl":        descriptionID = "gold_xxl_description_id"; break;
            case "cred_s":          descriptionID = "creds_1000_description_id"; break;
            case "cred_m":          descriptionID = "creds_5000_description_id"; break;
            case "cred_l":          descriptionID = "creds_10000_description_id"; break;
            case "cred_xl":         descriptionID = "creds_25000_description_id"; break;
            case "cred_xxl":        descriptionID = "creds_100000_description_id"; break;
            case "ullr_3_summons":  descriptionID = "ullr_summons_description_id"; break;
            default: break;
        }
        popupInfo.description = LocManager.Instance.GetLocString(descriptionID);
        popupInfo.extraInfo3 = LocManager.Instance.GetLocString(buyItem.locDescription.id);
		popupInfo.extraInfo = string.Empty;

		// Stays true when the store cannot take payments, leaving the price empty. It turns false
		// only when payments work but no product info is found.
		bool foundProduct = true;
		if (StoreManager.Instance.CanMakePayments())
		{
			StoreManager.StoreProduct productInfo = StoreManager.Instance.GetProductInfo(featuredItem);
			if (productInfo != null)
			{
				popupInfo.extraInfo = productInfo.price;
			}
			else
			{
				foundProduct = false;
			}
        }
		
		// Rebuilding from a fixed buy-more popup drops the values set earlier, so every text is
		// filled in again here.
		if (!foundProduct)
		{
			if (outBaseItem == "cred_m")
			{
				instantBuyPopup = RulesManager.Instance().GetByName<Rules.Popup>("buyMoreCreds");
                popupInfo = new PopupManager.PopupInfo(instantBuyPopup);
			}
			else if (outBaseItem == "gold_m")
			{
				instantBuyPopup = RulesManager.Instance().GetByName<Rules.Popup>("buyMoreGold");
                popupInfo = new PopupManager.PopupInfo(instantBuyPopup);
			}
			else if (outBaseItem == "tickets_refill")
			{
				instantBuyPopup = RulesManager.Instance().GetByName<Rules.Popup>("buyMoreTickets");
                popupInfo = new PopupManager.PopupInfo(instantBuyPopup);
			}
			
			popupInfo.title = LocManager.Instance.GetLocString(buyItem.locName.id);
			popupInfo.description = LocManager.Instance.GetLocString(descriptionID); 
			popupInfo.extraInfo = string.Empty;
			popupInfo.extraInfo2 = LocManager.Instance.GetLocString(msgNameID).ToUpper();
			popupInfo.extraInfo2 += "!";
			popupInfo.extraInfo3 = LocManager.Instance.GetLocString(buyItem.locDescription.id);
		}
		
		PopupManager.Instance.RequestPopup(popupInfo);
	}
	
	/// <summary>
	/// Buys the item saved by the most recent CreateInstantBuyPopup call.
	/// </summary>
	public void InstantBuyCallback()
	{
		InstantBuy(itemNameToBuy);
	}
	
	public void InstantBuySeasonOpener()
	{
		InstantBuy("season_opener");
	}
	
	public void InstantBuySeasonOpenerSale()
	{
		InstantBuy("season_open_sale");	
	}
	
	/// <summary>
	/// Dialogs close before the purchase starts, and the loading icon stays up until
	/// OnPurchaseResults or the timeout hides it.
	/// </summary>
	void InstantBuy(string item)
	{
		int num = PopupUIManager.GlobalUIPopupManagers.Count;
		for (int i = 0; i < num; i++)
		{
			PopupUIManager.GlobalUIPopupManagers[i].CloseAllPopupDialog();
		}

		ShowLoadingIcon();
		BRADALINInAppPurchaseUtility.Instance.PurchaseItem(item, new StoreManager.PurchaseProductCallback(OnPurchaseResults));
	}
	
	/// <summary>
	/// Every result hides the icon and clears the saved module, but only Purchased shows the module
	/// again.
	/// </summary>
	void OnPurchaseResults(string uniqueid, StoreManager.PurchaseState response)
	{
		HideLoadingIcon();
		
		if (returnToLastCall != null)
		{
			if (response == StoreManager.PurchaseState.Purchased)
			{
				returnToLastCall.Display();
			}//else leave the last call module

			returnToLastCall = null;
		}
	}
	
	/// <summary>
	/// Creates the timeout singleton on first use, so the icon is hidden even if no result ever
	/// arrives.
	/// </summary>
	void ShowLoadingIcon()
	{
		LoadingIcon.Show();
		
		if (!Singleton<InstantBuyTimeoutHandler>.Exists)
		{
			Singleton<InstantBuyTimeoutHandler>.Create();
		}
		
		Singleton<InstantBuyTimeoutHandler>.Instance.StartTiming();
	}
	
	/// <summary>
	/// Reset also stops the countdown, so it cannot hide a later icon too early.
	/// </summary>
	void HideLoadingIcon()
	{
		LoadingIcon.Hide();
		
		Singleton<InstantBuyTimeoutHandler>.Instance.Reset();
	}
}
