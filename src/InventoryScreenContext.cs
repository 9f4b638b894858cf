/*
 * Runs a gear inventory and shop screen on top of a shared CommonInventoryManager singleton, which
 * this class sets up in Start with itself as the callback target. The manager calls back into the
 * overrides here to build category and item buttons, decide per-item states and fill attribute
 * bars. Each item state is bound to select and invoke handlers that read the currently opened
 * button (m_selectedItem), fill its drawer, charge currency and move the item to its next state.
 * Update polls the manager every frame, and runs a one-time scan that badges and opens categories
 * holding new gear. Leaving the screen records the campaign level as the last viewed gear tier,
 * which the newness checks compare against on the next visit.
 */
using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;
using System.Linq;
using Rules;
using TalviNia;

public class InventoryScreenContext : CommonInventoryCallbacks
{
	/// <summary>
	/// Each member name is turned into a string by SetElementStatus and looked up with GetElement,
	/// so every name must match an element on the screen.
	/// </summary>
	public enum Elements {
		cost_icon,			// This is promo display?
		equipped_status,	// The "Equipped" text on a button... deprecated
		label_cost_num,		// Cost LABEL num
		label_rent_uses,	// Rental uses
		rented_status,
		label_time,
		locked_status,
		delivery_cost_icon,	// Immediate delivery purchase cost
		label_delivery_cost_num,
		label_item_action, // Just to be used on a button as a replacement for specific described functionality.
		next_button // A button to be disabled if there are no more items in a category.
	};

	public InventoryCostDisplayModule m_displayCostModule;
	public UIGrid m_categoryGrid;
	public GameObject m_categoryPrefab;
	public UITableHacked m_itemsGrid;
	/// <summary>
	/// While false, Update asks the item table to reposition every frame; the LOCK_ITEMS_TABLE and
	/// UNLOCK_ITEMS_TABLE messages set it through SetGridLockStatus.
	/// </summary>
	private bool m_itemsGridIsLocked = false;
	public UIDragObject m_UIDragObject;
	/// <summary>
	/// Set in Awake to the item prefab's widget bounds plus the grid padding.
	/// </summary>
	private Vector2 m_itemSize;
	public GameObject m_itemPrefab;
	/// <summary>
	/// The item button whose drawer is open. The state handlers read its InventoryItemModule
	/// without a null check, so a button must be selected before they run; CategorySelected sets it
	/// back to null.
	/// </summary>
	private GameObject m_selectedItem;
	/// <summary>
	/// Captured in Awake and restored by PopulateItems, so each newly filled list starts from the
	/// same scroll position.
	/// </summary>
	private Vector3 m_itemsGridIntialPosition;
	public float m_modelRefreshCooldownTime = 1.0f;
	public List<string> AvailableCategories;
	public List<string> ValidModifiers;
	/// <summary>
	/// Both arrays are indexed by category index in AddCategoryButton and AddItemButton, so each
	/// needs at least one entry per category.
	/// </summary>
	public string[] categoryLocIDs;
	public Texture[] categoryIcons;
	private List<ButtonSpriteController> m_categoryButtons;
	private List<GameObject> m_itemButtons;
	/// <summary>
	/// Names of item buttons whose NewlyAvailable item was selected this session; SetItemIconStates
	/// shows these as Purchaseable even though the manager still holds NewlyAvailable.
	/// </summary>
	private List<string> m_viewedNewItems = new List<string>();
	private CommonInventoryManager m_manager;
	private GameObject m_playerModel;
	/// <summary>
	/// Used by CenterItemTable unless the host object carries a SpringPosition, whose strength then
	/// replaces it.
	/// </summary>
	private float m_SpringStrength = 10.0f;
	/// <summary>
	/// Seconds of delivery removed per premium unit; it is the divisor for the deliver-now cost.
	/// </summary>
	private float m_timeReductionPerPremium;
	/// <summary>
	/// Worked out when an in-delivery item is selected and charged when it is invoked, so the
	/// charge matches the last selection, not the current moment.
	/// </summary>
	private int m_currentDeliverNowCost;
	public PopupUIManager m_popupManager;
	/// <summary>
	/// Starts true so the first Update runs the category scan once; RefreshCategoryButtonStates
	/// clears it.
	/// </summary>
	private bool m_refreshCategoryButtonStates = true;
	/// <summary>
	/// Campaign level that gates which gear is unlocked; a pending inventory screen setup in
	/// session data replaces the saved progress.
	/// </summary>
	private int m_playerCampaignLevel;

	public override void Awake ()
	{
		base.Awake();
		// Measures the item prefab relative to its own transform before it is moved and hidden.
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(m_itemPrefab.transform);
		m_itemSize = new Vector2(bounds.size.x, bounds.size.y);
		m_itemSize += m_itemsGrid.padding;
		// The templates are moved beside their grids and deactivated; clones are added under the
		// grids, so the item grid's childCount, checked in SetItemIconStates, is expected to track
		// the item buttons.
		m_itemPrefab.transform.parent = m_itemsGrid.transform.parent;
		m_itemPrefab.SetActive(false);
		m_categoryPrefab.transform.parent = m_categoryGrid.transform.parent;
		m_categoryPrefab.SetActive(false);
		m_itemsGridIntialPosition = m_itemsGrid.transform.localPosition;
	}

