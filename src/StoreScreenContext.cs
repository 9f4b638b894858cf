/*
 * Drives a store screen that lists gear for sale by category, built on the shared inventory
 * callbacks. Start hides the player model, shows a loading icon and waits for the in-app purchase
 * utility to load. StoreSetupComplete then builds the category list from categoryInfo, creates and
 * initializes the shared inventory manager with this screen as its callbacks, and replays stored
 * unfinished transactions. One countdown, m_waitTimeout, is armed whenever the loading icon is
 * shown and hides the icon after kMaxWaitTime seconds, so a stalled store call cannot block the
 * screen. Selecting and buying an item go through state handlers registered in GetItemStateInfo.
 */
using System;
using System.Collections.Generic;
using MathExtra;
using UnityEngine;
using Rules;
using TalviNia;
using Utilities;

public class StoreScreenContext : CommonInventoryCallbacks
{
	// 15 seconds in case the service fails, we don't just freeze
	public readonly float kMaxWaitTime = 15.0f;
	
	
	public UIDraggablePanel m_categoryPanel;
	public UIGrid m_categoryGrid;
	public GameObject m_categoryPrefab;
	
	public UIDraggablePanel m_itemsPanel;
	public UIGrid m_itemsGrid;
	public GameObject m_itemPrefab;
	
	public UIAtlas m_itemsAtlas;
	
	public GameObject m_resultPopup;
	
	/// <summary>
	/// Filled in the same order as categoryInfo, so category indices used by the manager line up
	/// with the categoryInfo entries read for labels, icons and descriptions.
	/// </summary>
	private List<string> AvailableCategories = null;
	public GameObject m_selectedItemButton = null;

	/// <summary>
	/// Indexed by category index throughout, for example categoryInfo[category] in
	/// OnSelectedPurchaseable and AddCategoryButton.
	/// </summary>
	public CategoryInfoHelper[] categoryInfo;
	
	/// <summary>
	/// Created in PopulateCategories with one button per category in index order. CategorySelected
	/// turns a button's position in this list into the category index, and StoreSetupComplete
	/// indexes it, so PopulateCategories must have run first.
	/// </summary>
	List<ButtonSpriteController> m_categoryButtons;
	/// <summary>
	/// Only ever grows: buttons are reused across categories by index, and extra ones are hidden in
	/// PopulateItems.
	/// </summary>
	List<ButtonSpriteController> m_itemButtons;
	
	private CommonInventoryManager m_manager;
	private StoreManager m_storeManager;
	
	private GameObject m_playerModel;
	
	/// <summary>
	/// Each member name must match a UI element name exactly, because SetElementStatus looks
	/// elements up by the enum value's string.
	/// </summary>
	public enum Elements {
		cost_icon = 0,
		label_cost_num = 1,
		img_item_action = 2,
		label_item_action = 3,
		locked_status = 4,
		img_category_type = 5,
		label_category = 6,
		label_category_description = 7,

	}

	public GameObject m_cancelButton;

	/// <summary>
	/// Seconds left before the loading icon is hidden anyway; zero means no countdown is running.
	/// </summary>
	private float m_waitTimeout = 0.0f;

	public override void Start ()
	{
		base.Start();
		m_playerModel = GameManager.Instance.SessionData.InventoryPlayerObject;
		m_playerModel.SetActive(false);

		// Passing null hides every element in Elements until an item is selected.
		SetElementStatus(null);

		ShowLoadingIcon();
		
		m_storeManager = StoreManager.Instance;
		
		BRADALINInAppPurchaseUtility store = null;

		if (BRADALINInAppPurchaseUtility.Exists)
		{
			store = BRADALINInAppPurchaseUtility.Instance;	
		}
		else
		{
			store = BRADALINInAppPurchaseUtility.Create();
		}
		
		// When the store is already loaded, setup runs at once; otherwise StoreSetupComplete is
		// subscribed and removes itself when it fires.
		if  (store.isLoaded)
		{
			StoreSetupComplete(BRADALINInAppPurchaseUtility.Instance);
		}
		else
		{
			// Start the process of connecting to the native market or get notified if it is already connected.
			store.onSetupComplete += StoreSetupComplete;
			store.LoadStore();	
		}
	}
	
