/*
 * Keeps the game's global state as static fields and loads it once per process from PlayerPrefs
 * and from ReadInfo data tables. Initialize is the entry point: it checks the first-run flag,
 * reads saved settings, currency and unlock levels, and then the scene maps, player attributes,
 * difficulty, bonus strings and tutorial bits. Each loader returns early if its data is already
 * present, so repeated calls do no work. ReadStageInfo caches one StageInfo and builds its three
 * mission lines from the bonus strings; the MissionText methods read from that cache. The Set and
 * Change methods update a field and write the matching PlayerPrefs key.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Tuning values for one endless-mode round.
/// </summary>
public class EndlessRound
{
    public float time;
    public int roundsPerWave;
    public int range;
    public int bonus;
    public int waveDifficulty;
}

public class StaticObject
{
    public string prefabName;
    public Vector3 position;
    public Quaternion rotation;
    public float health;
}

/// <summary>
/// One spawn entry in a stage: a time, an index into StageInfo.refreshPos and a list of amounts.
/// </summary>
public class RoundEnemy
{
    public float time;
    public int freshPosIndex;
    public List<int> amount;
}

/// <summary>
/// Stage data returned by ReadInfo.readStageInfo. ReadStageInfo fills the three mission arrays
/// afterwards, and only while the application is playing.
/// </summary>
public class StageInfo
{
    public StageType type;
    public Vector3 playerPos;
    public List<StaticObject> staticObjects;
    public List<Vector3> refreshPos;
    public List<RoundEnemy> rounds;
    public int limit;
    public bool[] doors;
    public bool[] stops;
    public float[] boundary;
    public List<int> evaluate;
    public List<int> bonus;
    public List<int> bonusMoney;
    public List<int> attributeIndex;
    /// <summary>
    /// Each mission array holds three lines, indexed like the mission slots (0 is the main goal, 1
    /// and 2 are the bonus goals). The three arrays differ only in where the line break falls.
    /// </summary>
    public string[] missionPrepare;
    public string[] missionPause;
    public string[] missionFinish;
}

public class PlayerAttribute
{
    public float speed;
    public float weight;
    public float baseHealth;
    public float healthUp;
    public float healthRegenerateSpeed;
    public float healthRegenerateCool;
    public float damage;
    public float damageUp;
}

/// <summary>
/// A mission sentence split around its number: first goes before the value, second goes after it.
/// </summary>
public class StringSegment
{
    public string first;
    public string second;
}

public static class GlobalManager
{
    //For Player Prefs
    public const string AUTO_AIM_TAG = "_AUTO_AIM";
    /// <summary>
    /// Unlike the other PlayerPrefs keys here, this one has no leading underscore, so it names a
    /// different stored key.
    /// </summary>
    public const string SHOW_PAD_TAG = "SHOW_PAD";
    public const string MUSIC_VOLUME_TAG = "_MUSIC_VOLUME";
    public const string SE_VOLUME_TAG = "_SE_VOLUME";
    public const string MONEY_TAG = "_MONEY";
    public const string JEWEL_TAG = "_JEWEL";
    public const string STAGE_LEVEL_TAG = "_STAGE_LEVEL";
    public const string SHOP_INTRO_TAG = "_SHOP_INTRO";   
    public const string CHARACTER_LEVEL_TAG = "_CHARACTER_LEVEL";
    public const string GUN_LEVEL_TAG = "_GUN_LEVEL";
    public const string MELEE_LEVEL_TAG = "_MELEE_LEVEL";
    public const string LAST_SELECTED_STAGE_TAG = "_LAST_SELECTED_STAGE";
	public const string LAST_SELECTED_ENDLESS_STAGE_TAG = "_LAST_SELECTED_ENDLESS_STAGE";
    public const string LAST_SELECTED_CHARACTER_TAG = "_LAST_SELECTED_CHARACTER";
    public const string LAST_SELECTED_GUN_TAG = "_LAST_SELECTED_GUN";
    public const string LAST_SELECTED_MELEE_TAG = "_LAST_SELECTED_MELEE";
    public const string LAST_LOGIN_TIME_TAG = "_LAST_LOGIN_TIME";
    public const string CONTINOUS_LOGIN_DAYS_TAG = "_CONTINOUS_LOGIN_DAYS";
    public const string FIRST_OPEN_GAME_TAG = "_FIRST_OPEN_GAME";
    public const string AD_FREE_TAG = "_AD_FREE";
    public const string RATE_TAG = "_RATE";
    public const string SHOW_ENDLESS_INTRO_TAG = "_SHOW_ENDLESS_INTRO";
    public const string LIMITED_TAG = "_LIMITED";
    public const string LIMITED_START_TIME_TAG = "_LIMITED_START_TIME";
    public const string LIMITED_POP_TAG = "_LIMITED_POP";

	public const string ENDLESS1_BEST_WAVE_TAG = "_ENDLESS1_BEST_WAVE";
	public const string ENDLESS2_BEST_WAVE_TAG = "_ENDLESS2_BEST_WAVE";
	
	public const string ENDLESS1_KILL_AMOUNT_TAG = "_ENDLESS1_KILL_AMOUNT";
	public const string ENDLESS2_KILL_AMOUNT_TAG = "_ENDLESS2_KILL_AMOUNT";

    //Tags
    public const string PLAYER_TAG_STRING = "Player";
    public const string ENEMY_TAG_STRING = "Enemy";
    public const string NPC_TAG_STRING = "NPC";

    public const string TUTORIAL_TAG = "_TUTORIAL";
    /// <summary>
    /// Sets the number of tutorial flags read and written. The flags are packed into two bytes, so
    /// the value must stay at 16 or below.
    /// </summary>
    public const int TUTORIAL_AMOUNT = 14;

    public const int MAX_MONEY = 999999;
    public const int MAX_JEWEL = 9999;
    public const int MAX_STAGE_LEVEL = 7;
    public const int QUALITY_LOW_LEVEL = 0;
    public const int QUALITY_MID_LEVEL = 1;
    public const int QUALITY_HIGH_LEVEL = 2;
    public const int MAX_CHARACTER_AMOUNT = 7;
    public const int MAX_GUN_AMOUNT = 15;
    public const int MAX_MELEE_AMOUNT = 17;
    public const int MAX_LEVEL_AMOUNT = 60;
    public const int MAX_LEVEL = 5;
    public const int MAX_CONTINOUS_LOGIN_DAYS = 5;

    /// <summary>
    /// Read by the two login-days checks, which report it only once stageLevel[1] is non-negative.
    /// </summary>
    public static bool needShowDailyBounus = false;

	/// <summary>
	/// Used when no volume is saved yet. Saved negative volumes are raised to 0.
	/// </summary>
	private const float DEFAULT_VOLUMN = 40.0f;

    public static bool firstEnterUIScene = true;
    public static bool loadKitchen = true;
    public static bool firstOpenGame;
    public static bool useEffects = true;
    public static bool directStart = true;

    public static int continousLoginDays;

    public static bool isAdFree;
    public static bool isRated;
    public static bool showedEndlessIntro;
    public static bool inMainGame;
    public static bool failedToShop = false;
    public static bool restartToPrepare = false;

    public static int continousLoseTimes;
    public static int finishTimes;

	public const int REVIVE_NEED_JEWEL = 5;

    public static bool autoAim;
    public static bool showPAD;
    public static float musicVolume;
    public static float seVolume;
    public static int money;
    public static int jewel;
    public static int selectedPlayer = 0;
    public static int selectedGun = 0;
    public static int selectedMelee = 0;
	public static int selectedStage = 0;
	public static int selectedEndlessStage = 0;
	public static bool selectedStageIsEndless = false;

	public static int endless1BestWave;
	public static int endless2BestWave;
	
	public static int endless1KillAmount;
	public static int endless2KillAmount;

    public static int resolutionLevel = 0;

    /// <summary>
    /// Per-stage levels indexed by stage number (MAX_LEVEL_AMOUNT entries). The code treats a
    /// negative entry as not yet opened and sets it to 0 to open it.
    /// </summary>
    public static List<int> stageLevel = new List<int>();
    public static List<int> showedShopIntroList = new List<int>();

    public static List<int> characterLevel = new List<int>();
    public static List<List<int>> characterLevelUpNeedJewel = new List<List<int>>();
    public static List<List<int>> characterLevelUpNeedMoney = new List<List<int>>();

    public static List<int> gunLevel = new List<int>();
    public static List<List<int>> gunLevelUpNeedJewel = new List<List<int>>();
    public static List<List<int>> gunLevelUpNeedMoney = new List<List<int>>();

    public static List<int> meleeLevel = new List<int>();
    public static List<List<int>> meleeLevelUpNeedJewel = new List<List<int>>();
    public static List<List<int>> meleeLevelUpNeedMoney = new List<List<int>>();

    public static List<List<float>> difficulty;
    public static List<StringSegment> bonus;
    public static List<PlayerAttribute> playerAttribute;

    //For Tutorial Menu
    public static List<bool> tutorialList = new List<bool>(TUTORIAL_AMOUNT);
    /// <summary>
    /// Names matched by index to tutorialList; it has 14 entries, the same as TUTORIAL_AMOUNT.
    /// </summary>
    public static string[] tutorialPrefabName = new string[] { "Defense", "Operation", "Switched", "Attacked Defense", "Low Health", "Survive", "Convoy", "Attacked Convoy", "Collect", "Treasure", "Empty", "Kill", "Boss", "Shop", };

    //For LimitedEdition
    public static bool showLimited = false;
    public static bool popLimited = false;
    public static DateTime limitedStartTime;

    private static string kitchenBottomName = "SceneMap_kitchen_bottom";
    private static string kitchenTopName = "SceneMap_kitchen_top";

    public static bool[,] sceneMap_kitchen_bottom;
    public static bool[,] sceneMap_kitchen_top;

    //For Load Stage Info
    private static StageInfo stageInfo = null;
    private static int lastSelectedStage = -1;
    private static bool lastSeletedStageIsEndless = false;

    //For Choice Menu
    private static int defaultGun = 9;
    private static int defaultMelee = 7;
    private static int defaultCharacter = 1;
    private static int defaultStage = 0;

    //For Endless Mode Mission
    private static string ENDLESS_MISSION_0 = "Survive as long `as `you `can";
    private static string ENDLESS_MISSION_1 = "No revive```";
    private static string ENDLESS_MISSION_2 = "Good luck```";

    /// <summary>
    /// A non-null playerAttribute means a full load already ran, so repeated calls (for example
    /// from each scene) return at once.
    /// </summary>
    public static void Initialize()
    {
        if (playerAttribute != null)
            return;
        // Whether the first-open key exists decides firstOpenGame; the key is written on the first
        // run, so later launches see false.
        if (!PlayerPrefs.HasKey(GlobalManager.FIRST_OPEN_GAME_TAG))
        {
            GlobalManager.firstOpenGame = true;
            PlayerPrefs.SetInt(GlobalManager.FIRST_OPEN_GAME_TAG, 1);
        }
        else
        {
			GlobalManager.firstOpenGame = false;
        }
        finishTimes = 0;
        continousLoseTimes = 0;
        inMainGame = false;

        // The load order has a dependency: ReadBonus must finish before ReadStageInfo is called,
        // because the mission text indexes into bonus.
        InitializeFromPlayerPrefs();
        ReadSceneMap();
        InitialPlayerAttribute();
        ReadBonus();
        ReadTutorial();
    }

    public static void ReadSceneMap()
    {
        // Returns only when both maps are loaded, so if one is missing both are read again.
        if (sceneMap_kitchen_bottom != null && sceneMap_kitchen_top != null)
            return;
        sceneMap_kitchen_bottom = ReadInfo.readSceneMap(kitchenBottomName);
        if (sceneMap_kitchen_bottom == null)
        {
            Debug.Log("NULL");
            Application.Quit();
        }
        sceneMap_kitchen_top = ReadInfo.readSceneMap(kitchenTopName);
        if (sceneMap_kitchen_top == null)
        {
            Debug.Log("NULL");
            Application.Quit();
            return;
        }
    }

	/// <summary>
	/// Returns the cached StageInfo when the same index and endless flag are asked for again.
	/// Otherwise it loads the stage and builds the mission lines for the prepare, pause and finish
	/// menus.
	/// </summary>
	public static StageInfo ReadStageInfo(int index, bool isEndless)
    {
		if (stageInfo != null && index == lastSelectedStage && isEndless == lastSeletedStageIsEndless)
            return stageInfo;

		stageInfo = ReadInfo.readStageInfo(index, isEndless);
         if (stageInfo == null)
         {
             Debug.Log("NULL");
             Application.Quit();
             return null;
         }
		 // Outside play mode the mission arrays are left unset. The cache key is also not updated,
		 // so the next call loads the stage again.
		 if (!Application.isPlaying)
			return stageInfo;

         stageInfo.missionPrepare = new string[3];
         stageInfo.missionPause = new string[3];
         stageInfo.missionFinish = new string[3];
         string[] missionText = new string[3];
         if (!isEndless)
         {
             // Slot 0 describes the stage type using stageInfo.limit. Slots 1 and 2 use
             // evaluate[i-1] as the bonus kind and bonus[i-1] as the value.
             for (int i = 0; i < 3; i++)
             {
                 //Set up bonusIndex
                 int bonusIndex = 0;
                 if (i == 0)
                     bonusIndex = (int)stageInfo.type;
                 else
                     bonusIndex = stageInfo.evaluate[i - 1];
                 missionText[i] = "";
                 missionText[i] += bonus[bonusIndex].first;

                 //Judge the data missionValue
                 int missionValue = stageInfo.limit;
                 if (i != 0)
                     missionValue = stageInfo.bonus[i - 1];
                 // The bonus kind decides how the number is printed. Kinds 0, 1 and 9 print
                 // seconds as minutes:seconds, so 125 becomes "2:05". Kinds 4, 8 and 10 print the
                 // raw number. Kinds 6 and 7 add "%". Any other kind adds no number.
                 switch (bonusIndex)
                 {
                     case 0:
                     case 1:
                     case 9:
                         missionText[i] += (missionValue / 60) + ":" + (missionValue % 60).ToString("D2");
                         break;
                     case 4:
                     case 8:
                     case 10:
                         missionText[i] += missionValue;
                         break;
                     case 6:
                     case 7:
                         missionText[i] += missionValue + "%";
                         break;
                 }
                 missionText[i] += bonus[bonusIndex].second;
             }
         }
         else
         {
             missionText[0] = ENDLESS_MISSION_0;
             missionText[1] = ENDLESS_MISSION_1;
             missionText[2] = ENDLESS_MISSION_2;
         }

         // Each line must hold exactly three backticks. For example, "Survive as long `as `you
         // `can" splits into four pieces, and the prepare version becomes "Survive as long \nas
         // you can". Lines with fewer pieces make fenge[3] throw.
         for (int i = 0; i < 3; i++)
         {
             string[] fenge = missionText[i].Split(new char[] { '`' });
             stageInfo.missionPrepare[i] = fenge[0] + "\n" + fenge[1] + fenge[2] + fenge[3];
             stageInfo.missionPause[i] = fenge[0] + fenge[1] + "\n" + fenge[2] + fenge[3];
             stageInfo.missionFinish[i] = fenge[0] + fenge[1] + fenge[2] + "\n" + fenge[3];
         }

		// The cache key is updated only after the mission text is built, so a failed build leaves
		// the old key in place.
		lastSelectedStage = index;
		lastSeletedStageIsEndless = isEndless;
         return stageInfo;
    }

    public static void InitialPlayerAttribute()
    {
        // Shares its guard with Initialize: both attributes and difficulty load only while
        // playerAttribute is null.
        if (playerAttribute != null)
            return;

        playerAttribute = ReadInfo.readPlayerAttribute();
        if (playerAttribute == null)
        {
            Debug.Log("NULL");
            Application.Quit();
        }

        difficulty = ReadInfo.ReadDifficulty();
        if (difficulty == null)
        {
            Debug.Log("DIFFICULTY NULL");
            Application.Quit();
            return;
        }
    }

    /// <summary>
    /// Passes the six cost lists to ReadInfo, which receives the money and jewel list for each item
    /// kind.
    /// </summary>
    public static void ReadNeedMoney()
    {
        ReadInfo.ReadCharacterLevelUpNeedMoney(characterLevelUpNeedMoney, characterLevelUpNeedJewel);
        ReadInfo.ReadGunLevelUpNeedMoney(gunLevelUpNeedMoney, gunLevelUpNeedJewel);
        ReadInfo.ReadMeleeLevelUpNeedMoney(meleeLevelUpNeedMoney, meleeLevelUpNeedJewel);
    }

	/// <summary>
	/// Screen size, frame rate and saved settings are read only while characterLevelUpNeedMoney is
	/// empty, so the guard depends on ReadNeedMoney filling that list on the first run.
	/// </summary>
	public static void InitializeFromPlayerPrefs()
	{
        if (characterLevelUpNeedMoney.Count != 0)
            return;
        // 1024x600 matches neither test and gets level 1. 1920x1080 is above both limits and gets
        // level 2. Any side below 800x480 gives level 0. Effects are turned off only at level 0.
        if (Screen.width < 800 || Screen.height < 480)
        {
            resolutionLevel = 0;
        }
        else if (Screen.width > 1280 && Screen.height > 720)
        {
            resolutionLevel = 2;
        }
        else
        {
            resolutionLevel = 1;
        }
        if (resolutionLevel > 0)
            useEffects = true;
        else
            useEffects = false;

        Application.targetFrameRate = 30;
        autoAim = PlayerPrefs.GetInt(AUTO_AIM_TAG, 1) == 1 ? true : false;
        showPAD = PlayerPrefs.GetInt(SHOW_PAD_TAG, 1) == 1 ? true : false;
		musicVolume = PlayerPrefs.GetFloat(MUSIC_VOLUME_TAG, DEFAULT_VOLUMN);
		if (musicVolume < 0.0f)
			musicVolume = 0.0f;
		seVolume = PlayerPrefs.GetFloat(SE_VOLUME_TAG, DEFAULT_VOLUMN);
		if (seVolume < 0.0f)
			seVolume = 0.0f;


        ReadNeedMoney();
        // With no saved value, money starts at MAX_MONEY. Saved values are clamped into
        // 0..MAX_MONEY.
        money = PlayerPrefs.GetInt(MONEY_TAG, MAX_MONEY);
        if (money < 0)
            money = 0;
        else if (money > MAX_MONEY)
            money = MAX_MONEY;
        // With no saved jewel value, the default 99999 is clamped down to MAX_JEWEL (9999).
        jewel = PlayerPrefs.GetInt(JEWEL_TAG, 99999);
        if (jewel < 0)
            jewel = 0;
        else if (jewel > MAX_JEWEL)
            jewel = MAX_JEWEL;
        isAdFree = PlayerPrefs.GetInt(AD_FREE_TAG, 0) == 1 ? true : false;



        // Each list is loaded from the array stored under its key, using the given default and
        // length. Unsaved levels come back as -1, while shop intros default to 0.
        ArrayPrefs.GetInt(CHARACTER_LEVEL_TAG, characterLevel, -1, MAX_CHARACTER_AMOUNT);
        ArrayPrefs.GetInt(GUN_LEVEL_TAG, gunLevel, -1, MAX_GUN_AMOUNT);
        ArrayPrefs.GetInt(MELEE_LEVEL_TAG, meleeLevel, -1, MAX_MELEE_AMOUNT);
        ArrayPrefs.GetInt(STAGE_LEVEL_TAG, stageLevel, -1, MAX_LEVEL_AMOUNT);
        ArrayPrefs.GetInt(SHOP_INTRO_TAG, showedShopIntroList, 0, MAX_LEVEL_AMOUNT);

        selectedPlayer = PlayerPrefs.GetInt(LAST_SELECTED_CHARACTER_TAG, defaultCharacter);
        selectedGun = PlayerPrefs.GetInt(LAST_SELECTED_GUN_TAG, defaultGun);
        selectedMelee = PlayerPrefs.GetInt(LAST_SELECTED_MELEE_TAG, defaultMelee);
		// The default and last-selected character, gun and melee are raised from negative to level
		// 0, so the current loadout is always usable. A saved selection outside the list length
		// throws here.
		if (characterLevel[defaultCharacter] < 0)
			characterLevel[defaultCharacter] = 0;
		if (gunLevel[defaultGun] < 0)
			gunLevel[defaultGun] = 0;
		if (meleeLevel[defaultMelee] < 0)
			meleeLevel[defaultMelee] = 0;
		if (characterLevel[selectedPlayer] < 0)
			characterLevel[selectedPlayer] = 0;
		if (gunLevel[selectedGun] < 0)
			gunLevel[selectedGun] = 0;
		if (meleeLevel[selectedMelee] < 0)
			meleeLevel[selectedMelee] = 0;

		selectedStage = PlayerPrefs.GetInt(LAST_SELECTED_STAGE_TAG, 0);
		selectedEndlessStage = PlayerPrefs.GetInt(LAST_SELECTED_ENDLESS_STAGE_TAG, 0);
        
		endless1BestWave = PlayerPrefs.GetInt(ENDLESS1_BEST_WAVE_TAG, 1);
		endless2BestWave = PlayerPrefs.GetInt(ENDLESS2_BEST_WAVE_TAG, 1);
		
		endless1KillAmount = PlayerPrefs.GetInt(ENDLESS1_KILL_AMOUNT_TAG, 0);
		endless2KillAmount = PlayerPrefs.GetInt(ENDLESS2_KILL_AMOUNT_TAG, 0);
		
		// The first stage and the last selected stage are opened the same way.
		if (stageLevel[defaultStage] < 0)
			stageLevel[defaultStage] = 0;
		
		if (stageLevel[selectedStage] < 0)
			stageLevel[selectedStage] = 0;

        isRated = PlayerPrefs.GetInt(RATE_TAG, 0) == 1 ? true : false;

        showLimited = PlayerPrefs.GetInt(LIMITED_TAG, 0) == 1 ? true : false;
        popLimited = PlayerPrefs.GetInt(LIMITED_POP_TAG, 0) == 1 ? true : false;
        // A limited offer expires 48 hours (172800 seconds) after its saved start time. On expiry
        // both the show flag and the pop flag are cleared in PlayerPrefs. If no start time is
        // saved, the current time is used, so the offer does not expire on that load.
        if (showLimited)
        {
            limitedStartTime = DateTime.Parse(PlayerPrefs.GetString(LIMITED_START_TIME_TAG, DateTime.Now.ToString()));
            if ((DateTime.Now - limitedStartTime).TotalSeconds > 48 * 60 * 60.0)
            {
                PlayerPrefs.SetInt(LIMITED_TAG, 0);
                showLimited = false;
                PlayerPrefs.SetInt(LIMITED_POP_TAG, 0);
                popLimited = false;
            }
        }
        showedEndlessIntro = PlayerPrefs.GetInt(SHOW_ENDLESS_INTRO_TAG, 0) == 1 ? true : false;
	}

	/// <summary>
	/// Reloads only the two control settings, so control changes apply without a full reload.
	/// </summary>
	public static void InitializeJoystick()
	{
        autoAim = PlayerPrefs.GetInt(AUTO_AIM_TAG, 1) == 1 ? true : false;
        showPAD = PlayerPrefs.GetInt(SHOW_PAD_TAG, 1) == 1 ? true : false;
	}


    public static void ReadBonus()
    {
        if (bonus != null)
            return;
        bonus = ReadInfo.ReadBonusString();
        if (bonus == null)
        {
            Debug.Log("BONUS NULL");
            Application.Quit();
            return;
        }
    }

	/// <summary>
	/// All three mission getters read the cache from the last ReadStageInfo call. They return an
	/// empty string when nothing is cached or the index is outside 0..2.
	/// </summary>
	public static string MissionTextInPrepareMenu(int index)
	{
		if (index < 0 || index > 2 || stageInfo == null)
			return string.Empty;
		return stageInfo.missionPrepare[index];
	}

	public static string MissionTextInPauseMenu(int index)
	{
		if (index < 0 || index > 2 || stageInfo == null)
			return string.Empty;
		return stageInfo.missionPause[index];
	}

	public static string MissionTextInFinishMenu(int index)
	{
		if (index < 0 || index > 2 || stageInfo == null)
			return string.Empty;
		return stageInfo.missionFinish[index];
	}

    /// <summary>
    /// Uses the stage selected for play and its endless flag.
    /// </summary>
    public static int CurrentSelectedStageLevel()
    {
		return GetStageLevel(selectedStage, selectedStageIsEndless);
    }

    /// <summary>
    /// Endless stages always report level 0, and normal indices at or above MAX_LEVEL_AMOUNT report
    /// -1. A stored level above MAX_STAGE_LEVEL (7) is reset to 0 in memory only; PlayerPrefs is
    /// not written here.
    /// </summary>
    public static int GetStageLevel(int index, bool isEndless)
    {
		if (index < GlobalManager.MAX_LEVEL_AMOUNT && !isEndless)
        {
            if (stageLevel[index] > MAX_STAGE_LEVEL)
                stageLevel[index] = 0;
			return stageLevel[index];
        }
        else if (isEndless)
        {
            return 0;
        }
        return -1;
    }
    
    /// <summary>
    /// Adds a signed amount, clamps the result to 0..MAX_MONEY and saves it at once. For example,
    /// 999000 plus 5000 is stored as 999999.
    /// </summary>
    public static void ChangeMoney(int deltaMoney)
    {
        GlobalManager.money += deltaMoney;
        if (GlobalManager.money < 0)
            GlobalManager.money = 0;
        if (GlobalManager.money > MAX_MONEY)
            GlobalManager.money = MAX_MONEY;
        PlayerPrefs.SetInt(GlobalManager.MONEY_TAG, GlobalManager.money);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same pattern for jewels, clamped to 0..MAX_JEWEL and saved at once.
    /// </summary>
    public static void ChangeJewel(int deltaJewel)
    {
        GlobalManager.jewel += deltaJewel;
        if (GlobalManager.jewel < 0)
            GlobalManager.jewel = 0;
        if (GlobalManager.jewel > MAX_JEWEL)
            GlobalManager.jewel = MAX_JEWEL;
        PlayerPrefs.SetInt(GlobalManager.JEWEL_TAG, GlobalManager.jewel);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Updates the jewel count on whichever controller exists, checking the UI controller first and
    /// then the game controller.
    /// </summary>
    public static void ChangeTotalJewel(int jewelAmount)
    {
        GlobalManager.ChangeJewel(jewelAmount);
        if (UIController.GetInstance() != null)
        {
            UIController.GetInstance().ShowNewJewel();
        }
        else if(GameController.GetInstance() != null)
        {
            GameController.GetInstance().ShowNewJewel();
        }
    }

    /// <summary>
    /// Only the UI controller is told about money changes; during play the new amount is saved but
    /// no display is refreshed here.
    /// </summary>
    public static void ChangeTotalMoney(int moneyAmount)
    {
        GlobalManager.ChangeMoney(moneyAmount);
        if (UIController.GetInstance() != null)
        {
            UIController.GetInstance().ShowNewMoney();
        }
    }

    /// <summary>
    /// Adds the reward and then reports the daily bonus to Platform.
    /// </summary>
    public static void AddDailyBonus(int amount, bool isJewel)
    {
        if (isJewel)
        {
            ChangeTotalJewel(amount);
        }
        else
        {
            ChangeTotalMoney(amount);
        }
        Platform.DailyBonusCallBack();
    }

    /// <summary>
    /// Does nothing for endless stages. A win on stages 0..58 also moves the selection to the next
    /// stage, opens that stage if its level was negative, and stores it as the last selected stage.
    /// </summary>
    public static void SetStageLevel(int newLevel, bool isWin)
    {
		if (selectedStageIsEndless)
			return;
		stageLevel[selectedStage] = newLevel;
		ArrayPrefs.SetInt(STAGE_LEVEL_TAG, selectedStage, newLevel);
		if (isWin && selectedStage < 59)
		{
			selectedStage++;
			if (stageLevel[selectedStage] < 0)
			{
				stageLevel[selectedStage] = 0;
				ArrayPrefs.SetInt(STAGE_LEVEL_TAG, selectedStage, 0);
			}
			PlayerPrefs.SetInt(LAST_SELECTED_STAGE_TAG, selectedStage);
		}
    }

    /// <summary>
    /// This method and ShowFisrtLoginDays behave the same way: both return false until stage 1 has
    /// been opened.
    /// </summary>
    public static bool ReadContinousLoginDays()
    {
        if (stageLevel[1] < 0)
            return false;
        return needShowDailyBounus;
    }

    public static bool ShowFisrtLoginDays()
    {
        if (stageLevel[1] < 0)
            return false;
        return needShowDailyBounus;
    }

    /// <summary>
    /// Raises every negative stage level to 0, then writes the whole list back in one call.
    /// </summary>
    public static void UnlockAllLevel()
    {
        for (int i = 0; i < MAX_LEVEL_AMOUNT; i++)
        {
            if (stageLevel[i] < 0)
                stageLevel[i] = 0;
        }
        ArrayPrefs.SetInt(STAGE_LEVEL_TAG, stageLevel);
    }

    public static void SetAdFree()
    {
        PlayerPrefs.SetInt(AD_FREE_TAG, 1);
        isAdFree = true;
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Runs once, when the list is empty. Each flag i is bit (i &amp; 7) of byte (i &gt;&gt; 3);
    /// for example flag 10 is bit 2 of byte 1. If fewer than two bytes decode, all flags start
    /// false.
    /// </summary>
    public static void ReadTutorial()
    {
        if (tutorialList.Count > 0)
            return;
        string base64String = PlayerPrefs.GetString(TUTORIAL_TAG, string.Empty);
        byte[] ba = Convert.FromBase64String(base64String);
        if(ba.Length < 2)
        {
            for(int i = 0 ; i < TUTORIAL_AMOUNT ; i ++)
            {
                tutorialList.Add(false);
            }
        }
        else
        {
            for(int i = 0 ; i < TUTORIAL_AMOUNT ; i ++)
            {
                int byteIndex = i >> 3;
                int bitShift = i & 7;
                tutorialList.Add(((ba[byteIndex] & (1 << bitShift)) == 0) ? false : true);
            }
        }
    }

    /// <summary>
    /// Packs the flags back into two bytes using the same bit layout, then stores them as Base64.
    /// It does nothing until ReadTutorial has filled the list.
    /// </summary>
    private static void SetTutorial()
    {
        if (tutorialList.Count < GlobalManager.TUTORIAL_AMOUNT)
            return;
        byte[] bits = new byte[2];

        for (int i = 0; i < GlobalManager.TUTORIAL_AMOUNT; i++)
        {
            int byteIndex = i >> 3;
            int bitShift = i & 7;

            if (tutorialList[i])
                bits[byteIndex] |= (byte)(1 << bitShift);
            else
                bits[byteIndex] &= (byte)(~(1 << bitShift));
        }
        string base64String = Convert.ToBase64String(bits);
        PlayerPrefs.SetString(TUTORIAL_TAG, base64String);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Out-of-range indices are ignored. Otherwise the flag is marked and the whole set is saved at
    /// once.
    /// </summary>
    public static void SetTutorial(int index)
    {
        if (index < 0 || index >= GlobalManager.TUTORIAL_AMOUNT)
            return;
        tutorialList[index] = true;
        SetTutorial();
    }

    /// <summary>
    /// Changes only the in-memory flags. They reach PlayerPrefs the next time SetTutorial(int)
    /// saves.
    /// </summary>
    public static void SetAllTutorial()
    {
        for (int i = 0; i < tutorialList.Count; i++)
        {
            tutorialList[i] = true;
        }
    }

    /// <summary>
    /// True once a start time has ever been saved, even after the offer expired. So after expiry
    /// this still reports the offer as shown.
    /// </summary>
    public static bool AlreadyShownLimited()
    {
        return PlayerPrefs.HasKey(GlobalManager.LIMITED_START_TIME_TAG) || showLimited ? true : false;
    }

    /// <summary>
    /// Saves the start time as text; InitializeFromPlayerPrefs later parses it back with
    /// DateTime.Parse.
    /// </summary>
    public static void SetShowLimited()
    {
        if (!showLimited)
        {
            showLimited = true;
            limitedStartTime = DateTime.Now;
            PlayerPrefs.SetInt(LIMITED_TAG, 1);
            PlayerPrefs.SetString(LIMITED_START_TIME_TAG, limitedStartTime.ToString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Clears the show and pop flags together but leaves the start time key in place.
    /// </summary>
    public static void DisableLimited()
    {
        if (showLimited)
        {
            showLimited = false;
            popLimited = false;
            PlayerPrefs.SetInt(LIMITED_TAG, 0);
            PlayerPrefs.SetInt(LIMITED_POP_TAG, 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Unlike SetShowLimited, these pop-flag setters and SetRate write the key without calling
    /// PlayerPrefs.Save.
    /// </summary>
    public static void SetPopLimited()
    {
        if (!popLimited)
        {
            popLimited = true;
            PlayerPrefs.SetInt(LIMITED_POP_TAG, 1);
        }
    }

    public static void DisablePopLimited()
    {
        if (popLimited)
        {
            popLimited = false;
            PlayerPrefs.SetInt(LIMITED_POP_TAG, 0);
        }
    }

    public static void SetRate()
    {
        if (!isRated)
        {
            isRated = true;
            PlayerPrefs.SetInt(RATE_TAG, 1);
        }
    }

	/// <summary>
	/// Index 0 and 1 pick the first or second endless stage. A wave is saved only when it beats the
	/// stored best, which starts at 1.
	/// </summary>
	public static void SetEndlessWave(int index, int wave)
	{
		if (index < 0 || index > 1)
			return;
		switch(index)
		{
		case 0:
			if (wave > endless1BestWave)
			{
				endless1BestWave = wave;
				PlayerPrefs.SetInt(ENDLESS1_BEST_WAVE_TAG, endless1BestWave);
			}
			break;
		case 1:
			if (wave > endless2BestWave)
			{
				endless2BestWave = wave;
				PlayerPrefs.SetInt(ENDLESS2_BEST_WAVE_TAG, endless2BestWave);
			}
			break;
		}
	}

	public static void SetShowedEndlessIntro()
	{
		showedEndlessIntro = true;
		PlayerPrefs.SetInt(SHOW_ENDLESS_INTRO_TAG, 1);
	}

    /// <summary>
    /// Stores the kill count only when it is higher than the saved one, in the same way as
    /// SetEndlessWave.
    /// </summary>
    public static void SetEndlessKill(int index, int amount)
    {
        if (index < 0 || index > 1)
            return;
        switch (index)
        {
            case 0:
                if (amount > endless1KillAmount)
                {
                    endless1KillAmount = amount;
                    PlayerPrefs.SetInt(ENDLESS1_KILL_AMOUNT_TAG, endless1KillAmount);
                }
                break;
            case 1:
                if (amount > endless2KillAmount)
                {
                    endless2KillAmount = amount;
                    PlayerPrefs.SetInt(ENDLESS2_KILL_AMOUNT_TAG, endless2KillAmount);
                }
                break;
        }
    }

    /// <summary>
    /// Marks the shop intro at this index as shown, both in memory and in PlayerPrefs. The index is
    /// not range-checked here.
    /// </summary>
    public static void SetShopIntro(int index)
    {
        showedShopIntroList[index] = 1;
        ArrayPrefs.SetInt(SHOP_INTRO_TAG, index, 1);
    }
}