	public override void Start ()
	{
		base.Start();

		//Player campaign level, SessionData would override this if it has valid inventoryScreenSetup or itemShopScreenSetup
		m_playerCampaignLevel = m_gameManager.SavedData.CampaignData.myCampaignProgress;
		if (m_gameManager.SessionData.inventoryScreenSetup != null)
		{
			// A pending inventory screen setup wins over saved progress; it is cleared again in
			// GoToLandingScreen and TransitionScreen.
			m_playerCampaignLevel = m_gameManager.SessionData.inventoryScreenSetup.campaignLevel;
		}

		m_playerModel = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject;
		Singleton<CommonInventoryManager>.Create();
		// Passes this object as the callback provider, so the manager's setup calls back into
		// PopulateCategories, PopulateItems and DetermineItemStatuses defined below.
		Singleton<CommonInventoryManager>.Instance.Initialize(this,
                                                              m_playerModel,
		                                                      Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.inventory,
		                                                      AvailableCategories);
		m_manager = Singleton<CommonInventoryManager>.Instance;
		m_manager.SetupInitialState();
		// Runs after the manager's initial state, because it reads CategorizedGear and
		// PlayerOwnedGear.
		GetGearNews();

		GameLogicFunctions.EquipPlayerObjectFromWargearManager(m_playerModel, true);
		PlayerPrefs.SetInt("dontUseDisplayGear", 1);
	   	m_playerModel.transform.position = Vector3.zero;
		Vector3 dir = Camera.main.transform.forward;
		// Turning the camera's forward direction 180 degrees about Y makes the model face the
		// camera; a camera forward of (0,0,1) becomes (0,0,-1).
		Vector3 reflectToPlayer = Quaternion.Euler(0.0f, 180.0f, 0.0f) * dir;
		m_playerModel.transform.forward = reflectToPlayer;

		m_playerModel.SetActive(true);
		// Clears the animation inputs of the other pages and raises only the inventory one.
		m_playerModel.GetComponent<AnimationController>().ForceInput("GlobalRaceResultsPage", false);
		m_playerModel.GetComponent<AnimationController>().ForceInput("GlobalPreRacePage", false);
		m_playerModel.GetComponent<AnimationController>().ForceInput("LandingPage", false);
		m_playerModel.GetComponent<AnimationController>().ForceInput("PreRacePage", false);
        m_playerModel.GetComponent<AnimationController>().ForceInput("InventoryPage", true);

		List<GameTuningData> gameTuningDataList = RulesManager.Instance().GetAllOfType<GameTuningData>();
		// Only the first GameTuningData entry is read; a zero is just logged here.
		m_timeReductionPerPremium = gameTuningDataList[0].gameplayData.deliverNowTimePerPremiumUnit;
		if(m_timeReductionPerPremium == 0f) {
			Debug.LogError("There was no Deliver Now Time Per Premium Unit set, this will cause calculation issues with delivery time");
		}

		GameObject boostButton = GetElement("Boost_Button");
		boostButton.GetComponent<BoostButtonModule>().RefreshButton();
		// Each obtained item fires an "item_obtained" screen event through OnItemObtainedCallback.
		m_manager.OnItemObtained += OnItemObtainedCallback;

		if(m_gameManager.SessionData.itemShopScreenSetup != null)
		{
			// A shop setup opens a given category and item: the first button is forced back to
			// default, the chosen category is shown tapped, and the setup is cleared so it applies
			// only once. m_categoryButtons is filled only by PopulateCategories, so the manager
			// must have called it by this point.
			int categoryIndex = m_manager.GetCategoryIndex(m_gameManager.SessionData.itemShopScreenSetup.category);
			//cache the current primary button sprite state
			m_categoryButtons[0].SetButtonSpriteState(ButtonSpriteState.DEFAULT_FORCED);
            m_categoryButtons[categoryIndex].SetButtonSpriteState(ButtonSpriteState.TAPPED);
			m_manager.SetCategory(categoryIndex, m_gameManager.SessionData.itemShopScreenSetup.index);
			m_gameManager.SessionData.itemShopScreenSetup = null;
		}

		// Achievement export stays disabled while this screen is open; preTransitionScreen turns
		// it back on.
		Singleton<Achievement.AchievementManager>.Instance.DisableExportAchievements();
		Singleton<GameManager>.Instance.OnPreTransitionScene += preTransitionScreen;

	}

	private void preTransitionScreen()
	{
		Singleton<Achievement.AchievementManager>.Instance.EnableExportAchievements();
		// Unsubscribes itself so it runs only for the first scene transition after Start.
		Singleton<GameManager>.Instance.OnPreTransitionScene -= preTransitionScreen;
	}

	private void OnItemObtainedCallback(CommonInventoryManager.ItemStatus item)
	{
		FireScreenEvent("item_obtained", this.gameObject);
	}

	public void SetGridLockStatus(bool status)
	{
	    m_itemsGridIsLocked = status;
	}

	public override void Update()
	{
		base.Update();
		// Statuses are polled every frame; the category scan below only does work on its first
		// call.
		m_manager.UpdateInventoryStatuses();
		RefreshCategoryButtonStates();

		if (!m_itemsGridIsLocked)
		{
			m_itemsGrid.repositionNow = true;
		}
	}

	// CALLBACKS
	public override CommonInventoryManager.ItemStateInfo[] GetItemStateInfo()
	{
		CommonInventoryManager.ItemStateInfo[] result = new CommonInventoryManager.ItemStateInfo[8];

		CommonInventoryManager.ItemStateInfo info = new CommonInventoryManager.ItemStateInfo();
		info.name = CommonInventoryManager.InventoryStates.Locked;
		info.OnSelected += OnSelectedLocked;
		result[0] = info;

		info = new CommonInventoryManager.ItemStateInfo();
		info.name = CommonInventoryManager.InventoryStates.NewlyAvailable;
		info.OnSelected += OnSelectedNewlyAvailable;
		info.OnInvoked += OnInvokedNewlyAvailable;
		result[1] = info;

		info = new CommonInventoryManager.ItemStateInfo();
		info.name = CommonInventoryManager.InventoryStates.Purchaseable;
		info.OnSelected += OnSelectedPurchaseable;
		info.OnInvoked += OnInvokedPurchaseable;
		result[2] = info;

		info = new CommonInventoryManager.ItemStateInfo();
		info.name = CommonInventoryManager.InventoryStates.Rentable;
		info.OnSelected += OnSelectedRentable;
		info.OnInvoked += OnInvokedRentable;
		result[3] = info;

		info = new CommonInventoryManager.ItemStateInfo();
		info.name = CommonInventoryManager.InventoryStates.InDelivery;
		info.OnSelected += OnSelectedInDelivery;
		info.OnInvoked += OnInvokedInDelivery;
		result[4] = info;

		info = new CommonInventoryManager.ItemStateInfo();
		info.name = CommonInventoryManager.InventoryStates.NewlyDelivered;
		info.OnSelected += OnSelectedNewlyDelivered;
		result[5] = info;

		info = new CommonInventoryManager.ItemStateInfo();
		info.name = CommonInventoryManager.InventoryStates.Owned;
		info.OnSelected += OnSelectedOwned;
		info.OnInvoked += OnInvokedOwned;
		result[6] = info;

		info = new CommonInventoryManager.ItemStateInfo();
		info.name = CommonInventoryManager.InventoryStates.Equipped;
		info.OnSelected += OnSelectedEquipped;
		result[7] = info;

		return result;
	}

