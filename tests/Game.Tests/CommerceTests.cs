using System;
using System.IO;
using PelreTor;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class CommerceTests
{
	static void ResetEngine()
	{
		EngineLoop.Reset();
		EngineLoop.DataDir = Path.Combine(Path.GetTempPath(), "commerce-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(EngineLoop.DataDir);
	}

	static float UserSpend()
	{
		return PlayerPrefs.GetFloat("Localytics-UserSpend", 0f);
	}

	[Fact]
	public void LocalyticsAddsRealPurchasesInUsdAtTheExchangeRateAndSkipsVirtualOrUnratedOnes()
	{
		ResetEngine();
		Localytics.Instance.Initialize(new User(0), new EngineSettings[] { AnalyticsSettings.MakeLocalyticsEngine() });
		AnalyticsEngine.SetExchangeRate("EUR", 1.5f);

		BRADALINAnalytics.CurrencyPurchase(Localytics.Instance, "gold_m", 4.99f);
		Assert.Equal(4.99f, UserSpend(), 3);
		Assert.Equal("1", Localytics.Instance.GetCustomDimensions()[0]);

		Localytics.Instance.PurchaseEvent("gold_s", 1, new CurrencyAmount(new RealCurrency("Kreds"), 10f), null, null);
		Localytics.Instance.PurchaseEvent("gold_s", 1, new CurrencyAmount(new RealCurrency("EUR"), 2f), null, null);
		Assert.Equal(4.99f + 0.92f + 3f, UserSpend(), 3);

		Localytics.Instance.PurchaseEvent("gold_s", 1, new CurrencyAmount(new RealCurrency("JPY"), 100f), null, null);
		Localytics.Instance.PurchaseEvent("wax_single_race", 1, new CurrencyAmount(new VirtualCurrency("gold"), 50f), null, null);
		Assert.Equal(4.99f + 0.92f + 3f, UserSpend(), 3);
	}

	[Fact]
	public void ABlacklistedUserGetsNoEngineSoNothingIsReported()
	{
		ResetEngine();
		User user = new User();
		EngineSettings[] settings = new EngineSettings[] { AnalyticsSettings.MakeLocalyticsEngine() };

		Localytics.Instance.Initialize(user, settings, new IdBlacklist(new string[] { "tester", user.Id }));
		BRADALINAnalytics.CurrencyPurchase(Localytics.Instance, "gold_m", 4.99f);
		Assert.Equal(0f, UserSpend());

		Localytics.Instance.Initialize(user, settings, new IdBlacklist(new string[] { "tester" }));
		BRADALINAnalytics.CurrencyPurchase(Localytics.Instance, "gold_m", 4.99f);
		Assert.Equal(4.99f, UserSpend(), 3);
	}
}
