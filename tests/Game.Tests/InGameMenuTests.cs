using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The in-game menus (issue 12): pause and its options, save me, the finish popups; then the rules
/// they rest on. Stage002 (index 1) is a 60 s survive stage.
/// </summary>
public class InGameMenuTests : GameTest
{
	internal static void Escape()
	{
		Input.PressKey(KeyCode.Escape);
		Engine.Frame();
	}

	private static void Click(ButtonControll menu, int button)
	{
		MenuScene.Click(menu, button);   // a touch on Android
	}

	[Fact]
	public void ThePauseButtonEscapeOrTheAppPausingStopTheGameAtItsMissionsAndItGoesOnOrBackThroughTheLoadingScene()
	{
		PlayerPrefs.SetInt("_STAGE_LEVEL_1", 3);   // the first two missions done before
		GameScene scene = GameScene.Load(1);
		scene.Play();
		Engine.Run(3);
		GameScene.Click(scene.mainGUI.GetComponent<GameButtonController>().buttons[0].buttonGUITexture);
		Assert.True(scene.pauseMenu.active && !scene.mainGUI.active);
		Assert.Equal(0, Time.timeScale);
		Engine.Run(2);
		Assert.Equal("00:57", scene.game.timeToShow.text);
		PauseBonusController bonus = scene.pauseMenu.GetComponent<PauseBonusController>();
		Assert.Equal(new[] { "Stay alive for \nat least 1:00", "Keep your health \nabove 40%", "Kill at least \n7 enemies" },
			bonus.missionString.Select(text => text.text));
		Assert.Equal(new[] { 1, 1, 0 }, bonus.missionEvaluate.Select(tick => System.Array.IndexOf(bonus.evaluateTexture, tick.texture)));

		// Resume goes on where it stopped; Escape pauses and resumes too, and so does the app's pausing.
		PauseButtonController pause = scene.pauseMenu.GetComponent<PauseButtonController>();
		Click(pause, 0);
		Assert.True(!scene.pauseMenu.active && scene.mainGUI.active);
		Engine.Run(1.1f);
		Assert.Equal("00:56", scene.game.timeToShow.text);
		Escape();
		Assert.True(scene.pauseMenu.active && Time.timeScale == 0);
		Escape();
		Assert.True(!scene.pauseMenu.active && Time.timeScale == 1);
		Engine.Pause(true);
		Assert.True(scene.pauseMenu.active && Time.timeScale == 0);

		// Quit: through the loading scene to the level menu; restart: to the prepare screen.
		Engine.Run(1);
		Click(pause, 2);
		Engine.Run(0.2f);
		Assert.Equal(new[] { "kitchen", "UI", "newUI" }, Engine.loadedScenes);
		Assert.False(GlobalManager.restartToPrepare);
		scene = GameScene.Load(1);
		scene.Play();
		Escape();
		Engine.Run(1);
		Click(scene.pauseMenu.GetComponent<PauseButtonController>(), 1);
		Engine.Run(0.2f);
		Assert.Equal("newUI", Engine.loadedScenes.Last());
		Assert.True(GlobalManager.restartToPrepare);
	}