	private void StoreSetupComplete(BRADALINInAppPurchaseUtility inAppUtility)
	{
		// Unsubscribing first stops a later setup notification from building the inventory manager
		// a second time.
		inAppUtility.onSetupComplete -= StoreSetupComplete;
		AvailableCategories = new List<string>();
		
		foreach (CategoryInfoHelper info in categoryInfo)
		{
			AvailableCategories.Add(info.CategoryName);
		}

		// The manager is created here and torn down in OnDestroy, so its lifetime matches this
		// screen's.
		CommonInventoryManager.Create();
		CommonInventoryManager.Instance.Initialize(this, m_playerModel, GameManager.Instance.SavedData.PersistentPlayerData.inventory, AvailableCategories);
		
		
		m_manager = CommonInventoryManager.Instance;
		
		m_manager.SetupInitialState();
		
		m_playerModel.SetActive(false);

		HideLoadingIcon();

		PlayerData playerdata = GameManager.Instance.SavedData.PersistentPlayerData;

		// Counts completed store setups, not Start calls, so a store that never loads does not
		// count as a visit.
		playerdata.numStoreVisits++;

		// A setup left by another screen selects a category and item here. The first category
		// button is forced back to its default look before the requested one is marked as tapped,
		// and the setup is cleared so it applies only once.
		if(m_gameManager.SessionData.itemShopScreenSetup != null)
		{
			int category = m_manager.GetCategoryIndex(m_gameManager.SessionData.itemShopScreenSetup.category);
			m_categoryButtons[0].SetButtonSpriteState(ButtonSpriteState.DEFAULT_FORCED);
			m_categoryButtons[category].SetButtonSpriteState(ButtonSpriteState.TAPPED);

			m_manager.SetCategory(category, m_gameManager.SessionData.itemShopScreenSetup.index);
            m_gameManager.SessionData.itemShopScreenSetup = null;
		}

		// Runs last, so unfinished transactions are replayed against a fully set-up inventory.
		CheckForUnfinishedTransactions();
	}

	// Update is called once per frame
	public override void Update ()
	{
		// Counts down in scaled frame time. When it reaches zero the icon is hidden even if no
		// callback has arrived; armed at 15 at 60 frames per second, it runs out after about 900
		// frames.
		if (m_waitTimeout > 0.0f)
		{
			m_waitTimeout -= Time.deltaTime;
			if (m_waitTimeout <= 0.0f)
			{
				m_waitTimeout = 0.0f;
				HideLoadingIcon();
			}
		}
	}
	
	// called when this script instance is being removed
	void OnDestroy()
	{
		CommonInventoryManager.Destroy();
	}
	
	private void CheckForUnfinishedTransactions()
	{
		ShowLoadingIcon();

		m_waitTimeout = kMaxWaitTime;

		// A false result means nothing is left to finish. Otherwise RevalidationComplete later
		// calls this method again, looping until the stored list is empty and re-arming the
		// timeout on each pass.
		if (!GameManager.Instance.SavedData.StoredTransactionData.CheckForUnfinishedTransactions(RevalidationComplete))
		{
			Debug.Log("No more transactions to finish");
			HideLoadingIcon();
		}
	}

	private void RevalidationComplete()
	{
		Debug.Log("Transaction revalidation complete");
		CheckForUnfinishedTransactions();
	}

