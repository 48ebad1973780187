using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The in-game tutorials (issue 12): each comes when its trigger happens, stops the game and goes
/// at a click; the operation tutorial's steps on stage 1; then the rules they rest on.
/// </summary>
public class TutorialTests : GameTest
{
	// The tutorial on screen.
	private static MonoBehaviour Shown()
	{
		return Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>().SingleOrDefault(m => m is ITutorial);
	}

	// Waits for the shown tutorial's text, then clicks it.
	private static void Dismiss()
	{
		GUIText text = Shown().GetComponentInChildren<GUIText>();
		Assert.True(GameScene.RunUntil(() => text.enabled, 8));
		GameScene.Click(text);
	}

	private static void Walk(Transform player, Vector3 to)
	{
		Assert.True(GameScene.RunUntil(() =>
		{
			Vector3 way = (to - player.position).normalized;
			Input.SetAxis("Horizontal", way.x);
			Input.SetAxis("Vertical", way.z);
			return (to - player.position).magnitude < 3;
		}, 20));
		Input.SetAxis("Horizontal", 0);
		Input.SetAxis("Vertical", 0);
	}

	[Theory]
	[InlineData(1, 5, -1)]    // survive: at the start
	[InlineData(2, 11, -1)]   // kill: at the start of a timing stage
	[InlineData(3, 6, -1)]    // convoy: at the start, the camera on the chef
	[InlineData(4, 8, -1)]    // collect: at the start
	[InlineData(5, 12, -1)]   // boss: at the start
	[InlineData(1, 4, 5)]     // low health
	[InlineData(1, 2, 5)]     // switched: the gun runs empty
	[InlineData(6, 3, 0)]     // attacked defense: the chef hit
	[InlineData(3, 7, 6)]     // attacked convoy: the chef hit
	[InlineData(4, 9, 8)]     // treasure: a snail's chest opened
	[InlineData(4, 10, 8)]    // empty: another chest opened
	public void EachTutorialComesWithItsTriggerStopsTheGameAndGoesAtAClickForGood(int stage, int index, int seen)
	{
		GameScene scene = GameScene.Load(stage, tutorials: true, menu: () => { if (seen >= 0) GlobalManager.tutorialList[seen] = true; });
		scene.Play();
		if (seen >= 0)
		{
			Engine.Run(1);
			Assert.False(scene.game.inTutorial);
		}
		if (index == 4)
			scene.player.GetComponent<PlayerHealth>().OnDamage(80);
		else if (index == 2)
			scene.player.gunWeaponList[9].GetComponent<Duration>().OnDamage(1000);
		else if (index == 3 || index == 7)
			GameObject.FindGameObjectWithTag("NPC").GetComponent<NPCHealth>().OnDamage(1);
		else if (index >= 9 && index <= 10)
		{
			BigChest chest = (BigChest)Object.FindObjectOfType(typeof(BigChest));
			chest.treasure = index == 9 ? ChestTreasure.GoldenSnail : ChestTreasure.Gold;
			Walk(scene.player.transform, chest.transform.position);
			Assert.True(GameScene.RunUntil(() => scene.game.inTutorial, 7));
		}
		Assert.True(scene.game.inTutorial);
		Assert.Equal(0, Time.timeScale);
		MonoBehaviour tutorial = Shown();
		if (tutorial is CameraMoveWithArrowTutorial)
			Assert.True(GameScene.RunUntil(() => scene.cameraFollow.target.CompareTag("NPC"), 5));

		Dismiss();
		Assert.True(GameScene.RunUntil(() => !scene.game.inTutorial, 5));
		Assert.True(tutorial == null && GlobalManager.tutorialList[index]);
		Assert.Equal(1, Time.timeScale);
		Assert.Same(scene.player.transform, scene.cameraFollow.target);
	}