	/// <summary>
	/// Hides every Elements member first, then shows only the given ones; a null array leaves all
	/// of them hidden.
	/// </summary>
	private void SetElementStatus(Elements[] elementsToShow)
	{
		foreach(Elements element in Utilities.EnumHelper.EnumToList<Elements>())
		{
			GetElement(element.ToString()).SetActive(false);
		}
		if(elementsToShow != null) {
			foreach(Elements element in elementsToShow)
			{
				GetElement(element.ToString()).SetActive(true);
			}
		}
	}

	/// <summary>
	/// Shows the track id text followed by the required level; an item of level 7 shows the
	/// localized label and "7".
	/// </summary>
	private void OnSelectedLocked()
	{
		PopulateAttributes(m_manager.GetAttributes());
		Wargear item = m_manager.GetCurrentItem();
		InventoryItemModule itemModule = m_selectedItem.GetComponent<InventoryItemModule>();
		ModuleContext drawerModule = itemModule.GetCurrentDrawerModule();
		UILabel status = drawerModule.GetElement<UILabel>("Status");
		string tracklvlLoc = LocManager.Instance.GetLocString("track_id");
		string tracklvlNum = item.level.ToString();
		status.text = tracklvlLoc + " " + tracklvlNum;
	}

	/// <summary>
	/// Changes only the button's look to Purchaseable, not the manager's state, and records the
	/// button name so later icon refreshes keep that look; the purchase display follows.
	/// </summary>
	private void OnSelectedNewlyAvailable()
	{
		InventoryItemModule itemModule = m_selectedItem.GetComponent<InventoryItemModule>();
		itemModule.SetState(CommonInventoryManager.InventoryStates.Purchaseable);
		if(!m_viewedNewItems.Contains(m_selectedItem.name))
		{
			m_viewedNewItems.Add(m_selectedItem.name);
		}
		OnSelectedPurchaseable();
	}

	private void OnInvokedNewlyAvailable()
	{
		OnInvokedPurchaseable();
	}

	/// <summary>
	/// Fills the drawer for a buyable item and sets its button rule to "Buy".
	/// </summary>
	private void OnSelectedPurchaseable()
	{
		PopulateAttributes(m_manager.GetAttributes());
		Wargear item = m_manager.GetCurrentItem();
		InventoryItemModule itemModule = m_selectedItem.GetComponent<InventoryItemModule>();
		ModuleContext drawerModule = itemModule.GetCurrentDrawerModule();
		InventoryCostDisplayModule cost = drawerModule.GetElementComponent<InventoryCostDisplayModule>("Cost");


		// Display the cost label
		if(item.lootprice != 0)
		{
			cost.Display(InventoryCostDisplayModule.CurrencyType.Loot, item.lootprice);
		}
		else if(item.premiumprice != 0)
		{
			cost.Display(InventoryCostDisplayModule.CurrencyType.Gold, item.premiumprice);
		}

		// Check if they want to see a delivery time label
		if (item.deliverytime > 0)
		{
			// The delivery time label is optional, so it is fetched with TryGetElement and skipped
			// when absent.
			UILabel deliveryTime = drawerModule.TryGetElement<UILabel>("Delivery_Time");
			if (deliveryTime != null)
			{
				deliveryTime.text = CountdownTimerWidget.FormatTimeString(item.deliverytime);
			}
		}

		RulesButton button = drawerModule.GetElementComponent<RulesButton>("Button");
		button.SetRulesObjectName("Buy");
	}

	/// <summary>
	/// Charges both prices at once. On success the item goes into delivery before the costs are
	/// applied; on failure the fail popups and a "purchase_failed" event are raised instead.
	/// </summary>
	private void OnInvokedPurchaseable()
	{
		PlayerData player = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;
		Wargear item = m_manager.GetCurrentItem();
		KeyValueData cost = new KeyValueData("cost", "type");
		GameLogicFunctions.AppendCurrencyToKeyValueData(ref cost, item.lootprice);
		GameLogicFunctions.AppendPremiumCurrencyToKeyValueData(ref cost, item.premiumprice);

		List<GameLogicFunctions.CostFailType> failTypes;
		if(GameLogicFunctions.CostCheck(cost, out failTypes))
		{
			m_manager.SetCurrentItemState(CommonInventoryManager.InventoryStates.InDelivery);
			// With exactly one "fp" boost the delivery end is set to now, leaving no time
			// remaining.
			if(player.boosts["fp"].Num == 1)
			{
				CommonInventoryManager.ItemStatus currentItem = m_manager.GetCurrentItemStatus();
				currentItem.TimeToDeliverEnd = System.DateTime.Now;
			}
			m_manager.RefreshCurrentItem();
			GameLogicFunctions.ApplyCosts(cost);
			((ModuleContext.GetModule("PlayerBar", true) as PlayerBarModule)).RefreshPlayerStats();
			SetItemIconStates();

			FireScreenEvent("item_bought");
			FireScreenEvent("purchase_succeeded");
		}
		else
		{
			// Only the first failure type sets the shortfall: a loot price of 500 with 320 held
			// gives 180. Any other type leaves it at 0.
			int numberNeeded = 0;
			if(failTypes.Count > 0)
			{
				if(failTypes[0] == GameLogicFunctions.CostFailType.Not_Enough_Credits)
				{
					numberNeeded = item.lootprice - player.loot;
				}
				else if(failTypes[0] == GameLogicFunctions.CostFailType.Not_Enough_Gold)
				{
					numberNeeded = item.premiumprice - player.premiumCurrency;
				}
			}
			GameLogicFunctions.ApplyCostFailPopups(failTypes, numberNeeded);
			FireScreenEvent("purchase_failed");
		}
	}

	private void OnSelectedRentable()
	{
		Debug.Log("REMOVE ME: non-implemented");
	}

	private void OnInvokedRentable()
	{
		Debug.Log("REMOVE ME: non-implemented");
	}