	public override CommonInventoryManager.ItemStateInfo[] GetItemStateInfo()
	{
		// Holds eight state descriptors, and slot order differs from creation order: Purchaseable
		// is built first but stored at index 2, Locked at index 0. Only Purchaseable and Locked
		// get handlers on this screen.
		CommonInventoryManager.ItemStateInfo[] info = new CommonInventoryManager.ItemStateInfo[8];
		
		CommonInventoryManager.ItemStateInfo tempInfo = new CommonInventoryManager.ItemStateInfo();
		
		tempInfo = new CommonInventoryManager.ItemStateInfo();
		tempInfo.name = CommonInventoryManager.InventoryStates.Purchaseable;
		tempInfo.OnSelected += OnSelectedPurchaseable;
		tempInfo.OnInvoked += OnInvokedPurchaseable;
		info[2] = tempInfo;

		tempInfo = new CommonInventoryManager.ItemStateInfo();
		tempInfo.name = CommonInventoryManager.InventoryStates.Locked;
		info[0] = tempInfo;
		tempInfo.OnSelected += OnSelectedLocked;
		
		tempInfo = new CommonInventoryManager.ItemStateInfo();
		tempInfo.name = CommonInventoryManager.InventoryStates.NewlyAvailable;
		info[1] = tempInfo;
		
		tempInfo = new CommonInventoryManager.ItemStateInfo();
		tempInfo.name = CommonInventoryManager.InventoryStates.Rentable;
		info[3] = tempInfo;
		
		tempInfo = new CommonInventoryManager.ItemStateInfo();
		tempInfo.name = CommonInventoryManager.InventoryStates.InDelivery;
		info[4] = tempInfo;

		tempInfo = new CommonInventoryManager.ItemStateInfo();
		tempInfo.name = CommonInventoryManager.InventoryStates.NewlyDelivered;
		info[5] = tempInfo;
		
		tempInfo = new CommonInventoryManager.ItemStateInfo();
		tempInfo.name = CommonInventoryManager.InventoryStates.Owned;
		info[6] = tempInfo;
		
		tempInfo = new CommonInventoryManager.ItemStateInfo();
		tempInfo.name = CommonInventoryManager.InventoryStates.Equipped;
		info[7] = tempInfo;

		return info;
	}

	/// <summary>
	/// Hides every element first and then shows only the listed ones, so each call replaces the
	/// whole visible set instead of adding to it.
	/// </summary>
	private void SetElementStatus(Elements[] elementsToShow)
	{
		// Close all buttons
		foreach (Elements e in EnumHelper.EnumToList<Elements>())
		{
			GetElement(e.ToString()).SetActive(false);	
		}
		if (elementsToShow != null)
		{
			foreach (Elements e in elementsToShow)
			{
				GetElement(e.ToString()).SetActive(true);	
			}
		}

	}
	
