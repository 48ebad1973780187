using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game scene's jobs (issue 8): a stage starts, a survive stage is played out, enemies are shot
/// and die, winning, losing; then the rules they rest on. Stage002 (index 1) is a 60 s survive
/// stage: round one (1 s) three candy1 and a candy4, round two (20 s) a candy1 and three candy2,
/// round three (40 s) a candy2 and three candy3; bonus money 220 110 110 for winning, health above
/// 40 % and 7 kills.
/// </summary>
public class GameSceneTests : GameTest
{
	[Fact]
	public void AStageStartsWithItsObjectsPlacedThenTheCameraPansInAndItsTypeTutorialComesFirst()
	{
		GameScene scene = GameScene.Load(6, tutorials: true);   // Stage007: defense, 70 s, the chef at (0, 0, -6)
		Engine.Frame();
		Transform npc = GameObject.FindGameObjectWithTag("NPC").transform;
		Assert.Equal(Vector3.zero, scene.player.transform.position);
		Assert.Equal(new Vector3(0, 0, -6), npc.position);
		Assert.Equal("01:10", scene.game.timeToShow.text);
		Assert.True(scene.game.interludeGUITexture.enabled);
		Assert.False(scene.mainGUI.active);

		scene.Play();
		Assert.False(scene.game.interludeGUITexture.enabled);
		Assert.True(scene.mainGUI.active);
		// The defense tutorial comes first: the game stands still while the camera shows the chef.
		Assert.True(scene.game.inTutorial);
		Assert.Equal(0, Time.timeScale);
		CameraMoveWithArrowTutorial tutorial = (CameraMoveWithArrowTutorial)Object.FindObjectOfType(typeof(CameraMoveWithArrowTutorial));
		Assert.True(GameScene.RunUntil(() => tutorial.tintText.enabled, 5));
		Assert.Same(npc, scene.cameraFollow.target);
		Assert.Equal("01:10", scene.game.timeToShow.text);

		// Dismissed, it is done for good; the camera goes back to the player and the clock runs.
		GameScene.Click(tutorial.tintText);
		Assert.True(GameScene.RunUntil(() => !scene.game.inTutorial, 5));
		Assert.True(GlobalManager.tutorialList[0]);
		Assert.Same(scene.player.transform, scene.cameraFollow.target);
		Assert.Equal(1, Time.timeScale);
		Engine.Run(2.5f);
		Assert.Equal("01:08", scene.game.timeToShow.text);
	}

	[Fact]
	public void ASurviveStageSendsItsRoundsAtThePlayerUntilTheClockRunsOut()
	{
		GameScene scene = GameScene.Load(1);
		scene.Play();
		float start = Time.time;
		Assert.Equal("01:00", scene.game.timeToShow.text);

		// Round one: birth lights at the refresh positions round the player (+-30, 0, +-20), then the enemies.
		Assert.True(GameScene.RunUntil(() => Object.FindObjectOfType(typeof(BirthLightDestruct)) != null, 3));
		foreach (BirthLightDestruct light in Object.FindObjectsOfType(typeof(BirthLightDestruct)))
		{
			Vector3 p = light.transform.position;
			Assert.InRange(Mathf.Abs(p.x), 25, 35);
			Assert.InRange(Mathf.Abs(p.z), 15, 25);
		}
		Assert.True(GameScene.RunUntil(() => scene.Enemies().Count == 4, 2));
		Assert.Equal(3, scene.Enemies().Count(e => e.type == EnemyType.candy1));

		// They walk up to the player and bite.
		Assert.True(GameScene.RunUntil(() => scene.player.playerHealth < 120, 20));
		Assert.Contains(scene.Enemies(), e => (e.transform.position - scene.player.transform.position).magnitude < 4);

		GameScene.Fire(true);
		Assert.True(GameScene.RunUntil(() => scene.player.isMissionWin, 60));
		Assert.InRange(Time.time - start, 61, 61.2f);
		Assert.Equal("00:00", scene.game.timeToShow.text);
		Assert.True(scene.game.isWin);
		Assert.False(scene.player.isDead);
	}