	/// <summary>
	/// Shows a zero gold cost in the drawer and the deliver-now cost in the sub-drawer, and starts
	/// the countdown from the remaining time.
	/// </summary>
	private void OnSelectedInDelivery()
	{
		PopulateAttributes(m_manager.GetAttributes());
		InventoryItemModule itemModule = m_selectedItem.GetComponent<InventoryItemModule>();
		ModuleContext drawerModule = itemModule.GetCurrentDrawerModule();
		InventoryCostDisplayModule cost = drawerModule.GetElementComponent<InventoryCostDisplayModule>("Cost");
		cost.Display(InventoryCostDisplayModule.CurrencyType.Gold, 0);

		// Delivery time can be reduced so need to recalculate every time this gets selected
		CommonInventoryManager.ItemStatus itemStatus = m_manager.GetCurrentItemStatus();
		System.TimeSpan time = itemStatus.TimeToDeliverEnd.Subtract(System.DateTime.Now);
		double totalSeconds = time.TotalSeconds;
		// Cost is the remaining seconds over seconds per premium unit, rounded up: 130 seconds at
		// 60 per unit gives ceil(2.17), which is 3.
		m_currentDeliverNowCost = System.Convert.ToInt32(Mathf.Ceil((float)(totalSeconds / m_timeReductionPerPremium)));

		// The deliver-now cost label sits under drawer, then state_indelivery, then Cost.
		ModuleContext subDrawer = itemModule.GetModuleContext("drawer").GetModuleContext("state_indelivery").GetModuleContext("Cost");
		UILabel deliveryCost = subDrawer.GetElement<UILabel>("VALUE_TEXT");
		deliveryCost.text = m_currentDeliverNowCost.ToString();

		CountdownTimerWidget countdown = drawerModule.GetElementComponent<CountdownTimerWidget>("Countdown");
		countdown.SetSecondsRemaining(time.TotalSeconds);

		RulesButton button = drawerModule.GetElementComponent<RulesButton>("Button");
		button.SetRulesObjectName("Deliver");
	}

	/// <summary>
	/// Charges the cost stored at the last selection; on success the delivery end moves to now and
	/// the player bar shows the new premium count. A failure raises popups with a shortfall of 0.
	/// </summary>
	private void OnInvokedInDelivery()
	{
		PlayerData player = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;
		KeyValueData cost = new KeyValueData("cost", "type");
		GameLogicFunctions.AppendPremiumCurrencyToKeyValueData(ref cost, m_currentDeliverNowCost);
		List<GameLogicFunctions.CostFailType> failTypes;
		if(GameLogicFunctions.CostCheck(cost, out failTypes))
		{
			GameLogicFunctions.ApplyCosts(cost);
			(ModuleContext.GetModule("PlayerBar", true) as PlayerBarModule).SetPremiumCount(player.premiumCurrency);
			CommonInventoryManager.ItemStatus currentItem = m_manager.GetCurrentItemStatus();
			currentItem.TimeToDeliverEnd = System.DateTime.Now;
		}
		else
		{
			GameLogicFunctions.ApplyCostFailPopups(failTypes, 0);
		}
	}

	/// <summary>
	/// Selecting a just-delivered item moves it to Owned in the manager, then shows it as owned.
	/// </summary>
	private void OnSelectedNewlyDelivered() {
		m_manager.SetCurrentItemState(CommonInventoryManager.InventoryStates.Owned);
		OnSelectedOwned();
	}
	/// <summary>
	/// Saves the player rating and pushes the online user's rating to the player bar before filling
	/// the drawer with an "Equip" button.
	/// </summary>
	private void OnSelectedOwned() {
		Singleton<GameManager>.Instance.SavedData.SavePlayerRating();
		(ModuleContext.GetModule("PlayerBar", true).GetComponent<PlayerBarModule>()).SetRating(((BRADALINOnlineUser)Singleton<OnlineManager>.Instance.User).Rating);

		PopulateAttributes(m_manager.GetAttributes());
		InventoryItemModule itemModule = m_selectedItem.GetComponent<InventoryItemModule>();
		ModuleContext drawerModule = itemModule.GetCurrentDrawerModule();
		RulesButton button = drawerModule.GetElementComponent<RulesButton>("Button");
		button.SetRulesObjectName("Equip");
		SetItemIconStates();
	}

	private void OnInvokedOwned()
	{
		// Equips first, then records Equipped and refreshes the display and icons.
		m_manager.EquipCurrentItem();
		m_manager.SetCurrentItemState(CommonInventoryManager.InventoryStates.Equipped);
		OnSelectedEquipped();
		SetItemIconStates();
	}

	private void OnSelectedEquipped() {
		PopulateAttributes(m_manager.GetAttributes());
	}

	// CommonInventoryManagerCallback

	public override List<CommonInventoryManager.ItemStatus> DetermineItemStatuses(
                                                    List<Wargear> availabelGear,
	                                                List<CommonInventoryManager.ItemStatus> playerOwnedGear)
	{
		List<CommonInventoryManager.ItemStatus> result = new List<CommonInventoryManager.ItemStatus>();

		//Get current campaign level, go through the avalable gear and add inventory status
		int myCampaignProgress = m_playerCampaignLevel;
		foreach(Wargear wargear in availabelGear)
		{
			//Found one with unspecified level, break the loop
			if (wargear.level == -1)
				break;

			CommonInventoryManager.ItemStatus foundStatus = null;

			//Find this wargear in the player owned gear list
			foreach(CommonInventoryManager.ItemStatus ownedStatus in playerOwnedGear)
			{
				if (ownedStatus.name.Equals(wargear.name))
				{
					foundStatus = ownedStatus;
					break;
				}
			}

			//Existing player status is not found, create it.
			if (foundStatus == null)
			{
				foundStatus = new CommonInventoryManager.ItemStatus();
				foundStatus.name = wargear.name;
				foundStatus.TimeToDeliverStart = System.DateTime.Now;
				foundStatus.TimeToDeliverEnd = System.DateTime.Now;
				foundStatus.uses = -1;
				foundStatus.state = (int)CommonInventoryManager.InventoryStates.Locked;

				//If the current player level is higher that the wargear required campaign level, set state to purchasable
				if(wargear.level <= myCampaignProgress) {
					if(wargear.lootprice == 0 && wargear.premiumprice == 0)
					{
						foundStatus.state = (int)CommonInventoryManager.InventoryStates.NewlyDelivered;
					}
					else
					{
                        if (wargear.level > Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.lastViewedGearTier)
						{
							foundStatus.state =  (int)CommonInventoryManager.InventoryStates.NewlyAvailable;
						}
						else
						{
							foundStatus.state = (int)CommonInventoryManager.InventoryStates.Purchaseable;
						}
					}
				}
			}

			result.Add(foundStatus);
		}
		return result;
	}

