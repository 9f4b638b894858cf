/*
 * Drives one inventory item's UI. Labels, the currency sprite, the category icon and the tier
 * colour are set directly on named child elements. SetState picks two child objects to show: one
 * for the item's state, and one inside the "drawer" module. It keeps the last state and drawer
 * names, so each call switches off only what it last switched on before switching on the new pair.
 * SetWargear should come before SetState, because the stored wargear's delivery time decides
 * between the buy drawer and the buy-with-delivery drawer.
 */
using UnityEngine;

using TalviNia;

//Manages the generic behaviour for inventory item elements
public class InventoryItemModule : ModuleContext
{
	/// <summary>
	/// Names of the state and drawer children switched on by the last SetState. They are null until
	/// the first call, and a null name is skipped when switching off.
	/// </summary>
	private string m_lastStateName = null;
	private string m_lastDrawerName = null;

	/// <summary>
	/// Set by ActivateDrawer to the drawer child's module after a successful lookup, and to null
	/// otherwise.
	/// </summary>
	private ModuleContext m_currentDrawerModule = null;

	private Rules.Wargear m_wargear = null;

	public string LastStateName {
		get {
			return m_lastStateName;
		}
	}

	//Sets the brand name for the item
	public void SetBrandName(LocString brand)
	{
		SetAndLocaliseLabel("Brand_Label", brand.id);
	}

	//Sets the name of the item
	public void SetItemName(LocString name)
	{
		SetAndLocaliseLabel("Label", name.id);
	}
	
	//Sets the drawer button to have currency type creds
	public void SetCurrencyTypeCreds()
	{
		// Each currency setter acts only when a PriceObject element exists, and picks the currency
		// by sprite name in its SpriteController.
		GameObject drawer = TryGetElement("PriceObject");
		
		if(drawer != null)
		{
			SpriteController spriteController = drawer.GetComponent<SpriteController>() as SpriteController;
			
			spriteController.SetSprite("Creds");
		}
	}
	
	//Sets the drawer button to have currency type gold
	public void SetCurrencyTypeGold()
	{
		GameObject drawer = TryGetElement("PriceObject");
		
		if(drawer != null)
		{
			SpriteController spriteController = drawer.GetComponent<SpriteController>() as SpriteController;
			
			spriteController.SetSprite("Gold");
		}
	}
	
	//Sets the drawer button to have no currency
	public void SetCurrencyTypeNone()
	{
		GameObject drawer = TryGetElement("PriceObject");
		
		if(drawer != null)
		{
			SpriteController spriteController = drawer.GetComponent<SpriteController>() as SpriteController;
			
			spriteController.HideAllSprites();
		}
	}

	//Sets category icon by the texture's name
	public void SetCategoryIcon(Texture icon)
	{
		UISprite tempCategoryIconSprite = GetElement<UISprite>("Category_icon");
		if(tempCategoryIconSprite != null)
		{
			// The texture's name is used as a sprite name in the sprite's current atlas, so a
			// sprite of that name must exist there.
			tempCategoryIconSprite.spriteName = icon.name;
		}
	}


	//Sets category icon from the given atlas
	public void SetCategoryIcon(string icon, UIAtlas atlas)
	{
		UISprite tempCategoryIconSprite = GetElement<UISprite>("Category_icon");
		if(tempCategoryIconSprite != null)
		{
			tempCategoryIconSprite.atlas = atlas;
			tempCategoryIconSprite.spriteName = icon;
		}
	}

	public void SetTierColour(Color tierColor)
	{
		UISlicedSprite tierColor_sprite_maybe = GetElement <UISlicedSprite> ("tier_colour");
		if(tierColor_sprite_maybe != null)
		{
			tierColor_sprite_maybe.color = tierColor;
		}
	}

	private void ActivateState(string stateName, bool on)
	{
		// A null name, as at the first SetState, does nothing.
		if(stateName != null)
		{
			GameObject state = TryGetElement(stateName);
			if(state != null)
			{
				state.SetActive(on);
			}
		}
	}

	private void ActivateDrawer(string drawerName, bool on)
	{
		if(drawerName != null)
		{
			// The named drawer is looked up inside the module on the "drawer" element, not on this
			// module directly.
			GameObject drawer = TryGetElement("drawer");
			if(drawer != null)
			{
				ModuleContext module = drawer.GetComponent<ModuleContext>();
				GameObject state = module.TryGetElement(drawerName);
				// On a hit the field is set even when switching off. SetState switches the old
				// drawer off before switching the new one on, so the field ends holding the new
				// drawer's module.
				if(state)
				{
					state.SetActive(on);
					m_currentDrawerModule = state.GetComponent<ModuleContext>();
					return;
				}
			}
		}

		// Reached when the name is null or either lookup misses, so a null new drawer name leaves
		// no current drawer module.
		m_currentDrawerModule = null;
	}

	public void SetWargear(Rules.Wargear wargear)
	{
		m_wargear = wargear;
	}

	public void SetState(CommonInventoryManager.InventoryStates state)
	{
		string tempStateControl = null;
		string drawerStateControl = null;

		// A state matched by no case leaves both names null, so the previous pair is switched off
		// with nothing shown in its place.
		switch(state)
		{
		case CommonInventoryManager.InventoryStates.Equipped:
			tempStateControl = "state_equipped";
			drawerStateControl = "state_equipped";
			break;
		
		case CommonInventoryManager.InventoryStates.InDelivery:
			tempStateControl = "state_indelivery";
			drawerStateControl = "state_indelivery";
			break;

		case CommonInventoryManager.InventoryStates.Locked:
			tempStateControl = "state_locked";
			drawerStateControl = "state_locked";
			break;

		case CommonInventoryManager.InventoryStates.NewlyAvailable:
			tempStateControl = "state_new";

			// For example, wargear with deliverytime 3 gives state_new with state_buy_delivery. No
			// wargear, or a deliverytime of 0, gives state_new with state_buy.
			if(m_wargear != null && m_wargear.deliverytime > 0)
			{
				drawerStateControl = "state_buy_delivery";
			}
			else
			{
				drawerStateControl = "state_buy";
			}
			break;

		case CommonInventoryManager.InventoryStates.NewlyDelivered:
			tempStateControl = "state_new_delivered";
			drawerStateControl = "state_owned";	//Show the now we've got it drawer
			break;

		case CommonInventoryManager.InventoryStates.Owned:
			tempStateControl = "state_owned";
			drawerStateControl = "state_owned";
			break;

		case CommonInventoryManager.InventoryStates.Purchaseable:
			tempStateControl = "state_buy";

			if(m_wargear != null && m_wargear.deliverytime > 0)
			{
				drawerStateControl = "state_buy_delivery";
			}
			else
			{
				drawerStateControl = "state_buy";
			}
			break;
		}

		// State and drawer are compared separately. Going from Owned to NewlyDelivered swaps only
		// the state child and leaves the state_owned drawer, and the current drawer module,
		// untouched.
		if(m_lastStateName != tempStateControl)
		{
			ActivateState(m_lastStateName, false);
			ActivateState(tempStateControl, true);
		}
		if(m_lastDrawerName != drawerStateControl)
		{
			ActivateDrawer(m_lastDrawerName, false);
			ActivateDrawer(drawerStateControl, true);
		}
		m_lastStateName = tempStateControl;
		m_lastDrawerName = drawerStateControl;
	}

	public ModuleContext GetCurrentDrawerModule() {
		return m_currentDrawerModule;
	}
}