	private void OnSelectedPurchaseable()
	{
		Wargear gear = m_manager.GetCurrentItem();
		int category = m_manager.GetCurrentCategory();

		// Items with a non-zero cash price show the store's localized price string, and premium
		// items show the gold amount with a gold icon. Anything else is logged as an error, but
		// the labels below are still set.
		if (gear.cashprice != 0.0f)
		{
			SetElementStatus(new Elements[]{Elements.label_cost_num, Elements.label_item_action, Elements.img_item_action, Elements.label_category, Elements.label_category_description, Elements.img_category_type});
			
			StoreManager.StoreProduct product = m_storeManager.GetProductInfo(gear.name);
			
			// Null means the store has no listing under this item name, so a localized unavailable
			// text stands in for the price.
			if (product == null)
			{
				SetText("label_cost_num", LocManager.Instance.GetLocString("unavailable_id"));
			}
			else
			{
				SetText("label_cost_num", product.price);
			}
		}
		else if (gear.premiumprice != 0)
		{
            SetElementStatus(new Elements[] { Elements.cost_icon, Elements.label_cost_num, Elements.label_item_action, Elements.img_item_action, Elements.label_category, Elements.label_category_description, Elements.img_category_type });
            SetText("label_cost_num", gear.premiumprice.ToString());
            SetImage("cost_icon", "icon_gold");
		}
		else
		{
			Debug.LogError("Does the store screen have an item that is purchaseable by creds/loot: " + gear.name);
		}
		
		SetTextLocID("label_item_action", "buy_id", ScreenContext.TextCaseFormat.Upper, string.Empty);
		
		SetTextLocID("label_category", categoryInfo[category].CategoryLocID, ScreenContext.TextCaseFormat.Upper, string.Empty);
		SetImage("img_category_type", categoryInfo[category].CategoryIcon.name);
		// Starts as the category's description and is replaced by an item-specific one for the
		// listed item names; every other item keeps the category text.
		string catDescriptionID = categoryInfo[category].CategoryDescriptionID;
		switch(gear.name)
		{
		case "ullr_3_summons":
			catDescriptionID = "ullr_summons_description_id";
			break;

		case "season_opener":
			catDescriptionID = "season_opener_description_id";
			break;

		case "freeride_prime":
			catDescriptionID = "freeride_prime_description_id";
			break;

		case "tickets_refill":
			catDescriptionID = "freeride_ticket_refill_description_id";
			break;

		case "tickets_max20":
			catDescriptionID = "freeride_ticket_upgrade1_description_id";
			break;

		case "tickets_max40":
			catDescriptionID = "freeride_ticket_upgrade2_description_id";
			break;

		case "gold_s":
			catDescriptionID = "gold_s_description_id";
			break;

		case "gold_m":
			catDescriptionID = "gold_m_description_id";
			break;

		case "gold_l":
			catDescriptionID = "gold_l_description_id";
			break;

		case "gold_xl":
			catDescriptionID = "gold_xl_description_id";
			break;

		case "gold_xxl":
			catDescriptionID = "gold_xxl_description_id";
			break;

		case "cred_s":
			catDescriptionID = "creds_1000_description_id";
			break;

		case "cred_m":
			catDescriptionID = "creds_5000_description_id";
			break;

		case "cred_l":
			catDescriptionID = "creds_10000_description_id";
			break;

		case "cred_xl":
			catDescriptionID = "creds_25000_description_id";
			break;

		case "cred_xxl":
			catDescriptionID = "creds_100000_description_id";
			break;
		default:
			break;

		}
		SetTextLocID("label_category_description", catDescriptionID, ScreenContext.TextCaseFormat.Normal, string.Empty);
		

		int currentItem = m_manager.GetCurrentItemIndex();
		// Depends on grid children being in item-index order, which PopulateItems sets up by
		// filling children by index.
		GameObject itemGameObject = m_itemsGrid.transform.GetChild(currentItem).gameObject;
		
		
		InventoryItemModule module = itemGameObject.GetComponent<InventoryItemModule>();
		module.SetState(CommonInventoryManager.InventoryStates.Purchaseable);
		
		m_selectedItemButton.SetActive(true);
	}
	
	private void OnInvokedPurchaseable()
	{
		Wargear gear = m_manager.GetCurrentItem();

        // A ticket-cap upgrade is refused when the player's cap already equals it. For example, a
        // cap of 40 blocks tickets_max40 but still lets tickets_max20 through.
        if ((m_gameManager.SavedData.PersistentPlayerData.maxTicketCount == 20 && gear.name.Equals("tickets_max20")) ||
            (m_gameManager.SavedData.PersistentPlayerData.maxTicketCount == 40 && gear.name.Equals("tickets_max40")))
        {
            FireScreenEvent("purchase_failed");
            PurchaseResultsPopup(LocManager.Instance.GetLocString("already_owned_id"), gear.locName.id, gear.locDescription.id, gear.icon);
        }
        else
        {
            // The success event fires when the request starts, before the store reports any
            // result.
            FireScreenEvent("purchase_succeeded");
            ShowLoadingIcon();

            m_waitTimeout = kMaxWaitTime;

            // The loading icon stays up until StorePurchaseCallback hides it or the timeout runs
            // out.
            BRADALINInAppPurchaseUtility.Instance.PurchaseItem(gear, StorePurchaseCallback);
        }
	}
	
	public void RestorePurchases()
	{
		ShowLoadingIcon();

		m_waitTimeout = kMaxWaitTime;

		BRADALINInAppPurchaseUtility.Instance.RestorePurchases(RestorePurchasesCallback);
	}
	
