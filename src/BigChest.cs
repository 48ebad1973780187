/*
 * Runs a chest that unlocks over time and then opens. An NPC (15 s) or the player (5 s) starts the
 * unlock, which shows GameController's shared progress bars above the chest and plays the unlock
 * sound; the component stays disabled until then. Once the time has passed, Update plays the open
 * animation, spawns the treasure and light half a second later, may start a tutorial after one
 * second and, at 1.5 s, tells the NPC and destroys the chest object. UnlockInterupt and StopUnlock
 * set the progress back.
 */
using UnityEngine;

public class BigChest : MonoBehaviour {
	
	private ChestTreasure _treasure;
	public ChestTreasure treasure{
		set{
			_treasure = value;
			// Gold, Jewel and GoldenSnail use the first inside and light materials; any other
			// value, None included, uses the second.
			if(value == ChestTreasure.Gold || value == ChestTreasure.Jewel || value == ChestTreasure.GoldenSnail){
				insideRenderer1.sharedMaterial = insideMaterial1;
				insideRenderer2.sharedMaterial = insideMaterial1;
				
				lightRenderer1.sharedMaterial = lightMaterial1;
				lightRenderer2.sharedMaterial = lightMaterial1;
			}else{
				insideRenderer1.sharedMaterial = insideMaterial2;
				insideRenderer2.sharedMaterial = insideMaterial2;
				
				lightRenderer1.sharedMaterial = lightMaterial2;
				lightRenderer2.sharedMaterial = lightMaterial2;
			}
		}
	}
	
	public GameObject bigChest;
	public GameObject openLight;
	
	public Renderer insideRenderer1;
	public Renderer insideRenderer2;
	public Material insideMaterial1;
	public Material insideMaterial2;
	
	public Renderer lightRenderer1;
	public Renderer lightRenderer2;
	public Material lightMaterial1;
	public Material lightMaterial2;

	public Renderer bpr2,bpr3,bpr4,bpr5;
	public Material purpleMat;
	
	private float startUnlockTime;
	private string animationName = "Characters_player_effect";
	private float unlockTime = 15f;
	
	private NPCController npcController;
	private PlayerController pc;
	
	private bool opened;
	private float openTime;
	private bool lightShowned;
	
	private GUITexture backgroundBar;
	private GUITexture foregroundBar;
	private float barWidth;
	private float barHeight;
	
	/// <summary>
	/// Shared by all chests; every chest's Awake clears both.
	/// </summary>
	private static bool treasureTutorialShowed;
	private static bool emptyTutorialShowed;
	
	void Awake(){
		startUnlockTime = Time.time;
		npcController = null;
		backgroundBar = GameController.GetInstance().chestBarBackground;
		foregroundBar = GameController.GetInstance().chestBarForeground;
		_treasure = ChestTreasure.None;
		opened = false;
		// Disabled so that Update does nothing until StartUnlock enables it.
		enabled = false;
		lightShowned = false;
		treasureTutorialShowed = emptyTutorialShowed = false;
	}


