/*
 * These tests check how enemies chase and bite, each kind's special attack, taking hits and dying,
 * and how the boss bar and enemy pooling behave. Spawn loads a stage the first time it is called,
 * brings an enemy in through the game controller and returns it. The tests then advance the engine
 * with Engine.Frame, Engine.Run or GameScene.RunUntil, which waits up to a given number of seconds
 * for a condition. They check results mainly through changes in the player's health, the animation
 * clips that are playing and the objects found in the scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Enemies (issue 10): the chase and the bite, each kind's special, being hit and dying. A stage is
/// played with no rounds of its own (maxEnemies 0); GameController.SpawnEnemy brings each enemy in
/// as a round would. The player stands at the origin; enemies hit for 5 (Difficulty row 0).
/// </summary>
public class EnemyTests : GameTest
{
	/// <summary>
	/// The scene starts null because xUnit builds a new instance of the class for each test. Spawn
	/// loads it on first use, or a test loads its own stage first and Spawn then reuses that stage.
	/// </summary>
	private GameScene scene;

	/// <summary>
	/// Last picks the newest non-tiny enemy of the requested type, so when a pooled enemy is
	/// reused, that same object is returned again.
	/// </summary>
	private AITemplate Spawn(EnemyType type, float x, float z = 0, bool boss = false)
	{
		if (scene == null)
		{
			// The pool holds one copy per kind, and ADeadEnemyCountsOneKillAndGoesBackToItsPool
			// depends on that to get back the very same enemy.
			scene = GameScene.Load(1, enemyPool: 1, maxEnemies: 0);
			scene.Play();
		}
		scene.game.SpawnEnemy((int)type, new Vector3(x, 0, z), boss);
		Engine.Frame();
		return scene.Enemies().Last(e => e.type == type && !e.isTiny);
	}

	private float Health
	{
		get { return scene.player.playerHealth; }
	}

	[Fact]
	public void AnEnemyWalksUpToThePlayerAndBitesOncePerSwingAtItsHitTimeThenBacksOffWhenTooClose()
	{
		AITemplate candy = Spawn(EnemyType.candy1, 10);
		Assert.True(GameScene.RunUntil(() => candy.animation.IsPlaying("attack"), 5));
		// It stops 1 to 3 units short of the player at the origin, having walked in from x = 10.
		Assert.InRange(candy.transform.position.x, 1, 3);

		// Each swing of the attack clip bites once, as it passes hitTimeBegin (0.4).
		int swings = 0, bites = 0;
		bool swinging = false;
		// Health is sampled before each frame, so any drop seen after the frame is one bite. A
		// swing is counted only when the attack clip starts playing after a frame where it was not
		// playing.
		for (float health = Health, end = Time.time + 6; Time.time < end; health = Health)
		{
			Engine.Frame();
			bool playing = candy.animation.IsPlaying("attack");
			swings += playing && !swinging ? 1 : 0;
			swinging = playing;
			if (Health < health)
			{
				bites++;
				Assert.Equal(5, health - Health);
				// The window 0.4 to 0.5 gives one frame of slack after hitTimeBegin.
				Assert.InRange(candy.animation["attack"].normalizedTime, 0.4f, 0.5f);
			}
		}
		// At least three bites must land, and at most one swing may miss. That missing swing is
		// the last one, which can be cut off by the 6-second limit before reaching 0.4. For
		// example, 4 swings with 3 bites passes, but 4 swings with 2 bites fails.
		Assert.InRange(bites, 3, swings);
		Assert.True(swings - bites <= 1);

		// Nearer than its minRange, it steps back facing the player, then bites again.
		candy.minRange = 2;
		Transform player = scene.player.transform;
		// At half a unit from the player, the enemy is well inside minRange 2.
		candy.transform.position = player.position + Vector3.right * 0.5f;
		Assert.True(GameScene.RunUntil(() => candy.transform.position.x - player.position.x > 1.5f, 4));
		// A negative forward.x means it still faces the player, who is at smaller x, while it
		// moves away.
		Assert.True(candy.transform.forward.x < 0);
		float bitten = Health;
		Assert.True(GameScene.RunUntil(() => Health < bitten, 6));
	}

	[Fact]
	public void InAConvoyStageAnEnemyGoesForTheChefWhileThePlayerIsFarAway()
	{
		scene = GameScene.Load(3, maxEnemies: 0);   // Stage004: the chef at (-40, 0, -10)
		scene.Play();
		NPCController chef = (NPCController)Object.FindObjectOfType(typeof(NPCController));
		chef.walkingSpeed = 0;   // it waits for the player
		// The enemy at (-34, 0, -10) is 6 from the chef. The player's distance from it is the
		// square root of 6² + 12², about 13.4, which is beyond the 7 that makes it turn on the
		// player.
		scene.player.transform.position = new Vector3(-40, 0, -22);
		AITemplate candy = Spawn(EnemyType.candy1, -34, -10);
		Assert.True(GameScene.RunUntil(() => chef.health.getHealth < 300, 10));
		// The chef was hit and the player still has full health, so the enemy attacked the chef
		// only.
		Assert.Equal(120, Health);

		// The player comes within 7 of it: it turns on the player.
		scene.player.transform.position = candy.transform.position - Vector3.forward * 3;
		Assert.True(GameScene.RunUntil(() => Health < 120, 10));
	}

	[Theory]
	[InlineData(EnemyType.banana, 2, 1)]
	[InlineData(EnemyType.broccoli, 6, 6)]
	public void TheBananaFiresPairsOfBulletsAndTheBroccoliAFanOfSix(EnemyType type, int bullets, int directions)
	{
		Spawn(type, 6);
		Assert.True(GameScene.RunUntil(() => Object.FindObjectOfType(typeof(MachineBullet)) != null, 10));
		Object[] shot = Object.FindObjectsOfType(typeof(MachineBullet));
		Assert.Equal(bullets, shot.Length);
		// Distinct compares exact forward vectors. The banana's pair shares one direction, while
		// the broccoli's six bullets each have their own.
		Assert.Equal(directions, shot.Select(b => ((MachineBullet)b).transform.forward).Distinct().Count());
		Assert.True(GameScene.RunUntil(() => Health < 120, 2));
	}

	[Fact]
	public void ThePineappleLobsGrenadesThatBlastWhereTheyLandAndBlastsRoundItselfWhenItDies()
	{
		AITemplate ananas = Spawn(EnemyType.ananas, 6);
		Assert.True(GameScene.RunUntil(() => Object.FindObjectOfType(typeof(GrenadeBullet)) != null, 10));
		Transform grenade = ((GrenadeBullet)Object.FindObjectOfType(typeof(GrenadeBullet))).transform;
		float top = 0;
		Vector3 landed = Vector3.zero;
		// Each call raises top to the highest height seen so far and keeps the latest position.
		// When the grenade turns inactive, landed holds where it ended.
		Assert.True(GameScene.RunUntil(() =>
		{
			top = Mathf.Max(top, grenade.position.y);
			landed = grenade.position;
			return !grenade.gameObject.active;
		}, 3));
		Assert.True(top > 4);
		Assert.Contains(Object.FindObjectsOfType(typeof(ExplosionController)), e => (((ExplosionController)e).transform.position - landed).magnitude < 0.5f);
		// The 115 is 120 less one hit of 5, so exactly one blast or bite reached the player.
		Assert.Equal(115, Health);

		// Killed, it sinks for deadTime (2 s), then blasts all within twice its special range (8).
		float health = Health;
		ananas.GetComponent<Health>().OnDamage(1000);
		// At 1.9 seconds, just under deadTime, nothing must have hit the player yet. The blast
		// must then come within the next half second, and it reaches the player 6 away, inside the
		// range of 8.
		Engine.Run(1.9f);
		Assert.Equal(health, Health);
		Assert.True(GameScene.RunUntil(() => Health < health, 0.5f));
		Assert.False(ananas.gameObject.active);
	}

	[Fact]
	public void TheHamburgerSmashesRoundItselfShakingTheScreenAndCharges()
	{
		AITemplate burger = Spawn(EnemyType.hamburger, 6);
		Transform camera = scene.cameraFollow.transform;
		burger.hasDashAttack = false;   // one move at a time,
		burger.attackRange = 0;   // and no bites between them
		Assert.True(GameScene.RunUntil(() => burger.animation.IsPlaying("special_attack"), 30));
		Assert.True(burger.isInvincible);
		float health = Health;
		Assert.True(GameScene.RunUntil(() => Health < health, 2));
		Engine.Frame();
		// The camera being off its usual follow position behind the player shows the shake.
		Assert.NotEqual(scene.player.transform.position - scene.cameraFollow.distance, camera.position);
		// An AutoDestruct effect within 1 unit of the hamburger marks the smash.
		Assert.Contains(Object.FindObjectsOfType(typeof(AutoDestruct)), a => (((AutoDestruct)a).transform.position - burger.transform.position).magnitude < 1);

		// The charge: it gets ready, then rushes on, hitting the player once.
		burger.hasDashAttack = true;
		burger.hasSpecialAttack = false;
		burger.attackRange = 3;
		Assert.True(GameScene.RunUntil(() => burger.animation.IsPlaying("prepare"), 30));
		Assert.True(GameScene.RunUntil(() => burger.animation.IsPlaying("dash_attack"), 2));
		health = Health;
		// The distance is measured from where the dash starts. The hamburger stays invincible
		// until the dash ends, so waiting for that covers the whole rush.
		Vector3 from = burger.transform.position;
		Assert.True(GameScene.RunUntil(() => !burger.isInvincible, 3));
		Assert.True((burger.transform.position - from).magnitude > 4);
		// Exactly 5 lost means the rush hit the player once.
		Assert.Equal(health - 5, Health);
	}

	[Fact]
	public void TheAubergineBossSplitsIntoFiveTinyOnesWhenItDies()
	{
		AITemplate aubergine = Spawn(EnemyType.aubergine, 10);
		aubergine.GetComponent<Health>().OnDamage(1000);
		Engine.Run(1.9f);
		// No tiny ones may appear before deadTime.
		Assert.DoesNotContain(scene.Enemies(), e => e.isTiny);
		Assert.True(GameScene.RunUntil(() => scene.Enemies().Count(e => e.isTiny) == 5, 0.5f));
		// Every piece lands within 3 units of where the boss was spawned, at (10, 0, 0).
		Assert.All(scene.Enemies().Where(e => e.isTiny), e => Assert.InRange((e.transform.position - new Vector3(10, 0, 0)).magnitude, 0, 3));
		Assert.False(aubergine.gameObject.active);
		Assert.True(GameScene.RunUntil(() => Health < 120, 10));
	}

	[Fact]
	public void TheMaizeSlashesWithItsTrailOn()
	{
		// Spawn returns the base type, and the cast reaches the maize's trail.
		AIMaize maize = (AIMaize)Spawn(EnemyType.maize, 10);
		Assert.False(maize.trail.emit);
		Assert.True(GameScene.RunUntil(() => maize.animation.IsPlaying("attack"), 5));
		Assert.True(maize.trail.emit);
		Assert.True(GameScene.RunUntil(() => Health < 120, 2));
		Assert.True(GameScene.RunUntil(() => !maize.trail.emit, 3));
	}

	[Theory]
	[InlineData(ChestTreasure.Bullets, typeof(ItemBullets))]
	[InlineData(ChestTreasure.Health, typeof(ItemHealth))]
	[InlineData(ChestTreasure.Super, typeof(ItemWS))]
	[InlineData(ChestTreasure.Gold, typeof(ItemCoin))]
	public void AHitEnemyPlaysItsHitClipAndAtZeroHealthDiesDroppingWhatItCarried(ChestTreasure treasure, System.Type item)
	{
		AITemplate candy = Spawn(EnemyType.candy1, 10);
		candy.SetTreasure(treasure);
		Health health = candy.GetComponent<Health>();
		health.OnDamage(10);   // a bullet
		Engine.Frame();
		Assert.True(candy.animation.IsPlaying("attacked"));
		// This shows the candy has 100 health at first and one bullet of 10 took it to 90.
		Assert.Equal(90, health.getHealth);

		health.OnDamage(100, false, false);   // a blow
		// A blow that goes past the remaining health kills at once, counting the kill and dropping
		// the treasure in the same call, before any frame runs.
		Assert.True(candy.isDead);
		Assert.Equal(1, scene.game.getKillCount);
		Assert.Contains(Object.FindObjectsOfType(item), i => (((Component)i).transform.position - candy.transform.position).magnitude < 4);
		Engine.Run(0.5f);
		Assert.True(candy.animation.IsPlaying("death"));
	}

	[Fact]
	public void ADeadEnemyCountsOneKillAndGoesBackToItsPool()
	{
		AITemplate candy = Spawn(EnemyType.candy1, 10);
		GameObject copy = candy.entity.gameObject;
		Health health = candy.GetComponent<Health>();
		health.OnDamage(1000);
		Engine.Run(1);
		// This hit comes after the enemy is dead. The kill count stays 1, so a second death is not
		// counted.
		health.OnDamage(1000);   // hit again while it sinks
		Assert.Equal(1, scene.game.getKillCount);
		Assert.Equal("00010", scene.game.scoreToShow.text);
		// It is deactivated within 2.5 seconds of death in total.
		Assert.True(GameScene.RunUntil(() => !copy.active, 1.5f));
		Assert.Equal(1, scene.game.getKillCount);

		// The pool's one copy comes back whole for the next spawn.
		Assert.Same(candy, Spawn(EnemyType.candy1, -10));
		Assert.True(copy.active && !candy.isDead);
		// The reused copy is active again, alive and back at its full 100 health.
		Assert.Equal(100, health.getHealth);
	}

	[Fact]
	public void TheBossHealthBarFollowsTheBossAndShrinksAsItIsHit()
	{
		scene = GameScene.Load(5, maxEnemies: 0);   // Stage006: a boss stage
		GUITexture back = scene.game.bossHealthBarBackground, fore = scene.game.bossHealthBarForeground;
		// The insets are set before Play, and the widths checked later come from the game, not
		// from these values.
		back.pixelInset = new Rect(0, 0, 100, 12);
		fore.pixelInset = new Rect(0, 0, 96, 8);
		scene.Play();
		AITemplate boss = Spawn(EnemyType.broccoli, 10, boss: true);
		Assert.True(back.enabled && fore.enabled);
		Engine.Run(1);
		// Both bars are centred on the screen point 4 units above the boss, and the background's
		// bottom edge sits on that point.
		Vector3 above = Camera.main.WorldToScreenPoint(boss.transform.position + Vector3.up * 4);
		Assert.Equal(above.x, back.pixelInset.x + back.pixelInset.width / 2, 2);
		Assert.Equal(above.y, back.pixelInset.y, 2);
		Assert.Equal(above.x, fore.pixelInset.x + fore.pixelInset.width / 2, 2);
		Assert.Equal(192, fore.pixelInset.width, 2);

		Health health = boss.GetComponent<Health>();
		health.OnDamage(health.getMaxHealth / 4);
		Engine.Frame();
		// Taking a quarter of the boss's health shrinks the foreground from 192 to 192 × 3/4 =
		// 144, while the background keeps its width of 200.
		Assert.Equal(144, fore.pixelInset.width, 2);
		Assert.Equal(200, back.pixelInset.width, 2);
		health.OnDamage(health.getMaxHealth);
		Engine.Frame();
		Assert.False(back.enabled || fore.enabled);
	}
}