	public void StorePurchaseCallback(string uniqueid, StoreManager.PurchaseState response)
	{
		HideLoadingIcon();

		// On a completed or already-owned purchase the item is set back to Purchaseable, which
		// leaves it buyable again; other responses leave its state as it is.
		if (response == StoreManager.PurchaseState.Purchased ||
		    response == StoreManager.PurchaseState.AlreadyOwned)
		{
			m_manager.SetCurrentItemState(CommonInventoryManager.InventoryStates.Purchaseable);
		}
	}
	
	private void RestorePurchasesCallback(StoreManager.PurchaseState response)
	{
		// Calls LoadingIcon.Hide directly, so m_waitTimeout keeps counting and calls
		// HideLoadingIcon again when it reaches zero. SavePlayerOwnedGear ignores its argument and
		// saves the persistent player data, so passing null works.
		LoadingIcon.Hide();
		SavePlayerOwnedGear(null);
	}
	
	
	private void OnSelectedLocked()
	{
		Wargear gear = m_manager.GetCurrentItem();
		// Shows the track level the item needs; label_track_num is not in Elements, so
		// SetElementStatus below leaves it alone.
		SetTextLocID("label_track_num", "track_id", ScreenContext.TextCaseFormat.Normal, " " + gear.level.ToString());

		m_selectedItemButton.SetActive(false);
		
		
		SetElementStatus(new Elements[]{Elements.locked_status});
	}
	
	private void SetItemIconStates()
	{
		List<CommonInventoryManager.ItemStatus> itemStatuses = m_manager.GetCategoryItemStatuses();
		
		for (int i = 0; i < itemStatuses.Count; i++)
		{
			// Statuses and grid children are matched by index, so the grid must have at least as
			// many children as there are statuses.
			CommonInventoryManager.InventoryStates state = (CommonInventoryManager.InventoryStates)itemStatuses[i].state;
			GameObject itemGameObject = m_itemsGrid.transform.GetChild(i).gameObject;
			
			InventoryItemModule module = itemGameObject.GetComponent<InventoryItemModule>();
			module.SetState(state);
		}
	}
	
	public override List<CommonInventoryManager.ItemStatus> DetermineItemStatuses(List<Wargear> availabelGear, List<CommonInventoryManager.ItemStatus> playerOwnedGear)
	{
		List<CommonInventoryManager.ItemStatus> statuses = new List<CommonInventoryManager.ItemStatus>();
		
		int currentTrackLevel = GameManager.Instance.SavedData.LevelProgress();
		
		foreach (Wargear gear in availabelGear)
		{
			CommonInventoryManager.ItemStatus itemStatus = null;
			
			if (itemStatus == null)
			{
				// Each status is built fresh from the gear definition, with delivery start and end
				// both set to now.
				itemStatus = new CommonInventoryManager.ItemStatus();
				itemStatus.name = gear.name;
				itemStatus.TimeToDeliverStart = DateTime.Now;
				itemStatus.TimeToDeliverEnd = DateTime.Now;
				itemStatus.uses = -1;

				itemStatus.state = (int)CommonInventoryManager.InventoryStates.Locked;
				// Gear at or below the player's progress can be bought and anything above is
				// locked. At progress 5, for example, level 5 gear is Purchaseable and level 6
				// gear is Locked.
				if (gear.level <= currentTrackLevel)
				{
					itemStatus.state = (int)CommonInventoryManager.InventoryStates.Purchaseable;
				}
			}
			
			statuses.Add(itemStatus);
		}
		
		return statuses;
	}
	
	public override List<ModifierType> GetGearModifiers()
	{
		return null;
	}

	public override void PopulateCategories(List<string> categories, int currentCategory)
	{
		m_categoryButtons = new List<ButtonSpriteController>(categories.Count);
		
		for (int i = 0; i < categories.Count; ++i)
		{
			AddCategoryButton(i);
		}

		// currentCategory must be a valid index into the buttons just created.
		m_categoryButtons[currentCategory].SetButtonSpriteState(ButtonSpriteState.ON_FORCED);
		m_categoryGrid.Reposition();
		m_categoryPanel.ResetPosition();
	}
	
