/*
 * Loads the shipped rules data the way the game does and checks it holds what the code looks up,
 * then drives rules, statuses and the XML reader with extra test files. LoadGameData resets the
 * engine and routes every log that isn't a plain LogType.Log message into m_errors. It then sets
 * up the rules manager, its callbacks and the localisation, drains the files.xml coroutine, reads
 * legacyfiles.xml and reads any extra files in the order given. The tests assert on m_errors, so a
 * logged problem fails them even when the loaded data looks right.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Rules;
using TalviNia;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class RulesTests
{
	/// <summary>
	/// Collects warnings, errors, asserts and exceptions alike. xUnit builds a new class instance
	/// for each test, so each test starts with an empty list.
	/// </summary>
	List<string> m_errors = new List<string>();

	/// <summary>
	/// As the game starts: the rules glue, files.xml a file a step (the loading job), then
	/// legacyfiles.xml at once.
	/// </summary>
	void LoadGameData(params string[] extraFiles)
	{
		EngineLoop.Reset();
		// The callback is registered before anything is read, so problems reported while loading
		// land in m_errors.
		Application.RegisterLogCallback((text, stack, type) => { if (type != LogType.Log) m_errors.Add(text); });
		// Replaces the shared manager, so definitions loaded by an earlier test don't carry over.
		RulesManager.instance = new RulesManager();
		RulesSystemCallbacks.Init();
		// Popups read their text through the localisation, which the game's loader creates first.
		LocManager.Create();
		LocManager.Instance.Initialize();
		// Draining the enumerator with an empty loop finishes the whole load synchronously,
		// without running any frames.
		IEnumerator reading = RulesManager.Instance().ReadXMLFileCoroutine("Data/files.xml", new XMLReader());
		while (reading.MoveNext())
		{
		}
		RulesManager.Instance().ReadXMLFile("Data/legacyfiles.xml");
		foreach (string file in extraFiles)
		{
			RulesManager.Instance().ReadXMLFile(file);
		}
	}

	/// <summary>
	/// The failure message is the type name and the entry, for example "Status winner", so a failed
	/// run shows which lookup came back null.
	/// </summary>
	static void AssertNamed<T>(params string[] names) where T : class
	{
		foreach (string name in names)
		{
			Assert.True(RulesManager.Instance().GetByName<T>(name, false) != null, typeof(T).Name + " " + name);
		}
	}

	[Fact]
	public void ShippedDataLoadsWithoutErrorAndHoldsWhatTheCodeLooksUp()
	{
		// The data's decimals are read with a dot whatever the device's language.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German uses a comma as the decimal separator. Loading under it, then checking that the
		// weight reads 9.8, catches parsing that follows the device culture. The culture is put
		// back straight after loading.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		LoadGameData();
		CultureInfo.CurrentCulture = culture;
		Assert.Empty(m_errors);
		Assert.Equal(9.8f, RulesManager.Instance().GetByName<Rules.Object>("userCharacter").weight);

		AssertNamed<Status>("winner", "winner_gold", "loser", "finishingRace", "challengeLevel", "sceneControllerStatus", "AudioManager", "TutorialManager", "campaign_screen");
		AssertNamed<Rules.Popup>("socialLoginPrompt", "outOfWax", "outOfUllr", "buyMoreGold", "buyMoreCreds", "buyMoreTickets", "notEnoughGold", "notEnoughCurrency",
			"giftPopup", "challengeSentFailed", "challengeHasExpired", "frontEndOptions", "inGameOptions", "resetProgress", "cantResetOffline",
			"feedbackPerfectWithKicker", "collectionConfirmation", "defaultTutorialPopupWithClose", "medalGate", "globalChallengeModal");
		AssertNamed<Wargear>("Ullr", "wax_5_races", "wax_single_race", "rewind_single", "restart_once", "flow_single_use", "ullr_3_summons", "freeride_prime",
			"season_opener", "season_open_sale", "tickets_refill", "tickets_max20", "tickets_max40",
			"gold_s", "gold_m", "gold_l", "gold_xl", "gold_xxl", "cred_s", "cred_m", "cred_l", "cred_xl", "cred_xxl");
		AssertNamed<Loot>("freeGear", "displayGear", "playerGear");
		AssertNamed<Rules.Object>("userCharacter", "ghostCharacter");
		AssertNamed<Rules.Scene>("ForgeWorld_RunForever");
		AssertNamed<SFXTrigger>("screenTransition");
		AssertNamed<CameraPolicy>("pauseCam", "raceCam");
		AssertNamed<ObjectDesc>("Buy", "Deliver", "Equip");
		AssertNamed<TutorialStepDesc>("welcomeToFreeride", "gameplay2-1", "gameplay3-1", "gameplay4-1", "preRaceScreen1-1", "preRaceScreen2-1",
			"preRaceScreen3-1", "campaign1-1", "campaign2-1", "campaign3-1", "campaign4-1");
		// Assert.Single fails on zero entries as well as on more than one.
		Assert.Single(RulesManager.Instance().GetAllOfType<GameTuningData>());

		Campaign campaign = RulesManager.Instance().GetByName<Campaign>("ForgeWorld");
		Assert.True(campaign.nodeList.Count >= 3);
		// Every campaign node must charge Tickets as its first cost and hold three missions, and
		// the first mission's content must name a loaded scene.
		foreach (Node node in campaign.nodeList)
		{
			Assert.Equal("Ticket", node.costs[0].key);
			Assert.Equal(3, node.missionList.Count);
			AssertNamed<Rules.Scene>(node.missionList[0].content);
		}
		// These entries are looked up by numeric ID rather than by name. The track's scene and
		// loot must then resolve by name.
		ChallengeTracks.TrackData track = RulesManager.Instance().GetByID<ChallengeTracks.TrackData>(1);
		AssertNamed<Rules.Scene>(track.scene);
		AssertNamed<Loot>(track.lootID);
		Assert.Equal("gold_s", RulesManager.Instance().GetByID<Wargear>(130).name);
		// A second check catches anything logged during the lookups above.
		Assert.Empty(m_errors);
	}

	[Fact]
	public void EventOnAHandleRunsTheRulesWhoseConditionsHold()
	{
		LoadGameData("RulesTest/rules.xml");
		// The rule's popup comes out through PopupManager, so it is created before any event
		// fires.
		PopupManager.Create();
		PopupManager.Instance.Initialize();
		GameObject screen = new GameObject("Screen");
		RulesHandle handle = screen.AddComponent<RulesHandle>();
		handle.RulesMixin.AddStatus(RulesManager.Instance().GetByName<Status>("firstVisit"), screen, screen);

		// With enterSceneCount at 2 the rule's condition fails, and exit_scene queues nothing
		// either.
		handle.FireEventWithArgs("enter_scene", screen, screen, new string[] { "enterSceneCount" }, new object[] { 2 });
		handle.FireEvent("exit_scene");
		Assert.Null(PopupManager.Instance.GetPopup());

		handle.FireEventWithArgs("enter_scene", screen, screen, new string[] { "enterSceneCount" }, new object[] { 0 });
		Assert.Equal("medalGate", PopupManager.Instance.GetPopup().popupDefinition.name);
		// A second GetPopup returning null shows that the event queued only the one popup.
		Assert.Null(PopupManager.Instance.GetPopup());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void StatusModifiersCountWhileTheStatusIsActive()
	{
		LoadGameData("RulesTest/rules.xml");
		GameObject skier = new GameObject("Skier");
		RulesHandle handle = skier.AddComponent<RulesHandle>();
		RulesMixin mixin = handle.RulesMixin;

		// Active statuses' modifiers add up. Skis and jacket together give a top speed of 13, and
		// removing the skis leaves 3, so the skis supply 10.
		StatusInstance skis = mixin.AddStatus(RulesManager.Instance().GetByName<Wargear>("skis_carver").statusList[0], skier, skier, -1);
		mixin.AddStatus(RulesManager.Instance().GetByName<Wargear>("jacket_shell").statusList[0], skier, skier, -1);
		Assert.Equal(13.0f, mixin.GetModifier(ModifierType.TopSpeed));
		Assert.Equal(10.0f, mixin.GetModifier(ModifierType.TurnAcceleration));
		mixin.RemoveStatus(skis);
		Assert.Equal(3.0f, mixin.GetModifier(ModifierType.TopSpeed));

		// Added without the -1 argument, shortBoost runs out on its own. It still gives 50% after
		// 25 frames and is gone by 35, taking only its own modifier with it.
		mixin.AddStatus(RulesManager.Instance().GetByName<Status>("shortBoost"), skier, skier);
		List<StatusInstance> found = new List<StatusInstance>();
		// The ref overload also fills the list with the matching instances.
		Assert.True(mixin.HasStatusWithTag("boost", ref found));
		Assert.Equal("shortBoost", found[0].status.name);
		Assert.Equal(50.0f, mixin.GetModifier(ModifierType.SpeedPercent));
		EngineLoop.Frames(25);
		Assert.Equal(50.0f, mixin.GetModifier(ModifierType.SpeedPercent));
		EngineLoop.Frames(10);
		Assert.False(mixin.HasStatusWithTag("boost"));
		Assert.Equal(0.0f, mixin.GetModifier(ModifierType.SpeedPercent));
		Assert.Equal(3.0f, mixin.GetModifier(ModifierType.TopSpeed));
	}

	[Fact]
	public void ReaderReportsMistypedNamesAndReadsOn()
	{
		LoadGameData("RulesTest/typos.xml", "RulesTest/prolog.xml");
		// Each error names the file and line as path:line: together with the name as it was
		// mistyped.
		Assert.Contains(m_errors, e => e.Contains("RulesTest/typos.xml:1:") && e.Contains("popupTyp"));
		Assert.Contains(m_errors, e => e.Contains("RulesTest/typos.xml:3:") && e.Contains("locTitel"));
		Assert.Contains(m_errors, e => e.Contains("RulesTest/typos.xml:5:") && e.Contains("popu,"));
		Assert.Contains(m_errors, e => e.Contains("RulesTest/prolog.xml:1:"));
		// Reading goes on past the mistakes, so entries before and after them still load. typoC is
		// the one that doesn't.
		AssertNamed<Rules.Popup>("typoA", "typoB", "afterTypos");
		Assert.Null(RulesManager.Instance().GetByName<Rules.Popup>("typoC", false));

		// Unlike the typos above, a bad enum value throws ArgumentException out of ReadXMLFile
		// instead of being only logged.
		Assert.Throws<ArgumentException>(() => RulesManager.Instance().ReadXMLFile("RulesTest/badenum.xml"));
	}
}
