/*
 * Exercises the player by loading a stage scene, feeding it simulated input (axes, mouse position,
 * touches and clicks on GUI buttons), stepping the engine by frames or seconds, and then checking
 * the player, the enemies a test placed, the ammo and durability counters, animation clips and GUI
 * state. Every test calls Begin first, which fills the scene and pc fields that all the helpers
 * read, so any PlayerPrefs a test sets must be written before that call. Enemy and the spawn calls
 * put targets at known points, and WalkTo, Click and Finger turn a wanted move or tap into the
 * input the scene reads.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's jobs (issue 9): moving, aiming, firing each kind of gun, melee combos, switching,
/// items, the super attack, getting hurt and the Android controls; then the rules they rest on.
/// Stage002 (survive) with nothing spawning but the enemies a test places; guns and melee weapons
/// by GameScene's index (gun 0 revolver, 1 double revolver, 2 machine gun, 4 shotgun, 6 bazooka;
/// melee 7 slash, 2 double slash, 3 prick, 4 hammer, 5 pan). Character 1: 120 health; weapons'
/// durability 200; a candy has 100 health, a gun shot does 22, a melee hit 52, 52 and 78.
/// </summary>
public class PlayerTests : GameTest
{
	private GameScene scene;
	private PlayerController pc;

	/// <summary>
	/// Gun 9 and melee 7 are the defaults the rest of the file assumes, as the gun9_ clips and
	/// meleeWeaponList[7] show. Endless loads scene 0 in endless mode, otherwise scene 1;
	/// maxEnemies 0 keeps the stage from spawning, so the only enemies are those a test places.
	/// </summary>
	private void Begin(int gun = 9, int melee = 7, bool endless = false)
	{
		// Written before the load, since the player that GameScene.Load builds is checked with
		// these weapons right after.
		PlayerPrefs.SetInt("_LAST_SELECTED_GUN", gun);
		PlayerPrefs.SetInt("_LAST_SELECTED_MELEE", melee);
		scene = GameScene.Load(endless ? 0 : 1, endless, maxEnemies: 0);
		scene.Play();
		pc = scene.player;
	}

	// A candy placed at (x, 0, z) as the stage places its enemies, with times its usual health.
	private Health Enemy(float x, float z, float times = 1)
	{
		Vector3 at = new Vector3(x, 0, z);
		scene.game.SpawnEnemy(0, at);
		// The new enemy is picked out by exact equality with its spawn point, so each spawn point
		// in a test has to be distinct.
		Health health = scene.Enemies().First(e => e.transform.position == at).GetComponent<Health>();
		// Restart scales the usual 100 health: times 10 gives the 1000 that the melee tests count
		// down from.
		health.Restart(times);
		return health;
	}

	private void Click(int button)
	{
		// Button 1 is the gun and melee switch and button 2 the super button in the tests below.
		GameScene.Click(scene.mainGUI.GetComponent<GameButtonController>().buttons[button].buttonGUITexture);
	}

	// Walks the player by the keys up to a point on the floor and stops there.
	private void WalkTo(float x, float z)
	{
		// The direction is fixed at the start, so the walk is one straight line and nothing in the
		// way is steered round.
		Vector3 way = (new Vector3(x, 0, z) - pc.transform.position).normalized;
		Input.SetAxis("Horizontal", way.x);
		Input.SetAxis("Vertical", way.z);
		// Stops once the point lies less than 0.3 ahead along the starting direction, which also
		// holds after an overshoot; after 10 s it gives up without failing, so callers check the
		// outcome themselves.
		GameScene.RunUntil(() => Vector3.Dot(new Vector3(x, 0, z) - pc.transform.position, way) < 0.3f, 10);
		Input.SetAxis("Horizontal", 0);
		Input.SetAxis("Vertical", 0);
	}

	private static Touch Finger(int id, TouchPhase phase, GUIElement on, float dx = 0, float dy = 0)
	{
		// dx and dy run from -1 to 1 across the element with 0 at its centre: dx 0.9 puts the
		// touch at r.x + 0.95 r.width, near the right edge, and dy 0.9 near the top.
		Rect r = on.GetScreenRect();
		return new Touch { fingerId = id, phase = phase, position = new Vector2(r.x + r.width * (1 + dx) / 2, r.y + r.height * (1 + dy) / 2) };
	}

	[Fact]
	public void TheKeysMoveAndTurnThePlayerWithTheRunClipUntilItIsDead()
	{
		Begin();
		Input.SetAxis("Horizontal", 1);
		Engine.Run(1);
		// A second at full axis must cover between 5 and 7 units.
		Assert.InRange(pc.transform.position.x, 5, 7);
		Assert.True(pc.transform.forward.x > 0.99f);
		Assert.True(pc.animation.IsPlaying("gun9_run"));

		Input.SetAxis("Horizontal", 0);
		Engine.Run(0.5f);
		Assert.False(pc.animation.IsPlaying("gun9_run"));
		Assert.True(pc.animation.IsPlaying("gun9_idle"));

		// 1000 damage exceeds the 120 health, killing the player; the input pushed afterwards must
		// no longer move it.
		pc.GetComponent<PlayerHealth>().OnDamage(1000);
		Input.SetAxis("Vertical", 1);
		Engine.Run(0.5f);
		Vector3 at = pc.transform.position;
		Engine.Run(1);
		Assert.Equal(at, pc.transform.position);
		Assert.True(pc.animation.IsPlaying("dead"));
	}

	[Fact]
	public void WithEffectsOffThePlayerWalkingIntoTheBorderWallStopsThere()
	{
		Screen.width = 640;   // a small screen turns the effects off: physics steps of 1/25 s
		Begin();
		// Placed close to the wall so two seconds of walking reach it.
		pc.transform.position = new Vector3(100, 0, 0);
		Input.SetAxis("Horizontal", 1);
		Engine.Run(2);
		// The wall on the map's last column, x 105, stops it a radius short of its face.
		Assert.InRange(pc.transform.position.x, 103.5f, 104);
	}

	[Fact]
	public void TheMouseAimsWhenAutoAimIsOffAndMeleeTurnsItOnToFaceTheNearestEnemy()
	{
		PlayerPrefs.SetInt("_AUTO_AIM", 0);
		Begin();
		Input.mousePosition = new Vector3(780, 240, 0);   // right of the player on the floor
		Engine.Run(0.5f);
		Assert.True(pc.transform.forward.x > 0.95f);
		Input.mousePosition = new Vector3(400, 0, 0);   // below it
		Engine.Run(0.5f);
		Assert.True(pc.transform.forward.z < -0.95f);

		// Switching to melee turns auto aim on, so the mouse no longer sets the facing.
		Click(1);
		// near is 2.5 away on -x and far 4 away on +z: the swing must turn the player toward -x
		// and leave far at its full 100.
		Health near = Enemy(-2.5f, 0), far = Enemy(0, 4);
		GameScene.Fire(true);
		Assert.True(GameScene.RunUntil(() => near.getHealth < 100, 2));
		Assert.True(pc.transform.forward.x < -0.8f);
		Assert.Equal(100, far.getHealth);
	}

	[Theory]
	[InlineData(0, 1, 2)]
	[InlineData(1, 2, 4)]
	[InlineData(2, 1, 0.25f)]
	[InlineData(4, 6, 2)]
	[InlineData(6, 1, 2)]
	public void ATapFiresOneShotOfTheGunAtTheEnemiesAheadForItsAmmo(int gun, int bullets, float ammo)
	{
		Begin(gun);
		Health left = Enemy(-1, -9), right = Enemy(1, -9);
		// The trigger is held for exactly one frame, a single tap.
		GameScene.Fire(true);
		Engine.Frame();
		GameScene.Fire(false);
		// Bullets last only a moment, so they are counted as soon as any appears: 6 for gun 4, 2
		// for gun 1, 1 otherwise.
		Assert.True(GameScene.RunUntil(() => Object.FindObjectsOfType(typeof(SimpleBullet)).Length > 0, 1));
		Assert.Equal(bullets, Object.FindObjectsOfType(typeof(SimpleBullet)).Length);
		// The shot's cost comes off the 200 at once, for example 0.25 for the machine gun and 2
		// for the shotgun.
		Assert.Equal(200 - ammo, pc.getGunDuration);
		Assert.True(GameScene.RunUntil(() => left.getHealth < 100 || right.getHealth < 100, 1));
		if (gun == 6)   // the rocket explodes on one and hurts both
			Assert.True(left.getHealth < 100 && right.getHealth < 100 && Object.FindObjectOfType(typeof(ExplosionController)) != null);
		Engine.Run(1);
		// Unchanged a second later: the tap fired no second shot.
		Assert.Equal(200 - ammo, pc.getGunDuration);
	}

	[Fact]
	public void AnEmptyGunForcesMeleeAndHidesTheSwitchUntilBulletsArePickedUp()
	{
		Begin();
		// A cost of 20 per shot empties the 200 rounds in ten shots.
		pc.gunWeaponList[9].durationDamage = 20;
		GUITexture swap = scene.mainGUI.GetComponent<GameButtonController>().buttons[1].buttonGUITexture;
		Health enemy = Enemy(0, -6, 10);
		GameScene.Fire(true);
		float start = Time.time;
		Assert.True(GameScene.RunUntil(() => pc.isMelee, 2));
		Assert.InRange(Time.time - start, 1, 1.2f);   // ten shots, one each 0.1 s in whole frames
		Assert.Equal(0, pc.getGunDuration);
		Assert.True(pc.isLockMelee);
		float shot = enemy.getHealth;
		Assert.True(GameScene.RunUntil(() => enemy.getHealth < shot, 2));   // the held trigger swings on
		GameScene.Fire(false);
		Engine.Run(1);
		Assert.False(swap.enabled);
		Click(1);
		Assert.True(pc.isMelee);

		// Item 1 refills the gun: walking over it lifts the melee lock and restores 200.
		scene.game.SpawnItem(1, new Vector3(4, 0, 0));
		Engine.Run(1);
		WalkTo(4, 0);
		Assert.False(pc.isLockMelee);
		Assert.Equal(200, pc.getGunDuration);
		Engine.Frame();
		Assert.True(swap.enabled);
		Click(1);
		Assert.False(pc.isMelee);
	}

	[Theory]
	[InlineData(7)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	[InlineData(5)]
	public void HeldMeleeSwingsTheThreeHitComboAtTheEnemyInReachWithItsTrailOrWave(int melee)
	{
		Begin(melee: melee);
		Click(1);
		Engine.Run(1);
		Health enemy = Enemy(0, -2.5f, 10);
		enemy.rigidbody.mass = 5;   // a heavy one, not knocked out of reach
		GameScene.Fire(true);
		// The combo's clip names in order; played collects each one as it starts, skipping a
		// repeat of the last one added.
		string[] clips = pc.meleeWeaponList[melee].attackAnimations.Select(c => c.name).ToArray();
		Animation wave = pc.shockWave.GetComponent<Animation>();
		string played = "";
		bool shown = false;
		Assert.True(GameScene.RunUntil(() =>
		{
			string clip = clips.FirstOrDefault(c => pc.animation.IsPlaying(c));
			if (clip != null && !played.EndsWith(clip))
				played += clip;
			shown |= pc.rTrail.emit || pc.lTrail.emit || pc.forkline.enabled || wave.IsPlaying("FX_smash_hammer");
			return played.Length > 3 * clips[0].Length;
		}, 5));
		// Three clips and then the first again: the combo wraps after its third hit.
		Assert.Equal(string.Concat(clips) + clips[0], played);
		// The three hits do 52, 52 and 78: 1000 - 182 = 818.
		Assert.Equal(1000 - 52 - 52 - 78, enemy.getHealth);
		Assert.Equal(197, pc.getMeleeDuration);
		Assert.True(shown);
	}

	[Fact]
	public void TheSwitchButtonSwapsGunAndMeleeAndTurnsAutoAimOnForTheMelee()
	{
		PlayerPrefs.SetInt("_AUTO_AIM", 0);
		Begin();
		Click(1);
		Assert.True(pc.isMelee && scene.game.autoAim);
		Assert.Equal(Color.grey, scene.mainGUI.GetComponent<GameButtonController>().buttons[1].buttonGUITexture.color);   // lit again on release
		Assert.True(pc.meleeWeaponList[7].renderer.enabled);
		Assert.False(pc.gunWeaponList[9].renderer.enabled);
		Engine.Run(0.5f);
		Click(1);
		Assert.False(pc.isMelee);
		// Leaving melee puts auto aim back to its saved off setting.
		Assert.False(scene.game.autoAim);
		Assert.True(pc.gunWeaponList[9].renderer.enabled);
		Assert.False(pc.meleeWeaponList[7].renderer.enabled);
	}

	[Fact]
	public void WalkingIntoItemsAppliesThem()
	{
		PlayerPrefs.SetInt("_JEWEL", 10);
		Begin();
		// 100 damage leaves 20 of 120 health, so healing back to full is visible.
		pc.GetComponent<PlayerHealth>().OnDamage(100);
		foreach (int item in new[] { 2, 3, 4, 5 })
			scene.game.SpawnItem(item, new Vector3(4, 0, 0));
		Engine.Run(1);
		WalkTo(4, 0);
		Assert.Equal(120, pc.playerHealth);
		Assert.True(pc.canSuperAttack);
		Assert.StartsWith("1/", scene.game.timeToShow.text);
		Assert.Equal(11, PlayerPrefs.GetInt("_JEWEL", 0));
		// Every item is gone once taken.
		Assert.DoesNotContain(Object.FindObjectsOfType(typeof(EntityProperty)), e => e.name.StartsWith("Item"));

		scene.game.SpawnCoin(Vector3.zero, 100, true);
		ItemCoin coin = (ItemCoin)Object.FindObjectOfType(typeof(ItemCoin));
		Assert.True(GameScene.RunUntil(() => coin.collider.enabled, 5));
		WalkTo(coin.transform.position.x, coin.transform.position.z);
		Assert.InRange(scene.game.getScore, 1, 40);
	}

	[Fact]
	public void AWeaponBoxInEndlessIsTakenUpAsTheNewWeapon()
	{
		// Level 0 marks gun 4 and melee 3 as owned, the value a purchase saves; the endless stage
		// then offers a box within a second.
		PlayerPrefs.SetInt("_GUN_LEVEL_4", 0);
		PlayerPrefs.SetInt("_MELEE_LEVEL_3", 0);
		Begin(endless: true);
		Assert.True(GameScene.RunUntil(() => Object.FindObjectOfType(typeof(ItemWeapon)) != null, 1));
		ItemWeapon[] boxes = Object.FindObjectsOfType(typeof(ItemWeapon)).Cast<ItemWeapon>().ToArray();
		ItemWeapon box = boxes[0];
		WalkTo(box.transform.position.x, box.transform.position.z);
		Engine.Frame();
		Assert.Equal(4, pc.sGun);
		Assert.True(pc.gunWeaponList[4].gameObject.active && !pc.gunWeaponList[9].gameObject.active);
		// Unity's overloaded == makes a destroyed box compare equal to null.
		Assert.True(box == null);
	}

	[Theory]
	[InlineData(7, 0, -2)]
	[InlineData(2, 0, -2)]
	[InlineData(3, 0, -8)]
	[InlineData(4, 0, -2)]
	[InlineData(5, 0, -2)]
	public void TheSuperItemArmsTheSuperButtonWhoseMoveHitsUnhurtThenGoesBackToTheGun(int melee, float x, float z)
	{
		Begin(melee: melee);
		GUITexture super = scene.mainGUI.GetComponent<GameButtonController>().buttons[2].buttonGUITexture;
		Engine.Frame();
		Assert.False(super.enabled);
		scene.game.SpawnItem(3, Vector3.zero);
		Assert.True(GameScene.RunUntil(() => super.enabled, 2));
		// The prick (3) gets its enemy 8 ahead instead of 2; a crate stands one unit to the
		// enemy's side.
		Health enemy = Enemy(x, z, 10);
		GameScene.Crate(new Vector3(x + 1, 0, z));
		Click(2);
		Assert.True(pc.isInvincible && pc.isMelee);
		// Damage during the super move is ignored, so health stays 120.
		pc.GetComponent<PlayerHealth>().OnDamage(50);
		Assert.True(GameScene.RunUntil(() => !pc.isInvincible, 5));
		// At least two 52 hits landed during the move.
		Assert.True(enemy.getHealth <= 1000 - 104);
		Assert.Equal(120, pc.playerHealth);
		Assert.False(pc.isMelee);
		Assert.False(super.enabled);
	}

	[Fact]
	public void EnemyBitesFlashAndShakeTheScreenHealthRegeneratesAndAtZeroTheEndlessRunFinishes()
	{
		Begin(endless: true);
		scene.game.SpawnEnemy(0, new Vector3(0, 0, -2));
		AITemplate candy = scene.Enemies()[0];
		// A bite of 30 takes 120 health below 80 within two bites.
		candy.baseDamage = 30;
		candy.SetDifficulty(0);
		Transform view = scene.cameraFollow.transform;
		Assert.True(GameScene.RunUntil(() => pc.playerHealth < 120, 5));
		Engine.Frame();
		Assert.True(scene.game.getHurtScript.guiTexture.enabled);
		// After the first bite the camera still sits exactly at its follow distance; below 80
		// health it is shaken off that spot.
		Assert.Equal(pc.transform.position - scene.cameraFollow.distance, view.position);
		Assert.True(GameScene.RunUntil(() => pc.playerHealth < 80, 5));
		Engine.Frame();
		Assert.NotEqual(pc.transform.position - scene.cameraFollow.distance, view.position);

		// Killing the enemy ends the bites; health then stays flat for 4.5 s and has risen within
		// the next second.
		candy.GetComponent<Health>().OnDamage(1000);
		float hurt = pc.playerHealth;
		Engine.Run(4.5f);
		Assert.Equal(hurt, pc.playerHealth);
		Engine.Run(1);
		Assert.True(pc.playerHealth > hurt);

		scene.game.SpawnEnemy(0, new Vector3(0, 0, -2));
		// The killed enemy may still be listed, so the first living one is the new one.
		candy = scene.Enemies().First(e => !e.isDead);
		candy.baseDamage = 30;
		candy.SetDifficulty(0);
		Assert.True(GameScene.RunUntil(() => pc.isDead, 20));
		Assert.True(GameScene.RunUntil(() => scene.endlessFinishMenu.active, 3));
		Assert.False(scene.dieMenu.active);
	}

	[Fact]
	public void OnAndroidTheLeftPadMovesTheRightPadAimsAndFiresAndAThirdFingerSwitchesWithTheTriggerHeld()
	{
		Application.platform = RuntimePlatform.Android;
		PlayerPrefs.SetInt("_AUTO_AIM", 0);
		Begin();
		GUIElement move = scene.game.joystickLeft.guiTexture, aim = scene.game.joystickRight.guiTexture,
			swap = scene.mainGUI.GetComponent<GameButtonController>().buttons[1].buttonGUITexture;
		// Each finger is Began for one frame and then held; 0.9 right of the left pad's centre
		// walks the player toward +x.
		Input.SetTouches(Finger(0, TouchPhase.Began, move, 0.9f));
		Engine.Frame();
		Input.SetTouches(Finger(0, TouchPhase.Stationary, move, 0.9f));
		Engine.Run(1);
		Assert.InRange(pc.transform.position.x, 4, 7);
		Assert.True(pc.transform.forward.x > 0.95f);

		Health enemy = Enemy(5, 8, 10);
		// A second finger 0.9 above the right pad's centre aims toward +z and fires while held, at
		// the enemy placed at (5, 8).
		Input.SetTouches(Finger(0, TouchPhase.Stationary, move, 0.9f), Finger(1, TouchPhase.Began, aim, 0, 0.9f));
		Engine.Frame();
		Input.SetTouches(Finger(0, TouchPhase.Stationary, move, 0.9f), Finger(1, TouchPhase.Moved, aim, 0, 0.9f));
		Engine.Run(1);
		Assert.True(pc.transform.forward.z > 0.95f);
		Assert.True(pc.getGunDuration < 200);

		// The move finger returns to the pad centre and a third finger taps the switch while the
		// aim finger stays down, so the held trigger goes on swinging in melee.
		Input.SetTouches(Finger(0, TouchPhase.Stationary, move), Finger(1, TouchPhase.Stationary, aim, 0, 0.9f), Finger(2, TouchPhase.Began, swap));
		Engine.Frame();
		Input.SetTouches(Finger(0, TouchPhase.Stationary, move), Finger(1, TouchPhase.Stationary, aim, 0, 0.9f), Finger(2, TouchPhase.Ended, swap));
		Engine.Frame();
		Input.SetTouches(Finger(0, TouchPhase.Stationary, move), Finger(1, TouchPhase.Stationary, aim, 0, 0.9f));
		Assert.True(pc.isMelee);
		float health = enemy.getHealth;
		Assert.True(GameScene.RunUntil(() => enemy.getHealth < health, 3));
		Input.SetTouches(Finger(0, TouchPhase.Ended, move), Finger(1, TouchPhase.Ended, aim, 0, 0.9f));
		Engine.Frame();
		Input.SetTouches();
		Engine.Run(2);
		Assert.False(pc.isAttacking);
	}

	[Fact]
	public void AShotAtPointBlankIsNotStoppedByTheShooterItsRayStartsIn()
	{
		Begin(2);
		Vector3 at = pc.transform.position + pc.transform.forward * 0.9f;   // overlapping it: past the shooter the ray starts in the enemy
		Health enemy = Enemy(at.x, at.z);
		GameScene.Fire(true);
		Engine.Frame();
		GameScene.Fire(false);
		Engine.Run(0.2f);
		Assert.Equal(100 - 22, enemy.getHealth);
	}

	[Fact]
	public void EachEnemyASwingHitsCostsTheMeleeItsDurabilityCost()
	{
		Begin();
		pc.meleeWeaponList[7].durationDamage = 5;
		Click(1);
		Engine.Run(1);
		Vector3 ahead = pc.transform.forward * 2;
		// Two enemies 2 ahead of the player, each half a unit to one side of that line, so one
		// swing reaches both.
		Health one = Enemy(ahead.x + ahead.z / 4, ahead.z - ahead.x / 4, 10), two = Enemy(ahead.x - ahead.z / 4, ahead.z + ahead.x / 4, 10);
		GameScene.Fire(true);
		Assert.True(GameScene.RunUntil(() => one.getHealth < 1000 || two.getHealth < 1000, 2));
		Assert.Equal(948, one.getHealth);
		Assert.Equal(948, two.getHealth);
		// Both take one 52 hit and the weapon loses 2 x 5: 200 - 10 = 190.
		Assert.Equal(190, pc.getMeleeDuration);
	}

	[Fact]
	public void AWornOutMeleeWeaponHitsAtAQuarterWithoutCombos()
	{
		Begin();
		// A cost of 200 wears the weapon out with its first hit.
		pc.meleeWeaponList[7].durationDamage = 200;
		Click(1);
		Engine.Run(1);
		Health enemy = Enemy(0, -2.5f, 10);
		enemy.rigidbody.mass = 5;   // a heavy one, not knocked out of reach
		GameScene.Fire(true);
		Assert.True(GameScene.RunUntil(() => enemy.getHealth < 1000, 2));
		Assert.Equal(1000 - 52, enemy.getHealth);   // the hit that wears it out is whole
		Assert.Equal(0, pc.getMeleeDuration);
		// Later hits do a quarter of 52, that is 13: 948 to 935, then 935 to 922.
		foreach (float before in new[] { 948f, 935f })
		{
			Assert.True(GameScene.RunUntil(() => enemy.getHealth < before, 2));
			Assert.Equal(before - 13, enemy.getHealth);
		}
		Assert.False(pc.animation.IsPlaying("melee7_attack1"));
	}

	[Fact]
	public void AnItemIgnoresEnemiesAndIsTakenByThePlayerOnce()
	{
		PlayerPrefs.SetInt("_JEWEL", 10);
		Begin();
		scene.game.SpawnItem(5, new Vector3(0, 0, -3));
		Engine.Run(1);
		Enemy(0, -6);
		// The enemy from z -6 crosses the item's spot toward the player without taking it, so
		// jewels stay 10.
		Assert.True(GameScene.RunUntil(() => scene.Enemies()[0].transform.position.z > -2, 5));
		Assert.Equal(10, GlobalManager.jewel);
		WalkTo(0, -3);
		// Over the spot, away and back again adds only one jewel.
		WalkTo(0, 3);
		WalkTo(0, -3);
		Assert.Equal(11, GlobalManager.jewel);
	}
}