	/// <summary>
	/// Once only: a category counts as new when it holds an unowned item whose level is above the
	/// last viewed tier and at most the campaign level. The first such category, in CategorizedGear
	/// order, has its badge cleared and is opened instead; later ones get the badge. The position
	/// counter indexes m_categoryButtons, so the enumeration order must match the button order.
	/// </summary>
	private void RefreshCategoryButtonStates()
	{
		if(m_refreshCategoryButtonStates)
		{
			m_refreshCategoryButtonStates = false;
			int playerCampaignLevel = m_playerCampaignLevel;
			bool alreadyGoTo = true;
			int counter = 0;
			int scrollToIndex = -1;
			int scrollToItemIndex = -1;
			foreach(KeyValuePair<string, List<Wargear>> pair in m_manager.CategorizedGear) {
				bool isNewCategory = false;
				int wargearIndex = 0;
				foreach(Wargear wargear in pair.Value)
				{
					wargearIndex++;
					if(wargear.level <= playerCampaignLevel
                       && wargear.level > Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.lastViewedGearTier){

						//Make sure this wargear is not owned
						bool owned = false;

						foreach(CommonInventoryManager.ItemStatus playerStatus in m_manager.PlayerOwnedGear)
						{
							if (playerStatus.name.Equals(wargear.name))
							{
								owned = true;
								break;
							}
						}

						if(!owned)
						{
							//Scroll to the first one
							if (scrollToItemIndex < 0)
							{
								scrollToItemIndex = wargearIndex - 1;
							}

							isNewCategory = true;
							break;

						}

					}
				}

				if(isNewCategory && alreadyGoTo)
				{
					//This is the index of the category to jump to
					scrollToIndex = counter;
					alreadyGoTo = false;
					isNewCategory = false;
				}

				// The badge button is found by category name through the manager, unlike the
				// scroll target, which uses the position counter.
				m_categoryButtons[m_manager.GetCategoryIndex(pair.Key)].GetComponent<InventoryCategoryModule>().SetNew(isNewCategory);
				counter++;
			}

			//Is a category is found, is what we should scroll to.
			if (scrollToIndex >= 0)
			{
				CategorySelected(m_categoryButtons[scrollToIndex].gameObject);
			}

		}
	}

	/// <summary>
	/// Keeps only names that exactly match a ModifierType member, with case counted; others are
	/// logged and dropped.
	/// </summary>
	public override List<ModifierType> GetGearModifiers()
	{
		List<ModifierType> result = new List<ModifierType>();
		foreach(string valid in ValidModifiers)
		{
			if(System.Enum.IsDefined(typeof(ModifierType), valid))
			{
				result.Add(ReflectionCache.Instance.StringToEnum<ModifierType>(valid));
			}
			else
			{
				Debug.LogError("There is no Rules.ModifierType for : " + valid);
			}
		}
		return result;
	}

	/// <summary>
	/// Creates one button per category and forces the current one on; the zero-padded index at the
	/// start of each name makes the sorted grid keep category order.
	/// </summary>
	public override void PopulateCategories(List<string> categories, int currentCategory)
	{
		m_categoryButtons = new List<ButtonSpriteController>(categories.Count);
		for(int i = 0; i < categories.Count; i++) {
			AddCategoryButton(i);
		}
		m_categoryButtons[currentCategory].SetButtonSpriteState(ButtonSpriteState.ON_FORCED);
		m_categoryGrid.sorted = true;
		m_categoryGrid.Reposition();
	}
	public override void RefreshModel()
	{
		GameLogicFunctions.EquipPlayerObjectFromWargearManager(m_playerModel, true);
	}