	public override void RefreshModel()
	{
	}
	
	public override int DetermineCurrentItem(List<CommonInventoryManager.ItemStatus> items)
	{
		return 0;
	}
	
	private Color DetermineTierColourOfItem(int level)
	{
		// Tiers are checked in list order and the first whose maxlevel is at least the level wins,
		// so the list must be in ascending maxlevel order. With tiers capped at 10 and 20, level
		// 15 gets the second colour, and levels above every tier get black.
		foreach (GearTier tier in GameplayTuningManager.Instance.GearTiers)
		{
			if (level <= tier.maxlevel)
			{
				 return tier.colour.unityColour;
			}
		}
		
		Debug.LogError("Has we added a new tier? ");
		return Color.black;
	}
	
	public override void PopulateItems(List<CommonInventoryManager.ItemStatus> items, int currentItem)
	{
		if (m_itemButtons == null)
		{
			m_itemButtons = new List<ButtonSpriteController>();
		}
		
		List<Wargear> wargearList = m_manager.GetCategoryWargearList();

		PlayerData playerdata = GameManager.Instance.SavedData.PersistentPlayerData;

		// The season opener is hidden once it has been bought, and the sale item is always
		// removed. Both removals happen before sorting, so the two lists shrink together.
		if (playerdata.hasPurchasedSeasonOpener)
		{
			RemoveItem(RulesManager.instance.GetByName<Wargear>("season_opener"), wargearList, items);
		}

		//Filter out items not sold ingame
		RemoveItem(RulesManager.instance.GetByName<Wargear>("season_open_sale"), wargearList, items);

		// Sorting reorders wargearList, and items is then put in the same order. Entries are matched by
		// index afterwards.
		SortWargearList(wargearList, m_manager.GetCateogryWargearList());
		MatchItemOrder(wargearList, items);
		
		int i = 0;
		// i is the shared index into wargearList, the grid children and m_itemButtons; when the
		// loop ends it equals the number of buttons in use.
		foreach(CommonInventoryManager.ItemStatus itemStatus in items)
		{
			Color tierColour = DetermineTierColourOfItem(wargearList[i].level);
			GameConst.Enums.CurrencyTypes currencyType = GameConst.Enums.CurrencyTypes.None;

			// The loot price wins over the premium price when both are set.
			if (wargearList[i].lootprice > 0)
			{
				currencyType = GameConst.Enums.CurrencyTypes.Currency;
			}
			else if (wargearList[i].premiumprice > 0)
			{
				currencyType = GameConst.Enums.CurrencyTypes.PremiumCurrency;
			}

			AddItemButton(wargearList[i].locName, wargearList[i].locDescription, tierColour, wargearList[i].icon, i++, currencyType);
			
			if (i >= wargearList.Count && i < items.Count)
			{
				Debug.Log ("There are more item statuses than gear!");
			}
		}
		
		m_manager.SetCurrentItem(currentItem);
		// currentItem must be one of the buttons just filled.
		m_itemButtons[currentItem].SetButtonSpriteState(ButtonSpriteState.TAPPED);
		
		//disable unused buttons
		for (int x = i; x < m_itemsGrid.transform.childCount; x++)
		{
			// Buttons are reused and never destroyed, so after switching to a smaller category the
			// leftover children are hidden here.
			m_itemsGrid.transform.GetChild(x).gameObject.SetActive(false);
		}
		
		m_itemsGrid.Reposition();
		m_itemsPanel.ResetPosition();
		
		// Scrolls the panel to the selected item's share of the list; item 3 of 12, for example,
		// gives a drag amount of 0.25.
		m_itemsPanel.SetDragAmount(Convert.ToSingle(currentItem)/Convert.ToSingle(items.Count), 0f, false);
		
		SetItemIconStates();
	}


