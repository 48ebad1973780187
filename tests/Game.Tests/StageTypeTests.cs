/*
 * Plays stages of each type from their stage data through GameScene and GameController, and checks
 * the rules they depend on. Hold advances play one second at a time, kills every enemy that has
 * been present since an earlier frame, and stops when its condition holds or real time runs out.
 * All, OnScreen and DangerIndicators read the state of the scene. Tests share state through
 * PlayerPrefs, GlobalManager.money and the player's win and fail flags. The last test reaches the
 * private GetFreePosition through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The stage types (issue 11) played from the stage data through GameController: defense, timing,
/// convoy, collection, boss and both endless modes; then the rules they rest on.
/// </summary>
public class StageTypeTests : GameTest
{
	// Runs second by second until done holds (false if it does not come in time), each second
	// killing, through their health, the enemies that have been on the field for a frame, as the
	// player's gun would; each runs with every second.
	private static bool Hold(GameScene scene, Func<bool> done, float seconds, Action each = null)
	{
		// The limit is set once and measured in realtimeSinceStartup, while the stage timings
		// below are checked against Time.time.
		for (float end = Time.realtimeSinceStartup + seconds; !done(); )
		{
			if (Time.realtimeSinceStartup > end)
				return false;
			foreach (AITemplate enemy in scene.Enemies().Where(e => !e.isDead && e.entity.createdTime < Time.time))
				enemy.GetComponent<Health>().OnDamage(100000);
			each?.Invoke();
			// Advances at most one second and stops early once done holds, so the loop tests done
			// again straight away.
			GameScene.RunUntil(done, 1);
		}
		return true;
	}

	private static T[] All<T>() where T : Object
	{
		// Unity's FindObjectsOfType returns only active objects, so this snapshot leaves out
		// objects that are already deactivated.
		return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	private static bool OnScreen(float x, float y)
	{
		// The bounds are strict, so a point exactly on a screen edge counts as off screen.
		return x > 0 && x < Screen.width && y > 0 && y < Screen.height;
	}

	private static IndicatorTransformController[] DangerIndicators()
	{
		// The tests read index i as danger position i.
		return All<IndicatorTransformController>().Where(i => i.name.StartsWith("Danger")).ToArray();
	}

	[Fact]
	public void DefenseTheChefStandsTheRoundsComeFromTheirDangerSpotsItsBarFollowsItAndOutlastingTheLimitWins()
	{
		GameScene scene = GameScene.Load(0);   // Stage001: the chef at (0, 0, -6); rounds at 1 s (position 0), 15 s (1), 30 s (2), 45 s (0); 60 s
		scene.Play();
		NPCController npc = All<NPCController>().Single();
		// In defense the chef stands still: its NPCController is disabled.
		Assert.False(npc.enabled);
		IndicatorTransformController[] danger = DangerIndicators();
		// The first round, from position 0, comes at 1 s, so only its danger indicator shows
		// within 3 s.
		Assert.True(GameScene.RunUntil(() => danger[0].isVisible, 3));
		Assert.False(danger[1].isVisible || danger[2].isVisible || danger[3].isVisible);
		Assert.True(GameScene.RunUntil(() => scene.Enemies().Count == 4, 5));
		// All four enemies arrive within 8 of (-30, 0, 20), position 0's spot.
		Assert.All(scene.Enemies(), e => Assert.InRange((e.transform.position - new Vector3(-30, 0, 20)).magnitude, 0, 8));

		// The chef's health bar stands over the chef; off screen it goes to the edge with the arrow.
		Vector3 chef = Camera.main.WorldToScreenPoint(npc.transform.position);
		Assert.True(scene.game.foregroundHealthBar.enabled);
		// The bar stays within 40 pixels of the chef's screen x.
		Assert.InRange(scene.game.backgroundHealthBar.pixelInset.x - chef.x, -40, 40);
		Assert.False(scene.game.arrowIndicator.isVisible);
		// With the player at (50, 0, 40), the chef is off screen a second later, so the arrow
		// shows and the bar is pulled back onto the screen.
		scene.player.transform.position = new Vector3(50, 0, 40);
		Engine.Run(1);
		chef = Camera.main.WorldToScreenPoint(npc.transform.position);
		Assert.False(OnScreen(chef.x, chef.y));
		Assert.True(scene.game.arrowIndicator.isVisible);
		Rect bar = scene.game.backgroundHealthBar.pixelInset;
		Assert.True(scene.game.backgroundHealthBar.enabled && OnScreen(bar.x, bar.y));

		Assert.True(Hold(scene, () => scene.player.isMissionWin, 70));
		// Outlasting the 60 s limit wins; the range allows for Hold's one-second steps.
		Assert.InRange(Time.time, 61, 64);
		Assert.False(npc.health.dead);
	}

	[Fact]
	public void TimingKillsCountAgainstTheTotalArrowsPointAtTheLastEnemiesAndTheClockStopsAtTheEnd()
	{
		GameScene scene = GameScene.Load(2);   // Stage003: twelve enemies in rounds at 1, 15 and 30 s
		scene.Play();
		// After 8 kills, the test waits for the last round's four enemies to be present.
		Assert.True(Hold(scene, () => scene.game.getKillCount == 8, 40));
		Assert.True(GameScene.RunUntil(() => scene.Enemies().Count(e => !e.isDead && e.entity.createdTime < Time.time) == 4, 20));
		scene.Enemies().First(e => !e.isDead).GetComponent<Health>().OnDamage(100000);
		// timeToShow holds the kill tally as three-digit killed/total, so the ninth kill reads
		// 009/012.
		Assert.Equal("009/012", scene.game.timeToShow.text);
		// The last ones get their arrows while off screen.
		Assert.True(GameScene.RunUntil(() => scene.Enemies().Count == 3 && scene.Enemies().Any(e => e.entity.indicator.isVisible)
			&& scene.Enemies().All(e => e.entity.indicator.isVisible != e.entity.entityRenderer.isVisible), 5));
		scene.Enemies().ForEach(e => e.GetComponent<Health>().OnDamage(100000));
		string clock = scene.game.killToShow.text;
		Assert.True(GameScene.RunUntil(() => scene.player.isMissionWin, 5));
		Engine.Run(2);
		Assert.Equal("012/012", scene.game.timeToShow.text);
		// killToShow holds the clock, which stops at the win: the value read at the last kill is
		// still shown two seconds after the win.
		Assert.Equal(clock, scene.game.killToShow.text);
	}

	[Fact]
	public void ConvoyTheChefWalksTheNodesUnlocksTheChestWhileHitsSlowItIsHealedAndReachingTheLastNodeWins()
	{
		GameScene scene = GameScene.Load(3);   // Stage004: the chef at (-40, 0, -10); nodes at x -20, the chest at 0, nodes at 20 and 40
		scene.Play();
		NPCController npc = All<NPCController>().Single();
		BigChest chest = All<BigChest>().Single();
		// Each second the player is placed 3 in z from the chef, so the chef keeps walking.
		Action follow = () => scene.player.transform.position = npc.transform.position + new Vector3(0, 0, 3);
		Assert.True(Hold(scene, () => chest.enabled, 20, follow));
		float start = Time.time;
		// The chef stops at x 0, where the chest is, and the unlock bar appears.
		Assert.InRange(npc.transform.position.x, -1, 1);   // in front of the chest
		Assert.True(scene.game.chestBarForeground.enabled);
		Assert.True(Hold(scene, () => Time.time > start + 5, 6, follow));
		for (int i = 0; i < 3; i++)
			npc.health.OnDamage(30);   // each hit sets the unlock back 0.3 s
		Assert.True(Hold(scene, () => chest.animation.IsPlaying("Characters_player_effect"), 12, follow));
		// Three hits add 0.9 s to an unlock of about 15 s, giving 15.85 to 15.95 s from the start.
		Assert.InRange(Time.time - start, 15.85f, 15.95f);
		Assert.True(GameScene.RunUntil(() => All<ItemCoin>().Length > 0, 1));
		// After the 90 damage, the chef is healed back to 300.
		Assert.True(Hold(scene, () => npc.health.getHealth == 300, 5, follow));
		Assert.True(Hold(scene, () => scene.player.isMissionWin, 20, follow));
		// Reaching the last node, at x 40, wins.
		Assert.InRange(npc.transform.position.x, 39, 41);
	}

	[Fact]
	public void CollectionStandingByAChestOpensItItsSnailsWinAndAnArrowPointsAtTheNearestChestWhenFewAreLeft()
	{
		GameScene scene = GameScene.Load(4);   // Stage005: three snails in nine chests within (-40..40, -30..30)
		// A background bar 100 wide makes the foreground width read as a percentage.
		scene.game.chestBarBackground.pixelInset = new Rect(0, 0, 100, 10);
		scene.Play();
		BigChest[] chests = All<BigChest>();
		Assert.Equal(9, chests.Length);
		Assert.All(chests, c => Assert.True(Mathf.Abs(c.transform.position.x) <= 40 && Mathf.Abs(c.transform.position.z) <= 30));
		// Each pass opens the nearest chest that is still active and collects any snail it drops,
		// until the win.
		for (int opened = 0; !scene.player.isMissionWin; opened++)
		{
			if (opened <= 4)
				Assert.Equal(opened == 4, scene.game.arrowIndicator.isVisible);   // shown once five are left, the nearest off screen
			BigChest chest = chests.Where(c => c.gameObject.active).OrderBy(c => (c.transform.position - scene.player.transform.position).sqrMagnitude).First();
			// Standing 3 to the side of a chest starts its unlock.
			scene.player.transform.position = chest.transform.position + new Vector3(3, 0, 0);
			Engine.Run(2);
			// After 2 s the bar is about 40 of 100, which puts the whole unlock at about 5 s.
			Assert.InRange(scene.game.chestBarForeground.pixelInset.width, 38, 42);
			Assert.True(Hold(scene, () => !chest.gameObject.active, 5));
			// killToShow counts the opened chests out of nine.
			Assert.Equal((opened + 1) + "/9", scene.game.killToShow.text);
			foreach (ItemGoldenSnail snail in All<ItemGoldenSnail>())
			{
				scene.player.transform.position = snail.transform.position;
				// Standing on each snail for 1.2 s collects it.
				Engine.Run(1.2f);
			}
			// The player goes back to the origin, so the next nearest chest is measured from
			// there.
			scene.player.transform.position = Vector3.zero;
			Engine.Run(0.5f);
		}
		// timeToShow counts the snails, three of three.
		Assert.Equal("3/3", scene.game.timeToShow.text);
	}

	[Fact]
	public void BossTheBossComesWithItsBarAndIndicatorTheAubergineSplitsAndKillingEveryBossWins()
	{
		GameScene scene = GameScene.Load(17);   // Stage018: candies and apples at 1 s, the aubergine boss at 8 s
		scene.Play();
		// The tally starts at 0/1, for the one boss announced.
		Assert.Equal("0/1", scene.game.timeToShow.text);
		Assert.True(GameScene.RunUntil(() => scene.Enemies().Any(e => e.isBoss), 12));
		AITemplate boss = scene.Enemies().Single(e => e.isBoss);
		Assert.Equal(EnemyType.aubergine, boss.type);
		Assert.True(scene.game.bossHealthBarForeground.enabled);
		Assert.True(GameScene.RunUntil(() => boss.entity.indicator.isVisible, 2));
		// The boss's indicator uses bossIndicatorMat, not an ordinary enemy's material.
		Assert.Same(scene.game.bossIndicatorMat, boss.entity.indicator.contentGuitexture.sharedMaterial);

		boss.GetComponent<Health>().OnDamage(100000);
		// Killing the aubergine gives five tiny pieces that count as bosses, so the tally becomes
		// 1/6 and the boss bar goes away.
		Assert.True(GameScene.RunUntil(() => scene.game.timeToShow.text == "1/6", 5));
		Assert.False(scene.game.bossHealthBarForeground.enabled);
		Assert.Equal(5, scene.Enemies().Count(e => e.isTiny && e.entity.isBoss));
		Engine.Frame();
		scene.Enemies().Where(e => e.isTiny).ToList().ForEach(e => e.GetComponent<Health>().OnDamage(100000));
		Assert.True(GameScene.RunUntil(() => scene.player.isMissionWin, 5));
		Assert.Equal("6/6", scene.game.timeToShow.text);
	}

	[Fact]
	public void EndlessOneWavesComeFromTheEndlessDataEachFinishedWaveBanksDeathEndsTheRunAndTheRunsScoreIsBankedExactly()
	{
		// Starting money at 1000 makes each banked amount exactly measurable.
		PlayerPrefs.SetInt("_MONEY", 1000);
		GameScene scene = GameScene.Load(0, endless: true);
		scene.Play();
		GUIText wave = scene.game.waveTextCustomFont.guiText;
		// Wave 1 is announced at once, and the wave counter shows 001.
		Assert.True(GameScene.RunUntil(() => wave.text == "Wave 1", 0.1f));
		Assert.Equal("001", scene.game.curWaveCustomFont.text);
		// Weapon boxes at the hint lights.
		Assert.True(GameScene.RunUntil(() => All<ItemWeapon>().Length == 2, 2));
		// Two weapon boxes stand at x -20 and 20, where the hint lights show.
		Assert.Equal(new[] { -20f, 20f }, All<ItemWeapon>().Select(w => w.transform.position.x).OrderBy(x => x));
		Assert.All(All<HintLightAnimate>(), h => Assert.True(h.hintTexture.enabled));

		Assert.True(Hold(scene, () => wave.text == "Wave Finish", 90));
		int banked = scene.game.getScore;
		// Finishing a wave adds the score so far to the money straight away.
		Assert.Equal(1000 + banked, GlobalManager.money);
		Assert.True(Hold(scene, () => wave.text == "Wave 2", 10));
		// The best wave is saved as 2 once wave 2 starts.
		Assert.Equal(2, PlayerPrefs.GetInt("_ENDLESS1_BEST_WAVE", 0));
		Assert.True(Hold(scene, () => scene.game.getScore > banked, 20));

		scene.player.GetComponent<PlayerHealth>().OnDamage(100000);
		// In endless mode death opens the endless finish menu instead of the die menu.
		Assert.True(GameScene.RunUntil(() => scene.endlessFinishMenu.active, 5));
		Assert.False(scene.dieMenu.active);
		Engine.Frame();
		EndlessFinishButtonController finish = scene.endlessFinishMenu.GetComponent<EndlessFinishButtonController>();
		Assert.Equal("2", finish.bestWaveText.text);
		Assert.Equal("2", finish.curWaveText.text);
		Assert.Equal(scene.game.getScore.ToString(), finish.moneyText.text);
		Assert.Equal(scene.game.getKillCount.ToString(), finish.killText.text);
		Assert.Equal(scene.game.getKillCount, PlayerPrefs.GetInt("_ENDLESS1_KILL_AMOUNT", 0));
		// At the end the money is 1000 plus the whole score, so wave 1's banked part is not
		// counted twice.
		Assert.Equal(1000 + scene.game.getScore, GlobalManager.money);
	}

	[Fact]
	public void EndlessTwoRepeatsTheStagesRoundsAndTheRunsScoreIsCreditedAtTheEnd()
	{
		PlayerPrefs.SetInt("_MONEY", 1000);
		GameScene scene = GameScene.Load(1, endless: true);   // StageEndless2: rounds led by four candy1, candy3, candy4, then three apples and a maize
		scene.Play();
		List<(AITemplate, float)> spawned = new List<(AITemplate, float)>();
		// Records each enemy once, with its creation time, so the order in which types first
		// appear can be checked.
		Action record = () => scene.Enemies().ForEach(e => { if (!spawned.Contains((e, e.entity.createdTime))) spawned.Add((e, e.entity.createdTime)); });
		// More than four candy1 means the first round has started again.
		Assert.True(Hold(scene, () => spawned.Count(s => s.Item1.type == EnemyType.candy1) > 4, 60, record));
		List<EnemyType> types = spawned.Select(s => s.Item1.type).ToList();
		int[] first = new[] { EnemyType.candy1, EnemyType.candy3, EnemyType.candy4, EnemyType.maize }.Select(t => types.IndexOf(t)).ToArray();
		// The first candy1, candy3, candy4 and maize appear in that order.
		Assert.Equal(first.OrderBy(i => i), first);
		Assert.True(first[0] == 0 && types.LastIndexOf(EnemyType.candy1) > first[3]);   // then round one again
		scene.player.GetComponent<PlayerHealth>().OnDamage(100000);
		Assert.True(GameScene.RunUntil(() => scene.endlessFinishMenu.active, 5));
		Engine.Frame();
		EndlessFinishButtonController finish = scene.endlessFinishMenu.GetComponent<EndlessFinishButtonController>();
		// Endless two stays on wave 1 and credits the whole score only when the run ends.
		Assert.Equal("1", finish.curWaveText.text);
		Assert.Equal(1000 + scene.game.getScore, GlobalManager.money);
	}

	[Fact]
	public void TheBestWaveAndKillCountAreKeptOnlyWhenHigher()
	{
		// The saved best wave of 5 beats this run's, while the saved kill amount of 1 is below the
		// 3 or more kills reached here.
		PlayerPrefs.SetInt("_ENDLESS1_BEST_WAVE", 5);
		PlayerPrefs.SetInt("_ENDLESS1_KILL_AMOUNT", 1);
		GameScene scene = GameScene.Load(0, endless: true);
		scene.Play();
		Assert.True(Hold(scene, () => scene.game.getKillCount >= 3, 20));
		scene.player.GetComponent<PlayerHealth>().OnDamage(100000);
		Assert.True(GameScene.RunUntil(() => scene.endlessFinishMenu.active, 5));
		Engine.Frame();
		Assert.Equal("5", scene.endlessFinishMenu.GetComponent<EndlessFinishButtonController>().bestWaveText.text);
		// The best wave keeps 5, and the kill amount takes the run's higher count.
		Assert.Equal(5, PlayerPrefs.GetInt("_ENDLESS1_BEST_WAVE", 0));
		Assert.Equal(scene.game.getKillCount, PlayerPrefs.GetInt("_ENDLESS1_KILL_AMOUNT", 0));
	}

	[Theory]
	[InlineData(0)]   // defense
	[InlineData(3)]   // convoy
	public void TheChefsDeathFailsTheMissionTheCameraGoesToItThenTheFinishScreenShowsLose(int stage)
	{
		GameScene scene = GameScene.Load(stage);
		scene.Play();
		Engine.Run(3);
		NPCController npc = All<NPCController>().Single();
		// The chef's death fails the mission at once and turns the camera to the chef.
		npc.health.OnDamage(1000);
		Assert.True(scene.player.isFail);
		Assert.Same(npc.transform, scene.cameraFollow.target);
		FinishController finish = scene.finishMenu.GetComponent<FinishController>();
		// The finish screen fills in the money and shows the lose texture, not the win texture.
		Assert.True(GameScene.RunUntil(() => finish.moneyText.text != "" && finish.loseTexture.enabled, 5));
		Assert.False(finish.winTexture.enabled);
	}

	[Fact]
	public void ACollectionChestsUnlockStartsAgainWhenThePlayerWalksAway()
	{
		GameScene scene = GameScene.Load(4);
		scene.game.chestBarBackground.pixelInset = new Rect(0, 0, 100, 10);
		scene.Play();
		BigChest chest = All<BigChest>().OrderBy(c => c.transform.position.sqrMagnitude).First();
		scene.player.transform.position = chest.transform.position + new Vector3(3, 0, 0);
		Engine.Run(3);
		// After 3 s by the chest, the bar reads about 60 of 100.
		Assert.InRange(scene.game.chestBarForeground.pixelInset.width, 58, 62);
		scene.player.transform.position = Vector3.zero;
		Engine.Frame();
		// Walking away hides the bar a frame later.
		Assert.False(scene.game.chestBarForeground.enabled);
		scene.player.transform.position = chest.transform.position + new Vector3(3, 0, 0);
		Engine.Run(3);
		// Coming back starts the unlock from zero: after 3 s the bar reads about 60 again, and the
		// chest opens only within the 2.1 s after that.
		Assert.InRange(scene.game.chestBarForeground.pixelInset.width, 58, 62);
		Assert.False(chest.animation.IsPlaying("Characters_player_effect"));
		Assert.True(GameScene.RunUntil(() => chest.animation.IsPlaying("Characters_player_effect"), 2.1f));
	}

	[Fact]
	public void ADefenseRoundSentToTheLastOfFourPositionsComesFromThere()
	{
		string stage = System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Stage001"));
		// Changes the second number of the round's line, its position, from 0 to 3 before the
		// stage loads.
		Resources.Register("Stage001", new TextAsset(stage.Replace("\n1 0 3 0", "\n1 3 3 0")));
		GameScene scene = GameScene.Load(0);
		scene.Play();
		IndicatorTransformController[] danger = DangerIndicators();
		Assert.True(GameScene.RunUntil(() => scene.Enemies().Count == 4, 5));
		Assert.True(danger[3].isVisible);
		// The round's four enemies now come within 10 of (-30, 0, -20), position 3's spot, and its
		// danger indicator shows.
		Assert.All(scene.Enemies(), e => Assert.InRange((e.transform.position - new Vector3(-30, 0, -20)).magnitude, 0, 10));
	}

	[Fact]
	public void AnEndlessStagesFreeSpotsKeepClearOfEveryWeaponBox()
	{
		GameScene scene = GameScene.Load(0, endless: true);
		scene.Play();
		// Spots within 10 of (10, 0, 0), as for bullets dropped by a player there, near the box at (20, 0, -10).
		MethodInfo free = typeof(GameController).GetMethod("GetFreePosition", BindingFlags.NonPublic | BindingFlags.Instance);
		for (int i = 0; i < 40; i++)
		{
			// Forty draws of spots within 10 of (10, 0, 0).
			Vector3 spot = (Vector3)free.Invoke(scene.game, new object[] { new Vector3(10, 0, 0), 10f });
			// Each spot differs by more than 3 in x from both boxes' x, and by more than 3 in z
			// from -10.
			Assert.All(new[] { -20f, 20f }, x => Assert.True(Mathf.Abs(spot.x - x) > 3 && Mathf.Abs(spot.z + 10) > 3));
		}
	}
}
