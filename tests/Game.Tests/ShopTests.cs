/*
 * Drives the menu scene through clicks, drags, the escape key and billing callbacks to check the
 * shop: opening it and switching tabs, buying, equipping and upgrading items, paying in coins or
 * jewels, capping both currencies, the purchase popup and the shop tutorial. Each test seeds
 * PlayerPrefs before entering the menu, so the saved money, jewels and levels are what the scene
 * starts from, and it checks both the GUI text and the values saved back to PlayerPrefs and
 * GlobalManager. After a click the engine runs for a fixed time so fades finish before the next
 * check.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	// The main menu's store button and the fade: the shop shows the gun list.
	private static MenuScene OpenShop()
	{
		// Main-menu button 3 is the store; the two seconds cover the fade into the shop.
		MenuScene scene = MenuScene.Enter();
		MenuScene.Click(scene.main, 3);
		Engine.Run(2f);
		return scene;
	}

	// Stage 3 open, the shop tutorial not done: stage 3's button in the level menu, the fade, the
	// tutorial's first board.
	private static MenuScene EnterStageThreesPrepareScreen()
	{
		// Level 0 under stage index 2 is what opens stage 3.
		PlayerPrefs.SetInt("_STAGE_LEVEL_2", 0);
		MenuScene scene = MenuScene.Enter();
		MenuScene.Click(scene.main, 0);
		Engine.Run(2f);
		MenuScene.Click(scene.level.levelSlider.stageList[2], 0);
		Engine.Run(4f);
		return scene;
	}

	private static void ReportPurchase(string message, int amount)
	{
		// The amount goes as a string, the form a billing callback delivers to the Platform
		// object.
		Platform.instance.gameObject.SendMessage(message, amount.ToString());
	}

	[Fact]
	public void TheShopOpensOnTheEquippedGunsPageTabsSwitchListsADragSnapsShowPreviewsAndBackOrEscapeLeave()
	{
		MenuScene scene = OpenShop();
		ShopButtonController shop = scene.shop;
		ShopSlider guns = shop.gunSlider;
		Assert.True(shop.gameObject.active && scene.money.gameObject.active && !scene.main.gameObject.active);
		Assert.True(guns.gameObject.active && !shop.meleeSlider.gameObject.active && !shop.characterSlider.gameObject.active);
		Assert.Equal("Mag.Size :", shop.durationText.text);
		// The gun list starts at x -1; after the drag below it settles at -1.33.
		Assert.Equal(-1f, guns.transform.position.x);

		// Button 4 of an item previews it in the text fields and on the player model.
		MenuScene.Click(guns.shopItemList[10], 4);
		// Gun 10, a shotgun: its magazine of 30 is five shots of six.
		Assert.Equal(new[] { "Gun 10", "20", "5" }, new[] { guns.itemNameText.text, guns.itemDamageText.text, guns.itemDurationText.text });
		Assert.True(guns.damageChange.enabled && guns.damageChange.texture == guns.upTexture && guns.extraChange.texture == guns.downTexture);
		Assert.True(scene.player.gunWeaponList[10].renderer.enabled && !scene.player.gunWeaponList[9].renderer.enabled);

		// Tabs 3, 4 and 5 show guns, melee and characters; ending on 3 leaves the gun list showing
		// for the drag.
		foreach (int tab in new[] { 4, 5, 3 })
		{
			MenuScene.Click(shop, tab);
			ShopSlider shown = tab == 3 ? guns : tab == 4 ? shop.meleeSlider : shop.characterSlider;
			Assert.True(shown.gameObject.active);
			Assert.Equal(tab == 3 ? "Mag.Size :" : tab == 4 ? "Durability :" : "Life :", shop.durationText.text);
		}
		Vector2 from = MenuScene.Centre(shop, 2);
		MenuScene.Drag(from, from - new Vector2(20f, 0f));
		// While the list snaps, its buttons ignore touches.
		Assert.False(guns.canTouchButton);
		Engine.Run(1f);
		Assert.True(guns.canTouchButton);
		Assert.Equal(-1.33f, guns.transform.position.x, 3);

		// Button 0 is back, and Escape below leaves the same way.
		MenuScene.Click(shop, 0);
		Engine.Run(2f);
		Assert.True(scene.main.gameObject.active && !shop.gameObject.active && !scene.money.gameObject.active);
		MenuScene.Click(scene.main, 3);
		Engine.Run(2f);
		MenuScene.Escape();
		Engine.Run(2f);
		Assert.True(scene.main.gameObject.active && !shop.gameObject.active);
	}

	[Fact]
	public void BuyingALockedItemPaysItsPriceSavesItsLevelShowsTheMoneyAndEquipsIt()
	{
		// Character 0 costs 500 of the 700 coins, leaving 200.
		PlayerPrefs.SetInt("_MONEY", 700);
		MenuScene scene = OpenShop();
		MenuScene.Click(scene.shop, 5);
		List<ShopItemButtonController> characters = scene.shop.characterSlider.shopItemList;
		MenuScene.Click(characters[0], 0);
		Assert.Equal(200, PlayerPrefs.GetInt("_MONEY", 0));
		Assert.Equal("200", scene.money.moneyText.text);
		// A bought item saves level 0; an unbought one reads -1.
		Assert.Equal(0, PlayerPrefs.GetInt("_CHARACTER_LEVEL_0", -1));
		Assert.Equal(0, GlobalManager.characterLevel[0]);
		Assert.Equal(0, PlayerPrefs.GetInt("_LAST_SELECTED_CHARACTER", 1));
		// buttons[3] marks the equipped item, and character 1, no longer equipped, shows its equip
		// button, buttons[1], again.
		Assert.True(characters[0].buttons[3].buttonGUITexture.enabled && characters[1].buttons[1].buttonGUITexture.enabled);
		Assert.True(scene.player.characterList[0].enabled && !scene.player.characterList[1].enabled);
	}

	[Fact]
	public void EquippingAnOwnedItemSelectsAndSavesItUnequipsTheOldOneAndShowsItOnTheModel()
	{
		PlayerPrefs.SetInt("_GUN_LEVEL_10", 2);
		MenuScene scene = OpenShop();
		List<ShopItemButtonController> guns = scene.shop.gunSlider.shopItemList;
		// Gun 10 is already owned at level 2, so button 1 equips it without paying.
		MenuScene.Click(guns[10], 1);
		Assert.Equal(10, GlobalManager.selectedGun);
		Assert.Equal(10, PlayerPrefs.GetInt("_LAST_SELECTED_GUN", 9));
		Assert.True(guns[10].buttons[3].buttonGUITexture.enabled && !guns[10].buttons[1].buttonGUITexture.enabled);
		Assert.True(guns[9].buttons[1].buttonGUITexture.enabled && !guns[9].buttons[3].buttonGUITexture.enabled);
		Assert.True(scene.player.gunWeaponList[10].renderer.enabled && !scene.player.gunWeaponList[9].renderer.enabled);
		Assert.True(scene.player.animation.IsPlaying("Gun10Idle"));
		// The damage shown is gun 10's at level 2, not the preview's 20.
		Assert.Equal("24", scene.shop.gunSlider.itemDamageText.text);
	}

	[Fact]
	public void UpgradingPaysAndSavesTheLevelAndShortOfMoneyLeadsToTheCoinPopupAndBackToTheShop()
	{
		// 1000 coins pay the 650 of the first upgrade, leaving 350, short of the next one at 1300.
		PlayerPrefs.SetInt("_MONEY", 1000);
		MenuScene scene = OpenShop();
		LevelUpButtonController popup = scene.levelUp;
		ShopItemButtonController gun = scene.shop.gunSlider.shopItemList[9];
		MenuScene.Click(gun, 2);
		Engine.Run(1f);
		Assert.True(popup.gameObject.active && !scene.shop.enabled);
		Assert.Equal(new[] { "Gun 9", "LV 1", "+2", "+2", "650" },
			new[] { popup.itemNameText.text, popup.itemLvText.text, popup.itemDamageUpText.text, popup.itemDurationUpText.text, popup.itemCostText.text });

		MenuScene.Click(popup, 0);
		Assert.Equal(1, PlayerPrefs.GetInt("_GUN_LEVEL_9", 0));
		Assert.Equal(350, PlayerPrefs.GetInt("_MONEY", 0));
		Assert.Equal(new[] { "LV 2", "1300", "21" }, new[] { popup.itemLvText.text, popup.itemCostText.text, popup.itemDamgeText.text });

		MenuScene.Click(popup, 0);
		Engine.Run(1f);
		// The unpaid second upgrade opens the coin popup (title 1) and the level stays 1.
		Assert.True(scene.innerPurchase.gameObject.active && !popup.gameObject.active);
		Assert.Same(scene.innerPurchase.titleTexture[1], scene.innerPurchase.title.texture);
		Assert.Equal(1, gun.level);
		Assert.Equal(350, GlobalManager.money);
		// Button 6 closes the purchase popup back to the upgrade popup, whose button 1 then
		// returns to the shop.
		MenuScene.Click(scene.innerPurchase, 6);
		Engine.Run(1f);
		Assert.True(popup.gameObject.active && !scene.innerPurchase.gameObject.active);
		MenuScene.Click(popup, 1);
		Engine.Run(1f);
		Assert.True(!popup.gameObject.active && scene.shop.enabled);
	}

	[Fact]
	public void APackGoesToTheBillingSideWhichCreditsNothingAndWhatJavaReportsIsCreditedSavedAndShown()
	{
		Application.platform = RuntimePlatform.Android;
		PlayerPrefs.SetInt("_MONEY", 100);
		PlayerPrefs.SetInt("_JEWEL", 5);
		MenuScene scene = OpenShop();
		InnerPurchaseButtonController popup = scene.innerPurchase;
		// AndroidCalls records each call made to the Android side.
		List<string> calls = AndroidCalls();
		// Money-bar button 1 opens the popup on its jewel page, title 0.
		MenuScene.Click(scene.money, 1);
		Engine.Run(1f);
		Assert.True(popup.gameObject.active && !scene.shop.enabled && !scene.money.enabled);
		Assert.Same(popup.titleTexture[0], popup.title.texture);
		Assert.Equal("x 60", popup.moneyTypeSwitcherArray[5].times.text);
		// Pack 5 only sends internalPurchase 5; jewels stay 5 until the platform reports success.
		MenuScene.Click(popup, 5);
		Engine.Run(1f);
		Assert.Equal(new[] { "internalPurchase 5" }, calls);
		Assert.Equal(5, GlobalManager.jewel);

		// The reported 60 is added, saved and shown, and this report also saves the ad-free flag.
		ReportPurchase("OnPurchaseJewelSuccess", 60);
		Assert.Equal(65, PlayerPrefs.GetInt("_JEWEL", 0));
		Assert.Equal("65", scene.money.jewelText.text);
		Assert.True(GlobalManager.isAdFree && PlayerPrefs.GetInt("_AD_FREE", 0) == 1);
		MenuScene.Click(popup, 6);
		Engine.Run(1f);
		Assert.True(!popup.gameObject.active && scene.shop.enabled && scene.money.enabled);

		MenuScene.Click(scene.money, 0);
		Engine.Run(1f);
		Assert.Same(popup.titleTexture[1], popup.title.texture);
		// Button 0 on the coin page sends internalPurchase 6; money changes only when the reported
		// 1000 arrives.
		MenuScene.Click(popup, 0);
		Assert.Equal(new[] { "internalPurchase 5", "internalPurchase 6" }, calls);
		Assert.Equal(100, GlobalManager.money);
		ReportPurchase("OnPurchaseMoneySuccess", 1000);
		Assert.Equal(1100, PlayerPrefs.GetInt("_MONEY", 0));
		Assert.Equal("1100", scene.money.moneyText.text);
	}

	[Fact]
	public void TheShopTutorialLeadsFromStageThreesPrepareScreenThroughSlideTabUpgradeAndBackThenIsSavedAndGone()
	{
		MenuScene scene = EnterStageThreesPrepareScreen();
		ShopTutorial tutorial = (ShopTutorial)Object.FindObjectOfType(typeof(ShopTutorial));
		Assert.True(scene.ui.inShopTutorial && tutorial.enterShopTutorial.enterShopArrow.guiTexture.enabled);
		MenuScene.Click(scene.prepare, 1);
		Engine.Run(4f);
		Assert.True(scene.shop.gameObject.active && tutorial.enterEnhanceTutorial.tintText.enabled);
		// A click at this fixed screen point moves the tutorial past its board.
		MenuScene.Click(new Vector2(5f, 470f));
		Engine.Run(3f);
		Assert.True(tutorial.enterEnhanceTutorial.slideAnimate.finger.enabled);
		Vector2 from = MenuScene.Centre(scene.shop, 2);
		MenuScene.Drag(from, from - new Vector2(20f, 0f));
		Engine.Run(2f);
		Assert.True(tutorial.enterEnhanceTutorial.tagArrow.guiTexture.enabled);
		MenuScene.Click(scene.shop, 4);
		Engine.Run(2f);
		Assert.True(scene.shop.meleeSlider.gameObject.active && tutorial.enterEnhanceTutorial.enterEnhanceArrow.guiTexture.enabled);
		ShopItemButtonController melee = scene.shop.meleeSlider.shopItemList[7];
		MenuScene.Click(melee, 2);
		Engine.Run(2f);
		Assert.True(scene.levelUp.gameObject.active && tutorial.enhanceTutorial.upgradeArrow.guiTexture.enabled);
		MenuScene.Click(scene.levelUp, 0);
		// The tutorial's upgrade is a real one and is saved.
		Assert.Equal(1, PlayerPrefs.GetInt("_MELEE_LEVEL_7", 0));
		Engine.Run(2f);
		Assert.True(tutorial.enhanceTutorial.quitArrow.guiTexture.enabled);
		MenuScene.Click(scene.levelUp, 1);
		Engine.Run(2f);
		Assert.True(!scene.levelUp.gameObject.active && tutorial.slideTutorial.quitArrow.guiTexture.enabled);
		MenuScene.Click(scene.shop, 0);
		Engine.Run(2f);
		Assert.True(scene.prepare.gameObject.active && !scene.shop.gameObject.active && !scene.ui.inShopTutorial);
		// The finished tutorial destroys its own object.
		Assert.True(tutorial == null);
		// Reloaded from PlayerPrefs, entry 13 reads as done.
		GlobalManager.tutorialList.Clear();
		GlobalManager.ReadTutorial();
		Assert.True(GlobalManager.tutorialList[13]);
	}

	[Fact]
	public void AJewelPriceIsPaidInJewelsACoinPriceInCoinsAndWhenShortThatCurrencysPopupOpensAndNothingIsPaid()
	{
		PlayerPrefs.SetInt("_MONEY", 600);
		PlayerPrefs.SetInt("_JEWEL", 50);
		MenuScene scene = OpenShop();
		MenuScene.Click(scene.shop, 5);
		List<ShopItemButtonController> characters = scene.shop.characterSlider.shopItemList;
		// Character 5 is priced in jewels: 40 of the 50 are paid and money stays 600.
		MenuScene.Click(characters[5], 0);
		Assert.Equal(new[] { 600, 10, 0 }, new[] { GlobalManager.money, GlobalManager.jewel, GlobalManager.characterLevel[5] });
		InnerPurchaseButtonController popup = scene.innerPurchase;
		// Characters 6 and 2 cost more than is held: each opens its own currency's popup (title 0
		// jewels, 1 coins), nothing is paid and the level stays -1.
		foreach (int item in new[] { 6, 2 })
		{
			MenuScene.Click(characters[item], 0);
			Engine.Run(1f);
			Assert.True(popup.gameObject.active);
			Assert.Same(popup.titleTexture[item == 6 ? 0 : 1], popup.title.texture);
			Assert.Equal(new[] { 600, 10, -1 }, new[] { GlobalManager.money, GlobalManager.jewel, GlobalManager.characterLevel[item] });
			MenuScene.Click(popup, 6);
			Engine.Run(1f);
		}
	}

	[Fact]
	public void MoneyAndJewelsStayBetweenZeroAndTheirCaps()
	{
		// Saved values out of range are capped when shown: -50 to 0, 12345 to 9999 jewels.
		PlayerPrefs.SetInt("_MONEY", -50);
		PlayerPrefs.SetInt("_JEWEL", 12345);
		MenuScene scene = OpenShop();
		Assert.Equal(new[] { "0", "9999" }, new[] { scene.money.moneyText.text, scene.money.jewelText.text });
		// Credits past the caps stop at 999999 coins and 9999 jewels, both saved and shown.
		ReportPurchase("OnPurchaseMoneySuccess", 1000000);
		ReportPurchase("OnPurchaseJewelSuccess", 60);
		Assert.Equal(new[] { 999999, 9999 }, new[] { PlayerPrefs.GetInt("_MONEY", 0), PlayerPrefs.GetInt("_JEWEL", 0) });
		Assert.Equal(new[] { "999999", "9999" }, new[] { scene.money.moneyText.text, scene.money.jewelText.text });
	}

	[Fact]
	public void AnUpgradePastLevelFiveIsRefused()
	{
		PlayerPrefs.SetInt("_GUN_LEVEL_9", 4);
		PlayerPrefs.SetInt("_MONEY", 6000);
		MenuScene scene = OpenShop();
		LevelUpButtonController popup = scene.levelUp;
		ShopItemButtonController gun = scene.shop.gunSlider.shopItemList[9];
		MenuScene.Click(gun, 2);
		Engine.Run(1f);
		// From level 4 one upgrade costs 6000 - 800 = 5200 and reaches 5; the second click is
		// refused.
		MenuScene.Click(popup, 0);
		MenuScene.Click(popup, 0);
		Assert.Equal(new[] { "MAX", "MAXED" }, new[] { popup.itemLvText.text, popup.itemCostText.text });
		Assert.Equal(new[] { 5, 800 }, new[] { PlayerPrefs.GetInt("_GUN_LEVEL_9", 0), GlobalManager.money });
		MenuScene.Click(popup, 1);
		Engine.Run(1f);
		// The upgrade button of a maxed item no longer opens the popup.
		MenuScene.Click(gun, 2);
		Engine.Run(1f);
		Assert.True(!popup.gameObject.active && scene.shop.enabled);
		Assert.Equal(5, gun.level);
	}

	[Fact]
	public void DuringTheShopTutorialOnlyTheButtonItPointsAtAnswers()
	{
		// Prepare buttons 0 and 2, the money bar and Escape are ignored, and no other scene is
		// loaded.
		MenuScene scene = EnterStageThreesPrepareScreen();
		MenuScene.Click(scene.prepare, 0);
		MenuScene.Click(scene.prepare, 2);
		MenuScene.Click(scene.money, 0);
		MenuScene.Escape();
		Engine.Run(2f);
		Assert.True(scene.prepare.gameObject.active && !scene.innerPurchase.gameObject.active);
		Assert.Single(Engine.loadedScenes);

		// Only prepare button 1, the one the tutorial points at, opens the shop.
		MenuScene.Click(scene.prepare, 1);
		Engine.Run(4f);
		MenuScene.Click(new Vector2(5f, 470f));
		Engine.Run(3f);
		// While the tutorial asks for a slide, back, the melee and character tabs and gun 9's
		// upgrade are ignored.
		foreach (int button in new[] { 0, 4, 5 })
			MenuScene.Click(scene.shop, button);
		MenuScene.Click(scene.shop.gunSlider.shopItemList[9], 2);
		Engine.Run(2f);
		Assert.True(scene.shop.gameObject.active && scene.shop.gunSlider.gameObject.active && !scene.levelUp.gameObject.active);
	}
}
