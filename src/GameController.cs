/*
 * Runs one stage from load to finish. Awake reads stage data and picks the HUD fonts, and Start
 * builds the map, static objects, pools and HUD layout. After that, each Update drives one mode
 * method (defense, survive, timing, convoy, boss, collection or one of two endless modes), which
 * queues enemies in rounds and spawns them at refresh positions. Spawning is limited by per-type
 * pool counters that the Remove methods give back when other components report deaths or pickups.
 * Other scripts reach this object through GetInstance for score, pause, die, revive, win and
 * tutorial events. Off-screen targets get edge indicators, either 3D arrows or flat GUI textures
 * depending on GlobalManager.useEffects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds almost all per-stage state. Awake must run before Start because Start reads stageInfo, pc
/// and the HUD texts that Awake selects.
/// </summary>
public class GameController : MonoBehaviour {
	/// <summary>
	/// Filled lazily by GetInstance with a scene search on first use. Awake does not assign it.
	/// </summary>
	private static GameController instance;					// A Singleton to implement cross reference.
	
	/// <summary>
	/// Caps win coins spawned from items in OnWin. The enemy and tiny loops instead check below 99
	/// and add two at a time, so they can also reach at most 100 (98 + 2).
	/// </summary>
	private const int			MAX_WIN_COIN_AMOUNT			= 100;
		
	public List<GameObject>		enemyPrefab;				// Enemy prefabs to generate.
	public GameObject			tinyAubergine;
	public GameObject			particlePrefab;				// Particle attached to monsters that carry a treasure.
	public Transform			effectsTr;					// Transform "Effects" to keep particles while doing die animation.
	public GameObject			gunHitPrefab;				// The effect while gun hit the monster)
	public GameObject			meleeHitPrefab;				// The effect while melee hit the monster)
	

	/// <summary>
	/// Measured against lastSpawnTime by every mode method. PlayCollection overwrites it with 3 on
	/// every call.
	/// </summary>
	public float spawnCoolTime = 1f;						// The cool time between two wave of monster.
	public float roundCoolTime = 5f;						// The cool time between two round of monster.
	/// <summary>
	/// Half-width of the square that GetFreePosition samples around a spawn point. Convoy spawns
	/// use half of it.
	/// </summary>
	public float refreshRange = 5f;							// Range monster can be refresh from target pos.
															// while refresh pos in stageInfo is the center.
	public bool spawnEnemy = true;
	
	public Joystick	joystickLeft;							// Left Joytick, the direction to walk to indicated.
	public Joystick joystickRight;							// Right Joystick, the direction to fire to indicated.

	/// <summary>
	/// Set by InitialStage: a player start height above 10 selects the top kitchen map and the 41.4
	/// floor height. Otherwise the bottom map and height 0 are used.
	/// </summary>
	public bool onTop;										// Whether the stage is on the top part of the kitchen map.
	public float planeHeight;								// Height of the floor the stage is played on.
	
	public GameObject mainGUI;								// Game UI while playing game is in mainGUI.
	public GameObject pauseMenu;							// Game UI when pause, basic information is in pauseMenu.
	public GameObject dieMenu;								// Game UI when player life turns to zero, player will see this menu.
	public GameObject finishMenu;							// Game UI when mission finish or fail, finish Menu appears.
	public GameObject endlessFinishMenu; 					// Game UI when mission finish or fail, finish Menu appears. Endless

	public GameObject[] itemPrefab;							// Items in game to be robbed.

	public GameObject[] staticObjects;						// Furnitures placed in house or kitchen, as desk, stove... etc.

	public GameObject winCoinPrefab;						// When success, spawn to appreciate player.
	
	public GUIText scoreToShow;								// Score show on screen.
	public GUIText customFontScore;
	
	public GUIText killToShow;								// Include monster have killed, time remaining or item collected.
	public GUIText customFontKill;

	public GUIText timeToShow;								// Time, kill progress or collected items shown on screen.
	public GUIText customFontTime;

	public GUIText curWaveTitleNormalFont;
	public GUIText curWaveTitleCustomFont;

	public GUIText curWaveNormalFont;						// Wave only exist for endless mode.
	public GUIText curWaveCustomFont;
	
	public GUITexture interludeGUITexture;					// Full screen texture fading out at the start of the stage.
	public AudioSource backgroundMusic;						// Background music faded in at the start of the stage.
	
	public Camera uiCamera;									// Camera in GUI.
	public CameraFollow cameraController;					// There are three options of camera now.
															// 1 is follow player (it's default)
															// 2 is concern about NPC, including win and lose.
															// 3 is concern about chest when player collect for mission.

	public GUITexture backgroundHealthBar;					// Background of NPC Health bar.
	public GUITexture foregroundHealthBar;					// Foreground of NPC Health bar.
	public GetHurtChangeColor getHurtScript;				// Full Screen Get Hurt Display.
	public ArrowIndicatorController arrowIndicator;			// Arrow indicator when use effects (like particles)
	public ArrowIndicatorController weaponIndicator;		// Weapon indicator when in endless mode.
	public GameObject dangerIndicator;						// When use effects, dest where monsters be spawned.
	public Material bossIndicatorMat;						// When boss appears.

	public GUITextureIndicator dangerGUITextureIndicator;	// When effects are closed, use normal texture.
	public GUITextureIndicator npcGUITextureIndicator;

	
	public GameObject chestPrefab;							// Prefab of big chest.
	
	public GUITexture chestBarBackground;					// Background gui texture of chest counting down time bar.
	public GUITexture chestBarForeground;					// Foreground gui texture of chest counting down time bar.

	public GUITexture bossHealthBarBackground;				// Background gui texture of boss health bar.
	public GUITexture bossHealthBarForeground; 				// Foreground gui texture of boss health bar.

	public GUITexture missionIcon;							// Mission Texture. It's the inverse of big one, so help me that missiaon texture could fit the background screen.
	public GUITexture missionIconBig;						// Mission Texture small one.

	public Texture2D[] missionIconArray;					// There are four missions here.
															// Survive, Defend Fixed Location, Escort NPC and Collect.
	
	public GameObject birthLight;							// Birth Light prefab.
	public GameObject[]		doors;							// Array of doors (furnitures with transparent script)
	public GameObject[]		stops;							// Array of stops (furnitures without script, in order to make grid map perfect when fire)
	
	/// <summary>
	/// Number of bonus goals for stages other than endless1. Goal i is reported to the bonus
	/// controllers at slot i+1, because slot 0 is the win bonus.
	/// </summary>
	private int bonusArraySize = 2;



	/// <summary>
	/// Endless1 only: each inner list holds per-type enemy counts for one possible round, and
	/// endlessLastRound picks one at random.
	/// </summary>
	private List<List<int>>					endlessEnemy;	// On enemy group.
	/// <summary>
	/// Endless1 wave table indexed by endlessRound. Wherever it is read, the index is clamped to
	/// the last entry, so waves past the table repeat the final wave's settings.
	/// </summary>
	private List<EndlessRound>				endlessWave;	// On wave info.


	public ShowCoinController showCoinController;			// Show the coin earned always on screen for a while, and move to head.
	public RateButtonController rateButtonController;
	public ShopIntroductionButtonController shopIntroController; // While enter value shop, it will pop intriduction for better experience.
	public SaveMeInnerPurchaseButtonController		saveInnerPurchaseController;	// Player can buy what they want after die.
	private SaveButtonController saveButtonController;		// Because jewel is consumable, need to update while buying.


	/// <summary>
	/// Flipped by OnApplicationPause and OnApplicationFocus. Becomes true only while the game is
	/// already paused.
	/// </summary>
	private bool 			isFocus;						// While the game pause and game completely pausetrue. false indicate automaticly pause
	/// <summary>
	/// True while the pause, die or finish menu is up. Update then skips the clock, indicators and
	/// Escape, and StartTutorial queues requests instead of starting them.
	/// </summary>
	public bool isPause
	{
		private set;
		get;
	}
	[HideInInspector] public bool autoAim = true;			// For tutorial only.
	/// <summary>
	/// While true, auto aim is forced on, because OnChangeAutoAimState refuses to turn it off.
	/// Start clears it together with autoAim when the global auto aim setting is off.
	/// </summary>
	private bool			lockAutoAim					= true;

	
	/// <summary>
	/// Set by OnWin. Once 5 seconds have passed since winTime, Update calls pc.OnWin on every frame
	/// whatever the coin count, and ChangeBonusArchive also reads this flag.
	/// </summary>
	public bool isWin;										// After win display flying coins, 5 seconds win.
	
	private string			chestTag					= "Chest";

	/// <summary>
	/// gameWidth and gameHeight shift world x and z into sceneMap indices: cell [x + 105, z + 66].
	/// For example, x = -3.7 truncates to -3 and becomes column 102.
	/// </summary>
	private float			gameWidth					= 105.0f;							// Half width of the map.
	private float			gameHeight					= 66.0f;							// Half height of the map.
	/// <summary>
	/// These default to the whole map. InitialStage replaces them from stageInfo.boundary, read in
	/// the order west, north, east, south.
	/// </summary>
	private float			boundaryWest				= -105.0f;
	private float			boundaryEast				= 105.0f;
	private float			boundarySouth				= -66.0f;
	private float			boundaryNorth				= 66.0f;
	
	
	
	/// <summary>
	/// True from Start until the first StopStartAnimation call. While it is set, Update only runs
	/// the interlude fade and LateUpdate does nothing.
	/// </summary>
	private bool			_inStartAnimation			= true;
	public bool inStartAnimation
	{
		get
		{
			return _inStartAnimation;
		}
	}

	private bool			_inTutorial					= false;
	public bool inTutorial
	{
		get
		{
			return _inTutorial;
		}
	}

	/// <summary>
	/// Has two roles. The first call ends the intro: it restarts the stage clock and starts the
	/// highest-priority pending tutorial. Any later call ends a revive: it moves startTime forward
	/// by the time spent dead, so countdowns resume where they stopped.
	/// </summary>
	public void StopStartAnimation()
	{
		if(_inStartAnimation) {
			_inStartAnimation = false;
			
			startTime = Time.time;
			// Right after the reset this is 0, so the endless wave text timing counts from the
			// true start of play.
			showWaveTime = Time.time - startTime;
			
			mainGUI.SetActiveRecursively(true);

			// Slots are tried in a fixed order (0, 5, 6, 8, 11, 12) and only the first filled one
			// starts. Slot 0 is begun directly because StartTutorial(0) would return at once while
			// curTutorialIndex still holds its initial 0.
			if(tutorialContoller[0] != null) {
				_inTutorial = true;
				curTutorialIndex = 0;

				tutorialContoller[curTutorialIndex].Begin();
				gameButtonController.enabled = false;
			}else if(tutorialContoller[5] != null) {
				StartTutorial(5);
			}else if(tutorialContoller[6] != null) {
				_inTutorial = true;
				curTutorialIndex = 6;
				
				tutorialContoller[curTutorialIndex].Begin();
				gameButtonController.enabled = false;
			}else if(tutorialContoller[8] != null) {
				StartTutorial(8);
			}else if(tutorialContoller[11] != null) {
				StartTutorial(11);
			}else if(tutorialContoller[12] != null) {
				StartTutorial(12);
			}
			
			// When the operation tutorial in slot 1 is pending, game buttons stay hidden until
			// Update or OnTutorialCameraSetted switches to slot 1 after the mission tutorial.
			if(tutorialContoller[1] != null) {
				gameButtonController.SetVisible( GameButtonController.VisibleState.None);
			}
		}else{
			// Revive branch. Example: with the player dead at t = 50 and this call at t = 58,
			// startTime grows by 8, so curTime loses the 8 dead seconds.
			startTime += Time.time - pc.deadTime;
			inRevieve = false;
			pc.SetHealthInvincible(false);
			
			AudioController.GetInstance().PlayBackgroundMusic();
			mainGUI.SetActiveRecursively(true);
		}
	}


	
	/// <summary>
	/// Set in Start with the black interlude texture. It is cleared in Update once that texture's
	/// alpha falls below 0.05.
	/// </summary>
	private bool			_needInterlude;
	public bool needInterlude
	{
		get
		{
			return _needInterlude;
		}
	}
	
	/// <summary>
	/// Set by OnRevive and cleared by the revive branch of StopStartAnimation. While set, it blocks
	/// Escape pausing, the HUD clock and the NPC health bar.
	/// </summary>
	private bool inRevieve;									// While the player is being revived.
	
	private int minutes;									// For endlessMode
	private int seconds;									// For endlessMode
	
	/// <summary>
	/// Start sets it 0.3 seconds ahead, and StopStartAnimation resets it. Update derives the stage
	/// clock as curTime = Time.time - startTime.
	/// </summary>
	private float startTime;								// Start to count after _inStartAnimation.
	private float pauseTime;								// Count the time while pause
	
	private int score;										// Score while playing.
	private int lastWaveScore;								// For endless mode display the score won in last wave.
	private int killCount;									// Kill count, not for collection mission.
	
	public int getScore
	{
		get
		{
			return score;
		}
	}

	public int getLastWaveScore
	{
		get
		{
			return lastWaveScore;
		}
	}

	public int getEndlessWave
	{
		get
		{
			// One-based for display. endlessRound itself starts at 0.
			return endlessRound + 1;
		}
	}

	public int getKillCount 
	{
		get
		{
			return killCount;
		}
	}

	public StageType getStageType
	{
		get
		{
			// Before Awake has loaded stageInfo this reports survive.
			if (stageInfo != null)
				return stageInfo.type;
			return StageType.survive;
		}
	}

	public bool playerUseMelee
	{
		get
		{
			return pc.isMelee;
		}
	}

	public bool playerIsDead
	{
		get
		{
			return pc.isDead;
		}
	}
	

	private List<EntityProperty>				enemyList;
	private List<EntityProperty>				bossList;
	private List<EntityProperty>				tinyList;
	private List<EntityProperty>				itemList;
	private List<BigChest>						chestList;
	private List<EntityProperty>				goldenSnailList;
	/// <summary>
	/// Set in the inspector and halved in Start when effects are off. Every spawn loop stops once
	/// enemyList reaches it.
	/// </summary>
	[SerializeField]private int					maxEnemyAmount;
	
	private float lastSpawnTime;
	/// <summary>
	/// Next ammo drop time base. Update adds 30 seconds to it, and each drop re-randomises it.
	/// </summary>
	private float lastSpawnBulletsTime;

	private PlayerController pc;

	/// <summary>
	/// centerPos is the screen centre in pixels. basePos shifts GetShowPos results so they are
	/// measured from that centre, with screen y stored in z.
	/// </summary>
	private Vector2 centerPos;
	private Vector3 basePos;
	
	private StageInfo stageInfo;
	
	/// <summary>
	/// In most modes this indexes stageInfo.rounds. In endless1 it only counts rounds within the
	/// current wave and starts at -1. roundFinish true means the next round has not been queued
	/// yet.
	/// </summary>
	private int	round;
	private bool roundFinish;

	/// <summary>
	/// One count per enemy prefab of pooled instances still free. The spawn paths decrement it and
	/// Remove(obj, type, ...) increments it.
	/// </summary>
	private List<int> cacheEnemyLeft;						//current cacheenemy left. In order not to create more object while playing.
	/// <summary>
	/// Per enemy type count still to spawn in the current round. SpawnNewEnemy takes one per spawn
	/// and SpawnNewEnemyType picks from it.
	/// </summary>
	private List<int> spawnEnemyAmount;
	/// <summary>
	/// Per spawn slot count still to spawn. There are 4 slots for endless1 and survive, 2 for
	/// convoy, and otherwise one per refresh position, as sized in Start.
	/// </summary>
	private List<int> refreshPosEnemyLeft;					// For refresh pos mode only.
	private List<int> cacheItemLeft;
	
	/// <summary>
	/// Allocated in every mode but filled only by AddFreshPosEnemy, which defense uses. Each row is
	/// a refresh position and holds one count per enemy prefab.
	/// </summary>
	private int[][] refreshPosEnemy;						// Not in convoy mode or collect mode.

	private List<IndicatorTransformController> 	dangerIndicatorList;
	/// <summary>
	/// With effects, defense gets one entry per refresh position, holding when that position's
	/// indicator appeared. Without effects a single entry is added.
	/// </summary>
	private List<float> dangerDisplayTime;
	
	/// <summary>
	/// Indexed as [x + gameWidth, z + gameHeight]. GetFreePosition rejects any cell that holds
	/// true.
	/// </summary>
	private bool[,] sceneMap;

	/// <summary>
	/// Sum of every round's amounts. Timing mode treats it as the kill target, and the HUD shows it
	/// as the denominator.
	/// </summary>
	private int enemyAmount;								    // This for not refresh mode.
	
	
	/// <summary>
	/// Index in chestList of the chest the player is currently unlocking, or -1 for none.
	/// </summary>
	private int				lastUnlockChest;
	

	/// <summary>
	/// The first spawned static object with an EntityProperty becomes the NPC. From then on,
	/// LateUpdate draws its health bar.
	/// </summary>
	private EntityProperty npcEntity;							// convot or defend mission.
	private NPCController npcController;
	private Health npcHealth;

	/// <summary>
	/// These sizes are the inspector pixel sizes scaled from an 800x480 reference to the real
	/// screen in Start.
	/// </summary>
	private float npcHealthBarBackgroundWidth;
	private float npcHealthBarBackgroundHeight;
	private float npcHealthBarForegroundWidth;
	private float npcHealthBarForegroundHeight;
	private float npcHealthBarDeltaHeight;
	

	/// <summary>
	/// Convoy route: Test_node and Big_Chest objects in stage file order. The last entry is the
	/// destination that wins the mission.
	/// </summary>
	private List<Transform> nodeList;
	private int nodeIndex;
	private bool npcReachNode;
	private bool chestOpened;
	private bool addedEnemy;
	
	private GameObject hintLight;

	private int collectedItem;												// The collected item number in collection mission.

	/// <summary>
	/// Blood effects alive at once, capped at 8 by AddSpawnBlood and lowered by RemoveBlood.
	/// </summary>
	private int spawnedBlood;
	/// <summary>
	/// Pool budgets set in Start (10 tiny enemies, 20 birth lights). Spawning lowers them, and
	/// Remove and RemoveBirthLight give them back.
	/// </summary>
	private int tinyAubergineCacheAmount;
	private int birthLightCacheAmount;
	
	/// <summary>
	/// Off-screen indicators sit on a rectangle inset 30% of the screen size from each edge.
	/// </summary>
	private float partScreenWidth;
	private float partScreenHeight;
	
	/// <summary>
	/// bossCount is the number of bosses not yet killed and drives the boss win check.
	/// totalBossCount only grows and is the HUD denominator, which SpawnTinyEnemy can raise.
	/// </summary>
	private int				bossCount;
	private int				totalBossCount;
	
	/// <summary>
	/// At most one living enemy carries each treasure kind. The flag is cleared when that enemy
	/// drops its item through SpawnItem or SpawnCoin with fromEnemy set.
	/// </summary>
	private bool bulletEnemyExist;
	private bool healthEnemyExist;
	private bool superEnemyExist;
	private bool goldEnemyExist;
	
	public WaveTextAnimate waveTextNormalFont;
	public WaveTextAnimate waveTextCustomFont;
	private WaveTextAnimate waveText;
	/// <summary>
	/// Endless1 wave state. showWaveTime stamps the last wave text, waveFinish means the next wave
	/// has not begun, and showedWaveFinish means the finish text is already up.
	/// </summary>
	private float showWaveTime;
	private bool waveFinish;
	private bool showedWaveFinish;

	/// <summary>
	/// endlessRound is the zero-based wave. endlessLastRound is the random endlessEnemy entry for
	/// the next round. endlessChangeRoundTime is when the last round started, in the mode's time
	/// base.
	/// </summary>
	private int endlessRound;
	private int endlessLastRound;
	private float endlessChangeRoundTime;
	private int endlessEvaluateIndex;
	
	/// <summary>
	/// lastWeaponChangeTime is stored in stage seconds. The cool time stays 0 until the first
	/// weapons spawn and is then random between 30 and 40.
	/// </summary>
	private float lastWeaponChangeTime;
	private float weaponChangeCoolTime;
	/// <summary>
	/// These lists are parallel and indexed by Hint_Light slot: a position, the weapon lying there
	/// (null when empty), and that slot's light animation.
	/// </summary>
	private List<Vector3> weaponChangePos;
	private List<ItemWeapon> weaponInstiance;
	private List<HintLightAnimate> weaponHintLight;
	[SerializeField]private List<GameObject>	gunWeaponPrefabList;
	[SerializeField]private List<GameObject>	meleeWeaponPrefabList;
	
	
	/// <summary>
	/// bonusArchive[i] becomes true once goal i is met, after which ChangeBonusArchive skips that
	/// goal.
	/// </summary>
	private BonusInterface[] bonusArray;
	private bool[] bonusArchive;
	/// <summary>
	/// Chests opened so far, shown as opened/(limit * 3).
	/// </summary>
	private float breakChestAmount;
	
	public PauseBonusController pauseBonusController;
	public FinishBonusController finishBonusController;
	
	private float curTime;

	/// <summary>
	/// Subtracted from curTime by modes whose round list loops (convoy, collection and both endless
	/// modes), so round times are measured from the latest loop.
	/// </summary>
	private float recycleTime;

	/// <summary>
	/// Fourteen tutorial slots filled by InitTutorial. A slot is null when its tutorial is not
	/// needed or has finished. The stack holds tutorials requested while another one was running or
	/// the game was paused.
	/// </summary>
	private Stack<int> tutorialIndexStack = null;
	private ITutorial[] tutorialContoller = null;
	private int curTutorialIndex = 0;
	
	private GameButtonController gameButtonController;


/// For win action
	private int				winCoinAmount				= 0;
	private float			winTime						= 0;

	private GUIText curWaveText = null;

	/// <summary>
	/// Particle start colours for treasure carriers, one per ChestTreasure kind, applied in
	/// SetTreasureAndDifficulty.
	/// </summary>
	private static Color bulletColor = new Color(0,255/255.0f,0);
	private static Color healthColor = new Color(191/255.0f,0,28/255.0f);
	private static Color superColor = new Color(0,199/255.0f,199/255.0f);
	private static Color goldColor = new Color(202/255.0f,125/255.0f,1/255.0f);
	
	/// <summary>
	/// Lazy singleton lookup. The first call searches the scene and later calls reuse the cached
	/// reference.
	/// </summary>
	public static GameController GetInstance()
	{
		if (!instance)
		{
			instance = (GameController)FindObjectOfType(typeof(GameController));
		}
		return instance;
	}


	/// <summary>
	/// Reads global data and the stage, grabs the player and selects the HUD texts. This must
	/// happen before Start, which uses all of them.
	/// </summary>
	void Awake () {
	
		GlobalManager.ReadSceneMap();
		GlobalManager.InitializeJoystick();
		GlobalManager.ReadBonus();
		GlobalManager.ReadTutorial();
		
		// Endless stages are numbered separately, so the stage index comes from a different
		// GlobalManager field.
		if(GlobalManager.selectedStageIsEndless) {
			stageInfo = GlobalManager.ReadStageInfo(GlobalManager.selectedEndlessStage, GlobalManager.selectedStageIsEndless);
		}else{
			stageInfo = GlobalManager.ReadStageInfo(GlobalManager.selectedStage, GlobalManager.selectedStageIsEndless);
		}
		enemyList = new List<EntityProperty>();
		itemList = new List<EntityProperty>();
		chestList = new List<BigChest>();
		tinyList = new List<EntityProperty>();
		
		//PlayerController
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		pc = player.GetComponent<PlayerController>();
		
		// The GUITexture on this object is shown behind the pause, die and finish menus. It starts
		// hidden with a zero-size inset at the screen centre.
		guiTexture.pixelInset = new Rect(Screen.width/2, Screen.height/2, 0, 0);
		guiTexture.enabled = false;
		
		Time.timeScale = 1.0f;
		isPause = false;
		isFocus = true;
		
		score = 0;
		lastWaveScore = 0;
		killCount = 0;
		
		centerPos = new Vector2(Screen.width/2, Screen.height/2);
		basePos = new Vector3(-Screen.width/2, 0, -Screen.height/2);
		// For an orthographic camera this makes one UI world unit equal one screen pixel.
		uiCamera.orthographicSize = Screen.height/2;
		
		nodeList = new List<Transform>();

		partScreenWidth = Screen.width * 0.3f;
		partScreenHeight = Screen.height * 0.3f;
		
		weaponChangePos = new List<Vector3>();
		weaponInstiance = new List<ItemWeapon>();
		weaponHintLight = new List<HintLightAnimate>();
		
		bossCount = totalBossCount = 0;
		
		// With effects the custom-font HUD texts replace the defaults. In endless stages the
		// matching wave counter is chosen and attached to mainGUI.
		if(GlobalManager.useEffects)
		{
			timeToShow = customFontTime;
			scoreToShow = customFontScore;
			killToShow = customFontKill;
			
			waveText = waveTextCustomFont; 
			if(GlobalManager.selectedStageIsEndless) {
				curWaveText = curWaveCustomFont;
				curWaveTitleCustomFont.transform.parent = curWaveText.transform.parent = mainGUI.transform;
			}
		}else{
			waveText = waveTextNormalFont;
			if(GlobalManager.selectedStageIsEndless) {
				curWaveText = curWaveNormalFont;
				curWaveTitleNormalFont.transform.parent = curWaveText.transform.parent = mainGUI.transform;
			}
		}
		// Parenting to mainGUI makes these texts follow every SetActiveRecursively call on
		// mainGUI.
		timeToShow.transform.parent = scoreToShow.transform.parent = killToShow.transform.parent = 
			waveText.transform.parent = mainGUI.transform;
		
		if(!GlobalManager.useEffects)
		{
			// Without effects, physics runs at 25 steps per second and a single frame's delta is
			// capped at about 0.22 seconds.
			Time.fixedDeltaTime = 1.0f/ 25;
			Time.maximumDeltaTime = 6.0f / 27f;
		}
		winCoinAmount = 0;
	}

	/// <summary>
	/// Builds the stage and sets all run state. It relies on Awake having loaded stageInfo and pc,
	/// and InitialStage must run before the chest, node and weapon logic below.
	/// </summary>
	void Start()
	{
		GlobalManager.failedToShop = false;
		GlobalManager.restartToPrepare = false;
	
		// Reports the one-based stage number through Platform's level-start call.
		Platform.LevelStartFlurrySend( (GlobalManager.selectedStage+1).ToString() );
		
		InitialStage();
		
		roundFinish = true;
		round = 0;
		npcReachNode = false;
		chestOpened = false;
		addedEnemy = false;
		
		nodeIndex = 0;
		
		spawnEnemyAmount = new List<int>();
		refreshPosEnemyLeft = new List<int>();
		
		// spawnEnemyAmount gets one slot per type in the first round's amount list, and
		// GenNewRound clamps later rounds to that size. Endless1 with no rounds gets 14 slots.
		if(stageInfo.rounds.Count > 0) {
			for(int i = 0; i < stageInfo.rounds[round].amount.Count; i ++) {
				spawnEnemyAmount.Add(0);
			}
		}else if(stageInfo.type == StageType.endless1) {
			for(int i = 0; i < 14; i ++) {
				spawnEnemyAmount.Add(0);
			}
		}
		
		// The number of spawn slots sets how GenNewRound splits a round and which branch of
		// GenEnemy walks them.
		if(stageInfo.type == StageType.endless1 || stageInfo.type == StageType.survive) {
			for(int i = 0; i < 4; i ++) {
				refreshPosEnemyLeft.Add(0);
			}
		}else if(stageInfo.type == StageType.convoy) {
			for(int i = 0; i < 2; i ++) {
				refreshPosEnemyLeft.Add(0);
			}
		}else{
			for(int i = 0; i < stageInfo.refreshPos.Count; i ++) {
				refreshPosEnemyLeft.Add(0);
			}
			// Counts boss rounds: a round whose amounts sum to exactly 1 with its single enemy at
			// type index 8 or higher. For example, amount[9] = 1 with all else 0 adds one boss,
			// while two bosses in one round sum to 2 and are not counted.
			if(stageInfo.type == StageType.boss)
			{
				for(int i = 0; i < stageInfo.rounds.Count; i ++)
				{
					if(ListSum(stageInfo.rounds[i].amount) == 1) {
						for(int j = 8; j < stageInfo.rounds[i].amount.Count; j ++) {
							if(stageInfo.rounds[i].amount[j] > 0) {
								bossCount ++;
							}
						}
					}
				}
				// bossList is created only for boss stages, so Update and Remove touch it only
				// there or for boss entities.
				bossList = new List<EntityProperty>(bossCount);
				totalBossCount = bossCount;
			}
		}
		
		if(stageInfo.type == StageType.endless1)
		{
			endlessWave = ReadInfo.ReadEndlessRound(GlobalManager.selectedEndlessStage);
			endlessEnemy = ReadInfo.ReadEndlessEnemy(GlobalManager.selectedEndlessStage);
		}
		
		lastUnlockChest = -1;
		
		mainGUI.SetActiveRecursively(false);
		pauseMenu.SetActiveRecursively(false);
		dieMenu.SetActiveRecursively(false);
		
		// D5 pads to five digits, so 0 shows as 00000.
		scoreToShow.text = score.ToString("D5");
		// First spawn delay: 3 seconds for defense and 2 for the other modes.
		if(stageInfo.type == StageType.defense) {
			lastSpawnTime = Time.time + 3;
		}else{
			lastSpawnTime = Time.time + 2;
		}
		lastSpawnBulletsTime = Time.time;
		
		// Collection places three chests per required item. GenChest gives golden snails to the
		// first limit of them.
		if(stageInfo.type == StageType.collection)
		{
			GenChest(stageInfo.limit * 3);
			collectedItem = 0;
			breakChestAmount = 0.0f;
			if(GlobalManager.useEffects) {
				hintLight = Spawner.Spawn(staticObjects[4], Vector3.zero);
				hintLight.SetActiveRecursively(false);
			}
		}
		
		startTime = Time.time + 0.3f;
		if(stageInfo.type == StageType.defense || stageInfo.type == StageType.survive)
		{
			// The limit is in seconds. For example, 150 shows as 02:30.
			int timeLimit = stageInfo.limit / 60;
			int timeScend = stageInfo.limit % 60;
			timeToShow.text = timeLimit.ToString("D2") + ":" + timeScend.ToString("D2");
		}
		cacheEnemyLeft = new List<int>();
		// One pool count per enemy prefab, read from the spawner, so spawns never exceed the
		// preallocated instances.
		for(int i = 0; i < enemyPrefab.Count; i ++) {
			cacheEnemyLeft.Add(Spawner.GetCacheAmount(enemyPrefab[i]));
		}
		
		tinyAubergineCacheAmount = 10;
		birthLightCacheAmount = 20;
		
		enemyAmount = 0;
		for(int i = 0; i < stageInfo.rounds.Count; i ++) {
			enemyAmount += ListSum(stageInfo.rounds[i].amount);
		}
		
		cacheItemLeft = new List<int>();
		for(int i = 0; i < itemPrefab.Length; i ++) {
			cacheItemLeft.Add(Spawner.GetCacheAmount(itemPrefab[i]));
		}
		
		// Lays out the HUD per mode. The first branch covers defense, survive and convoy, and the
		// final else is reached only for timing.
		if(stageInfo.type != StageType.timing &&
			stageInfo.type != StageType.collection &&
			stageInfo.type != StageType.boss &&
			stageInfo.type != StageType.endless1) {
			killToShow.text = killCount.ToString("D3");
			missionIconBig.enabled = false;
		}else if(stageInfo.type == StageType.collection) {
			killToShow.text = breakChestAmount + "/" + (stageInfo.limit * 3);
			timeToShow.text =  collectedItem + "/" + stageInfo.limit;
			timeToShow.transform.position += new Vector3(0.05f, 0.0f, 0.0f);
			missionIcon.texture = missionIconArray[4];
			missionIconBig.texture = missionIconArray[1];
			missionIconBig.transform.position += new Vector3(0.05f, 0.0f, 0.0f);
		}else if(stageInfo.type == StageType.boss) {
			killToShow.text = killCount.ToString("D3");
			timeToShow.text = (totalBossCount - bossCount) + "/" + totalBossCount;
			timeToShow.transform.position += new Vector3(0.05f, 0.0f, 0.0f);
			missionIconBig.texture = missionIconArray[3];
			missionIconBig.transform.position += new Vector3(0.05f, 0.0f, 0.0f);
		}else if(stageInfo.type == StageType.endless1) {
			missionIconBig.enabled = false;
			curWaveText.text = "0";
			missionIcon.transform.position += new Vector3(0.10f, -0.059f, 0);
			killToShow.transform.position += new Vector3(0.10f, -0.059f, 0);
		}else{
			killToShow.text = "00:00";
			timeToShow.text = killCount.ToString("D3") + "/" + enemyAmount.ToString("D3");
			timeToShow.transform.position += new Vector3(-0.02f, 0.0f, 0.0f);
			missionIcon.enabled = false;
			missionIconBig.texture = missionIconArray[2];
			missionIconBig.transform.position += new Vector3(-0.01f, 0, 0);
			killToShow.transform.position += new Vector3(-0.04f, 0.0f, 0.0f);
		}
		
		refreshPosEnemy = new int[stageInfo.refreshPos.Count][];
		dangerDisplayTime = new List<float>();
		dangerIndicatorList = new List<IndicatorTransformController>();
		
		// Without effects one display time serves the single GUI danger indicator. With effects
		// defense adds a 3D indicator and a time per refresh position.
		if(GlobalManager.useEffects == false) {
			dangerDisplayTime.Add(0.0f);
		}
		
		for(int i = 0; i < refreshPosEnemy.Length; i ++) {
			refreshPosEnemy[i] = new int[enemyPrefab.Count];
			if(stageInfo.type == StageType.defense && GlobalManager.useEffects) {
				IndicatorTransformController indicator = 
					Spawner.Spawn(dangerIndicator, Vector3.zero, Quaternion.identity).GetComponent<IndicatorTransformController>();
				dangerIndicatorList.Add(indicator);
				dangerDisplayTime.Add(0.0f);
			}
		}
		// The arrow material is chosen by whether the mode has an NPC to point at (defense and
		// convoy).
		if(stageInfo.type == StageType.defense || stageInfo.type == StageType.convoy) {
			arrowIndicator.SetMaterail(true);
		}else{
			arrowIndicator.SetMaterail(false);
		}

		// NPC health bar
		foregroundHealthBar.enabled = false;
		backgroundHealthBar.enabled = false;
		// Example: a 100-pixel inset width on a 1600-pixel-wide screen becomes 100 * 1600 / 800 =
		// 200.
		npcHealthBarBackgroundWidth = backgroundHealthBar.pixelInset.width * Screen.width / 800.0f;
		npcHealthBarBackgroundHeight = backgroundHealthBar.pixelInset.height * Screen.height / 480.0f;
		npcHealthBarForegroundWidth = foregroundHealthBar.pixelInset.width * Screen.width / 800.0f;
		npcHealthBarForegroundHeight = foregroundHealthBar.pixelInset.height * Screen.height / 480.0f;
		// Half the height difference centres the foreground bar inside the background vertically.
		npcHealthBarDeltaHeight = (npcHealthBarBackgroundHeight - npcHealthBarForegroundHeight) / 2.0f;
		
		backgroundHealthBar.pixelInset = new Rect(0, 0, npcHealthBarBackgroundWidth, npcHealthBarBackgroundHeight);
		foregroundHealthBar.pixelInset = new Rect(0, 0, npcHealthBarBackgroundHeight, npcHealthBarForegroundHeight);
		
		// chest bar
		float offsetWidth = chestBarBackground.pixelInset.width * Screen.width / 800.0f;
		float offsetHeight = chestBarBackground.pixelInset.height * Screen.height / 480.0f;
		chestBarBackground.pixelInset = new Rect(0, 0, offsetWidth, offsetHeight);
		
		chestBarForeground.pixelInset = new Rect(0, 0, offsetWidth, offsetHeight);
		chestBarBackground.enabled = false;
		chestBarForeground.enabled = false;
		
		// boss health bar
		bossHealthBarBackground.pixelInset = new Rect(0, 0, bossHealthBarBackground.pixelInset.width * Screen.width / 800.0f,
		                                              bossHealthBarBackground.pixelInset.height * Screen.height / 480.0f);
		bossHealthBarForeground.pixelInset = new Rect(0, 0, bossHealthBarForeground.pixelInset.width * Screen.width / 800.0f,
		                                              bossHealthBarForeground.pixelInset.height * Screen.height / 480.0f);
		bossHealthBarBackground.enabled = false;
		bossHealthBarForeground.enabled = false;
		
		spawnedBlood = 0;
		
		isWin = false;
		
		bulletEnemyExist = false;
		healthEnemyExist = false;
		superEnemyExist = false;
		goldEnemyExist = false;
		
		endlessRound = 0;
		endlessChangeRoundTime = 0.0f;
		endlessEvaluateIndex = 0;
		
		lastWeaponChangeTime = 0.0f;
		weaponChangeCoolTime = 0.0f;
		
		showWaveTime = Time.time - startTime;
		waveFinish = true;

		if(GlobalManager.useEffects == false) {
			// Integer halving, so 25 becomes 12.
			maxEnemyAmount /= 2;
		}

		pc.SetPosition(stageInfo.playerPos);

		// Starts the intro: black interlude on, so Update fades it and the music until
		// StopStartAnimation is called.
		_inStartAnimation = true;
		_needInterlude = true;
		interludeGUITexture.enabled = true;
		interludeGUITexture.color = Color.black;
		inRevieve = false;
		
		if(GlobalManager.autoAim == false) {
			// Turning off both flags lets OnChangeAutoAimState toggle freely.
			autoAim = lockAutoAim = false;
		}
		
		recycleTime = 0.0f;
		
		BonusFactory factory = new BonusFactory();

		// Each bonus goal object is built from its evaluate code and bonus value. Endless1 gets
		// none, and Update does not call ChangeBonusArchive for either endless mode.
		if (stageInfo.type != StageType.endless1) {
			bonusArray = new BonusInterface[bonusArraySize];
			bonusArchive = new bool[bonusArraySize];
			
			for(int i = 0; i < bonusArraySize; i ++) {
				bonusArray[i] = factory.Create(stageInfo.evaluate[i], stageInfo.bonus[i]);
				bonusArchive[i] = false;
			}
		}
		if(GlobalManager.useEffects == false)
		{
			// Without effects, type 9 counts are moved into type 8. For example, amount[8] = 2 and
			// amount[9] = 1 become 3 and 0.
			for(int i = 0; i < stageInfo.rounds.Count; i ++) {
				if(stageInfo.rounds[i].amount[9] > 0) {
					stageInfo.rounds[i].amount[8] += stageInfo.rounds[i].amount[9];
					stageInfo.rounds[i].amount[9] = 0;
				}
			}
			
			// Picks which flat GUI indicators each mode uses and their textures. goldenSnailList
			// exists only for collection without effects, which is the only case where SpawnItem
			// and Remove use it.
			if(stageInfo.type == StageType.defense)
			{
				dangerGUITextureIndicator.gameObject.active = true;
				dangerGUITextureIndicator.SetTexture(0);
				npcGUITextureIndicator.gameObject.active = true;
				npcGUITextureIndicator.SetTexture(2);
			}
			else if(stageInfo.type == StageType.timing || stageInfo.type == StageType.endless1)
			{
				dangerGUITextureIndicator.gameObject.active = true;
				dangerGUITextureIndicator.SetTexture(0);
			}
			else if(stageInfo.type == StageType.convoy)
			{
				npcGUITextureIndicator.gameObject.active = true;
				npcGUITextureIndicator.SetTexture(2);
			}
			else if(stageInfo.type == StageType.collection)
			{
				dangerGUITextureIndicator.gameObject.active = true;
				dangerGUITextureIndicator.SetTexture(1);
				npcGUITextureIndicator.gameObject.active = true;
				npcGUITextureIndicator.SetTexture(3);
				
				goldenSnailList = new List<EntityProperty>();
			}
			else if(stageInfo.type == StageType.boss)
			{
				dangerGUITextureIndicator.gameObject.active = true;
				dangerGUITextureIndicator.SetTexture(5);
			}
		}
		if(stageInfo.type == StageType.endless1 || stageInfo.type == StageType.endless2)
		{
			if(GlobalManager.useEffects == false)
			{
				npcGUITextureIndicator.gameObject.active = true;
				npcGUITextureIndicator.SetTexture(4);
			}
			else{
				// With effects, endless modes load a 3D weapon arrow from Resources, and
				// ShowWeaponIndicator drives it.
				GameObject go = (GameObject)Instantiate(Resources.Load("WeaponIndicator"));
				weaponIndicator = go.GetComponent<ArrowIndicatorController>();
			}
		}
		
		gameButtonController = mainGUI.GetComponent<GameButtonController>();

		// Music starts silent and Update fades it toward the user's music volume during the intro.
		backgroundMusic.volume = 0;
		
		// InitTutorial runs after gameButtonController is fetched because the operation tutorial
		// receives that reference.
		InitTutorial();
		saveInnerPurchaseController.Initialize();
		saveButtonController = dieMenu.GetComponent<SaveButtonController>();
		
		// The rate prompt is set up only on stage index 4 of normal play and only if the player
		// has not rated yet.
		if(!GlobalManager.isRated && !GlobalManager.selectedStageIsEndless && GlobalManager.selectedStage == 4)
		{
			rateButtonController.Initialize();
		}
		
		shopIntroController.Initialize();
	}

	/// <summary>
	/// Per-frame order: intro fade, tutorial progress, Escape pause, HUD clock, indicators, win
	/// delay, end-of-play cleanup, then the mode method, ammo drops, bonus checks and weapon
	/// lights.
	/// </summary>
	void Update () {
		
		if(_inStartAnimation) {
			if(!_needInterlude) {
				return;
			}
			
			// The lerp factor is 0 for the first 0.3 seconds (startTime lies ahead) and then grows
			// by 0.5 per second. At one second past start each frame covers half the remaining
			// distance, and from two seconds it jumps straight to clear.
			interludeGUITexture.color = Color.Lerp(interludeGUITexture.color, Color.clear, Mathf.Clamp01((Time.time - startTime) * 0.5f));
			// The music factor grows by 0.1 per second, so it reaches the target volume by ten
			// seconds at the latest.
			backgroundMusic.volume = Mathf.Clamp01(Mathf.Lerp(backgroundMusic.volume, GlobalManager.musicVolume / 100.0f, Mathf.Clamp01((Time.time - startTime) * 0.1f)));
			
			// Once nearly transparent, the interlude is snapped off and the camera reset. Update
			// keeps returning early until StopStartAnimation clears _inStartAnimation.
			if(interludeGUITexture.color.a < 0.05f) {
				
				_needInterlude = false;
				interludeGUITexture.enabled = false;
				interludeGUITexture.color = Color.clear;
				cameraController.ResetView();
				
				AudioController.GetInstance().SetMusicVolumn();
			}
			return;
		}
		
		if(_inTutorial) {
			if(tutorialContoller[curTutorialIndex] != null) {
				// A finished tutorial is destroyed, its slot nulled and its completion stored
				// globally, and then the next step depends on which slot it was.
				if(tutorialContoller[curTutorialIndex].Archived() == true) {
					tutorialContoller[curTutorialIndex].Destruct();
					tutorialContoller[curTutorialIndex] = null;
				
					GlobalManager.SetTutorial(curTutorialIndex);
					
					// Camera tutorials (0, 3, 6, 7) hand the camera back to the player.
					// OnTutorialCameraSetted then continues the chain.
					if(curTutorialIndex == 0 || curTutorialIndex == 3 || curTutorialIndex == 6 || curTutorialIndex == 7) {
						cameraController.SetTutorialViewTarget(pc.transform);
					}else if(curTutorialIndex == 1) {
						// When the operation tutorial ends, the stage clock restarts from now.
						_inTutorial = false;
						startTime = Time.time;
						pc.ResetAttackTrigger();
					}else if(tutorialContoller[1] != null && 
						(curTutorialIndex == 5 || curTutorialIndex == 8 || curTutorialIndex == 11 || curTutorialIndex == 12)){
						curTutorialIndex = 1;
						tutorialContoller[curTutorialIndex].Begin();
					}else{
						_inTutorial = false;
						
						Time.timeScale = 1.0f;
						gameButtonController.enabled = true;
						pc.ResetAttackTrigger();
					}
				}
			}
			// Tutorials queued while another ran start here once none is active.
			if(_inTutorial == false && tutorialIndexStack.Count != 0)
			{
				StartTutorial(tutorialIndexStack.Pop());
			}
		}

		if(!isPause && !inRevieve && !_inTutorial && Input.GetKeyDown(KeyCode.Escape))
		{
			OnGamePause();
			AudioController.GetInstance().PlayButtonSound();
		}
		
		// The clock runs only during live play: not paused, reviving, in a tutorial, dead, won or
		// failed.
		if(!isPause && !inRevieve && !_inTutorial && !pc.isDead && !pc.isWin && !pc.isMissionWin && !pc.isFail)
		{
			// In timing mode the clock freezes once killCount reaches enemyAmount.
			if(killCount < enemyAmount || stageInfo.type != StageType.timing)
			{
				curTime = Time.time - startTime;
				int tempTime = (int)curTime;
				// Survive and defense count down. For example, limit 120 and curTime 45.7 give 120
				// - 45 = 75, shown as 01:15.
				if(stageInfo.type == StageType.survive || stageInfo.type == StageType.defense) {
					tempTime = stageInfo.limit - tempTime;
				}
				if(tempTime < 0) {
					tempTime = 0;
				}
				int nowMinutes = tempTime / 60;
				int nowSeconds = tempTime % 60;
				
				// The text is rebuilt only when the shown minute or second changes. Boss and
				// collection keep other counters in the time text.
				if(nowMinutes != minutes || nowSeconds != seconds) 
				{
					if(stageInfo.type == StageType.timing) {
						killToShow.text = nowMinutes.ToString("D2") + ":" + nowSeconds.ToString("D2");
					}else if(stageInfo.type != StageType.boss && stageInfo.type != StageType.collection) {
						timeToShow.text = nowMinutes.ToString("D2") + ":" + nowSeconds.ToString("D2");
					}
					minutes = nowMinutes;
					seconds = nowSeconds;
				}
			}
		}
		
		///////////////////////////////////////////////////////////////
		if((stageInfo.type == StageType.endless1 && 
			round == endlessWave[Mathf.Min(endlessRound, endlessWave.Count-1)].roundsPerWave - 1 && 
			enemyList.Count < 10 && ListSum(spawnEnemyAmount) == 0 && Time.time > startTime + 20) ||
			(stageInfo.type == StageType.timing && round == stageInfo.rounds.Count &&
			enemyList.Count < 10 && ListSum(spawnEnemyAmount) == 0 && Time.time > startTime + 20)) 
		{
			// Runs in endless1's last round of a wave, or in timing after the last round, once
			// fewer than 10 enemies remain, nothing is queued and 20 seconds have passed.
			// Stragglers then get pointers.
			if(GlobalManager.useEffects)
			{
				for(int i = 0; i < enemyList.Count; i ++) 
				{
					// With effects every living, off-screen enemy older than one second gets its
					// own arrow. The layer i + 1 separates stacked arrows.
					if(Time.time > enemyList[i].createdTime + 1.0f && !enemyList[i].entityRenderer.isVisible
						&& isPause == false && enemyList[i].health.dead == false && pc.isDead == false && pc.isWin == false && pc.isFail == false)
					{
						SetIndicatorTransform(enemyList[i].indicator, enemyList[i].entityTr.position, i + 1);
						if(enemyList[i].indicator.isVisible == false) {
							
							enemyList[i].indicator.SetVisible(true);
						}
					}
					else if(enemyList[i].indicator.isVisible)
					{
						enemyList[i].indicator.SetVisible(false);
					}
				}
			}
			else{
				
				// Without effects a single GUI indicator points at the nearest living enemy by
				// squared distance, and only if that enemy is off-screen.
				int index = -1;
				float minDist = float.MaxValue;
				for(int i = 0; i < enemyList.Count; i ++)
				{
					if(enemyList[i].health.dead == false && 
						Time.time >= enemyList[i].createdTime + 1.0f)
					{
						float thisDist = (enemyList[i].entityTr.position - pc.transform.position).sqrMagnitude;
						if(thisDist < minDist) {
							minDist = thisDist;
							index = i;
						}
					}
				}
				
				if(index >= 0 && enemyList[index].entityRenderer.isVisible == false && isPause == false && pc.isDead == false && pc.isWin == false && pc.isFail == false)
				{
					SetGUIIndicatorPosition(dangerGUITextureIndicator, enemyList[index].entityTr.position, index + 1);
					if(dangerGUITextureIndicator.isVisible == false) {
						dangerGUITextureIndicator.isVisible = true;
					}
				}
				else if(dangerGUITextureIndicator.isVisible)
				{
					dangerGUITextureIndicator.isVisible = false;
				}
			}
		}
		/////////////////////////////////////////////////////////////////
		if(GlobalManager.useEffects) {
			// Items with an indicator get an arrow on layer i + 20, so they sit apart from enemy
			// arrows.
			for(int i = 0; i < itemList.Count; i ++) {
				if(itemList[i].indicator == null)
					continue;
				
				if(Time.time > itemList[i].createdTime + 1.0f && itemList[i].entityRenderer.isVisible == false && itemList[i].entityRenderer.enabled == true &&
					isPause == false && pc.isDead == false && pc.isWin == false && pc.isFail == false)
				{
					SetIndicatorTransform(itemList[i].indicator, itemList[i].entityTr.position, i + 20);
					if(itemList[i].indicator.isVisible == false) {
						itemList[i].indicator.SetVisible(true);
					}
				}
				else if(itemList[i].indicator.isVisible)
				{
					itemList[i].indicator.SetVisible(false);
				}
			}
		}
		// Same pattern as enemies: arrows per boss with effects, otherwise one GUI marker at the
		// nearest living boss.
		if(stageInfo.type == StageType.boss && bossList.Count > 0) {
			if(GlobalManager.useEffects)
			{
				for(int i = 0; i < bossList.Count; i ++) {
					if(Time.time > bossList[i].createdTime + 1.0f && 
						bossList[i].entityRenderer.isVisible == false &&
						isPause == false && bossList[i].health.dead == false && pc.isDead == false && pc.isWin == false && pc.isFail == false) {
						SetIndicatorTransform(bossList[i].indicator, bossList[i].entityTr.position, i + 1);
						if(bossList[i].indicator.isVisible == false) {
							bossList[i].indicator.SetVisible(true);
						}
					}
					else if(bossList[i].indicator.isVisible) {
						bossList[i].indicator.SetVisible(false);
					}
				}
			}else{
				
				int index = -1;
				float minDist = float.MaxValue;
				for(int i = 0; i < bossList.Count; i ++)
				{
					if(bossList[i].health.dead == false && 
						Time.time >= bossList[i].createdTime + 1.0f)
					{
						float thisDist = (bossList[i].entityTr.position - pc.transform.position).sqrMagnitude;
						if(thisDist < minDist) {
							minDist = thisDist;
							index = i;
						}
					}
				}
				
				if(index >= 0 && bossList[index].entityRenderer.isVisible == false && isPause == false && pc.isDead == false && pc.isWin == false && pc.isFail == false)
				{
					SetGUIIndicatorPosition(dangerGUITextureIndicator, bossList[index].entityTr.position, index + 1);
					if(dangerGUITextureIndicator.isVisible == false) {
						dangerGUITextureIndicator.isVisible = true;
					}
				}
				else if(dangerGUITextureIndicator.isVisible)
				{
					dangerGUITextureIndicator.isVisible = false;
				}
			}
		}
		//////////////////////////////////////////////////////////////////
		if(stageInfo.type == StageType.endless1 || stageInfo.type == StageType.endless2) {
			ShowWeaponIndicator();
		}
		
		// OnWin stamps winTime. After 5 seconds the player win runs even if coins are still
		// flying.
		if(isWin == true && Time.time - winTime > 5.0f)
		{
			pc.OnWin();
		}
		
		// When spawning is off or play has ended, all indicators are hidden, any chest unlock
		// stops, and mode logic is skipped for this frame.
		if(spawnEnemy == false || pc.isWin || pc.isDead || pc.isFail || pc.isMissionWin) {
			if(GlobalManager.useEffects == false) {
				if(dangerGUITextureIndicator.gameObject.active) {
					dangerGUITextureIndicator.isVisible = false;
				}
				if(npcGUITextureIndicator.gameObject.active) {
					npcGUITextureIndicator.isVisible = false;
				}
			}
			if(stageInfo.type == StageType.defense) {
				for(int i = 0; i < dangerIndicatorList.Count; i ++) {
					if(dangerIndicatorList[i].isVisible)
						dangerIndicatorList[i].SetVisible(false);
				}
			}else if(stageInfo.type == StageType.collection) {
				if(arrowIndicator.isVisible) {
					arrowIndicator.SetVisible(false);
				}
				if(lastUnlockChest != -1) {
					chestList[lastUnlockChest].StopUnlock();
					lastUnlockChest = -1;
				}
			}
			return;
		}

		// Mode logic also waits while a tutorial runs.
		if(!spawnEnemy || _inTutorial) {
			return;
		}

		if(stageInfo.type == StageType.defense)
		{
			PlayDefense();
		}else if(stageInfo.type == StageType.survive)
		{
			PlaySurvive();
		}else if(stageInfo.type == StageType.timing) {
			PlayTiming();
		}else if(stageInfo.type == StageType.convoy) {
			PlayConvoy();
		}else if(stageInfo.type == StageType.boss) {
			PlayBoss();
		}else if(stageInfo.type == StageType.collection) {
			PlayCollection();
		}
		else if(stageInfo.type == StageType.endless1) {
			PlayEndless1();
		}
		else if(stageInfo.type == StageType.endless2) {
			PlayEndless2();
		}
		
		// Ammo drops come every 27 to 38 seconds (30 plus a random -3 to 8 offset) if at least
		// three ammo items are pooled. Modes with a fixed base drop near the player start within
		// 15 units, and the others near the player within 10.
		if(Time.time > lastSpawnBulletsTime + 30)
		{
			lastSpawnBulletsTime = Time.time + Random.Range(-3.0f, 8.0f);
			if(cacheItemLeft[1] >= 3) {
				if(stageInfo.type == StageType.defense || stageInfo.type == StageType.timing ||
					stageInfo.type == StageType.boss || stageInfo.type == StageType.endless2) {
					SpawnItem(1, GetFreePosition(stageInfo.playerPos, 15.0f));
				}else{
					SpawnItem(1, GetFreePosition(pc.transform.position, 10.0f));
				}
			}
		}

		if(stageInfo.type != StageType.endless1 && stageInfo.type != StageType.endless2) {
			ChangeBonusArchive();
		}
		
		if(stageInfo.type == StageType.endless1 || stageInfo.type == StageType.endless2) {
			if(GlobalManager.useEffects) {
				// Each hint light's texture is shown only while its weapon slot holds a weapon.
				for(int i = 0; i < weaponHintLight.Count; i ++) {
					if(weaponInstiance[i] == null && weaponHintLight[i].hintTexture.enabled == true) {
						weaponHintLight[i].hintTexture.enabled = false;
					}else if(weaponInstiance[i] != null && weaponHintLight[i].hintTexture.enabled == false) {
						weaponHintLight[i].hintTexture.enabled = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Places the NPC health bar. It floats above the NPC when visible, and when off-screen it sits
	/// beside the edge indicator after the first 3 seconds. Both are hidden once play ends.
	/// </summary>
	void LateUpdate()
	{
		if(_inStartAnimation) {
			return;
		}
		
		if(npcController && !pc.isDead && !pc.isWin && !pc.isFail && !inRevieve)
		{
			if(npcEntity.entityRenderer.isVisible && isPause == false)
			{
				// The bar anchor is 4 units above the NPC. Defense uses a lower anchor shifted
				// back and to the right.
				Vector3 localPos = npcEntity.entityTr.position + npcEntity.entityTr.up * 4;
				if(stageInfo.type == StageType.defense) {
					localPos = npcEntity.entityTr.position + npcEntity.entityTr.up * 3 - npcEntity.entityTr.forward * 0.5f
						+ npcEntity.entityTr.right * 0.6f;
				}
				Vector3 screenPos = Camera.main.WorldToScreenPoint(localPos);
				// Pulls screen x 5% toward the centre. For example, x = 0 on an 800-wide screen
				// becomes 20.
				screenPos.x = 0.95f * screenPos.x + 0.05f * Screen.width / 2.0f;
				backgroundHealthBar.pixelInset = new Rect(screenPos.x - npcHealthBarBackgroundWidth / 2, screenPos.y, 
					npcHealthBarBackgroundWidth, npcHealthBarBackgroundHeight);
				backgroundHealthBar.enabled = true;

				foregroundHealthBar.pixelInset = new Rect(screenPos.x - npcHealthBarForegroundWidth / 2, screenPos.y + npcHealthBarDeltaHeight, 
					npcHealthBarForegroundWidth * npcHealth.getHealth / npcHealth.getMaxHealth, npcHealthBarForegroundHeight);
				foregroundHealthBar.enabled = true;
				
				if(GlobalManager.useEffects  && arrowIndicator.isVisible) {
					arrowIndicator.SetVisible(false);
				}else if(GlobalManager.useEffects == false && npcGUITextureIndicator.isVisible) {
					npcGUITextureIndicator.isVisible = false;
				}
			}else if(isPause == false && Time.time > startTime + 3) {
				if(GlobalManager.useEffects) {
					SetIndicatorTransform(arrowIndicator, npcEntity.entityTr.position, 0);
					
					SetNPCIndicatorHealthBar(npcEntity.entityTr.position);
					
					if(arrowIndicator.isVisible == false) {
						
						arrowIndicator.SetVisible(true);
					}
				}else{
					SetGUIIndicatorPosition(npcGUITextureIndicator, npcEntity.entityTr.position, 0);
					
					SetNPCIndicatorHealthBar(npcEntity.entityTr.position);
					
					if(npcGUITextureIndicator.isVisible == false) {
						npcGUITextureIndicator.isVisible = true;
					}
				}
			}
			else {
				backgroundHealthBar.enabled = false;
				foregroundHealthBar.enabled = false;
			}
		}else if(npcController) {
			backgroundHealthBar.enabled = false;
			foregroundHealthBar.enabled = false;
			if(GlobalManager.useEffects) {
				arrowIndicator.SetVisible(false);
			}else{
				npcGUITextureIndicator.isVisible = false;
			}
		}
	}
/// <summary>
/// Gets the show position.
/// </summary>
/// <param name="detPos">Det position.</param>
/// <param name="layer">Layer that indicator jumping inside.</param>
    private Vector3 GetShowPos(Vector2 detPos, int layer = 0)
    {
        // Puts a point on the inset rectangle in the direction detPos from the screen centre. The
        // direction's slope is compared with the screen's slope to choose top/bottom or a side
        // edge. Example on 800x480: the insets are 240 and 144. For detPos (100, 200) the slope is
        // 2 > 0.6 with y > 0, so x = 100 * 96 / 200 + 400 = 448 and z = 336. The result is
        // returned centre-relative as (48, layer, 96).
        Vector3 showPos = new Vector3();
        
        float tangle;
        if(detPos.x != 0.0f) {
            tangle = Mathf.Abs(detPos.y / detPos.x);
        }else{
            // A vertical direction gets a large slope so it is handled by the top or bottom
            // branch.
            tangle = 1000.0f;
        }
        
        float screenTangle = (float)Screen.height / (float)Screen.width;
        
        if(detPos.y > 0.0f && tangle > screenTangle) {    
            showPos.x = detPos.x * (centerPos.y - partScreenHeight) / detPos.y + centerPos.x;
            showPos.z = Screen.height - partScreenHeight;
        }else if(detPos.y < 0.0f && tangle > screenTangle) {
            showPos.x = detPos.x * (centerPos.y - partScreenHeight) / -detPos.y + centerPos.x;
            showPos.z = partScreenHeight;
        }else if(detPos.x > 0.0f && tangle <= screenTangle) {
            showPos.x = Screen.width - partScreenWidth;
            showPos.z = detPos.y * (centerPos.x - partScreenWidth) / detPos.x + centerPos.y;
        }else if(detPos.x < 0.0f && tangle <= screenTangle) {
            showPos.x = partScreenWidth;
            showPos.z = detPos.y * (centerPos.x - partScreenWidth) / -detPos.x + centerPos.y;
        }
        // The layer goes into y so stacked 3D indicators get different heights.
        showPos.y += layer;
        
        return showPos + basePos;
    }
	/// <summary>
	/// Inis the stage.
	/// <para>Init the stage includes init the stage map, init the NPC, init the staticobjects.</para>
	/// </summary>
	private void InitialStage()
	{
		// Picks the map and floor height from the player start, then builds the grid that
		// spawning, chests and pathing use.
		if(stageInfo.playerPos.y > 10.0f) {
			sceneMap = GlobalManager.sceneMap_kitchen_top;
			onTop = true;
			planeHeight = 41.4f;
		}else{
			sceneMap = GlobalManager.sceneMap_kitchen_bottom;
			onTop = false;
			planeHeight = 0.0f;
		}
		AstarPath.active.InitializeGrid(sceneMap, onTop);
		
		// Each stage object entry is matched by name against staticObjects. The first match is
		// spawned and the inner loop breaks.
		for(int i = 0; i < stageInfo.staticObjects.Count; i ++) {
			for(int j = 0; j < staticObjects.Length; j ++) {
				if(staticObjects[j].name.Equals(stageInfo.staticObjects[i].prefabName)) {
					// Weapon points are recorded even without effects, but the light itself is
					// spawned only with effects.
					if(stageInfo.staticObjects[i].prefabName.Equals("Hint_Light"))
					{
						weaponChangePos.Add(stageInfo.staticObjects[i].position);
						weaponInstiance.Add(null);
						if(!GlobalManager.useEffects) {
							continue;
						}
					}
					GameObject go = Spawner.Spawn(staticObjects[j], stageInfo.staticObjects[i].position, stageInfo.staticObjects[i].rotation);
					Health newHealth = go.GetComponent<Health>();

					// The first spawned object with an EntityProperty becomes the NPC and takes
					// its health from the stage entry. In defense it also starts defending and
					// gets a hint light beside it when effects are on.
					if(npcEntity == null) {
						npcEntity = go.GetComponent<EntityProperty>();
					}
					if(npcEntity && npcController == null) {
						npcController = npcEntity.entityTr.GetComponent<NPCController>();
						newHealth = npcEntity.health;
						newHealth.baseHealth = stageInfo.staticObjects[i].health;
						npcHealth = newHealth;
						npcHealth.Restart();
						if(stageInfo.type == StageType.defense) {
							npcController.StartDefense();
							if(GlobalManager.useEffects) {
								Spawner.Spawn(staticObjects[4], go.transform.position + new Vector3(0.5f, 0.0f, -0.5f), Quaternion.identity);
							}
						}
					}else if(newHealth) {
						newHealth.baseHealth = stageInfo.staticObjects[i].health;
					}
					
					// Route nodes and chests join nodeList in file order. Big chests hide their
					// light and block their grid cell, and each holds a jewel with a 3 in 1000
					// chance, gold otherwise.
					if(stageInfo.staticObjects[i].prefabName.Equals("Test_node") || 
						stageInfo.staticObjects[i].prefabName.Equals("Big_Chest")) {
						nodeList.Add(go.transform);
						if(stageInfo.staticObjects[i].prefabName.Equals("Big_Chest")) {
							BigChest chest = go.GetComponentInChildren<BigChest>();
							chest.openLight.SetActiveRecursively(false);
							chest.ChangeTexture();
							
							int val = Random.Range(0, 1000);
							if(val < 3) {
								chest.treasure = ChestTreasure.Jewel;
							}else{
								chest.treasure = ChestTreasure.Gold;
							}
							AstarPath.active.grid.SetUnwalkableNode(go.transform.position);
						}
					}else if(stageInfo.staticObjects[i].prefabName.Equals("door") ||
						stageInfo.staticObjects[i].prefabName.Equals("weaponbox")){
						AstarPath.active.grid.SetUnwalkableNode(go);
					}else if(stageInfo.type == StageType.endless1 || stageInfo.type == StageType.endless2) {
						if(stageInfo.staticObjects[i].prefabName.Equals("Hint_Light")) {
							HintLightAnimate ha = go.GetComponent<HintLightAnimate>();
							ha.ChangeWeaponMat();
							weaponHintLight.Add(ha);
						}
					}
					break;
				}
			}
		}
		// With effects, convoy marks the last node as the destination and gives the NPC a health
		// particle.
		if(stageInfo.type == StageType.convoy && GlobalManager.useEffects)
		{
			Spawner.Spawn(staticObjects[4], nodeList[nodeList.Count - 1].position, Quaternion.identity)
				.GetComponent<HintLightAnimate>().ChangeDestMat();
			
			GameObject ori = (GameObject)Resources.Load("Health Particle");
			GameObject go = (GameObject)Instantiate(ori);
			npcController.SetHealtParticle(go.GetComponent<ParticleSystem>());
		}
		
		// The stage's door and stop flags must match the scene arrays one to one. On a mismatch
		// the app logs and quits.
		if(stageInfo.doors.Length != doors.Length) {
			Debug.Log("DOOR DATA ERROR");
			Application.Quit();
		}
		for(int i = 0; i < stageInfo.doors.Length; i ++) {
			// A false flag removes the door, and a true flag keeps it and blocks its cells.
			if(stageInfo.doors[i] == false) {
				doors[i].SetActiveRecursively(false);
			}else{
				AstarPath.active.grid.SetUnwalkableNode(doors[i]);
			}
		}
		if(stageInfo.stops.Length != stops.Length) {
			Debug.Log("STOP DATA ERROR");
			Application.Quit();
		}
		for(int i = 0; i < stageInfo.stops.Length; i ++) {
			if(stageInfo.stops[i] == false) {
				stops[i].SetActiveRecursively(false);
			}
		}
		if(stageInfo.boundary != null) {
			boundaryWest = stageInfo.boundary[0];
			boundaryNorth = stageInfo.boundary[1];
			boundaryEast = stageInfo.boundary[2];
			boundarySouth = stageInfo.boundary[3];
		}
	}
	/// <summary>
	/// Plays the defense mission.
	/// <para>Defend the NPC against the monsters until time limits.</para>
	/// </summary>
	private void PlayDefense()
	{
		// Defense is won one second past the limit. Rounds queue at their start times into refresh
		// positions, and queued enemies spawn every cool time.
		if(curTime > stageInfo.limit + 1) {
				MissionWin();
		}
		DisplayFreshPosIndicator();
		
		if(round < stageInfo.rounds.Count && curTime > stageInfo.rounds[round].time)
		{
			AddFreshPosEnemy();
			round ++;
		}

		if(Time.time - lastSpawnTime > spawnCoolTime)
		{
            GenFreshPosEnemy();
			lastSpawnTime = Time.time;
		}
	}
	/// <summary>
	/// Plays the survive mission.
	/// <para>Survive, kill the monster while time limits.</para>
	/// </summary>
	private void PlaySurvive()
	{
		// Survive is won one second past the limit. Each round starts at its time, and GenEnemy
		// spawns it in batches until roundFinish.
		if(curTime > stageInfo.limit + 1) {
			MissionWin();
		}
		
		if(round < stageInfo.rounds.Count && curTime > stageInfo.rounds[round].time)
		{
			GenNewRound();
			round ++;
		}
		
		if(roundFinish == false && Time.time - lastSpawnTime > spawnCoolTime) {
			GenEnemy();
		}
	}
	/// <summary>
	/// Plays the timing mission.
	/// <para>Timer mode. Kill the counts to win.</para>
	/// </summary>
	private void PlayTiming()
	{
		// Timing is won only after a round has started, with no enemy alive, nothing queued and
		// kills reaching enemyAmount.
		if(roundFinish == false && enemyList.Count == 0 && ListSum(spawnEnemyAmount) == 0 && killCount >= enemyAmount) {
			MissionWin();
		}
		
		if(round < stageInfo.rounds.Count && curTime > stageInfo.rounds[round].time)
		{
			GenNewRound();
			round ++;
		}
		
		if(roundFinish == false && Time.time - lastSpawnTime > spawnCoolTime) {			
			GenEnemy();
		}
	}
	/// <summary>
	/// Plays the convoy mission.
	/// <para>Escort NPC to some place.</para>
	/// </summary>
	private void PlayConvoy()
	{
		// Convoy is won when the NPC has reached the last node.
		if(npcReachNode && nodeIndex == nodeList.Count - 1) {
			MissionWin();
		}
		
		// Rounds loop. After the last one, round resets to 1 and recycleTime is set so round 1
		// fires at its original spacing. With rounds at 0, 20 and 40, round 1 fires again 20
		// seconds after the wrap.
		if(round < stageInfo.rounds.Count && curTime - recycleTime > stageInfo.rounds[round].time)
		{
			GenNewRound();
			round ++;
			lastSpawnTime = Time.time;
			if(round >= stageInfo.rounds.Count) {
				round = 1;
				recycleTime =  curTime - stageInfo.rounds[0].time;
			}
		}
		
		if(npcReachNode && nodeIndex < nodeList.Count - 1) {
			// The NPC moves on from a plain node at once. At a chest node it waits until
			// NPCOpenedChest has been called.
			if(!nodeList[nodeIndex].CompareTag(chestTag) || chestOpened) {
				npcReachNode = false;
				chestOpened = false;
				nodeIndex ++;
				npcController.SetDestination(nodeList[nodeIndex]);
				addedEnemy = false;
			}
		}
		
		// Each chest stop adds one extra half round of enemies, guarded by addedEnemy.
		if(npcReachNode && nodeIndex < nodeList.Count - 1 && nodeList[nodeIndex].CompareTag(chestTag) && addedEnemy == false) {
			AddNewRefreshPosEnemy();
			addedEnemy = true;
		}
		
		// Before the first round has started, the NPC is kept heading for node 0.
		if(round < stageInfo.rounds.Count && roundFinish && round == 0)
		{
			npcController.SetDestination(nodeList[nodeIndex]);
		}
		
		if(round < stageInfo.rounds.Count && roundFinish == false && Time.time - lastSpawnTime > spawnCoolTime) {			
			GenEnemy();
		}
	}
	/// <summary>
	/// Plays the boss mission.
	/// <para>Kill all boss.</para>
	/// </summary>
	private void PlayBoss()
	{
		if(bossCount == 0) {
			MissionWin();
		}
		
		if(round < stageInfo.rounds.Count && curTime > stageInfo.rounds[round].time)
		{
			GenNewRound();
			round ++;
		}
		
		if(round < stageInfo.rounds.Count && roundFinish == false && Time.time - lastSpawnTime > spawnCoolTime) {			
			GenEnemy();
		}
	}
	/// <summary>
	/// Plays the collection mission.
	/// <para>Open all chest.</para>
	/// </summary>
	private void PlayCollection()
	{
		// Without effects, a GUI marker points at the nearest golden snail older than one second
		// while it is off-screen.
		if(GlobalManager.useEffects == false)
		{
			int snailIndex = -1;
			float snailMinDist = float.MaxValue;
			for(int i = 0; i < goldenSnailList.Count; i ++)
			{
				if(Time.time >= goldenSnailList[i].createdTime + 1.0f)
				{
					float thisDist = (goldenSnailList[i].entityTr.position - pc.transform.position).sqrMagnitude;
					if(thisDist < snailMinDist) {
						snailMinDist = thisDist;
						snailIndex = i;
					}
				}
			}
			if(snailIndex >= 0 && goldenSnailList[snailIndex].entityRenderer.isVisible == false && isPause == false && pc.isDead == false && pc.isWin == false && pc.isFail == false)
			{
				SetGUIIndicatorPosition(npcGUITextureIndicator, goldenSnailList[snailIndex].entityTr.position, snailIndex + 1);
				if(npcGUITextureIndicator.isVisible == false) {
					npcGUITextureIndicator.isVisible = true;
				}
			}
			else if(npcGUITextureIndicator.isVisible)
			{
				npcGUITextureIndicator.isVisible = false;
			}
		}
		
		if(collectedItem >= stageInfo.limit)
		{
			MissionWin();
		}
		
		// Finds the nearest unopened chest. Starting minDist at 10000 ignores chests beyond 100
		// units, and closeChestCount counts unopened chests.
		float minDist = 10000;
		int index = -1;
		int closeChestCount = 0;
		for(int i = 0; i < chestList.Count; i ++)
		{
			if(chestList[i].gameObject.active == false)
				continue;
			closeChestCount ++;
			float thisDist = (chestList[i].transform.position - pc.transform.position).sqrMagnitude;
			if(thisDist < minDist)
			{
				minDist = thisDist;
				index = i;
			}
		}
		
		// An unlock stops once the player is beyond 5 units (squared 25) or another chest has
		// become nearest. A new unlock starts only within 5 units when none is running.
		if((minDist > 25 || lastUnlockChest != index) && lastUnlockChest != -1)
		{ 
			chestList[lastUnlockChest].StopUnlock();
			lastUnlockChest = -1;
			if(GlobalManager.useEffects) {
				hintLight.SetActiveRecursively(false);
			}
		}
		else if(minDist < 25 && lastUnlockChest == -1 && index != -1)
		{
			chestList[index].StartUnlock(pc);
			lastUnlockChest = index;
			
			if(GlobalManager.useEffects) {
				hintLight.transform.position = chestList[index].transform.position;
				hintLight.SetActiveRecursively(true);
			}
		}
		
		// The chest pointer appears only when at most five unopened chests remain and the nearest
		// one is off-screen.
		if(closeChestCount <= 5 && index != -1 && !chestList[index].renderer.isVisible && isPause == false && pc.isDead == false && pc.isWin == false && pc.isFail == false)
		{
			if(GlobalManager.useEffects) {
				SetIndicatorTransform(arrowIndicator, chestList[index].transform.position, 0);
				if(arrowIndicator.isVisible == false) {
					arrowIndicator.SetVisible(true);
				}
			}
			else{
				SetGUIIndicatorPosition(dangerGUITextureIndicator, chestList[index].transform.position, 0);
				
				if(dangerGUITextureIndicator.isVisible == false) {
					dangerGUITextureIndicator.isVisible = true;
				}
			}
		}else if(GlobalManager.useEffects && arrowIndicator.isVisible)
		{
			arrowIndicator.SetVisible(false);
		}else if(GlobalManager.useEffects == false && dangerGUITextureIndicator.isVisible) {
			dangerGUITextureIndicator.isVisible = false;
		}
		
		// Rounds loop from 0 again, with recycleTime set to the current clock.
		if(round < stageInfo.rounds.Count && curTime - recycleTime > stageInfo.rounds[round].time)
		{
			GenNewRound();
			round++;
			if(round == stageInfo.rounds.Count) {
				round = 0;
				recycleTime = curTime;
			}
		}
		
		// Collection forces a 3 second cool time. The random shift of lastSpawnTime puts the next
		// batch 1 to 5 seconds later.
		spawnCoolTime = 3.0f;
		
		if(roundFinish == false && Time.time - lastSpawnTime > spawnCoolTime) 
		{			
			GenEnemy();
			lastSpawnTime += Random.Range(-2.0f, 2.0f);
		}
	}
	/// <summary>
	/// Plays the endless1 mission.
	/// <para>Endless mode.</para>
	/// </summary>
	private void PlayEndless1() 
	{
		// Endless1 loop: show the wave, queue rounds until the wave's count is reached, wait for
		// the field to clear, add the wave bonus, then start the next wave 3 seconds later.
		float now = curTime - recycleTime;
		int index = Mathf.Min(endlessRound, endlessWave.Count-1);
		
		int threshold = GlobalManager.useEffects ? 15 : 7;
		
		// At a new wave the counters are saved globally. round is set to -1 so one GenNewRound
		// runs before any round advance.
		if(roundFinish && waveFinish) {
			waveText.Show("Wave "+(endlessRound+1).ToString());
			showWaveTime = now;
			
			waveFinish = false;
			showedWaveFinish = false;
			round = -1;
			endlessLastRound = Random.Range(0, endlessWave[index].range);
			
			curWaveText.text = (endlessRound+1).ToString("D3");
			
			GlobalManager.SetEndlessWave(GlobalManager.selectedEndlessStage, (endlessRound+1));
			GlobalManager.SetEndlessKill(GlobalManager.selectedEndlessStage, killCount);
		}
		
		// Advance to the next round when the wave's round time has passed and there is room for
		// the next group, or when fewer than threshold enemies remain and nothing is queued.
		if(round < endlessWave[index].roundsPerWave - 1 && 
			((now - endlessChangeRoundTime > endlessWave[index].time && maxEnemyAmount - enemyList.Count > ListSum(endlessEnemy[endlessLastRound]))
		     || (enemyList.Count < threshold && ListSum(spawnEnemyAmount) == 0)) && roundFinish == false)
		{
			round ++;
			lastSpawnTime = Time.time;
			roundFinish = true;
			endlessChangeRoundTime = now;
			endlessLastRound = Random.Range(0, endlessWave[index].range);
		}
		else if(round == endlessWave[index].roundsPerWave - 1 && enemyList.Count == 0 && ListSum(spawnEnemyAmount) == 0 && showedWaveFinish == false) {
			waveText.Show("Wave Finish");
			showWaveTime = now;
			
			showedWaveFinish = true;
			AddScore(endlessWave[index].bonus, false);
			GlobalManager.ChangeMoney(score - lastWaveScore);
			lastWaveScore = score;
		}else if(round == endlessWave[index].roundsPerWave - 1 && enemyList.Count == 0 && showedWaveFinish && now - showWaveTime > 3.0f && roundFinish == false) {
			endlessRound ++;
			
			lastSpawnTime = Time.time;
			roundFinish = true;
			waveFinish = true;
			endlessChangeRoundTime = now;
			endlessLastRound = Random.Range(0, endlessWave[index].range);
		}
		
		// Rounds are queued only after the wave text has shown for 3 seconds.
		if(round < endlessWave[index].roundsPerWave && roundFinish == true && waveFinish == false && now - showWaveTime > 3.0f) {
			GenNewRound();
		}
		
		if(round < endlessWave[index].roundsPerWave && roundFinish == false && waveFinish == false && Time.time - lastSpawnTime > spawnCoolTime) {
			GenEnemy();
		}
		
		if(now > lastWeaponChangeTime + weaponChangeCoolTime) {
			GenNewWeapon();
		}
	}

	/// <summary>
	/// Plays the endless2 mission.
	/// <para>Endless mode repeating the stage rounds.</para>
	/// </summary>
	private void PlayEndless2()
	{
		// Endless2 repeats the stage rounds. A round advances on time when there is room, or when
		// fewer than 15 enemies remain and nothing is queued.
		float now = curTime - recycleTime;
		if((now - endlessChangeRoundTime > stageInfo.rounds[round].time && maxEnemyAmount - enemyList.Count > ListSum(stageInfo.rounds[round].amount))
		   || (enemyList.Count < 15 && ListSum(spawnEnemyAmount) == 0)) {
			if(roundFinish == false) {
				round ++;
				lastSpawnTime = Time.time;
				roundFinish = true;
				endlessChangeRoundTime = now;
				
				// On wrap the round restarts at 0, recycleTime restarts the time base, and the
				// weapon timer is shifted back by the elapsed stage time to match.
				if(round >= stageInfo.rounds.Count) {
					round = 0;
					lastWeaponChangeTime -= Time.time - startTime;
					recycleTime = curTime;
				}
			}
		}
		
		if(round < stageInfo.rounds.Count && roundFinish == true) {
			GenNewRound();
		}
		
		if(round < stageInfo.rounds.Count && roundFinish == false && Time.time - lastSpawnTime > spawnCoolTime) {			
			GenEnemy();
		}
		
		// Moves past each evaluate kill threshold that has been reached, at most one per frame.
		if(endlessEvaluateIndex < stageInfo.evaluate.Count && killCount >= stageInfo.evaluate[endlessEvaluateIndex])
		{
			endlessEvaluateIndex++;
		}
		
		if(now > lastWeaponChangeTime + weaponChangeCoolTime) {
			GenNewWeapon();
		}
	}
	/// <summary>
	/// Gens the new weapon.
	/// </summary>
	private void GenNewWeapon() {
		
		// Weapons still lying out are removed first. New ones appear only 3 seconds past the cool
		// time, or right away the first time, which leaves an empty gap between sets.
		for(int i = 0; i < weaponChangePos.Count; i ++) {
			if(weaponInstiance[i] != null && weaponInstiance[i].gameObject.active) {
				Spawner.Destory(weaponInstiance[i].gameObject);
				weaponInstiance[i] = null;
			}
		}
		
		if((curTime > lastWeaponChangeTime + weaponChangeCoolTime + 3.0f || weaponChangeCoolTime == 0.0f)) {
			for(int i = 0; i < weaponChangePos.Count; i ++) {
				// Each slot gets a random gun or melee weapon. A locked pick (level below 0) steps
				// forward with wraparound to the next owned one: with four guns where 2 and 3 are
				// locked, a pick of 2 becomes 0.
				int randomType = Random.Range(0, 2);
				if(randomType == 0) {
					randomType = Random.Range(0, gunWeaponPrefabList.Count);
					if(GlobalManager.gunLevel[randomType] < 0) {
						for(int j = 0; j < gunWeaponPrefabList.Count; j ++) {
							randomType ++;
							if(randomType >= gunWeaponPrefabList.Count) {
								randomType = 0;
							}
							if(GlobalManager.gunLevel[randomType] >= 0) {
								break;
							}
						}
					}
					weaponInstiance[i] = Spawner.Spawn(gunWeaponPrefabList[randomType], weaponChangePos[i], Quaternion.identity)
						.GetComponent<ItemWeapon>();
					
				}else{
					randomType = Random.Range(0, meleeWeaponPrefabList.Count);
					if(GlobalManager.meleeLevel[randomType] < 0) {
						for(int j = 0; j < meleeWeaponPrefabList.Count; j ++) {
							randomType ++;
							if(randomType >= meleeWeaponPrefabList.Count) {
								randomType = 0;
							}
							if(GlobalManager.meleeLevel[randomType] >= 0) {
								break;
							}
						}
					}
					weaponInstiance[i] = Spawner.Spawn(meleeWeaponPrefabList[randomType], weaponChangePos[i], Quaternion.identity)
						.GetComponent<ItemWeapon>();
				}
				lastWeaponChangeTime = Time.time - startTime;
				weaponChangeCoolTime = Random.Range(30.0f, 40.0f);
			}
		}
	}
	/// <summary>
	/// Shows the weapon indicator.
	/// </summary>
	private void ShowWeaponIndicator() {
		// Finds the nearest slot holding a weapon and points at it only while that weapon is
		// off-screen and play is live.
		int index = -1;
		float minDist = float.MaxValue;
		for(int i = 0; i < weaponChangePos.Count; i ++)
		{
			if(weaponInstiance[i] != null && weaponInstiance[i].gameObject.active)
			{
				float thisDist = (weaponChangePos[i] - pc.transform.position).sqrMagnitude;
				if(thisDist < minDist) {
					minDist = thisDist;
					index = i;
				}
			}
		}
		
		if(GlobalManager.useEffects) {
			if(index >= 0 && weaponInstiance[index].weaponRenderer.isVisible == false && isPause == false && pc.isDead == false && pc.isWin == false && pc.isFail == false)
			{
				SetIndicatorTransform(weaponIndicator, weaponChangePos[index], 0);
				if(weaponIndicator.isVisible == false) {
					weaponIndicator.SetVisible(true);
				}
			}
			else if(weaponIndicator.isVisible)
			{
				weaponIndicator.SetVisible(false);
			}
		
		}else{
			if(index >= 0 && weaponInstiance[index].weaponRenderer.isVisible == false && isPause == false && pc.isDead == false && pc.isWin == false && pc.isFail == false)
			{
				SetGUIIndicatorPosition(npcGUITextureIndicator, weaponChangePos[index], 0);
				if(npcGUITextureIndicator.isVisible == false) {
					npcGUITextureIndicator.isVisible = true;
				}
			}
			else if(npcGUITextureIndicator.isVisible)
			{
				npcGUITextureIndicator.isVisible = false;
			}
		}
	}
	/// <summary>
	/// Gets the treasure for all monsters, such as coin gold, bullets, health, super.............
	/// </summary>
	/// <returns>The treasure.</returns>
	private ChestTreasure GetTreasure()
	{
		// A roll of 0 to 199 gives 1% each for bullets, health, super and gold, if no living enemy
		// already carries that kind and the pool has enough items. A roll that fails one check can
		// fall to a later kind: a roll of 1 with a bullet carrier alive yields Health if that is
		// free.
		int val = Random.Range(0, 200);
		if(val < 2 && bulletEnemyExist == false && cacheItemLeft[1] >= 2)
		{
			return ChestTreasure.Bullets;
		}else if(val < 4 && healthEnemyExist == false && cacheItemLeft[2] >= 2)
		{
			return ChestTreasure.Health;
		}else if(val < 6 && superEnemyExist == false && cacheItemLeft[3] >= 2)
		{
			return ChestTreasure.Super;
		}else if(val < 8 && goldEnemyExist == false && 
			((GlobalManager.useEffects && (cacheItemLeft[7] >= 4 || cacheItemLeft[8] >= 3 || cacheItemLeft[9] >= 2 || cacheItemLeft[10] >= 2)) 
			||(GlobalManager.useEffects == false && cacheItemLeft[0] >= 6)))
		{
			return ChestTreasure.Gold;
		}
		return ChestTreasure.None;
	}
/// <summary>
	/// Sets the treasure and difficulty for every monster.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="aiEntity">Ai entity.</param>
	private void SetTreasureAndDifficulty(int type, EntityProperty aiEntity)
	{
		// Bosses in boss stages never carry treasure.
		ChestTreasure treasure = ChestTreasure.None;
		if(stageInfo.type != StageType.boss || aiEntity.isBoss == false) {
			treasure = GetTreasure();
		}
		
		AITemplate ai = aiEntity.entityTr.GetComponent<AITemplate>();
		if((int)ai.type > 4) { //If it's not normal monster, such as scarf, then cannot drop item
			treasure = ChestTreasure.None;
		}
		
		// Marks the chosen kind as carried. With effects, the carrier also gets a particle tinted
		// by kind.
		if(treasure != ChestTreasure.None) {
			if(treasure == ChestTreasure.Bullets) {
				bulletEnemyExist = true;
			}else if(treasure == ChestTreasure.Health) {
				healthEnemyExist = true;
			}else if(treasure == ChestTreasure.Super) {
				superEnemyExist = true;
			}else if(treasure == ChestTreasure.Gold) {
				goldEnemyExist = true;
			}
			if(GlobalManager.useEffects) {
				ParticleSystem particle = Spawner.Spawn(particlePrefab, Vector3.zero, Quaternion.Euler(270, 0, 0)).GetComponent<ParticleSystem>();
				if(treasure == ChestTreasure.Bullets) {
					particle.startColor = bulletColor;
				}else if(treasure == ChestTreasure.Health) {
					particle.startColor = healthColor;
				}else if(treasure == ChestTreasure.Super) {
					particle.startColor = superColor;
				}else if(treasure == ChestTreasure.Gold) {
					particle.startColor = goldColor;
				}
				ai.SetTreasure(particle, treasure);
			}else{
				ai.SetTreasure(treasure);
			}
		}
		// Endless1 takes its difficulty from the current wave, clamped to the table. Other modes
		// read per-type difficulty from the stage.
		if(stageInfo.type == StageType.endless1) {
			ai.SetDifficulty(endlessWave[Mathf.Min(endlessRound, endlessWave.Count-1)].waveDifficulty);
		}else{
			ai.SetDifficulty(stageInfo.attributeIndex[type]);
		}
	}
	
	
	/// <summary>
	/// For each refresh position, tries 1 to 4 spawns of random types 0 to 7, limited by the
	/// per-type pools and maxEnemyAmount. spawnEnemyAmount is not touched.
	/// </summary>
	private void GenTinyEnemy()
	{

		for(int i = 0; i < stageInfo.refreshPos.Count; i ++)
		{
			int count = Random.Range(1, 5);
			for(int j = 0; j < count; j ++)
			{
				if(enemyList.Count >= maxEnemyAmount)
					break;
				int typeIndex = Random.Range(0, 8);
				if(cacheEnemyLeft[typeIndex] > 0)
				{
					cacheEnemyLeft[typeIndex] --;
					Vector3 pos = GetFreePosition(stageInfo.refreshPos[i], refreshRange);
					if(GlobalManager.useEffects && birthLightCacheAmount > 0) {
						GameObject light = Spawner.Spawn(birthLight, pos, Quaternion.identity);
						birthLightCacheAmount --;
						BirthLightDestruct bld = light.GetComponent<BirthLightDestruct>();
						bld.enemyType = typeIndex;
					}else{
						SpawnEnemy(typeIndex, pos);
					}
				}
			}
		}
	}
	
	private void GenNewRound()
	{
		// Queues one round's enemies and splits the total across spawn slots. Endless1, timing and
		// convoy add to what is left, while the other modes replace the counts.
		roundFinish = false;
		
		int roundCount = stageInfo.type == StageType.endless1 ? endlessEnemy[endlessLastRound].Count : stageInfo.rounds[round].amount.Count;
		int totalCount = spawnEnemyAmount.Count;
		
		if(stageInfo.type != StageType.endless1) {
			roundCount = roundCount < totalCount ? roundCount : totalCount;
		}
		
		for(int i = 0; i < roundCount; i ++) {
			if(stageInfo.type == StageType.endless1)
				spawnEnemyAmount[i] += endlessEnemy[endlessLastRound][i];
			else if(stageInfo.type == StageType.timing || stageInfo.type == StageType.convoy)
				spawnEnemyAmount[i] += stageInfo.rounds[round].amount[i];
			else
				spawnEnemyAmount[i] = stageInfo.rounds[round].amount[i];
		}
		int totalNewAmount = ListSum(spawnEnemyAmount);
		int totalLeftAmount = 0;
		// Timing weights later slots more. With 4 slots the weights sum to 10, so 23 enemies split
		// as 2, 4, 6 and 9, and the leftover 2 goes to slot 0.
		if(stageInfo.type == StageType.timing) {
			int totalThreshold = 0;
			for(int i = 1; i <= refreshPosEnemyLeft.Count; i ++) {
				totalThreshold += i;
			}
			for(int i = 0; i < refreshPosEnemyLeft.Count; i ++) {
				int trueAmount = (int)((float)totalNewAmount / (float)totalThreshold * (i+1));
				refreshPosEnemyLeft[i] += trueAmount;
				totalLeftAmount += trueAmount;
			}
		}else if(stageInfo.type == StageType.endless1 || stageInfo.type == StageType.convoy || (stageInfo.type != StageType.boss && onTop)) {
			for(int i = 0; i < refreshPosEnemyLeft.Count; i ++) {
				int trueAmount = totalNewAmount / refreshPosEnemyLeft.Count;
				refreshPosEnemyLeft[i] += trueAmount;
				totalLeftAmount += trueAmount;
			}
		}else if(stageInfo.type == StageType.boss && totalNewAmount == 1) {
			int index = 0;
			for(int i = 0; i < spawnEnemyAmount.Count; i ++) {
				if(spawnEnemyAmount[i] > 0) {
					index = i;
					spawnEnemyAmount[i] = 0;
				}
			}
			GenBoss(index);
		}else{
			for(int i = 0; i < refreshPosEnemyLeft.Count; i ++) {
				int trueAmount = totalNewAmount / refreshPosEnemyLeft.Count;
				refreshPosEnemyLeft[i] = trueAmount;
				totalLeftAmount += trueAmount;
			}
		}
		// Integer division leaves a remainder, which is given to the first slot.
		if(refreshPosEnemyLeft.Count > 0 && totalNewAmount > totalLeftAmount)
		{
			refreshPosEnemyLeft[0] += totalNewAmount - totalLeftAmount;
		}
	}
	
	private void AddNewRefreshPosEnemy()
	{
		// round has already advanced, so this rereads the previous round and adds half of each
		// count, rounding down: 5 becomes 2.
		int tempRound = round;
		if(tempRound > 0)
			tempRound --;
		int roundCount = stageInfo.rounds[tempRound].amount.Count;
		int totalCount = spawnEnemyAmount.Count;
		roundCount = roundCount < totalCount ? roundCount : totalCount;
		
		for(int i = 0; i < roundCount; i ++) {
			spawnEnemyAmount[i] += stageInfo.rounds[tempRound].amount[i] / 2;
		}
		int totalNewAmount = ListSum(spawnEnemyAmount);
		int totalLeftAmount = 0;
		for(int i = 0; i < refreshPosEnemyLeft.Count; i ++) {
			int trueAmount = totalNewAmount / refreshPosEnemyLeft.Count;
			refreshPosEnemyLeft[i] += trueAmount;
			totalLeftAmount += trueAmount;
		}
		if(refreshPosEnemyLeft.Count > 0 && totalNewAmount > totalLeftAmount) {
			refreshPosEnemyLeft[0] += totalNewAmount - totalLeftAmount;
		}
	}

	private void DisplayFreshPosIndicator()
	{
		// Defense warnings for refresh positions with queued enemies. Position 4 is drawn at
		// position 3's spot, because AddFreshPosEnemy splits index 3 across both. The loop stops
		// after index 3 once that indicator is drawn.
		for(int i = 0; i < refreshPosEnemy.Length; i ++) {

			if(GlobalManager.useEffects)
			{
				// With effects, an arrow stays up while enemies are queued there, or for 5 seconds
				// after it appeared.
				if(ListSum(refreshPosEnemy[i]) > 0 || 
					(dangerIndicatorList[i].isVisible && curTime - dangerDisplayTime[i] < 5.0f)) { 

					Vector3 dest = stageInfo.refreshPos[i];
					if(i == 4) {
						dest = stageInfo.refreshPos[i - 1];
					}
					SetIndicatorTransform(dangerIndicatorList[i], dest, 100);
					
					if(dangerIndicatorList[i].isVisible == false) {
						dangerIndicatorList[i].SetVisible(true);
						dangerDisplayTime[i] = curTime;
					}
					
					if(i == 3) {
						break;
					}
				}else{ 
					if(dangerIndicatorList[i].isVisible) {
						dangerIndicatorList[i].SetVisible(false);
					}
				}
			}
			else{
				// Without effects a single indicator is bound to one position. It lingers 2
				// seconds on its last binding, and the loop stops at the first newly shown
				// position.
				int totalAmount = ListSum(refreshPosEnemy[i]);
				if(totalAmount > 0 || 
					(dangerGUITextureIndicator.isVisible && curTime - dangerGUITextureIndicator.displayTime < 2.0f))
				{	
					int index = i == 4 ? i - 1 : i;
					Vector3 dest = stageInfo.refreshPos[index];
					if(totalAmount <= 0) {
						dest = stageInfo.refreshPos[dangerGUITextureIndicator.bindingIndex];
					}else{
						if(dangerGUITextureIndicator.bindingIndex != index) {
							dangerGUITextureIndicator.bindingIndex = index;
							dangerGUITextureIndicator.displayTime = curTime;
						}
					}
					SetGUIIndicatorPosition(dangerGUITextureIndicator, dest, 100);
					
					if(dangerGUITextureIndicator.isVisible == false) {
						dangerGUITextureIndicator.isVisible = true;
						dangerGUITextureIndicator.displayTime = curTime;
						dangerGUITextureIndicator.bindingIndex = index;
						break;
					}
					
					if(i == 3) {
						break;
					}
				}else{ 
					if(dangerGUITextureIndicator.isVisible) {
						dangerGUITextureIndicator.isVisible = false;
					}
				}
			}
		}
	}
	
	private void SetNPCIndicatorHealthBar(Vector3 targetPos)
	{
		// Places the NPC health bar beside its edge indicator, using the same GetShowPos mapping
		// plus an offset that depends on which indicator style is in use.
		Vector3 screenPos = Camera.main.WorldToScreenPoint(targetPos);
		
		if(screenPos.z < 0)
		{
			// A target behind the camera projects with negative depth and mirrored coordinates, so
			// the point is flipped back.
			screenPos = screenPos * -1;
		}
		
		Vector2 wayToGo = new Vector2(screenPos.x - centerPos.x, screenPos.y - centerPos.y);

		Vector3 showPos = GetShowPos(wayToGo);
		
		showPos -= basePos;
		if(GlobalManager.useEffects) {
			showPos.z += 30 * Screen.height / 480.0f;
		}else{
			showPos.x += 20 * Screen.width / 800.0f;
			showPos.z += 50 * Screen.height / 480.0f;
		}
		// Converts back from centre-relative to screen pixels, with the stored z becoming screen
		// y.
		screenPos = new Vector3(showPos.x, showPos.z, showPos.z);
		
		backgroundHealthBar.pixelInset = new Rect(screenPos.x - npcHealthBarBackgroundWidth / 2, screenPos.y, 
		                                          npcHealthBarBackgroundWidth, npcHealthBarBackgroundHeight);
		

		
		backgroundHealthBar.enabled = true;
		
		foregroundHealthBar.pixelInset = new Rect(screenPos.x - npcHealthBarForegroundWidth / 2, screenPos.y + npcHealthBarDeltaHeight, 
		                                          npcHealthBarForegroundWidth * npcHealth.getHealth / npcHealth.getMaxHealth, npcHealthBarForegroundHeight);
		foregroundHealthBar.enabled = true;
	}
	
	private void SetIndicatorTransform(IndicatorTransformController indicatorController, Vector3 targetPos, int layer = 0)
	{
		// Places a 3D indicator on the inset rectangle and turns it toward the target.
		Vector3 screenPos = Camera.main.WorldToScreenPoint(targetPos);
		
		if(screenPos.z < 0) {
			screenPos *= -1;
		}
		
		Vector2 wayToGo = new Vector2(screenPos.x - centerPos.x, screenPos.y - centerPos.y);

		Vector3 showPos = GetShowPos(wayToGo, layer);
		
		// Vector2.Angle is unsigned, so directions below the centre are mirrored into 180 to 360.
		// Straight down measures 90 and becomes 270.
		float offset = Vector2.Angle(-Vector2.right, wayToGo);
		if(wayToGo.y < 0) {
			offset = 360 - offset;
		}
		
		indicatorController.SetTransform(showPos, Quaternion.Euler(0, offset, 0));
	}

	private void SetGUIIndicatorPosition(GUITextureIndicator indicator, Vector3 targetPos, int layer = 0)
	{
		// Same mapping as the 3D indicator, but adding back half the screen turns the result into
		// pixel coordinates for the GUI texture. No layer is used.
		Vector3 screenPos = Camera.main.WorldToScreenPoint(targetPos);
		
		if(screenPos.z < 0) {
			screenPos *= -1;
		}

		Vector2 wayToGo = new Vector2(screenPos.x - centerPos.x, screenPos.y - centerPos.y);

		Vector3 showPos = GetShowPos(wayToGo);
		showPos.x += Screen.width/2;
		showPos.z += Screen.height/2;
		indicator.SetPosition(showPos.x, showPos.z);
	}
	
	private void AddFreshPosEnemy()
	{
		// Adds the current round into refreshPosEnemy. Index 3 with five positions splits each
		// count, so 5 becomes 2 at position 3 and 3 at position 4, and an index past the end goes
		// to the last position.
		RoundEnemy re = stageInfo.rounds[round];
		
		for(int i = 0; i < re.amount.Count; i ++) {
			if(re.freshPosIndex == 3 && stageInfo.refreshPos.Count == 5) {
				refreshPosEnemy[re.freshPosIndex][i] += re.amount[i] / 2;
				refreshPosEnemy[re.freshPosIndex + 1][i] += re.amount[i] - re.amount[i] / 2;
			}else if(re.freshPosIndex >= stageInfo.refreshPos.Count) {
				refreshPosEnemy[stageInfo.refreshPos.Count - 1][i] += re.amount[i] ;
			}else{
				refreshPosEnemy[re.freshPosIndex][i] += re.amount[i];
			}
		}
	}
	
	private void GenFreshPosEnemy()
    {
		// For each position with queued enemies, tries 1 to 3 spawns. A random type with none left
		// falls back to the first type that still has some.
		for(int i = 0; i < refreshPosEnemy.Length; i ++) {
			if(ListSum(refreshPosEnemy[i]) <= 0) 
			{
				continue;
			}
            int count = Random.Range(1, 4);
            for(int j = 0; j < count; j ++) {
				if(enemyList.Count >= maxEnemyAmount) {
                    break;
				}
                int typeIndex = Random.Range(0, refreshPosEnemy[i].Length);
                if(refreshPosEnemy[i][typeIndex] <= 0) {
					for(int k = 0; k < refreshPosEnemy[i].Length; k ++) {
                        if(refreshPosEnemy[i][k] > 0) {
                            typeIndex = k; break;
                        }
                    }
                }
	            if(refreshPosEnemy[i][typeIndex] <= 0) {
	                break;
	            }
	            // The queue is lowered only when the pool actually had an instance.
	            if(SpawnEnemyAtFreshPos(typeIndex, i)) { 
	                refreshPosEnemy[i][typeIndex] --;
	            }
			}
		}
	}
	
	/// <summary>
	/// Spawns the enemy at fresh position.
	/// </summary>
	/// <returns><c>true</c>, if enemy at fresh position was spawned, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	/// <param name="freshPosIndex">Fresh position index.</param>
	private bool SpawnEnemyAtFreshPos(int type, int freshPosIndex)
	{
		// Returns false without spawning when the type's pool is empty. The search range here is a
		// fixed 5, not refreshRange.
		Vector3 pos = stageInfo.refreshPos[freshPosIndex];
		float range = 5.0f;

		if(cacheEnemyLeft[type] <= 0) {
			return false;
		}

		Vector3 freePos = GetFreePosition(pos, range);
		// With effects and a free birth light, the light is spawned and carries the type to spawn
		// later. Otherwise the enemy appears at once.
		if(GlobalManager.useEffects && birthLightCacheAmount > 0) {
			GameObject light = Spawner.Spawn(birthLight, freePos, Quaternion.identity);
			birthLightCacheAmount --;
			BirthLightDestruct bld = light.GetComponent<BirthLightDestruct>();
			bld.enemyType = type;
		}else{
			SpawnEnemy(type, freePos);
		}
		cacheEnemyLeft[type] --;
		
		return true;
	}
	
	/// <summary>
	/// Spawns from the pool and registers the enemy. In boss stages the first boss gets the boss
	/// bar, the second reuses the NPC bar, and later ones get none.
	/// </summary>
	public void SpawnEnemy(int type, Vector3 position, bool isBoss = false)
	{
		GameObject enemy = Spawner.Spawn(enemyPrefab[type], position, Quaternion.identity);
		EntityProperty aiEntity = enemy.GetComponent<EntityProperty>();
		
		if(isBoss && stageInfo.type == StageType.boss && aiEntity.isBoss) {
			AITemplate ai = aiEntity.entityTr.GetComponent<AITemplate>();
			if(bossList.Count == 0) {
				ai.SetUpHealthBar(bossHealthBarBackground, bossHealthBarForeground);
			}else if(bossList.Count == 1) {
				ai.SetUpHealthBar(backgroundHealthBar, foregroundHealthBar);
			}
			
			bossList.Add(aiEntity);
			aiEntity.indicator.SetMaterial(bossIndicatorMat);
		}else{
			enemyList.Add(aiEntity);
			aiEntity.isBoss = false;
		}
		
		SetTreasureAndDifficulty(type, aiEntity);
	}
	
	/// <summary>
	/// Picks a random refresh position. With effects the birth light is flagged to spawn a boss.
	/// </summary>
	private void GenBoss(int type) {
		int posIndex = Random.Range(0, stageInfo.refreshPos.Count);
		if(GlobalManager.useEffects && birthLightCacheAmount > 0) {
			GameObject light = Spawner.Spawn(birthLight, stageInfo.refreshPos[posIndex], Quaternion.identity);
			birthLightCacheAmount --;
			BirthLightDestruct light_bld = light.GetComponent<BirthLightDestruct>();
			light_bld.enemyType = type;
			light_bld.genBoss = true;
		}else{
			SpawnEnemy(type, stageInfo.refreshPos[posIndex], true);
		}
	}
	
	private void GenEnemy()
    {
		// Survive and endless1 rank the four refresh positions nearest the player with an
		// insertion that keeps them sorted, and spawn slot i at the i-th nearest. With fewer than
		// four positions the missing ranks stay at position 0.
		if(stageInfo.type == StageType.endless1 || stageInfo.type == StageType.survive) {
			int fourthPosIndex = 0;
			int thirdIndex = 0;
			int secondIndex = 0;
			int firstIndex = 0;
			
			float minDisToFourth = float.MaxValue;
			float minDisToThird = float.MaxValue;
			float minDisToSecond = float.MaxValue;
			float minDisToFirst = float.MaxValue;
			
			Vector3 playerPos = pc.transform.position;
			for(int i = 0; i < stageInfo.refreshPos.Count; i ++) {
				float thisDisToPlayer = (playerPos - stageInfo.refreshPos[i]).sqrMagnitude;
				if(thisDisToPlayer < minDisToFourth) {
					fourthPosIndex = i;
					minDisToFourth = thisDisToPlayer;
					if(minDisToFourth < minDisToThird) {
						float tempValue = minDisToFourth;
						int tempIndex = fourthPosIndex;
						minDisToFourth = minDisToThird;
						fourthPosIndex = thirdIndex;
						minDisToThird = tempValue;
						thirdIndex = tempIndex;
					}
					if(minDisToThird < minDisToSecond) {
						float tempValue = minDisToThird;
						int tempIndex = thirdIndex;
						minDisToThird = minDisToSecond;
						thirdIndex = secondIndex;
						minDisToSecond = tempValue;
						secondIndex = tempIndex;
					}
					if(minDisToSecond < minDisToFirst) {
						float tempValue = minDisToSecond;
						int tempIndex = secondIndex;
						minDisToSecond = minDisToFirst;
						secondIndex = firstIndex;
						minDisToFirst = tempValue;
						firstIndex = tempIndex;
					}
				}
			}
			for(int i = 0; i < refreshPosEnemyLeft.Count; i ++) {
				if(ListSum(spawnEnemyAmount) <= 0) {
					break;
				}
				int posIndex = firstIndex;
				if(i == 1) {
					posIndex = secondIndex;
				}else if(i == 2) {
					posIndex = thirdIndex;
				}else if(i == 3) {
					posIndex = fourthPosIndex;
				}
				
				int count = Random.Range(2, 5);
				
				// SpawnNewEnemy results: -1 means nothing queued, so this slot stops; 1 means that
				// type's pool is empty, so the loop tries again; 0 means spawned, so the slot
				// count drops.
				for(int j = 0; j < count && enemyList.Count < maxEnemyAmount; j ++) {
					if(refreshPosEnemyLeft[i] > 0)
					{
						int ret = SpawnNewEnemy(stageInfo.refreshPos[posIndex], refreshRange);
						if(ret < 0) {
							break;
						}else if(ret > 0) {
							continue;
						}
						refreshPosEnemyLeft[i] --;
					}
				}
			}
		}else if(stageInfo.type == StageType.convoy) {
			// Convoy spawns at two positions offset from the one nearest the NPC. With 8
			// positions: nearest 4 gives 2 and 6, nearest 0 gives 2 and 3, nearest 7 gives 5 and
			// 4.
			int nearestIndex = 0;
			float minDisToNPC = float.MaxValue;
			Vector3 npcPos = npcController.transform.position;
			for(int i = 0; i < stageInfo.refreshPos.Count; i ++) 
			{
				float thisDisToNPC = (npcPos - stageInfo.refreshPos[i]).sqrMagnitude;
				if(thisDisToNPC < minDisToNPC) {
					nearestIndex = i;
					minDisToNPC = thisDisToNPC;
				}
			}
			for(int i = 0; i < refreshPosEnemyLeft.Count; i ++) {
				if(ListSum(spawnEnemyAmount) <= 0) {
					break;
				}
				int newPosIndex = 0;
				if(nearestIndex > 1 && nearestIndex < stageInfo.refreshPos.Count - 2) {
					if(i == 0) {
						newPosIndex = nearestIndex - 2;
					}else{
						newPosIndex = nearestIndex + 2;
					}
				}else if(nearestIndex == 0) {
					if(i == 0) {
						newPosIndex = nearestIndex + 2;
					}else{
						newPosIndex = nearestIndex + 3;
					}
				}else if(nearestIndex == 1) {
					if(i == 0) {
						newPosIndex = nearestIndex - 1;
					}
					if(i == 1) {
						newPosIndex = nearestIndex + 2;
					}
				}else if(nearestIndex == stageInfo.refreshPos.Count - 2) {
					if(i == 0) {
						newPosIndex = nearestIndex - 2;
					}else{
						newPosIndex = nearestIndex + 1;
					}
				}else if(nearestIndex == stageInfo.refreshPos.Count - 1) {
					if(i == 0) {
						newPosIndex = nearestIndex - 2;
					}else{
						newPosIndex = nearestIndex - 3;
					}
				}
				int count = Random.Range(2, 5);
				for(int j = 0; j < count && enemyList.Count < maxEnemyAmount; j ++) {
					if(refreshPosEnemyLeft[i] > 0)
					{
						int ret = SpawnNewEnemy(stageInfo.refreshPos[newPosIndex], refreshRange * 0.5f);
						if(ret < 0) {
							break;
						}else if(ret > 0) {
							continue;
						}
						refreshPosEnemyLeft[i] --;
					}
				}
			}
		}else if(stageInfo.type == StageType.collection) {
			// Collection spawns 2 to 4 around the player while anything is queued, without
			// per-slot counts.
			if(ListSum(spawnEnemyAmount) > 0) {
				Vector3 posn = pc.transform.position;
				int count = Random.Range(2, 5);
				for(int j = 0; j < count && enemyList.Count < maxEnemyAmount; j ++) {
					int ret = SpawnNewEnemy(posn, refreshRange);
					if(ret < 0) {
						break;
					}else if(ret > 0) {
						continue;
					}
				}
			}
		}else{
			
			for(int i = 0; i < refreshPosEnemyLeft.Count; i ++) {
				if(ListSum(spawnEnemyAmount) <= 0) {
					break;
				}
				// Other modes spawn at position i but draw from a slot rotated by round. With 3
				// slots in round 1, position 0 uses slot 1's count.
				int refreshIndex = ((i + round) % refreshPosEnemyLeft.Count);
				int count = Random.Range(2, 5);
				for(int j = 0; j < count && enemyList.Count < maxEnemyAmount; j ++) {
					if(refreshPosEnemyLeft[refreshIndex] > 0) {
						int ret = SpawnNewEnemy(stageInfo.refreshPos[i], refreshRange);
						if(ret < 0) {
							break;
						}else if(ret > 0) {
							continue;
						}
						refreshPosEnemyLeft[refreshIndex] --;
					}
				}
			}
		}
		
		// Stamped after every branch so the cool time restarts.
		lastSpawnTime = Time.time;
	}

	/// <summary>
	/// Integer total of the list, 0 when empty.
	/// </summary>
	private int ListSum(List<int> list)
	{
		int totalAmount = 0;
		for(int i = 0; i < list.Count; i ++)
		{
			totalAmount += list[i];
		}
		return totalAmount;
	}
	
	private int ListSum(int[] list)
	{
		int totalAmount = 0;
		for(int i = 0; i < list.Length; i ++)
		{
			totalAmount += list[i];
		}
		return totalAmount;
	}
	/// <summary>
	/// Spawns the new enemy.
	/// </summary>
	/// <returns>The new enemy.</returns>
	/// <param name="position">Position.</param>
	/// <param name="range">Range.</param>
	private int SpawnNewEnemy(Vector3 position, float range) 
	{
		// Returns -1 when nothing is queued, 1 when the chosen type's pool is empty, and 0 after a
		// spawn, which lowers both the queue and the pool.
		int type = SpawnNewEnemyType();
		if(type < 0) {
			return -1;
		}
		if(cacheEnemyLeft[type] <= 0) {
			return 1;
		}

		Vector3 freePos = GetFreePosition(position, range);
		if(GlobalManager.useEffects && birthLightCacheAmount > 0) {
			GameObject light = Spawner.Spawn(birthLight, freePos, Quaternion.identity);
			birthLightCacheAmount --;
			BirthLightDestruct bld = light.GetComponent<BirthLightDestruct>();
			bld.enemyType = type;
		}else{
			SpawnEnemy(type, freePos);
		}
		
		
		spawnEnemyAmount[type] --;
		cacheEnemyLeft[type] --;
		return 0;
	}

	/// <summary>
	/// Tries up to five random points in the square around position, rejecting the player's grid
	/// node, points outside the bounds, blocked map cells and, in endless, points near weapon
	/// spots. After five failed tries the unmodified position is returned.
	/// </summary>
	private Vector3 GetFreePosition(Vector3 position, float range) {
		int retry = 0;
		Vector3 freePos = Vector3.zero;
		float delta = 45.0f;
		float delta2 = 17.0f;
		
		float downWest = boundaryWest;
		float downEast = boundaryEast;
		float downSouth = boundarySouth;
		float downNorth = boundaryNorth;
		// Defense ignores stage boundaries and uses the whole map.
		if(stageInfo.type == StageType.defense) {
			downWest = -gameWidth;
			downEast = gameWidth;
			downSouth = -gameHeight;
			downNorth = gameHeight;
		}
		
		while(retry < 5)
		{
			freePos = position + new Vector3(Random.Range(-range, range), 0, Random.Range(-range, range));
			if(AstarPath.active.grid.OnSameNode(freePos, pc.transform.position)) {
				continue;
			}
			// On the bottom map's north half the west bound is capped at 45 and the east bound
			// raised to at least 17. For example, a west bound of 60 becomes 45.
			if(onTop == false && freePos.z > 0) {
				downWest = boundaryWest > delta ? delta : boundaryWest;
				downEast = boundaryEast < delta2 ? delta2 : boundaryEast;
			}
			if(freePos.x <= downEast &&
				freePos.x >= downWest &&
				freePos.z <= downNorth &&
				freePos.z >= downSouth &&
				sceneMap[(int)freePos.x + (int)gameWidth, (int)freePos.z + (int)gameHeight] == false) {
				if(GlobalManager.selectedStageIsEndless) {
					bool clearOfWeapons = true;
					for(int i = 0; i < weaponChangePos.Count && clearOfWeapons == true; i ++) {
						// Rejects points within 3 units of a weapon spot on either axis, which
						// excludes a cross-shaped strip through each spot.
						if(Mathf.Abs(freePos.x - weaponChangePos[i].x) <= 3.0f || Mathf.Abs(freePos.z - weaponChangePos[i].z) <= 3.0f) {
							clearOfWeapons = false;
						}
					}
					if(clearOfWeapons) {
						break;
					}
					retry ++;
					continue;
				}else{
					break;
				}
			}
			retry ++;
		}
		if(retry >= 5)
		{
			freePos = position;
		}
		return freePos;
	}
	/// <summary>
	/// Spawns the new enemy type.
	/// </summary>
	/// <returns>The new enemy type.</returns>
	private int SpawnNewEnemyType()
	{
		// Returns a random type with enemies queued, falling back to the lowest such type, or -1
		// when the queue is empty.
		if(ListSum(spawnEnemyAmount) <= 0) {
			return -1;
		}
		
		int randomEnemyType = 0;
		randomEnemyType = Random.Range(0, spawnEnemyAmount.Count);
		if(spawnEnemyAmount[randomEnemyType] <= 0) {
			for(int j = 0; j < spawnEnemyAmount.Count; j ++) {
				if(spawnEnemyAmount[j] > 0) {
					randomEnemyType = j;
					break;
				}
			}
		}
		
		if(spawnEnemyAmount[randomEnemyType] <= 0) {
			return -1;
		}
		
		return randomEnemyType;
	}
	
	/// <summary>
	/// Places chestAmount chests, cycling quadrants from a random start so they spread over the
	/// map. Each quadrant's box depends on the map half and the boundaries. On the bottom map with
	/// bounds -105 to 105 and -66 to 66, quadrant 0 spans x -80 to -6 and z 13.2 to 66.
	/// </summary>
	private void GenChest(int chestAmount)
	{
		const float cutDown = 0;
		float lowWest = cutDown;
		float lowSouth = cutDown;
		float highEast = cutDown;
		float highNorth = cutDown;
		
		int rd = Random.Range(0, 4);
		
		for(int i = 0; i < chestAmount; i ++)
		{
			int quaterIndex = (i + rd) % 4;
			Vector3 chestPos = Vector3.zero;
		
			bool notFindPos = true;

			if(quaterIndex == 0) {
				lowWest = boundaryWest;
				if(lowWest < -80 && onTop) {
					lowSouth = boundarySouth;
					highEast = -81;
					highNorth = (40+lowSouth)/2;
				}else if(lowWest >= -80 && lowWest < 8 && onTop) {
					highEast = (lowWest+8)/2;
					highNorth = boundaryNorth;
					lowSouth = 42;
				}else{
					if(lowWest > 40) {
						lowWest = 40;
					}else if(lowWest < 45 && lowWest > 20) {
						lowWest = 45;
					}else if(lowWest < -80) {
						lowWest = -80;
					}
					highEast = lowWest + (boundaryEast - lowWest) * 0.4f;
					lowSouth = boundarySouth + (boundaryNorth - boundarySouth) * 0.6f;
					highNorth = boundaryNorth;
				}
			}else if(quaterIndex == 3) {
				lowWest = boundaryWest;
				if(lowWest < -80 && onTop) {
					highNorth = 40;
					lowSouth = (highNorth+boundarySouth)/2;
					highEast = -81;
				}else if(lowWest >= -80 && lowWest < 8 && onTop) {
					lowWest = (lowWest+8)/2;
					highEast = 8;
					highNorth = boundaryNorth;
					lowSouth = 42;
				}else{
					if(lowWest > 40) {
						lowWest = 40;
					}else if(lowWest < 45 && lowWest > 20) {
						lowWest = 45;
					}else if(lowWest < -80) {
						lowWest = -80;
					}
					lowWest = lowWest + (boundaryEast - lowWest) * 0.6f;
					highEast = boundaryEast;
					if(highEast < 17) {
						highEast = 17.0f;
					}
					lowSouth = boundarySouth + (boundaryNorth - boundarySouth) * 0.6f;
					highNorth = boundaryNorth;
				}
			}else if(quaterIndex == 2) {
				lowWest = boundaryWest;
				highEast = boundaryEast;
				if(lowWest < -80 && onTop && boundaryEast > 8) {
					highEast = 8;
					highNorth = boundaryNorth;
					lowSouth = 42;
				}else if(lowWest < -80 && onTop) {
					highEast = (lowWest+highEast)/2;
					highNorth = boundaryNorth;
					lowSouth = 42;
				}else if(lowWest >= -80 && lowWest < 8 && onTop) {
					lowWest = 8;
					highNorth = boundaryNorth;
					lowSouth = (boundaryNorth+boundarySouth)/2;
				}else{
					highEast = boundaryWest + (boundaryEast - boundaryWest) * 0.4f;
					lowSouth = boundarySouth;
					highNorth = boundarySouth + (boundaryNorth - boundarySouth) * 0.4f;
				}
			}else if(quaterIndex == 1) {
				lowWest = boundaryWest;
				highEast = boundaryEast;
				if(lowWest < -80 && onTop && boundaryEast > 8) {
					lowWest = 9;
					highNorth = boundaryNorth;
					lowSouth = boundarySouth;
				}else if(lowWest < -80 && onTop) {
					lowWest = (lowWest+highEast)/2;
					highNorth = boundaryNorth;
					lowSouth = 42;
				}else if(lowWest >= -80 && lowWest < 8 && onTop) {
					lowWest = 8;
					highNorth = (boundaryNorth+boundarySouth)/2;
					lowSouth = boundarySouth;
				}else{
					lowWest = boundaryWest + (boundaryEast - boundaryWest) * 0.6f;
					highEast = boundaryEast;
					lowSouth = boundarySouth;
					highNorth = boundarySouth + (boundaryNorth - boundarySouth) * 0.4f;
				}
			}
			
			// Keeps sampling until the grid has a node there that accepts a chest.
			while(notFindPos) {
				chestPos = new Vector3(Random.Range(lowWest, highEast),
				                       planeHeight,
				                       Random.Range(lowSouth, highNorth));
				
				Node node = AstarPath.active.grid.GetNode(chestPos);
				
				if(node == null) {
					notFindPos = true;
				}else{
					notFindPos = ! AstarPath.active.grid.couldSetChest(node);
				}
			}
			
			GameObject chest = Spawner.Spawn(chestPrefab, chestPos, 
			                                 Quaternion.Euler(0, Random.Range(120.0f, 240.0f), 0));
			AstarPath.active.grid.SetUnwalkableNode(chestPos);
			
			BigChest bc = chest.GetComponentInChildren<BigChest>();
			bc.openLight.SetActiveRecursively(false);
			// The first limit chests hold golden snails. The rest draw from 1000: 0.1% jewel, 20%
			// bullets, 10% health, 10% super, and the remainder gold.
			if(i < stageInfo.limit) {
				bc.treasure = ChestTreasure.GoldenSnail;
			}else{
				int val = Random.Range(0, 1000);

				if(val < 1) {
					bc.treasure = ChestTreasure.Jewel;
				}else if(val < 201) {
					bc.treasure = ChestTreasure.Bullets;
				}else if(val < 301) {
					bc.treasure = ChestTreasure.Health;
				}else if(val < 401) {
					bc.treasure = ChestTreasure.Super;
				}else{
					bc.treasure = ChestTreasure.Gold;
				}
			}
			chestList.Add(bc);
		}
	}
	
	public void SpawnFromChest(ChestTreasure treasure, Vector3 chestPosition)
	{
		// Each treasure spawns its item, or coins when fewer than three of that item are pooled. A
		// snail with none pooled counts as collected at once.
		switch(treasure)
		{
		case ChestTreasure.GoldenSnail:
			if(cacheItemLeft[4] > 0) {
				SpawnItem(4, chestPosition);
			}else{
				AddCollectedItem();
			}
			break;
		case ChestTreasure.Bullets:
			if(cacheItemLeft[1] >= 3) {
				SpawnItem(1, chestPosition);
			}else{
				SpawnCoin(chestPosition);
			}
			break;
		case ChestTreasure.Health:
			if(cacheItemLeft[2] >= 3) {
				SpawnItem(2, chestPosition);
			}else{
				SpawnCoin(chestPosition);
			}
			break;
		case ChestTreasure.Gold:
			SpawnCoin(chestPosition);
			break;
		case ChestTreasure.Jewel:
			SpawnItem(5, chestPosition);
			break;
		case ChestTreasure.Super:
			if(cacheItemLeft[3] >= 3) {
				SpawnItem(3, chestPosition);
			}else{
				SpawnCoin(chestPosition);
			}
			break;
		}
		// Every opened chest counts toward the chest HUD and hides the collection hint light.
		breakChestAmount ++;
		killToShow.text = breakChestAmount + "/" + (stageInfo.limit * 3);
		if(GlobalManager.useEffects && stageInfo.type == StageType.collection) {
			hintLight.SetActiveRecursively(false);
		}
	}
	
	public void SpawnTinyEnemy(GameObject obj, Vector3 position, int amount, bool isBoss = false)
	{
		// Spawns up to amount tiny enemies, limited by the tiny pool. In boss stages a boss tiny
		// raises both boss counters and the HUD, and type 11 sets difficulty.
		float range = 2.0f;
		for(int i = 0; i < amount && tinyAubergineCacheAmount > 0; i ++)
		{
			Vector3 freePos = GetFreePosition(position, range);
			EntityProperty aiEntity = Spawner.Spawn(obj, freePos,
			                 Quaternion.identity).GetComponent<EntityProperty>();
			tinyList.Add(aiEntity);
			tinyAubergineCacheAmount --;
			if(stageInfo.type == StageType.boss && isBoss == true) {
				aiEntity.isBoss = true;
				bossList.Add(aiEntity);
				aiEntity.indicator.SetMaterial(bossIndicatorMat);
				bossCount ++;
				totalBossCount ++;
				timeToShow.text = (totalBossCount - bossCount) + "/" + totalBossCount;
			}else{
				aiEntity.isBoss = false;
			}
			SetTreasureAndDifficulty(11, aiEntity);
		}
	}
	

	/// <summary>
	/// Enemy-drop score skips the coin animation. Other score shows it only with effects.
	/// </summary>
	public void AddScore(int amount, bool enemyDropOut = false) {
		score += amount;
		scoreToShow.text = score.ToString("D5");
		if(GlobalManager.useEffects && enemyDropOut == false) {
			showCoinController.SetShowCoinTimes(amount);
		}
	}
	
	/// <summary>
	/// Called as each win coin arrives. The player win fires when winCoinAmount reaches zero.
	/// </summary>
	public void AddScore() {
		score ++;
		scoreToShow.text = score.ToString("D5");
		winCoinAmount --;
		if(winCoinAmount <= 0)
			pc.OnWin();
	}
	
	public void OnGamePause()
	{
		
		// Pause is refused once play has ended, during the interlude or in a tutorial.
		if(pc.isWin || pc.isMissionWin || pc.isFail || pc.isDead || _needInterlude || _inTutorial) {
			return ;
		}
		Platform.ShowFeatureView(1);
		Time.timeScale = 0.0f;

		guiTexture.enabled = true;
		mainGUI.SetActiveRecursively(false);
		pauseMenu.SetActiveRecursively(true);
				
		isPause = true;
		pc.OnStopAttack();
	}
	
	/// <summary>
	/// Freezes time and swaps to the die menu, resetting both joysticks. Does nothing after a win
	/// or fail.
	/// </summary>
	public void ShowDieMenu()
	{
		if(pc.isWin || pc.isFail || pc.isMissionWin) {
			return ;
		}
		Time.timeScale = 0.0f;

		guiTexture.enabled = true;
		mainGUI.SetActiveRecursively(false);
		pauseMenu.SetActiveRecursively(false);
		dieMenu.SetActiveRecursively(true);
		
		joystickLeft.OnResume();
		joystickRight.OnResume();

		isPause = true;
		pc.OnStopAttack();
	}
	/// <summary>
	/// Die to revive on pay.
	/// </summary>
	public void OnRevive()
	{
		
		// Resumes time but leaves inRevieve set until StopStartAnimation ends the revive. The NPC
		// gets full health again.
		Time.timeScale = 1.0f;
		
		guiTexture.enabled = false;
		dieMenu.SetActiveRecursively(false);
		isPause = false;
		
		inRevieve = true;
		
		joystickLeft.OnResume();
		joystickRight.OnResume();
		
		pc.OnRevive();
		if(npcController) {
			npcController.health.Restart();
		}
	}
	/// <summary>
	/// Eixt budy not to pay.
	/// </summary>
	public void OnDieQuit()
	{
		Time.timeScale = 1.0f;
		
		guiTexture.enabled = false;
		dieMenu.SetActiveRecursively(false);
		isPause = false;
		
		pc.ContinueDieEvent();
	}
	
	/// <summary>
	/// Resumes play and starts any tutorial queued while paused.
	/// </summary>
	public void OnGameResume()
	{
		Time.timeScale = 1.0f;
		
		guiTexture.enabled = false;
		mainGUI.SetActiveRecursively(true);
		pauseMenu.SetActiveRecursively(false);
		isPause = false;

		joystickLeft.OnResume();
		joystickRight.OnResume();
		
		Platform.CloseFeatureView();
		
		if(tutorialIndexStack.Count != 0)
			StartTutorial(tutorialIndexStack.Pop());
	}
	
	/// <summary>
	/// Locking forces auto aim on. Unlocking matches the weapon: melee turns it on, guns turn it
	/// off.
	/// </summary>
	public void OnChangeLockAimState(bool lockAim) {	
		lockAutoAim = lockAim;
		if(lockAutoAim && autoAim == false) {
			OnChangeAutoAimState();
		}else if(lockAutoAim == false && autoAim == false && pc.isMelee) {
			OnChangeAutoAimState();
		}else if(lockAutoAim == false && autoAim == true && pc.isMelee == false) {
			OnChangeAutoAimState();
		}
	}
	
	/// <summary>
	/// Toggles auto aim and swaps the right joystick button. It will not turn auto aim off while it
	/// is locked.
	/// </summary>
	public void OnChangeAutoAimState() {
		if(lockAutoAim && autoAim) {
			return;
		}
		autoAim = !autoAim;
		if(autoAim) {
			joystickRight.ChangeToLockButton();
		}else{
			joystickRight.ChangeToUnlockButton();
		}
	}
	
	/// <summary>
	/// Chest coins are worth the stage's base bonus / 20, and enemy coins keep the passed value,
	/// both at least 20. With effects, a value of 200 gives 3 to 7 coins of 10, 2 to 4 of 20, and 0
	/// to 1 each of 40 and 60, all limited by the pools in slots 7 to 10.
	/// </summary>
	public void SpawnCoin(Vector3 position, int money = 0, bool fromEnemy = false) {
		if(fromEnemy) {
			goldEnemyExist = false;
		}else{
			money = stageInfo.bonusMoney[0] / 20;
		}
		money = Mathf.Max(20, money);
		if(GlobalManager.useEffects) {
			int amount = 0;
			for(int i = 7; i < 11; i ++) {
				int coinValue = money / 20;
				switch(i) {
				case 7:
					coinValue *= 1;
					amount = Random.Range(3, 8);
					break;
				case 8:
					coinValue *= 2;
					amount = Random.Range(2, 5);
					break;
				case 9:
					coinValue *= 4;
					amount = Random.Range(0, 2);
					break;
				case 10:
					coinValue *= 6;
					amount = Random.Range(0, 2);
					break;
				}
				if(amount > cacheItemLeft[i]) {
					amount = cacheItemLeft[i];
				}
				for(int j = 0; j < amount; j ++) {
					GameObject go = Spawner.Spawn(itemPrefab[i], position, Quaternion.identity);
					EntityProperty entity = go.GetComponent<EntityProperty>();
					ItemCoin itemCoin = entity.entityTr.GetComponent<ItemCoin>();
					itemCoin.SetValue(coinValue);
					if(entity) {
						itemList.Add(entity);
					}
					cacheItemLeft[i] --;
				}
			}
		}else{
			// Without effects a single gold item carries the whole value.
			if(cacheItemLeft[0] < 1) {
				return ;
			}
			GameObject go = Spawner.Spawn(itemPrefab[0], position, Quaternion.identity);
			EntityProperty entity = go.GetComponent<EntityProperty>();
			if(entity) {
				itemList.Add(entity);
			}
			ItemGold itemGold = entity.entityTr.GetComponent<ItemGold>();
			itemGold.SetValue(money);
			
			cacheItemLeft[0] --;
		}
	}

	public void SpawnItem(int type, Vector3 position, bool fromEnemy = false) {
		// With effects, gold (type 0) becomes a burst of coin items from slots 7 to 10 that keep
		// their prefab values.
		if(GlobalManager.useEffects && type == 0) {
			if(fromEnemy) {
				goldEnemyExist = false;
			}
			int amount = 0;
			for(int i = 7; i < 11; i ++) {
				switch(i) {
				case 7:
					amount = Random.Range(3, 8);
					break;
				case 8:
					amount = Random.Range(2, 5);
					break;
				case 9:
					amount = Random.Range(0, 2);
					break;
				case 10:
					amount = Random.Range(0, 2);
					break;
				}
				if(amount > cacheItemLeft[i]) {
					amount = cacheItemLeft[i];
				}
				for(int j = 0; j < amount; j ++) {
					GameObject go = Spawner.Spawn(itemPrefab[i], position, Quaternion.identity);
					EntityProperty entity = go.GetComponent<EntityProperty>();
					if(entity) {
						itemList.Add(entity);
					}
					cacheItemLeft[i] --;
				}
			}
			return ;
		}
		// Types 0 to 5 spawn one pooled item. An enemy drop clears that kind's carrier flag even
		// when the pool is empty.
		if(type < 6 && type >= 0)
		{
			if(fromEnemy && type == 1) {
				bulletEnemyExist = false;
			}else if(fromEnemy && type == 2) {
				healthEnemyExist = false;
			}else if(fromEnemy && type == 3) {
				superEnemyExist = false;
			}else if(fromEnemy && type == 0) {
				goldEnemyExist = false;
			}
			if(cacheItemLeft[type] < 1) {
				return ;
			}
			
			GameObject go = Spawner.Spawn(itemPrefab[type], position, Quaternion.identity);
			EntityProperty entity = go.GetComponent<EntityProperty>();
			if(entity) {
				itemList.Add(entity);
			}
			cacheItemLeft[type] --;
			
			if(GlobalManager.useEffects == false && type == 4) {
				goldenSnailList.Add(entity);
			}
		}
	}
	
	/// <summary>
	/// Each kill updates the mode's kill text and adds money without the coin animation.
	/// </summary>
	public void AddKillCount(int money) {
		killCount ++;
		if(stageInfo.type != StageType.timing && stageInfo.type != StageType.collection)
		{
			killToShow.text = killCount.ToString("D3");
		}else if(stageInfo.type == StageType.timing)
		{
			timeToShow.text = killCount.ToString("D3") + "/" + enemyAmount.ToString("D3");
		}
		
		AddScore(money, true);
	}
	
	/// <summary>
	/// Returns true and counts the effect only while fewer than 8 are alive.
	/// </summary>
	public bool AddSpawnBlood()
	{
		if(spawnedBlood < 8) {
			spawnedBlood ++;
			return true;
		}
		return false;
	}

	public void AddCollectedItem() {
		collectedItem ++;
		timeToShow.text = collectedItem + "/" + stageInfo.limit;
	}
	
	public void RemoveBlood()
	{
		spawnedBlood --;
	}
	public void NPCReachNode()
	{
		npcReachNode = true;
	}

	public void NPCOpenedChest()
	{
		chestOpened = true;
	}
	/// <summary>
	/// Unregisters an enemy and returns its pool slot: normal enemies by EnemyType, tiny ones only
	/// for aubergine. Bosses lower bossCount, and boss stages refresh the HUD.
	/// </summary>
	public void Remove(GameObject obj, EnemyType type, bool isTiny, bool isBoss)
	{
		if(isTiny == false) {
			for(int i = 0; i < enemyList.Count; i ++) {
				if(enemyList[i].gameObject == obj) {
					enemyList.RemoveAt(i);
					break;
				}
			}
		}else{
			for(int i = 0; i < tinyList.Count; i ++) {
				if(tinyList[i].gameObject == obj) {
					tinyList.RemoveAt(i);
					break;
				}
			}
		}
		if(isBoss) {
			for(int i = 0; i < bossList.Count; i ++) {
				if(bossList[i].gameObject == obj) {
					bossList.RemoveAt(i);
					break;
				}
			}
			bossCount --;
			if(stageInfo.type == StageType.boss)
				timeToShow.text = (totalBossCount - bossCount) + "/" + totalBossCount;
		}
		
		Spawner.Destory(obj);
		if(isTiny == false) {
			cacheEnemyLeft[(int)type] ++;
		}else if(type == EnemyType.aubergine) {
			tinyAubergineCacheAmount ++;
		}
	}
	
	/// <summary>
	/// Golden snails are also dropped from goldenSnailList without effects. The item's pool slot is
	/// returned.
	/// </summary>
	public void Remove(GameObject obj, int itemType) {
		if(itemType == 4 && GlobalManager.useEffects == false) {
			for(int i = 0; i < goldenSnailList.Count; i ++) {
				if(goldenSnailList[i].gameObject == obj) {
					goldenSnailList.RemoveAt(i);
					break;
				}
			}
		}
		Remove(obj);
		cacheItemLeft[itemType] ++;
	}
	
	/// <summary>
	/// Unregisters an item and returns it to the spawner.
	/// </summary>
	public void Remove(GameObject obj)
	{
		for(int i = 0; i < itemList.Count; i ++) {
			if(itemList[i].gameObject == obj) {
				itemList.RemoveAt(i);
				break;
			}
		}
		Spawner.Destory(obj);
	}
	
	/// <summary>
	/// Returns a birth light to its budget.
	/// </summary>
	public void RemoveBirthLight(GameObject obj)
	{
		Spawner.Destory(obj);
		birthLightCacheAmount ++;
	}
	
	/// <summary>
	/// The hurt flash plays only with effects and only when the player is not invincible.
	/// </summary>
	public void ShowGetHurt() {
		if(!pc.isInvincible) {
			if(GlobalManager.useEffects) {
				getHurtScript.Restart();
			}
		}
	}

	public void ShakeScreen() { // This method will shake the screen to indicate that player get hurt.
		cameraController.Shake();
	}
	public void HealthShakeScreen() {
		cameraController.HealthShake();
	}
	// For some mission, player is lose or win.
	public void SpecialView() {
		// On a mission fail where the player is alive, the camera turns to the NPC. Otherwise it
		// uses the default special view.
		if(pc.isFail && !pc.isDead && npcController) {
			cameraController.SpecialView(npcController.transform);
		}else{
			cameraController.SpecialView();
		}
		
		mainGUI.SetActiveRecursively(false);
		pauseMenu.SetActiveRecursively(false);
	}

	public void ResetView() {
		cameraController.ResetView();
	}
	/// <summary>
	/// Goback to the prepare page.
	/// </summary>
	public void GameReturn () {
		// Leaves for the UI scene without loading the kitchen.
		GlobalManager.loadKitchen = false;
		Joystick.RestartEnumerate();
		Application.LoadLevel("UI");
	}

	/// <summary>
	/// Restart the game in this level.
	/// </summary>
	public void GameRestart() {
		Joystick.RestartEnumerate();
		// Leaves for the UI scene flagged to go back to preparing this stage.
		GlobalManager.restartToPrepare = true;
		Application.LoadLevel("UI");
	}
	/// <summary>
	/// Win or fail the game. Show the finish pannel.
	/// </summary>
	public void GameFinish() {
		// Freezes time and shows the finish menu for the current mode.
		Time.timeScale = 0.0f;
		
		guiTexture.enabled = true;
		mainGUI.SetActiveRecursively(false);
		pauseMenu.SetActiveRecursively(false);
		dieMenu.SetActiveRecursively(false);
		
		isPause = true;
		if(GlobalManager.selectedStageIsEndless) {
			endlessFinishMenu.SetActiveRecursively(true);
		}else{
			finishMenu.SetActiveRecursively(true);
		}
	}

	public void MissionWin() {
		pc.OnMissionWin();
	}
	/// <summary>
	/// Success the game, show the coins from enemies, item or chest.
	/// 
	/// </summary>
	public void OnWin() {
		// Every remaining enemy and tiny becomes two flying coins and every item one, up to 100 in
		// total, and all of them are destroyed. With nothing left, the player win fires at once.
		isWin = true;
		for(int i = 0; i < enemyList.Count; i ++)
		{
			if(winCoinAmount < 99) {
				enemyList[i].StopAudio();
				Spawner.Spawn(winCoinPrefab, enemyList[i].entityTr.position).
					GetComponent<WinCoin>().SetTarget(pc.transform);
				Spawner.Spawn(winCoinPrefab, enemyList[i].entityTr.position).
					GetComponent<WinCoin>().SetTarget(pc.transform);
				winCoinAmount += 2;
			}
			Object.Destroy(enemyList[i].gameObject);
		}
		enemyList.Clear();
		for(int i = 0; i < tinyList.Count; i ++) {
			if(winCoinAmount < 99) {
				Spawner.Spawn(winCoinPrefab, tinyList[i].entityTr.position).
					GetComponent<WinCoin>().SetTarget(pc.transform);
				Spawner.Spawn(winCoinPrefab, tinyList[i].entityTr.position).
					GetComponent<WinCoin>().SetTarget(pc.transform);
				winCoinAmount += 2;
			}
			Object.Destroy(tinyList[i].gameObject);
		}
		tinyList.Clear();
		for(int i = 0; i < itemList.Count; i ++) {
			if(winCoinAmount < MAX_WIN_COIN_AMOUNT) {
				Spawner.Spawn(winCoinPrefab, itemList[i].entityTr.position).
					GetComponent<WinCoin>().SetTarget(pc.transform);
				winCoinAmount ++;
			}
			Object.Destroy(itemList[i].gameObject);
		}
		itemList.Clear();
		
		if(winCoinAmount <= 0) {
			pc.OnWin();
		}
		
		winTime = Time.time;
	}
	
	public void MissionFail() {
		pc.OnFail();
	}

	/// <summary>
	/// Changes the bonus archive.
	/// </summary>
	public void ChangeBonusArchive() {
		// While isWin is set, the win bonus in slot 0 is reported on each call.
		if(isWin)
		{
			pauseBonusController.ArchiveBonus(0);
			finishBonusController.ArchiveBonus(0, stageInfo.bonusMoney[0]);
		}
		for(int i = 0; i < bonusArraySize; i ++)
		{
			if(bonusArchive[i])
				continue;
			
			float value = 0;
			
			// Evaluate codes 6 to 11 select the tracked value. Any other code passes 0.
			switch(stageInfo.evaluate[i])
			{
			case 6:
				value = npcController.healthRatio; break;
			case 7:
				value = pc.healtRatio; break;
			case 8:
				value = killCount; break;
			case 9:
				value = curTime; break;
			case 10:
				value = breakChestAmount; break;
			case 11:
				value = endlessRound; break;
			}
			
			// Each goal is checked until met. Once met it is reported once at slot i + 1 with its
			// money.
			bonusArchive[i] = bonusArray[i].Update(value, isWin);

			if(bonusArchive[i])
			{
				pauseBonusController.ArchiveBonus(i+1);
				finishBonusController.ArchiveBonus(i+1, stageInfo.bonusMoney[i+1]);
			}
		}
	}
	
	/// <summary>
	/// Sets the bonus archive.
	/// </summary>
	public void SetBonusArchive() {
		int selectIndex = GlobalManager.CurrentSelectedStageLevel();
		pauseBonusController.SetBonus(selectIndex);
		finishBonusController.SetBonus(selectIndex);
	}

	#region Full Screen Methord
	/// <summary>
	/// Ignored before setup and during intro, revive or tutorial. Otherwise an unpaused game is
	/// paused.
	/// </summary>
	void OnApplicationPause() {
		if(pc == null || _inStartAnimation || inRevieve || _inTutorial)
			return;

		if(isPause == false) {
			OnGamePause();
		}else{
			isFocus = true;
		}
	}
	
	/// <summary>
	/// Leaves isFocus true only while the game is paused.
	/// </summary>
	void OnApplicationFocus() {
		if(pc == null || _inStartAnimation || inRevieve || _inTutorial)
			return;
		if(isFocus) {
			isFocus = false;
		}
		if(isPause) {
			isFocus = true;
		}
	}
	#endregion
/// <summary>
/// Fulls the screen close call back.
/// </summary>
	public void FullScreenCloseCallBack() {
		Platform.isFullScreenShowing = false;
	}
	
	private void InitTutorial()
	{
		// Endless stages and stage index 10 or later mark every tutorial done. Otherwise the
		// mode's unseen tutorials are loaded inactive.
		tutorialContoller = new ITutorial[14];
		tutorialIndexStack = new Stack<int>();
		
		if(stageInfo.type == StageType.endless1 || stageInfo.type == StageType.endless2 || GlobalManager.selectedStage >= 10) {
			GlobalManager.SetAllTutorial();
			return ;
		}
		
		if(stageInfo.type == StageType.defense) {
			if(GlobalManager.tutorialList[0] == false) {
				GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[0]));
				CameraMoveWithArrowTutorial tutorial = tutorialGo.GetComponent<CameraMoveWithArrowTutorial>();
				tutorialContoller[0] = tutorial;
				tutorialGo.SetActiveRecursively(false);
			}
			if(GlobalManager.tutorialList[3] == false) {
				GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[3]));
				CameraMoveWithArrowTutorial tutorial = tutorialGo.GetComponent<CameraMoveWithArrowTutorial>();
				tutorialContoller[3] = tutorial;
				tutorialGo.SetActiveRecursively(false);
			}
		}else if(stageInfo.type == StageType.survive) {
			if(GlobalManager.tutorialList[5] == false) {
				GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[5]));
				WithArrowTutorial tutorial = tutorialGo.GetComponent<WithArrowTutorial>();
				tutorialContoller[5] = tutorial;
				tutorialGo.SetActiveRecursively(false);
			}
		}else if(stageInfo.type == StageType.convoy) {
			if(GlobalManager.tutorialList[6] == false) {
				GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[6]));
				CameraMoveWithArrowTutorial tutorial = tutorialGo.GetComponent<CameraMoveWithArrowTutorial>();
				tutorialContoller[6] = tutorial;
				tutorialGo.SetActiveRecursively(false);
			}
			if(GlobalManager.tutorialList[7] == false) {
				GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[7]));
				CameraMoveWithArrowTutorial tutorial = tutorialGo.GetComponent<CameraMoveWithArrowTutorial>();
				tutorialContoller[7] = tutorial;
				tutorialGo.SetActiveRecursively(false);
			}
		}else if(stageInfo.type == StageType.collection) {
			if(GlobalManager.tutorialList[8] == false) {
				GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[8]));
				NormalTutorial tutorial = tutorialGo.GetComponent<NormalTutorial>();
				tutorialContoller[8] = tutorial;
				tutorialGo.SetActiveRecursively(false);
			}
			if(GlobalManager.tutorialList[9] == false) {
				GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[9]));
				NormalTutorial tutorial = tutorialGo.GetComponent<NormalTutorial>();
				tutorialContoller[9] = tutorial;
				tutorialGo.SetActiveRecursively(false);
			}
			if(GlobalManager.tutorialList[10] == false) {
				GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[10]));
				NormalTutorial tutorial = tutorialGo.GetComponent<NormalTutorial>();
				tutorialContoller[10] = tutorial;
				tutorialGo.SetActiveRecursively(false);
			}
		}else if(stageInfo.type == StageType.timing) {
			if(GlobalManager.tutorialList[11] == false) {
				GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[11]));
				NormalTutorial tutorial = tutorialGo.GetComponent<NormalTutorial>();
				tutorialContoller[11] = tutorial;
				tutorialGo.SetActiveRecursively(false);
			}
		}else if(stageInfo.type == StageType.boss) {
			if(GlobalManager.tutorialList[12] == false) {
				GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[12]));
				NormalTutorial tutorial = tutorialGo.GetComponent<NormalTutorial>();
				tutorialContoller[12] = tutorial;
				tutorialGo.SetActiveRecursively(false);
			}
		}
		
		// The operation tutorial appears only on the first stage and is given the player,
		// joysticks and buttons.
		if(GlobalManager.tutorialList[1] == false && GlobalManager.selectedStage == 0) {
			GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[1]));
			OperationTutorial tutorial = tutorialGo.GetComponent<OperationTutorial>();
			tutorial.pc = pc;
			tutorial.leftJoystick = joystickLeft;
			tutorial.rightJoystick = joystickRight;
			tutorial.gameButtonController = gameButtonController;
			tutorialContoller[1] = tutorial;
			tutorialGo.SetActiveRecursively(false);
		}
		
		if(GlobalManager.tutorialList[2] == false) {
			GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[2]));
			WithArrowTutorial tutorial = tutorialGo.GetComponent<WithArrowTutorial>();
			tutorialContoller[2] = tutorial;
			tutorialGo.SetActiveRecursively(false);
		}
		if(GlobalManager.tutorialList[4] == false) {
			GameObject tutorialGo = (GameObject)Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[4]));
			WithArrowTutorial tutorial = tutorialGo.GetComponent<WithArrowTutorial>();
			tutorialContoller[4] = tutorial;
			tutorialGo.SetActiveRecursively(false);
		}
	}
	/// <summary>
	/// Starts the tutorial camera move.
	/// </summary>
	public void StartTutorialCameraMove()
	{
		// Camera tutorials point the camera at the NPC.
		if(curTutorialIndex == 0 || curTutorialIndex == 3 || curTutorialIndex == 6 || curTutorialIndex == 7) {
			cameraController.SetTutorialViewTarget(npcController.transform);
		}
	}
	/// <summary>
	/// While camera setted, start the tutorial.
	/// </summary>
	public void OnTutorialCameraSetted()
	{
		// Called when the camera arrives. The current tutorial is shown if it exists. Otherwise
		// play resumes, the chain moves to the operation tutorial, or the next queued tutorial
		// starts.
		if(tutorialContoller[curTutorialIndex] != null) {
			tutorialContoller[curTutorialIndex].Show();
		}else if(tutorialContoller[1] == null && (curTutorialIndex == 0 || curTutorialIndex == 6)){
			Time.timeScale = 1.0f;
			gameButtonController.enabled = true;
			
			_inTutorial = false;
			pc.ResetAttackTrigger();
		}else{
			if(curTutorialIndex == 0 || curTutorialIndex == 6) {
				curTutorialIndex = 1;
				tutorialContoller[curTutorialIndex].Begin();
			}
			if(tutorialIndexStack.Count == 0 && (curTutorialIndex == 3 || curTutorialIndex == 7)){
				Time.timeScale = 1.0f;
				gameButtonController.enabled = true;
				
				_inTutorial = false;
				pc.ResetAttackTrigger();
			}else if(curTutorialIndex == 3 || curTutorialIndex == 7) {
				StartTutorial(tutorialIndexStack.Pop());
			}
		}
	}
	/// <summary>
	/// Start the tutorial by index.
	/// </summary>
	/// <param name="index">Index.</param>
	public void StartTutorial(int index)
	{
		// Skips done, already-queued, current or post-game requests. While paused or while another
		// tutorial runs, the index is queued.
		if(GlobalManager.tutorialList[index] == true) {
			return ;
		}
		if(tutorialIndexStack.Count != 0 && tutorialIndexStack.Peek() == index) {
			return ;
		}
		if(curTutorialIndex == index) {
			return ;
		}
		if(pc.isWin || pc.isFail || pc.isDead || pc.isMissionWin) {
			return ;
		}
		if(isPause) {
			tutorialIndexStack.Push(index);
			return ;
		}
		if(tutorialContoller[index] != null) {
			if(tutorialContoller[curTutorialIndex] != null) {
				tutorialIndexStack.Push(index);
			}else{
				_inTutorial = true;
				gameButtonController.enabled = false;
				curTutorialIndex = index;
				tutorialContoller[curTutorialIndex].Begin();
				pc.OnStopAttack();
			}
		}else if(tutorialIndexStack.Count != 0){
			StartTutorial(tutorialIndexStack.Pop());
		}else{
			_inTutorial = false;
			
			Time.timeScale = 1.0f;
			gameButtonController.enabled = true;
			pc.ResetAttackTrigger();
		}
	}
	
#region Anaother way using jewel
	/// <summary>
	/// Spends jewels and refreshes the die menu's jewel count.
	/// </summary>
	public void UseJewel(int jewelAmount)
	{
		GlobalManager.ChangeJewel(-jewelAmount);
		ShowNewJewel();
	}
	
	public void ShowNewJewel()
	{
		saveButtonController.ChangeShowJewel(GlobalManager.jewel);
	}
	
	/// <summary>
	/// Adds jewels and shows the new total on the die menu.
	/// </summary>
	public void AddJewel(int jewel)
	{
		GlobalManager.ChangeJewel(jewel);
		saveButtonController.ChangeShowJewel(GlobalManager.jewel);
	}
#endregion
}
