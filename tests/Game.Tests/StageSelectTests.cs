/*
 * Drives the menu scene through MenuScene's clicks and drags. Each test picks a mode on the main
 * menu, pages the level slider and chooses a stage, then checks the prepare screen, the start, or
 * the way back from a game. Progress is seeded through PlayerPrefs keys and the GlobalManager
 * statics, which the screens read and write. Each click is followed by Engine.Run, so that fades
 * finish before anything is asserted. Play registers the loading scene, starts it, and returns a
 * GameController whose GameReturn and GameRestart stand in for the end of a game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageSelectTests : GameTest
{
	// The menu scene with the level menu of a mode open (main menu button 0 normal, 1 endless).
	private static MenuScene Levels(int mode)
	{
		MenuScene scene = MenuScene.Enter();
		MenuScene.Click(scene.main, mode);
		// Two seconds let the transition finish, so that callers can assert which screens are
		// active.
		Engine.Run(2f);
		return scene;
	}

	// A stage button of the open slider clicked, then the fade waited out.
	private static void Choose(LevelSlider slider, int stage)
	{
		MenuScene.Click(slider.stageList[stage], 0);
		Engine.Run(2f);
	}

	// Prepare's start button: the loading scene, then the game scene, whose controller is a plain one
	// (GameReturn and GameRestart touch statics only).
	private static GameController Play(MenuScene scene)
	{
		// Prepare's start loads the "UI" scene, so its builder must be registered before the
		// click.
		Engine.RegisterScene("UI", () => LoadingSceneTests.Build());
		MenuScene.Click(scene.prepare, 0);
		// 3.5 s covers the fade-out and the loading scene's request for the game scene; the start
		// test below sees "UI" after 1.5 s and "kitchen" after 2 s more.
		Engine.Run(3.5f);
		GameObject game = new GameObject("GameController");
		// The object is made inactive before AddComponent, so Unity runs none of the controller's
		// Awake or Start, and only the methods the tests call act.
		game.active = false;
		return game.AddComponent<GameController>();
	}

	[Fact]
	public void ANormalStageOnTheNextPageOpensThePrepareScreenWithItsMissions()
	{
		// Ten stages sit on each page, so stage 11 lies on page 1 (stages 10 to 19); giving it a
		// level unlocks it.
		PlayerPrefs.SetInt("_STAGE_LEVEL_11", 5);
		MenuScene scene = Levels(0);
		Assert.True(scene.level.gameObject.active && !scene.main.gameObject.active);
		// Level menu button 1 pages forward, button 0 pages back and button 2 goes back to the
		// main menu. Pages are numbered from 0.
		MenuScene.Click(scene.level, 1);
		Engine.Run(1f);
		Assert.Equal(1, scene.level.levelSlider.GetCurpage());
		Assert.Equal("Chapter 2", scene.level.nameOfMap.text);

		Choose(scene.level.levelSlider, 11);
		Assert.True(scene.prepare.gameObject.active && !scene.level.gameObject.active);
		// Choosing a stage saves its index as the last selected stage.
		Assert.Equal(11, PlayerPrefs.GetInt("_LAST_SELECTED_STAGE", 0));
		Assert.Equal(new[] { "Defeat \nevery boss", "Win \nin less than 2:10", "Keep your \nhealth above 40%" },
			scene.prepare.missionController.missionString.Select(t => t.text));
		// A normal stage shows the mission title, with no best record.
		Assert.True(scene.prepare.missionTitle.enabled && !scene.prepare.bestRecord.enabled);
	}

	[Fact]
	public void AnEndlessStageOpensThePrepareScreenWithItsRecords()
	{
		// Endless stage 1 is chosen below once stage 30 has a level; the comeback test does the
		// same with stage 15 for endless stage 0.
		PlayerPrefs.SetInt("_STAGE_LEVEL_30", 0);
		// Endless stage 1 reads the _ENDLESS2 keys, so 7 and 120 come back as the record texts.
		PlayerPrefs.SetInt("_ENDLESS2_BEST_WAVE", 7);
		PlayerPrefs.SetInt("_ENDLESS2_KILL_AMOUNT", 120);
		MenuScene scene = Levels(1);
		Assert.Equal("Endless Mode", scene.level.nameOfMap.text);
		// In endless mode the normal slider is hidden and endlessLevelSlider is used.
		Assert.False(scene.level.levelSlider.gameObject.active);

		Choose(scene.level.endlessLevelSlider, 1);
		Assert.True(scene.prepare.gameObject.active);
		Assert.Equal(1, PlayerPrefs.GetInt("_LAST_SELECTED_ENDLESS_STAGE", 0));
		Assert.True(scene.prepare.endlessTitle.enabled && !scene.prepare.missionTitle.enabled);
		Assert.Equal("7", scene.prepare.bestRecord.text);
		Assert.Equal("120", scene.prepare.killRecord.text);
	}

	[Fact]
	public void ThePrepareScreenShowsTheEquippedWeaponsTurnsTheModelAndGoesBack()
	{
		PlayerPrefs.SetInt("_LAST_SELECTED_GUN", 14);
		MenuScene scene = Levels(0);
		Choose(scene.level.levelSlider, 0);
		PrepareButtonController prepare = scene.prepare;
		// Gun 14, a double gun: damage 24 + the character's 11, magazine 34 as two of 17.
		Assert.Equal(new[] { "Gun 14", "35", "17 x2" }, new[] { prepare.weaponName.text, prepare.weaponDamage.text, prepare.weaponDuration.text });
		MenuScene.Click(prepare, 4);
		// For the melee weapon the third field becomes durability, and its label changes with it.
		Assert.Equal(new[] { "Melee 7", "28", "27", "Durability :" },
			new[] { prepare.weaponName.text, prepare.weaponDamage.text, prepare.weaponDuration.text, prepare.durationText.text });
		MenuScene.Click(prepare, 3);
		Assert.Equal("Mag.Size :", prepare.durationText.text);
		Assert.Equal("17 x2", prepare.weaponDuration.text);

		Rect model = MenuScene.RectOf(prepare, 5);
		// The drag starts at the model area's centre and ends 1 and 5 pixels in from its corner,
		// so it stays over the model and turns the player.
		MenuScene.Drag(MenuScene.Centre(prepare, 5), new Vector2(model.x + 1f, model.y + 5f));
		Assert.NotEqual(Quaternion.identity, scene.player.transform.rotation);

		MenuScene.Click(prepare, 2);
		Engine.Run(2f);
		Assert.True(scene.level.gameObject.active && !prepare.gameObject.active);
	}

	[Fact]
	public void StartFadesOutAndLoadsTheLoadingSceneWhichAsksForTheGameScene()
	{
		MenuScene scene = Levels(0);
		Choose(scene.level.levelSlider, 0);
		Engine.RegisterScene("UI", () => LoadingSceneTests.Build());
		MenuScene.Click(scene.prepare, 0);
		// Buttons stop taking touches as soon as the fade-out starts.
		Assert.False(scene.ui.canTouchButton);
		Engine.Run(1.5f);
		Assert.Equal(new[] { "newUI", "UI" }, Engine.loadedScenes);
		// loadKitchen tells the loading scene which game scene to ask for; two seconds later it
		// has loaded "kitchen".
		Assert.True(GlobalManager.loadKitchen);
		Engine.Run(2f);
		Assert.Equal(new[] { "newUI", "UI", "kitchen" }, Engine.loadedScenes);
	}

	[Fact]
	public void ComingBackOpensTheLevelMenuAfterAReturnThePrepareScreenAfterARestartAndTheShopAfterAFailure()
	{
		// Stage 15 having a level lets endless stage 0 be chosen.
		PlayerPrefs.SetInt("_STAGE_LEVEL_15", 0);
		MenuScene scene = Levels(1);
		Choose(scene.level.endlessLevelSlider, 0);
		Play(scene).GameReturn();
		Engine.Run(0.2f);
		// A return loads "UI" and then the menu scene "newUI". After 0.2 s the level menu is open
		// in endless mode behind the interlude texture, and buttons work again once the 2 s fade
		// is over.
		Assert.Equal(new[] { "newUI", "UI", "kitchen", "UI", "newUI" }, Engine.loadedScenes);
		Assert.True(scene.level.gameObject.active && scene.level.endlessMenu && scene.ui.interludeGUITexture.enabled);
		Engine.Run(2f);
		Assert.True(scene.ui.canTouchButton);

		Choose(scene.level.endlessLevelSlider, 0);
		Play(scene).GameRestart();
		Engine.Run(2f);
		// After a restart the prepare screen opens, and restartToPrepare is cleared once it has
		// been used.
		Assert.True(scene.prepare.gameObject.active && !GlobalManager.restartToPrepare);

		// failedToShop sends the return to the shop instead of the level menu.
		GlobalManager.failedToShop = true;
		Play(scene).GameReturn();
		Engine.Run(2f);
		Assert.True(scene.shop.gameObject.active && !scene.prepare.gameObject.active);
	}

	[Fact]
	public void PagingStopsAtTheFirstAndTheLastPage()
	{
		MenuScene scene = Levels(0);
		LevelSlider slider = scene.level.levelSlider;
		// Paging back on page 0 stays on page 0.
		MenuScene.Click(scene.level, 0);
		Engine.Run(1f);
		Assert.Equal(0, slider.GetCurpage());
		for (int i = 0; i < 6; i++)
		{
			MenuScene.Click(scene.level, 1);
			Engine.Run(1f);
		}
		// Six clicks forward from page 0 stop at page 5, the last of six pages (stages 0 to 59).
		// The slider moves by one unit to the left for each page, so it sits at x -5.
		Assert.Equal(5, slider.GetCurpage());
		Assert.Equal(new Vector3(-5f, 0f, 0f), slider.transform.localPosition);
		Assert.Equal("Chapter 6", scene.level.nameOfMap.text);
		Assert.True(slider.stageList[59].gameObject.active);
		MenuScene.Click(scene.level, 0);
		Engine.Run(1f);
		// Paging back from page 5 moves the slider to x -4.
		Assert.Equal(new Vector3(-4f, 0f, 0f), slider.transform.localPosition);
	}

	[Fact]
	public void StarsCountTheSetBitsOfAStagesLevelAndALockedStageShowsItsLock()
	{
		// The levels 7, 5, 1 and 0 have 3, 2, 1 and 0 bits set, and that is the number of earned
		// stars each shows.
		int[] levels = { 7, 5, 1, 0 };
		for (int i = 0; i < levels.Length; i++)
			PlayerPrefs.SetInt("_STAGE_LEVEL_" + i, levels[i]);
		MenuScene scene = Levels(0);
		List<StageButtonController> stages = scene.level.levelSlider.stageList;
		// A star counts only when it is enabled and shows the haveStar texture.
		Assert.Equal(new[] { 3, 2, 1, 0 }, stages.Take(4).Select(s => s.star.Count(star => star.enabled && star.texture == s.haveStar)));
		// Stage 4 has no key, so it is locked: it shows lockTexture and no stars.
		Assert.Same(stages[4].lockTexture, stages[4].typeGuitexture.texture);
		Assert.DoesNotContain(stages[4].star, star => star.enabled);
	}

	[Fact]
	public void ALockedStageAndALockedEndlessStageRefuse()
	{
		MenuScene scene = Levels(0);
		// With no keys set, stage 1 is locked: the click leaves the level menu open and saves no
		// selection.
		Choose(scene.level.levelSlider, 1);
		Assert.True(scene.level.gameObject.active && !scene.prepare.gameObject.active);
		Assert.False(PlayerPrefs.HasKey("_LAST_SELECTED_STAGE"));
		// Button 2 goes back to the main menu, and main menu button 1 opens the endless mode.
		MenuScene.Click(scene.level, 2);
		Engine.Run(2f);
		MenuScene.Click(scene.main, 1);
		Engine.Run(2f);
		StageButtonController endless = scene.level.endlessLevelSlider.stageList[0];
		// The locked endless stage shows its lock text and refuses in the same way.
		Assert.True(endless.lockText.enabled);
		Choose(scene.level.endlessLevelSlider, 0);
		Assert.True(scene.level.gameObject.active && !scene.prepare.gameObject.active);
		Assert.False(PlayerPrefs.HasKey("_LAST_SELECTED_ENDLESS_STAGE"));
	}

	[Fact]
	public void AWinUnlocksAndSelectsTheNextStageALossDoesNot()
	{
		// Stage 9 is opened, while stage 10 stays locked.
		PlayerPrefs.SetInt("_STAGE_LEVEL_9", 0);
		MenuScene scene = Levels(0);
		Choose(scene.level.levelSlider, 9);
		GameController game = Play(scene);
		// A loss leaves the next stage at -1, which means locked.
		GlobalManager.SetStageLevel(1, false);
		Assert.Equal(-1, GlobalManager.stageLevel[10]);
		// A win with level 3 gives stage 10 level 0 and makes it the last selected stage.
		GlobalManager.SetStageLevel(3, true);
		Assert.Equal(0, PlayerPrefs.GetInt("_STAGE_LEVEL_10", -1));
		Assert.Equal(10, PlayerPrefs.GetInt("_LAST_SELECTED_STAGE", 0));
		game.GameReturn();
		Engine.Run(2f);
		LevelSlider slider = scene.level.levelSlider;
		// The return opens the page of the last selected stage: stage 10 sits on page 1, and its
		// button now shows the normal texture.
		Assert.Equal(1, slider.GetCurpage());
		Assert.True(slider.stageList[10].gameObject.active);
		Assert.Same(slider.stageList[10].normalTexture, slider.stageList[10].typeGuitexture.texture);
		Choose(slider, 10);
		Assert.True(scene.prepare.gameObject.active);
	}
}
