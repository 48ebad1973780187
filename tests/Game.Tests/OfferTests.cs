/*
 * Checks the limited-time offer and the daily bonus in the menu scene, seeding PlayerPrefs before
 * the scene is built and sending Android messages to the Platform object. The offer needs stage 4
 * open (_STAGE_LEVEL_3) and its items unowned. MenuScene sets those items as character 6, gun 14
 * and melee 16, with a reward of 10000 coins for 30 jewels, which gives the numbers below. The
 * daily bonus needs stage 2 (_STAGE_LEVEL_1); day i pays (i + 1) * 500 coins, except day 4, which
 * pays five jewels.
 */
using System;
using UnityEngine;
using Xunit;

public class OfferTests : GameTest
{
	// The Android side's message to the Platform object, as Java's UnitySendMessage sends it.
	private static void FromJava(string message, string content = null)
	{
		((Platform)UnityEngine.Object.FindObjectOfType(typeof(Platform))).gameObject.SendMessage(message, content);
	}

	/// <summary>
	/// An item is owned once its level is 0 or more.
	/// </summary>
	private static bool Owned(ShopSlider slider, int index)
	{
		return slider.shopItemList[index].level >= 0;
	}

	[Fact]
	public void TheOfferPopsAfterTheTitleCountsDownAndBoughtWithEnoughJewelsItsItemsStayOwned()
	{
		PlayerPrefs.SetInt("_STAGE_LEVEL_3", 0);
		PlayerPrefs.SetInt("_JEWEL", 100);
		PlayerPrefs.SetInt("_MONEY", 100);
		MenuScene scene = MenuScene.Enter();
		Assert.True(scene.limited.gameObject.active && !scene.main.enabled);
		// Popping up the offer marks it active and stamps its start time.
		Assert.True(PlayerPrefs.GetInt("_LIMITED", 0) == 1 && PlayerPrefs.HasKey("_LIMITED_START_TIME"));
		Engine.Run(1f);
		MenuScene.Click(scene.limited, 1);
		Assert.True(!scene.limited.gameObject.active && scene.main.enabled);
		Engine.Run(1f);
		// The countdown runs from 48 hours, so a second or two after the start it shows 47 or 48
		// hours.
		Assert.Matches("^4[78]:[0-5][0-9]:[0-5][0-9]$", scene.main.limitedAnimte.countTiming.text);
		MenuScene.Click(scene.main, 6);
		Assert.True(scene.limited.gameObject.active && !scene.main.enabled);
		Engine.Run(1f);

		// Buying takes 30 of the 100 jewels and adds 10000 to the 100 coins.
		MenuScene.Click(scene.limited, 0);
		Assert.True(scene.limitedSuccess.gameObject.active);
		Assert.Equal(70, GlobalManager.jewel);
		Assert.Equal(10100, GlobalManager.money);
		Assert.Equal(0, PlayerPrefs.GetInt("_LIMITED", 1));
		Engine.Run(1f);
		MenuScene.Click(scene.limitedSuccess, 0);
		Assert.True(!scene.limited.gameObject.active && !scene.limitedSuccess.gameObject.active && scene.main.enabled);
		Assert.False(scene.main.limitedAnimte.guiTexture.enabled);

		// A fresh build of the scene reads the saved levels back, so each slider's last item shows
		// level 1.
		scene = MenuScene.Load();
		Engine.Frame();
		foreach (ShopSlider slider in new[] { scene.shop.characterSlider, scene.shop.gunSlider, scene.shop.meleeSlider })
			Assert.Equal("Lvl 1", slider.shopItemList[slider.shopItemList.Count - 1].shopItemLevelController.levelText.text);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheOfferIsNotStartedBeforeStageFourOrWhenItsItemsAreOwned(bool stageFourOpen)
	{
		// With stage 4 open but the three items already at level 0, the offer is still not
		// started.
		if (stageFourOpen)
		{
			PlayerPrefs.SetInt("_STAGE_LEVEL_3", 0);
			PlayerPrefs.SetInt("_CHARACTER_LEVEL_6", 0);
			PlayerPrefs.SetInt("_GUN_LEVEL_14", 0);
			PlayerPrefs.SetInt("_MELEE_LEVEL_16", 0);
		}
		MenuScene scene = MenuScene.Enter();
		Assert.True(!scene.limited.gameObject.active && scene.main.enabled);
		Assert.False(PlayerPrefs.HasKey("_LIMITED_START_TIME"));
		Assert.False(scene.main.limitedAnimte.guiTexture.enabled);
	}

	[Fact]
	public void TooFewJewelsOpenThePurchasePopupAndPayNothingUntilTheJewelsArrive()
	{
		PlayerPrefs.SetInt("_STAGE_LEVEL_3", 0);
		// 29 jewels is one short of the cost of 30, so buying opens the jewel purchase popup
		// instead.
		PlayerPrefs.SetInt("_JEWEL", 29);
		MenuScene scene = MenuScene.Enter();
		Engine.Run(1f);
		MenuScene.Click(scene.limited, 0);
		Assert.True(scene.innerPurchase.gameObject.active && !scene.limited.enabled);
		Engine.Run(1f);
		// Clicking the first pack pays nothing by itself. Java's report of 10 jewels brings the
		// offer's count to 39, and buying after the popup closes leaves 9.
		MenuScene.Click(scene.innerPurchase, 0);
		Assert.Equal(29, GlobalManager.jewel);
		Assert.True(GlobalManager.showLimited && !Owned(scene.shop.gunSlider, 14));
		FromJava("OnPurchaseJewelSuccess", "10");
		Assert.Equal("39", scene.limited.jewel.text);
		MenuScene.Click(scene.innerPurchase, 6);
		Assert.True(!scene.innerPurchase.gameObject.active && scene.limited.enabled);
		MenuScene.Click(scene.limited, 0);
		Assert.True(scene.limitedSuccess.gameObject.active && GlobalManager.jewel == 9);
		Assert.True(Owned(scene.shop.characterSlider, 6) && Owned(scene.shop.gunSlider, 14) && Owned(scene.shop.meleeSlider, 16));
	}

	[Fact]
	public void AnOfferOlderThanFortyEightHoursIsClearedAtStart()
	{
		PlayerPrefs.SetInt("_STAGE_LEVEL_3", 0);
		PlayerPrefs.SetInt("_LIMITED", 1);
		PlayerPrefs.SetInt("_LIMITED_POP", 1);
		// A start 48.1 hours ago is past the window, so both flags are cleared and nothing pops
		// up.
		PlayerPrefs.SetString("_LIMITED_START_TIME", DateTime.Now.AddHours(-48.1).ToString());
		MenuScene scene = MenuScene.Enter();
		Assert.True(!scene.limited.gameObject.active && scene.main.enabled);
		Assert.True(PlayerPrefs.GetInt("_LIMITED", 1) == 0 && PlayerPrefs.GetInt("_LIMITED_POP", 1) == 0);
		Assert.False(scene.main.limitedAnimte.guiTexture.enabled);
	}

	[Theory]
	[InlineData(false, 2, 1600)]
	[InlineData(true, 2, 1600)]
	[InlineData(false, 6, 100)]   // past the last day: every day checked, none credited
	public void TheDailyBonusShowsWhenTheMainMenuAppearsCreditsTodayAndClosesByButtonOrEscape(bool escape, int days, int money)
	{
		PlayerPrefs.SetInt("_STAGE_LEVEL_1", 0);
		PlayerPrefs.SetInt("_MONEY", 100);
		MenuScene scene = MenuScene.Load();
		// Day index 2 pays (2 + 1) * 500 = 1500, so 100 coins become 1600, credited when the bonus
		// shows at 3 s.
		FromJava("SetDailyBouns", days.ToString());
		Engine.Run(3f);
		Assert.True(scene.dailyBonus.gameObject.active && !scene.main.enabled);
		Assert.Equal(money, GlobalManager.money);
		Assert.Equal(money, PlayerPrefs.GetInt("_MONEY", 0));
		Engine.Run(2f);
		for (int i = 0; i < 5; i++)
		{
			DailyBonusController day = scene.dailyBonus.dailyBonus[i];
			// Days up to the given index show their check and a bright title, and later days stay
			// dark.
			Assert.Equal(i <= days, day.check.enabled && day.title.material != day.darkCustomFontMaterial);
		}

		if (escape)
			MenuScene.Escape();
		else
			MenuScene.Click(scene.dailyBonus, 0);
		Assert.True(!scene.dailyBonus.gameObject.active && scene.main.enabled);
		// Closing does not credit the day again.
		Assert.Equal(money, GlobalManager.money);
	}

	[Fact]
	public void TheDailyBonusIsNotShownBeforeStageTwoIsUnlocked()
	{
		PlayerPrefs.SetInt("_MONEY", 100);
		MenuScene scene = MenuScene.Load();
		FromJava("SetDailyBouns", "2");
		// Without _STAGE_LEVEL_1 the message has no effect: four seconds on, there is no bonus and
		// no coins.
		Engine.Run(4f);
		Assert.True(!scene.dailyBonus.gameObject.active && scene.main.enabled);
		Assert.Equal(100, GlobalManager.money);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void OffAndroidNothingReachesJavaAndOnAndroidTheAdAndRateCallsDoAndTheMenusGoOnWithoutAnAd(bool android)
	{
		if (android)
			Application.platform = RuntimePlatform.Android;
		System.Collections.Generic.List<string> calls = AndroidCalls();
		MenuScene scene = MenuScene.Enter();
		// The Java bridge object exists only on Android. No ad is ready, so the quit dialog opens
		// without a full-screen ad, and a close callback leaves it open.
		Assert.Equal(android, Platform.jc != null);
		Assert.True(scene.main.enabled && !Platform.IsFullScreenReady());
		MenuScene.Click(scene.main, 5);
		MenuScene.Escape();
		Assert.True(scene.quit.gameObject.active && !Platform.isFullScreenShowing);
		FromJava("FullScreenCloseCallBack");
		Engine.Frame();
		Assert.True(scene.quit.gameObject.active);
		MenuScene.Click(scene.quit, 2);
		MenuScene.Click(scene.main, 0);
		Engine.Run(2f);
		Assert.True(scene.level.gameObject.active);
		// On Android: the fake loading, ad asks (none is ready), rate, the quit dialog's ad asks and
		// its close, the level menu's feature view.
		string[] expected = { "internalGetPassedTime", "internalHideFakeLoading", "internalIsFullScreenSmallReady",
			"internalIsFullScreenSmallReady", "internalDirectToMarket", "internalIsFullScreenSmallReady",
			"internalIsFullScreenSmallReady", "internalCloseFullScreenSmall", "internalShowFeatureView 0" };
		// Off Android the same steps record no bridge call.
		Assert.Equal(android ? expected : new string[0], calls);
	}
}