	[Fact]
	public void OnStageOneTheOperationTutorialTeachesMovingShootingAndSwitchingAfterTheDefenseOne()
	{
		GameScene scene = GameScene.Load(0, tutorials: true);
		GameButtonController buttons = scene.mainGUI.GetComponent<GameButtonController>();
		scene.Play();
		Dismiss();
		Assert.True(GameScene.RunUntil(() => Object.FindObjectOfType(typeof(OperationTutorial)) != null, 5));
		OperationTutorial operation = (OperationTutorial)Object.FindObjectOfType(typeof(OperationTutorial));
		MoveTutorial move = operation.GetComponent<MoveTutorial>();
		AttackTutorial attack = operation.GetComponent<AttackTutorial>();
		SwitchTutorial change = operation.GetComponent<SwitchTutorial>();
		Engine.Frame();
		Assert.True(scene.game.inTutorial && Time.timeScale == 1 && !buttons.enabled);
		Assert.False(buttons.buttons[0].buttonGUITexture.enabled || buttons.buttons[1].buttonGUITexture.enabled);

		// Move: the arrow, then two seconds of walking.
		Assert.True(GameScene.RunUntil(() => move.moveArrow.enabled, 3));
		Input.SetAxis("Horizontal", 1);
		Assert.True(GameScene.RunUntil(() => attack.attackArrow.enabled, 4));
		Input.SetAxis("Horizontal", 0);
		Assert.True(scene.player.transform.position.x > 5);
		Assert.False(move.moveText.enabled);

		// Attack: six shots. Switch: the switch button, which alone comes back.
		GameScene.Fire(true);
		Assert.True(GameScene.RunUntil(() => change.switchArrow.enabled, 4));
		GameScene.Fire(false);
		Assert.False(attack.attackText.enabled);
		Assert.True(buttons.enabled && buttons.buttons[1].buttonGUITexture.enabled && !buttons.buttons[0].buttonGUITexture.enabled);
		Engine.Run(0.5f);
		Assert.Equal("01:00", scene.game.timeToShow.text);
		GameScene.Click(buttons.buttons[1].buttonGUITexture);
		Assert.True(scene.player.isMelee);

		// Done for good: every button back, the clock starts.
		Engine.Frame();
		Assert.False(scene.game.inTutorial);
		Assert.True(GlobalManager.tutorialList[1] && operation == null);
		Assert.True(buttons.buttons[0].buttonGUITexture.enabled);
		Engine.Run(1.1f);
		Assert.Equal("00:59", scene.game.timeToShow.text);
	}

	// ---- The rules ----

	[Fact]
	public void ATutorialAskedForWhileAnotherShowsOrWhilePausedWaitsItsTurn()
	{
		GameScene scene = GameScene.Load(1, tutorials: true);
		scene.Play();
		MonoBehaviour survive = Shown();
		scene.player.GetComponent<PlayerHealth>().OnDamage(80);
		Engine.Frame();
		Assert.Same(survive, Shown());
		Dismiss();
		Assert.True(GameScene.RunUntil(() => Shown() != null && Shown() != survive, 2));
		Assert.True(scene.game.inTutorial && GlobalManager.tutorialList[5] && !GlobalManager.tutorialList[4]);
		Dismiss();
		Assert.True(GameScene.RunUntil(() => !scene.game.inTutorial, 2));

		InGameMenuTests.Escape();
		scene.player.gunWeaponList[9].GetComponent<Duration>().OnDamage(1000);
		Engine.Run(1);
		Assert.True(Shown() == null && !scene.game.inTutorial);
		InGameMenuTests.Escape();
		Assert.True(scene.game.inTutorial && Shown() is WithArrowTutorial);
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void AFinishedTutorialsBitIsSavedAndItIsNotShownAgain()
	{
		GameScene scene = GameScene.Load(1, tutorials: true);
		scene.Play();
		Dismiss();
		Assert.True(GameScene.RunUntil(() => !scene.game.inTutorial, 2));
		scene.player.GetComponent<PlayerHealth>().OnDamage(80);
		Dismiss();
		Assert.True(GameScene.RunUntil(() => !scene.game.inTutorial, 2));
		scene.player.GetComponent<PlayerHealth>().OnRecoveryAll();
		scene.player.GetComponent<PlayerHealth>().OnDamage(80);
		Engine.Frame();
		Assert.False(scene.game.inTutorial);

		// A new launch reads the bits back from the save: the survive stage starts without its tutorial.
		PlayerPrefs.path = PlayerPrefs.path;
		GlobalManager.tutorialList.Clear();
		scene = GameScene.Load(1, tutorials: true);
		scene.Play();
		Assert.True(GlobalManager.tutorialList[4] && GlobalManager.tutorialList[5] && !GlobalManager.tutorialList[2]);
		Assert.False(scene.game.inTutorial);
		Assert.Equal(1, Time.timeScale);
	}
}