	[Fact]
	public void EnemiesShotByTheMachineGunDieAndGoBackToTheirPool()
	{
		GameScene scene = GameScene.Load(1, enemyPool: 3);
		scene.Play();
		Assert.True(GameScene.RunUntil(() => scene.Enemies().Count == 4, 5));
		// Round one takes all three copies of candy1.
		List<GameObject> candy1 = scene.Enemies().Where(e => e.type == EnemyType.candy1).Select(e => e.entity.gameObject).ToList();
		Assert.Equal(3, candy1.Count);
		// Each carries gold, as GameController hands out now and then.
		scene.Enemies().ForEach(e => e.SetTreasure(ChestTreasure.Gold));

		GameScene.Fire(true);
		Assert.True(GameScene.RunUntil(() => scene.game.getKillCount == 1, 15));
		AITemplate dead = scene.Enemies().Single(e => e.isDead);
		Assert.True(dead.animation.IsPlaying("death"));
		Assert.False(dead.collider.enabled);
		Assert.Contains(Object.FindObjectsOfType(typeof(ItemCoin)), coin => (((ItemCoin)coin).transform.position - dead.transform.position).magnitude < 4);
		Assert.Equal("001", scene.game.killToShow.text);
		Assert.Equal("00010", scene.game.scoreToShow.text);
		GameObject root = dead.entity.gameObject;
		Assert.True(GameScene.RunUntil(() => !root.active, 2.5f));
		Assert.True(root != null);

		// Round two's candy1 can only come as one of those copies, back in the pool.
		Assert.True(GameScene.RunUntil(() => candy1.All(c => !c.active), 20));
		Assert.True(GameScene.RunUntil(() => candy1.Any(c => c.active), 15));
	}

