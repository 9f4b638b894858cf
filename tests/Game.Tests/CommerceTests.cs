/*
 * Integration tests for spending. They cover purchase analytics in the analytics singleton and
 * blacklisted users, then boot a headless game session to check the ad scene, the store, paid
 * products and gear bought with creds or gold. Most UI tests go through StartOn, which boots a
 * session, lets a delegate edit the loaded save and then opens a screen. They then drive it with
 * text commands through Run and read the "show" dump or the persistent PlayerData. Several tests
 * quit and build a new GameSession on the same save directory to prove that grants and equipment
 * survive a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PelreTor;
using Player;
using TalviNia;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using static TestSupport;

public class CommerceTests
{
	/// <summary>
	/// Gives each analytics test a fresh engine and a new, existing data directory, so the spend
	/// stored by one test does not leak into the next.
	/// </summary>
	static void ResetEngine()
	{
		EngineLoop.Reset();
		EngineLoop.DataDir = NewDataDir();
		Directory.CreateDirectory(EngineLoop.DataDir);
	}

	/// <summary>
	/// Reads the running spend total that the analytics engine keeps in PlayerPrefs; 0 is returned
	/// until something has been stored.
	/// </summary>
	static float UserSpend()
	{
		return PlayerPrefs.GetFloat("Localytics-UserSpend", 0f);
	}

	[Fact]
	public void LocalyticsAddsRealPurchasesInUsdAtTheExchangeRateAndSkipsVirtualOrUnratedOnes()
	{
		// The engine is reset before Initialize so the singleton starts from a clean state for
		// user 0.
		ResetEngine();
		Localytics.Instance.Initialize(new User(0), new EngineSettings[] { AnalyticsSettings.MakeLocalyticsEngine() });
		// Only EUR gets a rate, so JPY below has no rate at all.
		AnalyticsEngine.SetExchangeRate("EUR", 1.5f);

		// A helper purchase of 4.99 is counted as-is, so the total starts at 4.99.
		BRADALINAnalytics.CurrencyPurchase(Localytics.Instance, "gold_m", 4.99f);
		Assert.Equal(4.99f, UserSpend(), 3);
		Assert.Equal("1", Localytics.Instance.GetCustomDimensions()[0]);

		Localytics.Instance.PurchaseEvent("gold_s", 1, new CurrencyAmount(new RealCurrency("Kreds"), 10f), null, null);
		Localytics.Instance.PurchaseEvent("gold_s", 1, new CurrencyAmount(new RealCurrency("EUR"), 2f), null, null);
		// The EUR purchase adds 2 × 1.5 = 3, and the 10-unit purchase adds the 0.92 expected here,
		// giving 4.99 + 0.92 + 3.
		Assert.Equal(4.99f + 0.92f + 3f, UserSpend(), 3);

		Localytics.Instance.PurchaseEvent("gold_s", 1, new CurrencyAmount(new RealCurrency("JPY"), 100f), null, null);
		Localytics.Instance.PurchaseEvent("wax_single_race", 1, new CurrencyAmount(new VirtualCurrency("gold"), 50f), null, null);
		// Neither the JPY purchase (no rate set) nor the virtual gold purchase changes the total.
		Assert.Equal(4.99f + 0.92f + 3f, UserSpend(), 3);
	}

	[Fact]
	public void ABlacklistedUserGetsNoEngineSoNothingIsReported()
	{
		ResetEngine();
		User user = new User();
		EngineSettings[] settings = new EngineSettings[] { AnalyticsSettings.MakeLocalyticsEngine() };

		// The user's own id is in the blacklist, so the purchase below reaches no engine and spend
		// stays at the default 0.
		Localytics.Instance.Initialize(user, settings, new IdBlacklist(new string[] { "tester", user.Id }));
		BRADALINAnalytics.CurrencyPurchase(Localytics.Instance, "gold_m", 4.99f);
		Assert.Equal(0f, UserSpend());

		// Initializing again with a blacklist that lacks the id turns reporting back on; the total
		// is 4.99 and not 9.98 because the first purchase was never recorded.
		Localytics.Instance.Initialize(user, settings, new IdBlacklist(new string[] { "tester" }));
		BRADALINAnalytics.CurrencyPurchase(Localytics.Instance, "gold_m", 4.99f);
		Assert.Equal(4.99f, UserSpend(), 3);
	}

	static PlayerData Player
	{
		// Valid only after a session has booted, since it reads through GameManager's loaded save
		// data.
		get { return GameManager.Instance.SavedData.PersistentPlayerData; }
	}

	/// <summary>
	/// Boots to the front menu, lets the test set the player up, then opens the screen.
	/// </summary>
	static GameSession StartOn(string scene, string saveDir, Action setUp = null)
	{
		// The 600 frames run before setUp so that the GameManager data the delegates touch already
		// exists; the 60 frames after the transition let the new screen finish building before
		// tests tap on it.
		GameSession session = new GameSession(saveDir);
		session.Execute("frames 600");
		if (setUp != null)
		{
			setUp();
		}
		GameManager.Instance.TransitionScene(scene);
		session.Execute("frames 60");
		return session;
	}

	static string Run(GameSession session, params string[] lines)
	{
		// Commands run in order, and the single "show" at the end returns the scene as left by the
		// last command.
		foreach (string line in lines)
		{
			session.Execute(line);
		}
		return session.Execute("show");
	}

	static CommonInventoryManager.ItemStatus Owned(string name)
	{
		// Returns null when no inventory entry has that name, which the shortage test relies on
		// through Assert.Null.
		return Player.inventory.Find(s => s.name == name);
	}

	[Fact]
	public void BootReportsTheSessionAndTheAdSceneMovesOnWhenNoVideoComes()
	{
		StringWriter log = new StringWriter();
		// Boot messages are captured in memory, and the finally block puts Console.Error back even
		// when an assertion throws, so later tests do not write into this writer.
		EngineLoop.LogOutput = log;
		try
		{
			GameSession session = StartOn("ad", NewDataDir(), delegate
			{
				// The ad setup is filled in before the transition so the ad scene starts in video
				// mode for this zone.
				GameManager.Instance.SessionData.adScreenSetup.playVideo = true;
				GameManager.Instance.SessionData.adScreenSetup.zoneKey = "results_video";
			});
			session.Execute("frames 60");
			Assert.Contains("Tapstream: created for YOUR_TAPSTREAM_ACCOUNT", log.ToString());
			Assert.Contains("Localytics: Session Start\n", log.ToString());
			Assert.Contains("Localytics: Design App Error Error=App installed from invalid app store!  Installer Package Name = 'null'", log.ToString());
			Assert.Contains("AdColony: no video ad for zone results_video", log.ToString());
			// With no video for the zone the ad scene moves on to inventory_screen and clears
			// playVideo.
			Assert.Equal("inventory_screen", Application.loadedLevelName);
			Assert.False(GameManager.Instance.SessionData.adScreenSetup.playVideo);
			session.Execute("quit");
		}
		finally
		{
			EngineLoop.LogOutput = Console.Error;
		}
	}

	[Fact]
	public void StoreListsItsProductsAndAPurchaseOrARestoreEndsUnpaidWithNothingGranted()
	{
		GameSession session = StartOn("store_screen", NewDataDir(), delegate
		{
			// An in-progress transaction is stored before the store opens; the store marks it
			// Failed on start.
			GameManager.Instance.SavedData.StoredTransactionData.AddTransaction(new StoredTransaction("gold_m", "", "gold_m", "GoogleStore", StoredTransactionState.InProgress));
		});
		string store = session.Execute("show");
		Assert.Contains("UI Root/Items/Grid/StoreItem(Clone)/Label \"Mad Money\"", store);
		Assert.Contains("UI Root/Items/Grid/StoreItem(Clone)/state_locked", store);
		Assert.Contains("UI Root/Details/label_cost_num \"$0.99\"", store);
		Assert.Contains("UI Root/SeasonOpener/OFFER_PRICE_MODULE/VALUE \"$2.99\"", store);
		Assert.Equal(StoredTransactionState.Failed, GameManager.Instance.SavedData.StoredTransactionData.transactions[0].state);

		Assert.Contains("UI Root/Popups/store_confirmation/Title \"Transaction Failed\"", Run(session, "tap BuyButton", "frames 5"));
		// The tap adds a second transaction at index 1, for gold_s, which also ends Failed.
		StoredTransaction bought = GameManager.Instance.SavedData.StoredTransactionData.transactions[1];
		Assert.Equal("gold_s", bought.itemId);
		Assert.Equal(StoredTransactionState.Failed, bought.state);

		Run(session, "tap RestoreButton", "frames 5");
		Assert.Contains("store_confirmation/Description \"Season Opener Sale\"", Run(session, "frames 200", "tap UI Root/SeasonOpener/BuyOffer", "frames 5"));
		// After a failed buy, a restore and a failed offer purchase, every balance stays at its
		// new-player value, including the ticket maximum of 10.
		Assert.Equal(0, Player.premiumCurrency);
		Assert.Equal(0, Player.numPurchases);
		Assert.Equal(10, Player.maxTicketCount);
		Assert.Equal(0, Player.boosts["fp"].Num);
		session.Execute("quit");
	}

	[Theory]
	[InlineData("gold_s", 1, 100, 0, 3, 0)]
	[InlineData("cred_s", 2, 0, 1000, 3, 0)]
	[InlineData("tickets_refill", 3, 0, 0, 10, 0)]
	[InlineData("ullr_3_summons", 4, 0, 0, 3, 3)]
	public void AProductTheTestPaidForIsGrantedOnceConsumedAndKept(string product, int category, int gold, int creds, int tickets, int ullrs)
	{
		// The product is armed and bought before the session exists, so only this product can be
		// paid for, and only once.
		GoogleIAB.armTestPurchase(product);
		GoogleIAB.purchaseProduct(product);
		string saveDir = NewDataDir();
		// Tickets start at 3 so the refill row can show its effect, raising them to 10, while the
		// other products leave them at 3.
		GameSession session = StartOn("store_screen", saveDir, delegate { Player.ticketCount = 3; });
		// The category index picks the store tab that holds the product, matching the InlineData
		// column.
		session.Execute("tap StoreCategory(Clone)#" + category);

		Assert.Contains("UI Root/Popups/store_confirmation/Title \"Purchase\"", Run(session, "tap BuyButton", "frames 5"));
		// Comparing all five values as one array shows every mismatch together: gold, creds,
		// tickets, the "u" boost count and the purchase count.
		Assert.Equal(new int[] { gold, creds, tickets, ullrs, 1 }, new int[] { Player.premiumCurrency, Player.loot, Player.ticketCount, Player.boosts["u"].Num, Player.numPurchases });

		// The armed purchase was consumed by the first buy, so a second buy of the same product
		// fails.
		Assert.Contains("UI Root/Popups/store_confirmation/Title \"Transaction Failed\"", Run(session, "frames 200", "tap BuyButton", "frames 5"));
		session.Execute("quit");

		// A new session on the same save directory must load the granted values, with numPurchases
		// still 1.
		session = new GameSession(saveDir);
		session.Execute("frames 600");
		Assert.Equal("LandingScreen", Application.loadedLevelName);
		Assert.Equal(new int[] { gold, creds, tickets, ullrs, 1 }, new int[] { Player.premiumCurrency, Player.loot, Player.ticketCount, Player.boosts["u"].Num, Player.numPurchases });
		session.Execute("quit");
	}

	[Fact]
	public void AShortageOffersTheSmallestCoveringPackWhichThenEndsUnpaid()
	{
		// Campaign progress 2 makes the carver skis buyable, while the player has no creds.
		GameSession session = StartOn("inventory_screen", NewDataDir(), delegate { GameManager.Instance.SavedData.CampaignData.myCampaignProgress = 2; });
		string offer = Run(session, "tap 001_Carver_Skis_item_button", "tap Button", "frames 2");
		Assert.Contains("UI Root/Popups/instant_buy/Title \"Play Money\"", offer);
		Assert.Contains("UI Root/Popups/instant_buy/ExtraInfo2 \"NOT ENOUGH CREDS!\"", offer);

		// Accepting the offered pack ends in a failed transaction, so neither creds nor the skis
		// are granted.
		Assert.Contains("UI Root/Popups/store_confirmation/Title \"Transaction Failed\"", Run(session, "tap OK", "frames 5"));
		Assert.Equal(0, Player.loot);
		Assert.Null(Owned("skis_carver"));
		session.Execute("quit");
	}

	[Fact]
	public void GearBoughtWithCredsArrivesAfterItsDeliveryAndStaysEquippedAfterARestart()
	{
		string saveDir = NewDataDir();
		GameSession session = StartOn("inventory_screen", saveDir, delegate
		{
			GameManager.Instance.SavedData.CampaignData.myCampaignProgress = 2;
			// 2000 creds cover the skis; the purchase leaves 500, so they cost 1500.
			Player.loot = 2000;
		});
		Assert.Contains("drawer/state_buy_delivery/Delivery_Time \"10:00\"", Run(session, "tap 001_Carver_Skis_item_button"));
		Run(session, "tap Button", "frames 30");
		Assert.Equal(500, Player.loot);
		Assert.Equal((int)CommonInventoryManager.InventoryStates.InDelivery, Owned("skis_carver").state);
		List<LocalNotificationData> notifications = new List<LocalNotificationData>();
		GameManager.Instance.SessionData.BRADALINAddNotifications(ref notifications);
		// The delivery time shows as 10:00, so the last notification should fire about 600 seconds
		// from now; the range allows for the seconds already spent running frames.
		Assert.InRange(notifications[notifications.Count - 1].secondsFromNow, 590, 600);

		// Moving the delivery end into the past lets the next frames finish the delivery without
		// waiting ten minutes.
		Owned("skis_carver").TimeToDeliverEnd = DateTime.Now.AddSeconds(-1);
		Run(session, "frames 2");
		Assert.Equal((int)CommonInventoryManager.InventoryStates.Owned, Owned("skis_carver").state);
		Assert.Contains("drawer/state_equipped/Status \"Equipped\"", Run(session, "tap Button", "frames 2"));
		Assert.Equal((int)CommonInventoryManager.InventoryStates.Equipped, Owned("skis_carver").state);
		// Equipping the carver skis leaves the rental skis owned, in exactly one inventory entry.
		Assert.Equal((int)CommonInventoryManager.InventoryStates.Owned, Owned("skis_rental").state);
		Assert.Single(Player.inventory, s => s.name == "skis_rental");
		Run(session, "tap ExitButton", "frames 60");
		session.Execute("quit");

		// The restart checks both the saved state and the equipment list built on the inventory
		// player object.
		session = new GameSession(saveDir);
		session.Execute("frames 600");
		Assert.Equal((int)CommonInventoryManager.InventoryStates.Equipped, Owned("skis_carver").state);
		Assert.Contains("skis_carver", GameManager.Instance.SessionData.InventoryPlayerObject.GetComponent<WargearManager>().EquipmentModule.GetEquipmentList());
		session.Execute("quit");
	}

	[Fact]
	public void GearBoughtWithGoldCanBeRushedForGoldByTheMinute()
	{
		GameSession session = StartOn("inventory_screen", NewDataDir(), delegate
		{
			GameManager.Instance.SavedData.CampaignData.myCampaignProgress = 3;
			// Progress 3 unlocks the racer skis; with 100 gold the purchase leaves 60, so they
			// cost 40.
			Player.premiumCurrency = 100;
		});
		// After buying, the drawer shows a rush price of 30 gold for the delivery still in
		// progress.
		Assert.Contains("drawer/state_indelivery/Cost/VALUE_TEXT \"30\"", Run(session, "tap 002_Racer_Skis_item_button", "tap Button", "frames 2"));
		Assert.Equal(60, Player.premiumCurrency);

		// The second tap pays the 30 and ends the delivery at once: 60 − 30 = 30 gold left and the
		// skis owned.
		Run(session, "tap Button", "frames 2");
		Assert.Equal(30, Player.premiumCurrency);
		Assert.Equal((int)CommonInventoryManager.InventoryStates.Owned, Owned("skis_racer").state);
		session.Execute("quit");
	}
}