	void Update () {
		if(!opened){
			// The bar is anchored at the screen point 4 units along the chest's up axis and
			// centred horizontally on it.
			Vector3 worldPos = Camera.main.WorldToScreenPoint(transform.position + transform.up * 4);
			backgroundBar.pixelInset = new Rect(
				worldPos.x - barWidth/2,
				worldPos.y,
				barWidth,
				barHeight
				);	
			// The fill is the width times elapsed time over unlockTime; for example, width 100, a
			// 5 s unlock and 2 s elapsed give 40.
			foregroundBar.pixelInset = new Rect(
				worldPos.x - barWidth/2,
				worldPos.y,
				barWidth * ((Time.time - startUnlockTime)/unlockTime),
				barHeight
				);
			// Hides the bars and silences the unlock sound while the game is paused or the player
			// is dead, and brings both back once neither holds; backgroundBar.enabled records
			// which state is current, so each switch happens only once.
			if((GameController.GetInstance().isPause || GameController.GetInstance().playerIsDead) && 
				backgroundBar.enabled){
				foregroundBar.enabled = backgroundBar.enabled = false;
				AudioController.GetInstance().StopUnlockSound();
			}else if(!GameController.GetInstance().isPause && !GameController.GetInstance().playerIsDead && !backgroundBar.enabled){
				foregroundBar.enabled = backgroundBar.enabled = true;
				AudioController.GetInstance().PlayUnlockSound();
			}
		}

		
		if(!opened && Time.time > startUnlockTime + unlockTime){
			animation.Play(animationName);
			opened = true;
			openTime = Time.time;
			foregroundBar.enabled = backgroundBar.enabled = false;
			lightShowned = false;
			AudioController.GetInstance().StopUnlockSound();
		}
		
		// Half a second after opening, the loot spawns once; lightShowned stops it repeating.
		if(opened && !lightShowned && Time.time > openTime + 0.5f){
			if(GlobalManager.useEffects){
				openLight.SetActiveRecursively(true);
			}
			GameController.GetInstance().SpawnFromChest(_treasure, transform.position);
			lightShowned = true;
			AudioController.GetInstance().PlayOpenSound();
		}

		if(opened && (!treasureTutorialShowed || !emptyTutorialShowed)){
			if(Time.time > openTime + 1){
				// A GoldenSnail leads to tutorial 9 and anything else to tutorial 10, each only if
				// GlobalManager.tutorialList says it has not been shown.
				if(_treasure == ChestTreasure.GoldenSnail && !GlobalManager.tutorialList[9]){
					treasureTutorialShowed = true;
					GameController.GetInstance().StartTutorial(9);
				}else if(_treasure != ChestTreasure.GoldenSnail && !GlobalManager.tutorialList[10]){
					emptyTutorialShowed = true;
					GameController.GetInstance().StartTutorial(10);
				}
			}
		}
				
		if(opened){
			// Removal needs an opener set by one of the StartUnlock overloads.
			if(npcController || pc){
				if(Time.time > openTime + 1.5f){
					if(npcController){
						npcController.ChestOpened();
					}
					enabled = false;
					Spawner.Destory(bigChest);
				}
			}
		}
	}
	
	public void StartUnlock(NPCController controller){
		unlockTime = 15;
		npcController = controller;
		StartUnlock();
	}
	
	public void StartUnlock(PlayerController pc){
		if(opened){
			return;
		}
		unlockTime = 5;
		this.pc = pc;
		StartUnlock();
	}
	
	private void StartUnlock(){
		// The bars' current inset size is taken as the bar size that Update keeps afterwards.
		barWidth = backgroundBar.pixelInset.width;
		barHeight = backgroundBar.pixelInset.height;
		startUnlockTime = Time.time;
		enabled = true;
		Vector3 worldPos = Camera.main.WorldToScreenPoint(transform.position + transform.up * 4);
		backgroundBar.pixelInset = new Rect(
		worldPos.x - barWidth/2,
				worldPos.y,
		barWidth,
		barHeight
		);	
		foregroundBar.pixelInset = new Rect(
		worldPos.x - barWidth/2,
				worldPos.y,
		barWidth * ((Time.time - startUnlockTime)/unlockTime),
		barHeight
		);	
		foregroundBar.enabled = true;
		backgroundBar.enabled = true;
		
		AudioController.GetInstance().PlayUnlockSound();
	}
	
	public void UnlockInterupt(){
		// Each interruption pushes progress back 0.3 s, clamped so that elapsed time never goes
		// below zero.
		startUnlockTime += 0.3f;
		if(startUnlockTime > Time.time){
			startUnlockTime = Time.time;
		}
	}
	
	public void StopUnlock(){
		if(opened){
			return;
		}
		foregroundBar.enabled = backgroundBar.enabled = false;
		// Progress is discarded, so the next unlock begins again from zero.
		startUnlockTime = Time.time;
		enabled = false;
		
		AudioController.GetInstance().StopUnlockSound();
	}

	public void ChangeTexture(){
		bpr2.sharedMaterial = purpleMat;
		// Gives the chest body and the four bpr renderers purpleMat.
		bpr5.sharedMaterial = bpr4.sharedMaterial = bpr3.sharedMaterial = bpr2.sharedMaterial =renderer.sharedMaterial = purpleMat;
	}
}