	[Fact]
	public void WinningFliesWhatIsLeftToThePlayerThenTheFinishScreenSavesAndGoesOnToTheNextStage()
	{
		PlayerPrefs.SetInt("_MONEY", 1000);
		GameScene scene = GameScene.Load(1);
		scene.Play();
		GameScene.Fire(true);
		Assert.True(GameScene.RunUntil(() => scene.game.getKillCount == 8, 45));
		GameScene.Fire(false);   // round three is left standing
		Assert.True(GameScene.RunUntil(() => scene.player.isMissionWin, 30));

		// Two coins for each enemy left (and one for each item); each adds 1 to the score on arrival.
		int coins = Object.FindObjectsOfType(typeof(WinCoin)).Length;
		Assert.InRange(coins, 8, 20);
		Assert.Empty(scene.Enemies());
		int score = scene.game.getScore;
		Assert.True(GameScene.RunUntil(() => scene.player.isWin, 5));
		Assert.Equal(score + coins, scene.game.getScore);
		Assert.True(scene.player.animation.IsPlaying("win"));

		// The finish screen: WIN, the three missions ticked, three stars, the money counted up.
		FinishController finish = scene.finishMenu.GetComponent<FinishController>();
		FinishBonusController bonus = scene.finishMenu.GetComponent<FinishBonusController>();
		int money = scene.game.getScore + 440;
		Assert.True(GameScene.RunUntil(() => finish.moneyText.text == money.ToString(), 12));
		Assert.True(finish.winTexture.enabled && !finish.loseTexture.enabled);
		Assert.All(finish.star, star => Assert.True(star.enabled));
		Assert.All(bonus.missionEvaluate, tick => Assert.True(tick.enabled && tick.texture == bonus.evaluateTexture[1]));

		// Saved: the money, the stage's level bits, the next stage unlocked and selected.
		PlayerPrefs.path = PlayerPrefs.path;
		Assert.Equal(1000 + money, PlayerPrefs.GetInt("_MONEY", 0));
		Assert.Equal(7, PlayerPrefs.GetInt("_STAGE_LEVEL_1", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("_STAGE_LEVEL_2", -1));
		Assert.Equal(2, PlayerPrefs.GetInt("_LAST_SELECTED_STAGE", 0));
		Assert.Equal(2, GlobalManager.selectedStage);

		// Going on: through the loading scene to the level menu.
		GameScene.Click(finish.buttons[1].buttonGUITexture);
		Engine.Run(0.2f);
		Assert.Equal(new[] { "kitchen", "UI", "newUI" }, Engine.loadedScenes);
		Assert.False(GlobalManager.restartToPrepare);
	}

	[Fact]
	public void LosingCountsDownTheDieMenuThenShowsLoseAndASecondLossInARowOffersTheStore()
	{
		PlayerPrefs.SetInt("_MONEY", 1000);
		PlayerPrefs.SetInt("_SHOP_INTRO_1", 1);   // the store was offered on this stage before
		GameScene scene = GameScene.Load(1);
		scene.Play();
		GameScene.Fire(true);
		Assert.True(GameScene.RunUntil(() => scene.game.getKillCount == 2, 15));
		GameScene.Fire(false);

		Assert.True(GameScene.RunUntil(() => scene.dieMenu.active, 60));
		Assert.True(scene.player.isDead);
		Assert.True(scene.player.animation.IsPlaying("dead"));
		Assert.Equal(0, Time.timeScale);
		SaveButtonController save = scene.dieMenu.GetComponent<SaveButtonController>();
		Assert.True(GameScene.RunUntil(() => save.timing.enabled, 2));
		Assert.Same(save.timingTextureArray[0], save.timing.texture);
		Engine.Run(1.1f);
		Assert.Same(save.timingTextureArray[1], save.timing.texture);

		// Giving up: LOSE, the score credited as money, no stars, no store yet.
		GameScene.Click(save.buttons[1].buttonGUITexture);
		FinishController finish = scene.finishMenu.GetComponent<FinishController>();
		Assert.True(GameScene.RunUntil(() => finish.moneyText.text != "" && finish.loseTexture.enabled, 3));
		Assert.False(finish.winTexture.enabled);
		Assert.All(finish.star, star => Assert.False(star.enabled));
		Assert.Equal(1000 + scene.game.getScore, GlobalManager.money);
		Assert.Equal("20", finish.moneyText.text);
		Assert.False(scene.storeMenu.active);

		// Restart: through the loading scene to the prepare screen; then a second loss, the countdown left to run out.
		GameScene.Click(finish.buttons[0].buttonGUITexture);
		Engine.Run(0.2f);
		Assert.Equal(new[] { "kitchen", "UI", "newUI" }, Engine.loadedScenes);
		Assert.True(GlobalManager.restartToPrepare);
		scene = GameScene.Load(1);
		scene.Play();
		Assert.True(GameScene.RunUntil(() => scene.finishMenu.active, 60));
		Assert.True(GameScene.RunUntil(() => scene.storeMenu.active, 5));
	}

	[Fact]
	public void AnEnemyOnlySpawnsWhileItsPoolHasAFreeCopy()
	{
		GameScene scene = GameScene.Load(1, enemyPool: 2);
		scene.Play();
		Engine.Run(8);
		Assert.Equal(2, scene.Enemies().Count(e => e.type == EnemyType.candy1));
		Assert.Single(scene.Enemies(), e => e.type == EnemyType.candy4);

		// A copy back in its pool lets round one's third candy1 come.
		scene.Enemies().First(e => e.type == EnemyType.candy1).GetComponent<Health>().OnDamage(1000);
		Assert.True(GameScene.RunUntil(() => scene.Enemies().Count(e => e.type == EnemyType.candy1 && !e.isDead) == 2, 6));
	}

	[Fact]
	public void WithEffectsOffNoMoreThanHalfOfMaxEnemyAmountAreOnTheField()
	{
		Screen.width = 640;   // a small screen turns the effects off
		GameScene scene = GameScene.Load(1, maxEnemies: 6);
		scene.Play();
		Engine.Run(8);
		Assert.Equal(3, scene.Enemies().Count);

		// The dying one still counts until it is taken off the field.
		scene.Enemies()[0].GetComponent<Health>().OnDamage(1000);
		Engine.Run(1.5f);
		Assert.Equal(2, scene.Enemies().Count(e => !e.isDead));
		Assert.True(GameScene.RunUntil(() => scene.Enemies().Count(e => !e.isDead) == 3, 3));
	}

	[Fact]
	public void ATimingStageShowsItsClockAsMinutesAndSecondsAndItsKillsOutOfTheTotal()
	{
		GameScene scene = GameScene.Load(2);   // Stage003: timing, twelve enemies
		scene.Play();
		Assert.Equal("00:00", scene.game.killToShow.text);
		Assert.Equal("000/012", scene.game.timeToShow.text);
		Assert.Equal("00000", scene.game.scoreToShow.text);

		Engine.Run(7.5f);
		Assert.Equal("00:07", scene.game.killToShow.text);
		scene.Enemies()[0].GetComponent<Health>().OnDamage(1000);
		Assert.Equal("001/012", scene.game.timeToShow.text);
		Assert.Equal("00010", scene.game.scoreToShow.text);
	}

	[Fact]
	public void AStageWonAgainPaysHalfOfBonusZeroAndItsLevelBitsAreOred()
	{
		PlayerPrefs.SetInt("_STAGE_LEVEL_1", 3);   // won before, with the health mission
		GameScene scene = GameScene.Load(1);
		scene.Play();
		GameScene.Fire(true);
		Assert.True(GameScene.RunUntil(() => scene.finishMenu.active, 70));
		Engine.Frame();

		// Half of 220 for winning again, 110 for the kills mission, nothing for the health one again.
		Assert.Equal(220, scene.finishMenu.GetComponent<FinishBonusController>().addMoney);
		Assert.Equal(7, GlobalManager.stageLevel[1]);
	}

	[Fact]
	public void TheSceneShowsSeeThroughFurnitureShadowsMuzzleFlashesAndSpinningCoins()
	{
		GameScene scene = GameScene.Load(1, maxEnemies: 0);
		scene.Play();
		PlayerController pc = scene.player;
		// The table on the map's cells x 8..16, z 5..11: the player walks east along its back, where
		// the camera looks down at it over the table, which turns see-through and back.
		ChangeMaterial table = Object.FindObjectsOfType(typeof(ChangeMaterial)).Cast<ChangeMaterial>()
			.Single(c => c.collider.bounds.Contains(new Vector3(12, 1, 8)));
		pc.transform.position = new Vector3(3, 0, 12.2f);
		Input.SetAxis("Horizontal", 1);
		Engine.Frame();
		Assert.Same(table.originMaterial, table.renderer.sharedMaterial);
		Assert.True(GameScene.RunUntil(() => table.renderer.sharedMaterial == table.newMaterial, 3));
		Assert.InRange(pc.transform.position.x, 7.5f, 8);
		Assert.True(GameScene.RunUntil(() => table.renderer.sharedMaterial == table.originMaterial, 3));
		Assert.InRange(pc.transform.position.x, 16.5f, 17);
		// The player's shadow, an object of its own, stays under it.
		Input.SetAxis("Horizontal", 0);
		Engine.Frame();
		Vector3 at = pc.transform.position;
		Assert.Equal(new Vector3(at.x, 0.1f, at.z), pc.shadow.transform.position);

		// The machine gun's flash flickers in size; the candy it kills drops its coins, its shadow sinking with it.
		scene.game.SpawnEnemy(0, at + new Vector3(6, 0, 0));
		AITemplate candy = scene.Enemies()[0];
		candy.SetTreasure(ChestTreasure.Gold);
		GameScene.Fire(true);
		Transform flash = pc.gunWeaponList[9].muzzleFlash.transform;
		Assert.True(GameScene.RunUntil(() => flash.gameObject.active, 1));
		Engine.Frame();
		Assert.NotEqual(Vector3.one, flash.localScale);
		Assert.True(GameScene.RunUntil(() => candy.isDead, 3));
		Assert.True(candy.shadowAnimationController.animation.IsPlaying("shadow_move"));
		GameScene.Fire(false);
		Transform coin = ((CoinRotate)Object.FindObjectOfType(typeof(CoinRotate))).transform;
		Quaternion turned = coin.rotation;
		Engine.Frame();
		Assert.NotEqual(turned, coin.rotation);

		// The bazooka's flash shows, and its muzzle hides after 0.15 s while the flash stays.
		scene = GameScene.Load(1, maxEnemies: 0, menu: () => GlobalManager.selectedGun = 6);
		scene.Play();
		BazookaMuzzleFalshAnimate bazooka = scene.player.gunWeaponList[6].muzzleFlash.GetComponent<BazookaMuzzleFalshAnimate>();
		scene.game.SpawnEnemy(0, new Vector3(0, 0, -9));
		GameScene.Fire(true);
		Assert.True(GameScene.RunUntil(() => bazooka.gameObject.active, 1));
		Engine.Run(0.1f);
		Assert.True(bazooka.muzzle.active);
		Engine.Run(0.1f);
		Assert.True(bazooka.gameObject.active && !bazooka.muzzle.active);
	}
}