	/// <summary>
	/// Scans from the end, so the last Equipped item wins; with none equipped, index 0 is returned.
	/// </summary>
	public override int DetermineCurrentItem(List<CommonInventoryManager.ItemStatus> items)
	{
		for(int i = items.Count - 1; i > -1; i--)
		{
			CommonInventoryManager.ItemStatus item = items[i];
			if (item.state == (int)CommonInventoryManager.InventoryStates.Equipped)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Tier bounds are inclusive, and a later matching tier overrides an earlier one; a level in no
	/// tier gives black.
	/// </summary>
	private Color DetermineTierColourOfItem(int level)
	{
		List<GearTier> tiers = Singleton<GameplayTuningManager>.Instance.GearTiers;
		Color result = Color.black;
		foreach(GearTier tier in tiers)
		{
			if(level >= tier.minlevel && level <= tier.maxlevel)
			{
				result = tier.colour.unityColour;
			}
		}
		return result;
	}

	/// <summary>
	/// Items are matched by index to the category's gear list, so both lists must line up. Buttons
	/// are reused by index, buttons past the last item are hidden, and with no items counter stays
	/// -1 so every existing button is hidden.
	/// </summary>
	public override void PopulateItems(List<CommonInventoryManager.ItemStatus> items, int currentItem)
	{
		if(m_itemButtons == null)
		{
			m_itemButtons = new List<GameObject>();
		}
		List<Wargear> gear = m_manager.GetCategoryWargearList();
		int counter = -1;
		foreach(CommonInventoryManager.ItemStatus item in items)
		{
			counter++;
			Color tierColour = DetermineTierColourOfItem(gear[counter].level);

			GameConst.Enums.CurrencyTypes currencyType = GameConst.Enums.CurrencyTypes.None;
			if(gear[counter].lootprice > 0)
			{
				currencyType = GameConst.Enums.CurrencyTypes.Currency;
			}
			else if(gear[counter].premiumprice > 0)
			{
				currencyType = GameConst.Enums.CurrencyTypes.PremiumCurrency;
			}
			AddItemButton(gear[counter], tierColour, m_manager.GetCurrentCategory(), counter, currencyType);
		}
		for(int i = (m_itemButtons.Count - 1); i > counter ; i--)
		{
			m_itemButtons[i].SetActive(false);
		}
		// A current item of 0 or below selects the first button.
		if(currentItem > 0) {
			ItemSelected(m_itemButtons[currentItem]);
		} else if(m_itemButtons.Count > 0){
			ItemSelected(m_itemButtons[0]);
		}
		m_itemsGrid.sorted = true;
		m_itemsGrid.transform.localPosition = m_itemsGridIntialPosition;
		SetItemIconStates();
	}

	public override void RefreshItemStatuses()
	{
		SetItemIconStates();
	}

	public override void PopulateAttributes(List<CommonInventoryManager.Attribute> attributes)
	{
		foreach(CommonInventoryManager.Attribute attribute in attributes)
		{
			// The delta is adjusted minus original, forced to 0 when the adjusted value is 0:
			// original 40 and adjusted 55 show 40 and +15. Convert.ToInt32 rounds to the nearest
			// integer.
			float deltaValue = attribute.adjustedValue - attribute.originalValue;
			if(attribute.adjustedValue == 0)
			{
				deltaValue = 0;
			}
			GameObject go = null;
			// Attribute types without a stat element here are ignored.
			switch(attribute.type)
			{
				case ModifierType.TopSpeed:
					go = GetElement("stat_top_speed");
					break;
				case ModifierType.JumpAcceleration:
					go = GetElement("stat_jump_acceleration");
					break;
				case ModifierType.JumpAssist:
					go = GetElement("stat_jump_assist");
					break;
				case ModifierType.TurnAcceleration:
					go = GetElement("stat_turn_acceleration");
					break;
				case ModifierType.TurnAssist:
					go = GetElement("stat_turn_assist");
					break;
			}
			if(go != null)
			{
				AttributeBarModule bar = go.GetComponent<AttributeBarModule>();
				bar.SetActualLabel(System.Convert.ToInt32(attribute.originalValue));
				bar.SetDeltaLabel(System.Convert.ToInt32(deltaValue));
			}
		}
	}

	public override void SavePlayerOwnedGear(List<CommonInventoryManager.ItemStatus> playerGear)
	{
		// Replaces the player's inventory list and writes the whole player data file to the
		// persistence path.
		PlayerData player = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData;
		player.inventory = playerGear;
		PersistenceManager.Instance.SaveObject(PersistenceManager.Instance.GetPath() + "PersistentPlayerData.dat", player);
	}

	private void AddCategoryButton(int index)
	{
		Texture icon = categoryIcons[index];
		string locID = categoryLocIDs[index];
		GameObject obj = NGUITools.AddChild(m_categoryGrid.gameObject, m_categoryPrefab);
		obj.SetActive(true);
		// The three-digit index prefix, such as "002_" for index 2, sets the sorted order.
		obj.name = string.Format("{0:000}", index) + "_" + locID + "CategoryButton";
		UIElementTag tagEvent = obj.GetComponent<UIElementTag>();
		tagEvent.Refresh();
		InventoryCategoryModule icon_set = obj.GetComponent<InventoryCategoryModule>();
		icon_set.SetCategoryIcon(icon);
		icon_set.SetCategoryName(locID);
		icon_set.SetNew(false);
		GenericButtonCallback catButton = obj.GetComponent<GenericButtonCallback>();
		catButton.m_sceneController = this.gameObject;
		// The rule event is the localization id in lower case plus "_category_button_pressed".
		catButton.m_ruleEventToTrigger = locID.ToLower() + "_category_button_pressed";
		m_categoryButtons.Add(obj.GetComponent<ButtonSpriteController>());
	}

	/// <summary>
	/// An index at or past the end appends a new clone; PopulateItems passes indexes counting up
	/// from 0, so the list grows one button at a time.
	/// </summary>
	private void AddItemButton(Wargear wargear, Color tierColour, int categoryIcon, int index, GameConst.Enums.CurrencyTypes currencyType)
	{
		GameObject go = null;
		if(index >= m_itemButtons.Count)
		{
			go = NGUITools.AddChild(m_itemsGrid.gameObject, m_itemPrefab);
			m_itemButtons.Add(go);
		}
		else
		{
			go = m_itemButtons[index];
		}
		string button_name = wargear.locName.text;
		// Spaces in the localized name become underscores, and the index prefix keeps the sorted
		// table in item order.
		button_name = button_name.Replace(' ', '_');
		button_name.ToLower();
		button_name += "_item_button";
		go.SetActive(true);
		go.name = string.Format("{0:000}", index) + "_" + button_name;
		UIElementTag tagEvent = go.GetComponent<UIElementTag>();
		tagEvent.Refresh();
		GenericButtonCallback callback = go.GetComponent<GenericButtonCallback>();
		callback.m_sceneController = this.gameObject;
		callback.m_ruleEventToTrigger = "inventory_item_button_pressed";
		InventoryItemModule itemInfo = go.GetComponent<InventoryItemModule>();
		itemInfo.SetItemName(wargear.locName);
		itemInfo.SetBrandName(wargear.locDescription);
		itemInfo.SetWargear(wargear);
		switch(currencyType)
		{
			case GameConst.Enums.CurrencyTypes.Currency:
				itemInfo.SetCurrencyTypeCreds();
				break;
			case GameConst.Enums.CurrencyTypes.PremiumCurrency:
				itemInfo.SetCurrencyTypeGold();
				break;
			default:
				itemInfo.SetCurrencyTypeNone();
				break;
		}
		// categoryIcon is a category index into categoryIcons.
		itemInfo.SetCategoryIcon(categoryIcons[categoryIcon]);
		itemInfo.SetTierColour(tierColour);
	}

	/// <summary>
	/// Pushes each manager state onto the button at the same index. NewlyAvailable items the player
	/// has already opened show as Purchaseable; a button without an InventoryItemModule is logged
	/// and stops the loop.
	/// </summary>
	private void SetItemIconStates()
	{
		List<CommonInventoryManager.ItemStatus> statuses = m_manager.GetCategoryItemStatuses();
		int count = m_itemsGrid.transform.childCount;
		if(statuses.Count > count)
		{
			Debug.LogError("Why are there more statuses than items");
		}
		for(int i = 0; i < statuses.Count; i++)
		{
			CommonInventoryManager.InventoryStates state = (CommonInventoryManager.InventoryStates)statuses[i].state;
			GameObject go = m_itemButtons[i];
			InventoryItemModule module = go.GetComponent<InventoryItemModule>();
			if(module == null)
			{
				Debug.LogError(go.name + " does not have an InventoryItemModule component");
				return;
			}
			if (state == CommonInventoryManager.InventoryStates.NewlyAvailable)
			{
				if (m_viewedNewItems.Contains(go.name))
				{
					module.SetState(CommonInventoryManager.InventoryStates.Purchaseable);
				}
				else
				{
					module.SetState(state);
				}
			}
			else
			{
				module.SetState(state);
			}
		}
		m_itemsGrid.repositionNow = true;
	}

	// CALLBACKS

	private void CategorySelected(GameObject button)
	{
		int count = 0;
		foreach(ButtonSpriteController tfButton in m_categoryButtons)
		{
			if(tfButton.gameObject == button)
			{
				{
					tfButton.SetButtonSpriteState(ButtonSpriteState.TAPPED);
					if ( m_selectedItem != null )
					{
						InventoryItemModule oldItemInfo = m_selectedItem.GetComponent<InventoryItemModule>();
						GameObject oldDrawer = oldItemInfo.GetElement("drawer");
						oldDrawer.SetActive(false);
					}
					// Clearing the selection lets the next ItemSelected open a fresh drawer
					// without closing a stale one.
					m_selectedItem = null;
					m_manager.SetCategory(count);
					InventoryCategoryModule icon_set = button.GetComponent<InventoryCategoryModule>();
					icon_set.SetNew(false);
				}
			}
			else
			{
				tfButton.SetButtonSpriteState(ButtonSpriteState.DEFAULT_FORCED);
			}
			count++;
		}
	}

	/// <summary>
	/// Ignores a repeat press; otherwise closes the old drawer, opens the new one, and gives the
	/// manager the button's index in m_itemButtons before the table is repositioned and scrolled.
	/// </summary>
	private void ItemSelected(GameObject button)
	{
		if(button == m_selectedItem)
		{
			return;
		}
		GameObject drawer;
		InventoryItemModule itemInfo;
		if(m_selectedItem != null)
		{
			itemInfo = m_selectedItem.GetComponent<InventoryItemModule>();
			drawer = itemInfo.GetElement("drawer");
			drawer.SetActive(false);
		}
		if(m_selectedItem != button)
		{
			m_selectedItem = button;
			itemInfo = button.GetComponent<InventoryItemModule>();
			drawer = itemInfo.GetElement("drawer");
			drawer.SetActive(true);
			m_manager.SetCurrentItem(m_itemButtons.IndexOf(button));
		}
		else
		{
			m_selectedItem = null;
		}

		m_itemsGrid.Reposition();

		//grab the SpringPosition value from anywhere that hosts the inventory screen
		if(gameObject.GetComponent<SpringPosition>() != null)
		{
			// The host's SpringPosition strength is copied and kept for later calls.
			m_SpringStrength = gameObject.GetComponent<SpringPosition>().strength;
		}
		CenterItemTable(button, m_SpringStrength);
	}

	private void CenterItemTable(GameObject button, float springStrength)
	{
		float height = button.GetComponent<BoxCollider>().size.y;

		Vector3 pos = m_itemsGrid.transform.localPosition;
		// Scrolls the table up by the button's distance from the top minus one button height,
		// never below 0: a button at y -300 with height 80 gives 220, one at -50 gives 0.
		pos.y = (Mathf.Abs(button.transform.localPosition.y) - (height));

		if(pos.y < 0f)
		{
			pos.y = 0f;
		}
		SpringPosition.Begin(m_itemsGrid.gameObject, pos, springStrength);
	}

	private void SelectedItemAction(GameObject button)
	{
		m_manager.CurrentItemActivated();
	}

	//Overworld, this is the exit button
	public void GoToLandingScreen()
	{
		m_gameManager.SessionData.inventoryScreenSetup = null;
		m_gameManager.SavedData.PersistentPlayerData.lastViewedGearTier = m_playerCampaignLevel;
		m_gameManager.SavedData.SavePlayerData(false);
		m_gameManager.TransitionScene("LandingScreen", false);
	}

	//From the Overworld this is the to the Gear button in the top right
	public override void TransitionScreen(GameObject source)
	{
		m_gameManager.SessionData.inventoryScreenSetup = null;
		m_gameManager.SavedData.PersistentPlayerData.lastViewedGearTier = m_playerCampaignLevel;
		m_gameManager.SavedData.SavePlayerData(false);
		base.TransitionScreen(source);
	}

	/// <summary>
	/// Runs only after the new gear notification unlock. Among unowned items with a model, it
	/// counts per category free items at or below the campaign level as delivered, and priced ones
	/// above the last viewed tier as unlocked. It also finds the smallest level gap to gear above
	/// the campaign level.
	/// </summary>
	private void GetGearNews()
	{
		if(!Singleton<Tutorial.TutorialManager>.Instance.IsUnlocked(Tutorial.UnlockType.NewGearNotification.ToString()))
			return;

		int playerdLevel = m_playerCampaignLevel;
		int lastViewedLevel = m_gameManager.SavedData.PersistentPlayerData.lastViewedGearTier;
		Dictionary<string, int> purchasableGearCategoryTracker = new Dictionary<string, int>();
		Dictionary<string, int> newlyUnlockedGearCategoryTracker = new Dictionary<string, int>();
		int nextTierLevel = -1;
		//Go through all the item
		foreach(string category in m_manager.CategorizedGear.Keys)
		{
			List<Wargear> gear = m_manager.CategorizedGear[category];
			foreach(Wargear item in gear)
			{
				//First make sure this item is not owned by the player
				bool owned = false;
				foreach(CommonInventoryManager.ItemStatus playerStatus in m_manager.PlayerOwnedGear)
				{
					if (playerStatus.name.Equals(item.name))
					{
						owned = true;
						break;
					}
				}

				if ( !owned && item.modelDataList != null
                     && item.modelDataList.Count > 0
					 && !string.IsNullOrEmpty(item.modelDataList[0].model))
				{
					//Is this item available at the current level?
					if(item.level >= 0 && item.level <= playerdLevel)
					{
						//Is this a newly purchasable item?
						if(item.lootprice == 0 && item.premiumprice == 0)
						{
							if(!newlyUnlockedGearCategoryTracker.ContainsKey(category))
							{
								newlyUnlockedGearCategoryTracker.Add(category, 0);
							}
							newlyUnlockedGearCategoryTracker[category]++;
						}
						else if(item.level > lastViewedLevel)
						{
							if(!purchasableGearCategoryTracker.ContainsKey(category))
							{
								purchasableGearCategoryTracker.Add(category, 0);
							}
							purchasableGearCategoryTracker[category]++;
						}
					}

					if(item.level > playerdLevel)
					{
						int newLevel = item.level - playerdLevel;
						if (nextTierLevel == -1)
						{
							nextTierLevel = newLevel;
						}
						else if (newLevel < nextTierLevel)
						{
							// newLevel < nextTierLevel, so we store the lower value
							nextTierLevel = newLevel;
						}
					}
				}
			}
		}

		string gear_message_receiver = "";
		string gear_message_body = "";
		string title="";
		string message="";
		int gearcount = m_manager.PlayerOwnedGear.Count;
		// Delivered lines come before unlocked ones, and the first category written becomes the
		// one opened with the popup.
		foreach(string key in newlyUnlockedGearCategoryTracker.Keys)
		{
			gearcount += newlyUnlockedGearCategoryTracker[key];
			if(!string.IsNullOrEmpty(gear_message_body))
			{
				gear_message_body += "\n";
			}
			else
			{
				gear_message_receiver = key;
			}
			string loc = LocManager.Instance.GetLocString("gear_update_" + key.ToLower() + "_delivered_id");
			gear_message_body += newlyUnlockedGearCategoryTracker[key] + " " + loc;
		}
		foreach(string key in purchasableGearCategoryTracker.Keys)
		{
			gearcount += purchasableGearCategoryTracker[key];
			if(!string.IsNullOrEmpty(gear_message_body))
			{
				gear_message_body += "\n";
			}
			else
			{
				gear_message_receiver = key;
			}
			string loc = LocManager.Instance.GetLocString("gear_update_" + key.ToLower() + "_unlocked_id");
			gear_message_body += purchasableGearCategoryTracker[key] + " " + loc;
		}
		// With no lines, the gap to the next tier is shown; it stays -1 when no gear lies above
		// the campaign level.
		if(string.IsNullOrEmpty(gear_message_body))
		{
			gear_message_body += "New gear in " + (nextTierLevel) + " tracks";
		}

		// The popup shows only when owned plus counted items exceed the stored count: 10 owned, 2
		// delivered and 1 unlocked gives 13, above a stored 11. The stored count is then raised so
		// the same news is not shown again.
		if(gearcount > Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.lastViewedGearCount)
		{
			int counter = 0;
			foreach(string category in m_manager.CategorizedGear.Keys)
			{
				if(category == gear_message_receiver)
				{
					m_manager.SetCategory(counter);
					break;
				}
				counter++;
			}
			Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.lastViewedGearCount = gearcount;
			Singleton<GameManager>.Instance.SavedData.SavePlayerData(false);
			title = "WELCOME TO THE GEAR SHOP";
			message = "Use your Creds to buy Gear";
			// A pending overlay request is taken over, and its title and description replace the
			// default welcome text.
			if(PopupManager.Instance.WasOverlayRequested(null))
			{
				PopupManager.PopupInfo tempInfo = PopupManager.Instance.GetRequestedOverlay(null);
				PopupManager.Instance.RemoveOverlay(tempInfo.name);
				title = tempInfo.title;
				message = tempInfo.description;
			}
			PopupManager.PopupInfo info = new PopupManager.PopupInfo("new_gear_message", title, message, gear_message_body, /*icon*/string.Empty,
			                               /*image*/string.Empty, 100, 100, /*blur*/false, /*blocking*/false, /*hasTimeout*/false, /*timeoutseconds*/-1f, -1f,
				/*eventToFire*/string.Empty, /*options*/"loc_id", PopupManager.ButtonsEnabled.CLOSE, /*taggetedObjectName*/(string)null, (Rules.Popup)null);
			PopupManager.Instance.RequestPopup(info);
		}
	}

	public override void ScreenMessageReciever(string message)
	{
		base.ScreenMessageReciever(message);

		// The items table is looked up by name for every message, though only the lock cases use
		// it.
		GameObject itemsTable = GameObject.Find("ItemsTable");

		switch(message)
		{
			case "ENABLE_INVENTORY_SCROLLING":
				m_itemsGrid.gameObject.GetComponent<UIDragObject>().enabled = true;
				break;

			case "DISABLE_INVENTORY_SCROLLING":
				m_itemsGrid.gameObject.GetComponent<UIDragObject>().enabled = false;
				break;

			case "REFRESH_HIGHLIGHT_CAMERA":
				// Refresh the camera
				CullingCamera cullingCamera = FindObjectOfType(typeof(CullingCamera)) as CullingCamera;
				if(cullingCamera == null)
				{
					Debug.LogError("There is no culling camera set for this screen");
				}
				else
				{
					// Turning the culling camera off and on again refreshes it.
					cullingCamera.gameObject.SetActive(false);
					cullingCamera.gameObject.SetActive(true);
				}
				break;
			// Use the following two lock options if the grid should not reset to neutral position (i.e. upon delivery)
			case "LOCK_ITEMS_TABLE":
				if(itemsTable != null){
					UITableHacked ti = itemsTable.GetComponent<UITableHacked>();
					ti.SetItemLock(true);
				}
				SetGridLockStatus(true);
				break;
			case "UNLOCK_ITEMS_TABLE":
				if(itemsTable != null){
					UITableHacked ti = itemsTable.GetComponent<UITableHacked>();
					ti.SetItemLock(false);
				}
				SetGridLockStatus(false);
				break;
		}
	}

 }