	[Fact]
	public void PauseOptionsSwitchTheAutoAimSetTheVolumesAndSlideTheHelpPages()
	{
		GameScene scene = GameScene.Load(1);
		scene.Play();
		Escape();
		Engine.Run(1);
		PauseButtonController pause = scene.pauseMenu.GetComponent<PauseButtonController>();
		PauseOptionsButtonController options = scene.options.GetComponent<PauseOptionsButtonController>();
		Click(pause, 3);
		Assert.True(scene.options.active && pause.optionsMask.enabled && !pause.enabled);
		Engine.Run(1.5f);

		// The auto-aim check: off unlocks the right pad to aim, on locks it to fire.
		Click(options, 1);
		Assert.False(scene.game.autoAim || options.buttons[1].buttonGUITexture.enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("_AUTO_AIM", 1));
		Click(options, 1);
		Assert.True(scene.game.autoAim && options.buttons[1].buttonGUITexture.enabled);
		Assert.Equal(1, PlayerPrefs.GetInt("_AUTO_AIM", 0));

		// A touch halfway along each track sets its volume to 50.
		Click(options, 2);
		Click(options, 3);
		Assert.Equal(50, PlayerPrefs.GetFloat("_MUSIC_VOLUME", 0));
		Assert.Equal(50, PlayerPrefs.GetFloat("_SE_VOLUME", 0));
		Assert.Equal(0.5f, AudioController.GetInstance().backgroundMusic.volume);
		Assert.Equal(0.5f, AudioController.GetInstance().customSound.volume);

		// Help: two pages that slide; close goes back to the options, close again to the pause menu.
		Click(options, 6);
		PauseTutorialButtonController help = scene.tutorialPanel.GetComponent<PauseTutorialButtonController>();
		Assert.True(scene.tutorialPanel.active && !options.enabled);
		Engine.Run(1.5f);
		Click(help, 1);
		Engine.Run(1);
		Assert.Equal(1, help.tutorialSlider.curPage);
		Assert.Equal(-1, help.tutorialSlider.transform.localPosition.x);
		Click(help, 0);
		Engine.Run(1);
		Assert.Equal(0, help.tutorialSlider.transform.localPosition.x);
		Click(help, 2);
		Assert.True(!scene.tutorialPanel.active && options.enabled);
		Click(options, 0);
		Assert.True(!scene.options.active && !pause.optionsMask.enabled && pause.enabled && scene.pauseMenu.active);
		Click(pause, 0);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void SavingWithFiveJewelsRevivesThePlayerClearsTheEnemiesNearAndGivesTwoSecondsOfInvulnerability()
	{
		PlayerPrefs.SetInt("_JEWEL", 12);
		GameScene scene = GameScene.Load(1);
		scene.Play();
		Assert.True(GameScene.RunUntil(() => scene.Enemies().Count(e => (e.transform.position - scene.player.transform.position).magnitude < 10) >= 3, 30));
		GameScene.Fire(true);
		Engine.Run(0.3f);
		GameScene.Fire(false);
		PlayerHealth health = scene.player.GetComponent<PlayerHealth>();
		health.OnDamage(1000);
		Assert.True(GameScene.RunUntil(() => scene.dieMenu.active, 5));
		SaveButtonController save = scene.dieMenu.GetComponent<SaveButtonController>();
		Assert.True(GameScene.RunUntil(() => save.timing.enabled, 2));
		Assert.Equal("12", save.jewelText.text);
		string clock = scene.game.timeToShow.text;
		Assert.True(scene.player.getGunDuration < 200);
		GameScene.Crate(scene.player.transform.position + new Vector3(2, 0, 0));

		Click(save, 0);
		Assert.Equal(7, PlayerPrefs.GetInt("_JEWEL", 0));
		Assert.Equal("7", save.jewelText.text);
		Assert.True(!scene.dieMenu.active && Time.timeScale == 1 && !scene.player.isDead);
		Assert.Equal(120, scene.player.playerHealth);
		Assert.Equal(200, scene.player.getGunDuration);
		Assert.DoesNotContain(scene.Enemies(), e => !e.isDead && (e.transform.position - scene.player.transform.position).magnitude < 10);

		// The camera comes back to the player; then the clock goes on, and after two seconds hits hurt again.
		Assert.True(GameScene.RunUntil(() => scene.mainGUI.active, 3));
		Assert.Equal(clock, scene.game.timeToShow.text);
		Engine.Run(1.9f);
		Assert.True(health.isInvinsible);
		Engine.Run(0.2f);
		Assert.False(health.isInvinsible);
		Assert.NotEqual(clock, scene.game.timeToShow.text);
	}

	[Fact]
	public void TheFinishScreenOffersRatingAfterStageFiveTheShopAfterALossAndTheEndlessModeAfterStageFifteen()
	{
		Application.platform = RuntimePlatform.Android;
		Platform.PlatformInit();   // as the menu runs it
		List<string> calls = AndroidCalls();
		FinishController finish = null;
		GameScene Finish(int stage, bool win)
		{
			GameScene scene = GameScene.Load(stage);
			scene.Play();
			if (win)
				scene.game.MissionWin();   // as each stage type's rule calls it
			else
				scene.player.GetComponent<PlayerHealth>().OnDamage(1000);
			Assert.True(GameScene.RunUntil(() => scene.finishMenu.active, 20));
			finish = scene.finishMenu.GetComponent<FinishController>();
			return scene;
		}

		// Stage005 won for the first time: the rate popup; rate goes to the Android side and back to the finish screen.
		GameScene scene = Finish(4, true);
		Assert.True(GameScene.RunUntil(() => scene.rateMenu.active && scene.game.rateButtonController.enabled, 5));
		Assert.Equal(new[] { "internalLevelStartFlurrySend 5", "internalLevelWinFlurrySend 5" },
			calls.Where(call => call.StartsWith("internalLevel")));
		Engine.Run(1);
		Click(scene.game.rateButtonController, 0);
		Assert.True(!scene.rateMenu.active && !finish.finishMask.enabled && GlobalManager.isRated);
		Assert.Equal(1, PlayerPrefs.GetInt("_RATE", 0));
		Click(finish, 0);
		Engine.Run(0.2f);
		Assert.Equal("newUI", Engine.loadedScenes.Last());

		// Stage015 won: the endless intro. A loss on a stage for the first time: the shop intro, whose store opens the shop.
		scene = Finish(14, true);
		Assert.True(GameScene.RunUntil(() => scene.endlessMenu.active, 5));
		Engine.Run(1);
		Click(scene.game.shopIntroController.endlessIntroButtonController, 0);
		Assert.True(!scene.endlessMenu.active && !finish.finishMask.enabled && GlobalManager.showedEndlessIntro);

		scene = Finish(3, false);
		Engine.Run(2.6f);
		Click(scene.dieMenu.GetComponent<SaveButtonController>(), 1);
		Assert.True(GameScene.RunUntil(() => scene.storeMenu.active, 5));
		Engine.Run(1);
		Click(scene.game.shopIntroController, 0);
		Engine.Run(0.2f);
		Assert.True(GlobalManager.failedToShop);
		Assert.Equal(new[] { "UI", "newUI" }, Engine.loadedScenes.Skip(Engine.loadedScenes.Count - 2));
	}

	// ---- The rules ----

	[Theory]
	[InlineData("tutorial")]
	[InlineData("dead")]
	[InlineData("won")]
	[InlineData("failed")]
	public void TheGameDoesNotPauseWhileWonFailedDeadOrInATutorial(string state)
	{
		GameScene scene = GameScene.Load(state == "failed" ? 6 : 1, tutorials: state == "tutorial");
		scene.Play();
		if (state == "dead")
			scene.player.GetComponent<PlayerHealth>().OnDamage(1000);
		else if (state == "won")
			scene.game.MissionWin();
		else if (state == "failed")
			GameObject.FindGameObjectWithTag("NPC").GetComponent<NPCHealth>().OnDamage(1000);
		Engine.Frame();
		Escape();
		GameScene.Click(scene.mainGUI.GetComponent<GameButtonController>().buttons[0].buttonGUITexture);
		Engine.Pause(true);
		Engine.Frame();
		Assert.False(scene.pauseMenu.active || scene.game.isPause);
	}

	[Fact]
	public void WithFewerThanFiveJewelsSavingPaysNothingAndTheCountdownGoesOnAfterThePurchasePopup()
	{
		PlayerPrefs.SetInt("_JEWEL", 3);
		GameScene scene = GameScene.Load(1);
		scene.Play();
		scene.player.GetComponent<PlayerHealth>().OnDamage(1000);
		SaveButtonController save = scene.dieMenu.GetComponent<SaveButtonController>();
		SaveMeInnerPurchaseButtonController packs = scene.game.saveInnerPurchaseController;
		Assert.True(GameScene.RunUntil(() => scene.dieMenu.active && save.timing.enabled, 5));
		Engine.Run(1.1f);
		Assert.Same(save.timingTextureArray[1], save.timing.texture);

		Click(save, 0);
		Assert.True(scene.saveInner.active && !save.enabled && scene.player.isDead);
		Assert.Equal(3, GlobalManager.jewel);
		Engine.Run(3);
		Click(packs, 2);   // the billing stand-in answers unpaid
		Assert.Equal(3, PlayerPrefs.GetInt("_JEWEL", 0));
		Click(packs, 6);
		Assert.True(!scene.saveInner.active && save.enabled);
		Assert.Same(save.timingTextureArray[1], save.timing.texture);
		Engine.Run(0.5f);
		Click(save, 2);   // add jewels: the same popup
		Assert.True(scene.saveInner.active && !save.enabled);
		Engine.Run(1);
		Click(packs, 6);

		// The clock counts on from the second image: three more, then LOSE.
		Assert.True(GameScene.RunUntil(() => save.timing.texture == save.timingTextureArray[4], 3.5f));
		Assert.True(GameScene.RunUntil(() => scene.finishMenu.active, 1.2f));
		Assert.True(GameScene.RunUntil(() => scene.finishMenu.GetComponent<FinishController>().loseTexture.enabled, 3));
	}
}