	public void SortWargearList(List<Wargear> wargearList, string category)
	{
		// Sorts in place by ascending value; MatchItemOrder then reorders the statuses to match.
		WargearSorter.Sort(wargearList, WargearSorter.SortType.AscendingValue);
	}

	private void MatchItemOrder(List<Wargear> wargearList, List<CommonInventoryManager.ItemStatus> items)
	{
		// Statuses whose names match gear come first, in gear order, and unmatched ones follow in
		// their original order. Gear [b, a] with statuses [a, c, b] gives [b, a, c].
		List<CommonInventoryManager.ItemStatus> ordered = new List<CommonInventoryManager.ItemStatus>(items.Count);
		foreach (Wargear gear in wargearList)
		{
			int index = items.FindIndex(s => s.name.Equals(gear.name));
			if (index >= 0)
			{
				ordered.Add(items[index]);
				// Removing each match means that a second gear entry with the same name takes the
				// next status with that name.
				items.RemoveAt(index);
			}
		}
		ordered.AddRange(items);
		items.Clear();
		// The caller's list is refilled in place because the caller keeps using the same list
		// reference.
		items.AddRange(ordered);
	}

	private void RemoveItem(Wargear target, List<Wargear> wargearList, List<CommonInventoryManager.ItemStatus> items)
	{
		int wargearIndex = -1;
		
		for (int i = 0; i < wargearList.Count; i++)
		{
			// Gear is matched by id and statuses by name. Only the first match in each list is
			// removed, and a target missing from a list leaves that list unchanged.
			if (wargearList[i].id == target.id)
			{
				wargearIndex = i;
				break;
			}
		}
		
		if (wargearIndex >= 0)
		{
			wargearList.RemoveAt(wargearIndex);
		}
		
		int itemIndex = -1;
		
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].name.Equals(target.name))
			{
				itemIndex = i;
				break;
			}
		}
		
		if (itemIndex >= 0)
		{
			items.RemoveAt(itemIndex);
		}
	}
	
	public override void RefreshItemStatuses()
	{
		SetItemIconStates();
	}
	
	public override void PopulateAttributes(List<CommonInventoryManager.Attribute> attributes)
	{
	}
	
	public override void SavePlayerOwnedGear(List<CommonInventoryManager.ItemStatus> playerGear)
	{
		PlayerData _playerData = GameManager.Instance.SavedData.PersistentPlayerData;

		// The player data is written to its own file first, then saved again through SavedData and
		// through GameManager.
		PersistenceManager.Instance.SaveObject(PersistenceManager.Instance.GetPath() + "PersistentPlayerData.dat", _playerData);
        GameManager.Instance.SavedData.SavePlayerData();
        GameManager.Instance.Save();
	}
	
	//UI content
	private void AddCategoryButton(int index)
	{
		if (m_categoryGrid == null)
		{
			Debug.LogError("Why is category grid NULL?");
			return;
		}

		Texture categoryIcon = categoryInfo[index].CategoryIcon;
		string categoryName = categoryInfo[index].CategoryLocID;

		GameObject button = NGUITools.AddChild(m_categoryGrid.gameObject, m_categoryPrefab);

		InventoryCategoryModule module = button.GetComponent<InventoryCategoryModule>();
		module.SetCategoryIcon(categoryIcon);
		module.SetCategoryName(categoryName);
		module.SetCategoryQuantity(0);

		// Points the button's callback at this screen object.
		button.GetComponent<GenericButtonCallback>().m_sceneController = this.gameObject;

		m_categoryButtons.Add(button.GetComponent<ButtonSpriteController>());
	}

	private void AddItemButton(LocString name, LocString brand, Color tierColour, string icon, int index, GameConst.Enums.CurrencyTypes currencyType)
	{
		//prevent garbage
		GameObject button = null;
		
		// Existing children are reused by index, and new ones are made only when the grid runs
		// short, which keeps m_itemButtons and the grid children in the same order.
		if (index < m_itemsGrid.transform.childCount)
		{
			button = m_itemsGrid.transform.GetChild(index).gameObject;
		}
		else
		{
			button = NGUITools.AddChild(m_itemsGrid.gameObject, m_itemPrefab);
			button.GetComponent<GenericButtonCallback>().m_sceneController = this.gameObject;
			m_itemButtons.Add(button.GetComponent<ButtonSpriteController>());
		}
		
		
		// Every item starts in the default look; PopulateItems then marks the current item as
		// tapped.
		m_itemButtons[index].SetButtonSpriteState(ButtonSpriteState.DEFAULT_FORCED);
		button.SetActive(true);

		InventoryItemModule module = button.GetComponent<InventoryItemModule>();
		module.SetItemName(name);
		module.SetBrandName(brand);

		switch(currencyType)
		{
		case GameConst.Enums.CurrencyTypes.Currency:
			module.SetCurrencyTypeCreds();
			break;
		case GameConst.Enums.CurrencyTypes.PremiumCurrency:
			module.SetCurrencyTypeGold();
			break;
		default:
			module.SetCurrencyTypeNone();
			break;

		}

		module.SetCategoryIcon(icon, m_itemsAtlas);
		module.SetTierColour(tierColour);
	}
	
	private void CategorySelected(GameObject button)
	{
		int index = 0;
		
		// The index is the button's position in m_categoryButtons, matching the category order
		// from PopulateCategories.
		foreach (ButtonSpriteController button2 in m_categoryButtons)
		{
			if (button2.gameObject == button)
			{
				button2.SetButtonSpriteState(ButtonSpriteState.TAPPED);
				m_manager.SetCategory(index);
			}
			else
			{
				button2.SetButtonSpriteState(ButtonSpriteState.DEFAULT_FORCED);
			}
			++index;
		}
		
	}
	
	private void ItemSelected(GameObject button)
	{
		int index = 0;
		
		// The index is the button's position in m_itemButtons, which matches the grid children and
		// the sorted item order.
		foreach (ButtonSpriteController button2 in m_itemButtons)
		{
			if (button2.gameObject == button)
			{
				button2.SetButtonSpriteState(ButtonSpriteState.TAPPED);
				m_manager.SetCurrentItem(index);
			}
			else
			{
				button2.SetButtonSpriteState(ButtonSpriteState.DEFAULT_FORCED);
			}
			
			++index;
		}
	}
	
	private void SelectedItemAction(GameObject button)
	{
		m_manager.CurrentItemActivated();
	}

	private void ShowLoadingIcon()
	{
		LoadingIcon.Show();
		// Showing the icon always arms the timeout, and HideLoadingIcon always clears it.
		m_waitTimeout = kMaxWaitTime;
	}

	private void HideLoadingIcon()
	{
		LoadingIcon.Hide();
		m_waitTimeout = 0.0f;
	}

	public void PurchaseResultsPopup(string title, string description, string extrainfo, string icon)
	{
		// The title is used as given, while the description and extra info are localization ids
		// looked up here.
		string desc = LocManager.Instance.GetLocString(description);
		string extra = LocManager.Instance.GetLocString(extrainfo);
		PopupManager.PopupInfo info = new PopupManager.PopupInfo("store_confirmation", title, desc, extra, string.Empty, string.Empty, 100, 100, false, false, false, 3, -1, string.Empty, "loc_id", PopupManager.ButtonsEnabled.NONE, icon);
		PopupManager.Instance.RequestPopup(info);
	}

	public void ReturnToScreenCallback()
	{
		// Stores the current progress as the last viewed gear tier before going back.
		GameManager.Instance.SavedData.PersistentPlayerData.lastViewedGearTier = GameManager.Instance.SavedData.LevelProgress();
		GameManager.Instance.TransitionToPreviousScene();
	}

	public static void DummyProductsInitializedCallback(int numProductsFound)
	{
	}

	public static void AllProductsRestored(StoreManager.PurchaseState state)
	{
	}
}
