/*
 * Unit tests that drive single game classes without a full session: UI element lists by name and
 * tag, a timed queue of calls, currency naming and conversion, and parsing of challenge rows.
 * Tests that touch engine state first call EngineLoop.Reset and then move time only through
 * EngineLoop.Frame, so the asserts between frames show which frame each effect lands in.
 */
using System.Collections.Generic;
using PelreTor;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class BootTests
{
	[Fact]
	public void UIElementTagListsByNameAndTagsUntilDestroyed()
	{
		EngineLoop.Reset();
		GameObject holder = new GameObject("Holder");
		// The component is set up while the holder is inactive, so its Awake runs only at the
		// activation below, with the tags and the deactivate flag already set. Assert.False then
		// shows that Awake turned the holder off again.
		holder.SetActive(false);
		UIElementTag tag = holder.AddComponent<UIElementTag>();
		tag.tags = new[] { "", "Buttons" };
		tag.automaticallyDeactivateOnAwake = true;
		holder.SetActive(true);

		Assert.False(holder.activeSelf);
		Assert.Contains(tag, UIElementTag.GetElements("Holder"));
		Assert.Contains(tag, UIElementTag.GetElements("Buttons"));
		// The object's name and the non-empty tag each list the element, but the empty tag gives
		// null rather than an empty list.
		Assert.Null(UIElementTag.GetElements(""));

		UnityEngine.Object.Destroy(holder);
		// Destroy leaves the element listed until a frame has run.
		Assert.Contains(tag, UIElementTag.GetElements("Buttons"));
		EngineLoop.Frame();
		Assert.Empty(UIElementTag.GetElements("Holder"));
		Assert.Empty(UIElementTag.GetElements("Buttons"));
	}

	[Fact]
	public void FunctionSequenceEndsAnItemOnlyAfterItsDurationThenStartsTheNext()
	{
		EngineLoop.Reset();
		List<string> calls = new List<string>();
		FunctionSequence sequence = new FunctionSequence();
		sequence.Queue(new FunctionSequence.SequenceItem(() => calls.Add("a+"), () => calls.Add("a-"), 0.05f));
		// Queuing starts the first item's begin action at once. The second item, with no duration
		// and no end action, waits behind it.
		sequence.Queue(new FunctionSequence.SequenceItem(() => calls.Add("b+"), null, 0f));
		Assert.Equal(new[] { "a+" }, calls);

		// One frame is not enough for the 0.05 s item. After the second frame, a single Update
		// ends it and starts the next item.
		EngineLoop.Frame();
		sequence.Update();
		Assert.Equal(new[] { "a+" }, calls);
		EngineLoop.Frame();
		sequence.Update();
		Assert.Equal(new[] { "a+", "a-", "b+" }, calls);
	}

	[Fact]
	public void RealCurrencyMatchesNamesAliasesAndNumbersWithAFallback()
	{
		RealCurrency kreds = new RealCurrency("Kreds");
		// Kreds keeps its own name but is corrected to USD, so 10 of them give 0.92. The number
		// 840, which is the ISO 4217 number of USD, converts at 1 just like the code. An unknown
		// code reads ERR, is corrected to USD and converts at 0.01.
		Assert.Equal("USD", kreds.GetCorrectedName());
		Assert.Equal("Kreds", kreds.GetActualName());
		Assert.Equal(0.92f, new CurrencyAmount(kreds, 10f).GetCorrectedAmount(), 4);

		Assert.Equal(1f, new RealCurrency("USD").GetConversionRate());
		Assert.Equal(1f, new RealCurrency(840).GetConversionRate());

		RealCurrency unknown = new RealCurrency("XYZ");
		Assert.Equal("ERR", unknown.GetActualName());
		Assert.Equal("USD", unknown.GetCorrectedName());
		Assert.Equal(0.01f, unknown.GetConversionRate());

		Assert.Equal(5f, new CurrencyAmount(new VirtualCurrency("Gems"), 5f).GetCorrectedAmount());
		Assert.False(new VirtualCurrency("Gems").IsReal());
	}

	[Fact]
	public void GlobalChallengeDataOrdersRewardTiersByStartPosition()
	{
		Dictionary<string, object> challenge = new Dictionary<string, object>
		{
			{ "ChallengeID", "7" }, { "StartTime", "s" }, { "EndTime", "e" }, { "Name", "n" }, { "TrackName", "t" },
			{ "ParticipationRewardItemName", "coin" }, { "ParticipationRewardQuantity", 1 }, { "GearLevel", 2 },
			{ "StatSpeed", 3 }, { "StatTurnSpeed", 4 }, { "StatJumpSpeed", 5 }, { "CostItemName", "ticket" }, { "CostQuantity", 1 },
		};
		// One challenge row comes first and the tier rows follow out of order. The string ID
		// parses to 7, StatTurnSpeed fills statTurnAssist, and the tiers come back sorted by start
		// position.
		List<Dictionary<string, object>> raw = new List<Dictionary<string, object>> { challenge, Tier(11, 50), Tier(1, 1), Tier(2, 10) };

		GlobalChallengeData data = new GlobalChallengeData(raw);

		Assert.Equal(7, data.challengeID);
		Assert.Equal(4, data.statTurnAssist);
		Assert.Equal(new[] { 1, 2, 11 }, data.rewards.ConvertAll(r => r.startPosition));
		Assert.Empty(new GlobalChallengeData(new List<Dictionary<string, object>> { challenge }).rewards);
	}

	static Dictionary<string, object> Tier(int start, int end)
	{
		return new Dictionary<string, object> { { "StartPosition", start }, { "EndPosition", end }, { "RewardItemName", "gem" }, { "RewardItemQuantity", 1 } };
	}
}
