/*
 * Runs the front-end menus of this scene as a state machine over UIState. It switches menu
 * GameObjects, the background, the player model and the money display on and off as the player
 * moves between screens. Callers ask for a screen through ChangeState or its variants, which only
 * store the target. LateUpdate takes that request once no fade is running: it applies pop-up
 * changes at once, or starts a fade to black for a full screen swap. Update then darkens the
 * interlude texture, swaps menus once it is mostly black, stores the new state and fades back in.
 * Start chooses the first screen from flags in GlobalManager, and the remaining public methods
 * pass money, sound and tutorial calls to the menu controllers.
 */
using UnityEngine;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Cached by GetInstance; stays unset until the first call finds the component in the scene.
    /// </summary>
    private static UIController instance;

    public GameObject shopItemLevelPrefab;
	public GameObject mainMenu;
	public GameObject quitMenu;
	public GameObject levelMenu;
	public GameObject optionsMenu;
	public GameObject shopMenu;
	public GameObject prepareMenu;
	public GameObject background;
	public GameObject moneyShow;
	public GameObject levelUpMenu;
	public GameObject innerPurchaseMenu;
	public GameObject dailyBonusMenu;
	public GameObject limitedPurchaseMenu;
	public GameObject limitedPurchaseSueccessMenu;
	public GUITexture levelUpPurchaseMask;
	public GameObject tutorialMenu;
	public GameObject creditsMenu;
	
	public AudioClip levelUpClip;
	public AudioSource backgroundMusic;
	public AudioSource enterSound;
	public AudioSource buttonSound;
	public AudioSource slashSound;
	
	public GameObject player;
	
	public Camera shopCamera;
	
	public GUITexture interludeGUITexture;
	public Material redFontMat;
    
    /// <summary>
    /// The screen currently shown. For transitions that go through a fade it changes only when the
    /// screen is black, not when the request is made.
    /// </summary>
    private UIState state;
    
    /// <summary>
    /// Pending request slot read by LateUpdate. There is only one slot, so a second ChangeState
    /// before LateUpdate runs replaces the first target.
    /// </summary>
    private bool existChangeRequest;
    private UIState newState;
    /// <summary>
    /// Fade phases: interludeOut darkens toward black and interludeIn clears back to transparent.
    /// The code sets them so that at most one is true at a time.
    /// </summary>
    private bool interludeOut;
    private bool interludeIn;
    /// <summary>
    /// Reference time for fade progress. Start sets it 0.3 s in the future so the screen holds
    /// fully black before fading in.
    /// </summary>
    private float interludeStartTime;
    
    private MainMenuController mainMenuController;
    private LevelSelectButtonController levelController;
    private ShopButtonController shopController;
    private PrepareButtonController prepareController;
    private LevelUpButtonController levelUpController;
    private MoneyButtonController moneyController;
    private InnerPurchaseButtonController innerPurchaseController;
    private BackgroundTitleController backgroundController;
    private DailyBonusMenu dailyBonusController;
    private QuitMenuController quitMenuController;
    private OptionsButtonController optionMenuController;
    private LimitedPurchaseButtonController limitedPurchaseController;

    /// <summary>
    /// While true, Update does nothing at all, including Escape handling. It is set when fake
    /// loading ends and cleared by StopEnterMove.
    /// </summary>
    public bool enterAnimation;
    /// <summary>
    /// Result of the login-days check made in StopEnterMove. It is read again when a full-screen
    /// view closes, to decide whether the daily bonus pops up next.
    /// </summary>
    private bool showDailyBonus;
    
    /// <summary>
    /// While true, Update waits until Platform.fakeLoadingTimeLeft seconds have passed since
    /// startTime, then shows the main menu.
    /// </summary>
    private bool isFakeLoading;
    private float startTime;
    
    /// <summary>
    /// Set when the shop tutorial starts from the prepare screen. Escape is ignored while it is
    /// true, and fades stop and restart the current tutorial step.
    /// </summary>
    public bool inShopTutorial;
    private ShopTutorial shopTutorial;

    /// <summary>
    /// Buttons should ignore touches during either fade phase, so a click can't request a new
    /// screen halfway through a swap.
    /// </summary>
    public bool canTouchButton
    {
        get
        {
            return !interludeIn && !interludeOut;
        }
    }

    /// <summary>
    /// True if either the shop or the prepare controller reports a touch lock.
    /// </summary>
    public bool isTouchLock
    {
        get
        {
            return shopController.isTouchLock || prepareController.isTouchLock;
        }
    }
    
    /// <summary>
    /// Lazy lookup using Unity's overloaded bool check. If the cached object has been destroyed,
    /// the check fails and FindObjectOfType runs again. It returns null if no UIController exists
    /// in the scene.
    /// </summary>
    public static UIController GetInstance()
    {
        if (!instance)
        {
            instance = (UIController)FindObjectOfType(typeof(UIController));
        }

        return instance;
    }
    
    /// <summary>
    /// Puts every menu into a known hidden state before any Start runs, keeping only the background
    /// visible. It also caches each menu's controller component, which later code uses without null
    /// checks.
    /// </summary>
    void Awake()
    {
        Platform.PlatformInit();
        // The texture on this object is centred with a zero-size inset and hidden. It is switched
        // on together with the level menu and the pop-up menus.
        guiTexture.pixelInset = new Rect(Screen.width / 2, Screen.height / 2, 0, 0);
        guiTexture.enabled = false;
        mainMenu.SetActiveRecursively(false);
        quitMenu.SetActiveRecursively(false);
        levelMenu.SetActiveRecursively(false);
        optionsMenu.SetActiveRecursively(false);
        shopMenu.SetActiveRecursively(false);
        prepareMenu.SetActiveRecursively(false);
        background.SetActiveRecursively(true);
        moneyShow.SetActiveRecursively(false);
        dailyBonusMenu.SetActiveRecursively(false);
        innerPurchaseMenu.SetActiveRecursively(false);
        limitedPurchaseMenu.SetActiveRecursively(false);
        interludeGUITexture.color = Color.clear;
        interludeGUITexture.enabled = false;
        levelUpMenu.SetActiveRecursively(false);
        levelUpPurchaseMask.enabled = false;
        
        // The interlude texture is transparent and disabled here, so a fade only starts when a
        // later step sets interludeIn or interludeOut.
        state = UIState.Main;
        existChangeRequest = false;
        
        mainMenuController = mainMenu.GetComponent<MainMenuController>();
        levelController = levelMenu.GetComponent<LevelSelectButtonController>();
        shopController = shopMenu.GetComponent<ShopButtonController>();
        prepareController = prepareMenu.GetComponent<PrepareButtonController>();
        levelUpController = levelUpMenu.GetComponent<LevelUpButtonController>();
        moneyController = moneyShow.GetComponent<MoneyButtonController>();
        innerPurchaseController = innerPurchaseMenu.GetComponent<InnerPurchaseButtonController>();
        backgroundController = background.GetComponent<BackgroundTitleController>();
        dailyBonusController = dailyBonusMenu.GetComponent<DailyBonusMenu>();
        quitMenuController = quitMenu.GetComponent<QuitMenuController>();
        optionMenuController = optionsMenu.GetComponent<OptionsButtonController>();
        limitedPurchaseController = limitedPurchaseMenu.GetComponent<LimitedPurchaseButtonController>();

        // Time.time drives every fade and the fake-loading timer, and it scales with timeScale.
        // Resetting it to 1 makes those timings run at normal speed.
        Time.timeScale = 1f;
    }
    
    // Use this for initialization
    void Start()
    {
        // Start picks one of four entry paths from GlobalManager flags: straight into the shop,
        // straight into prepare, back to level select, or the first-entry fake loading.
        startTime = Time.time;
        GlobalManager.Initialize();
        interludeOut = false;
        interludeIn = false;
        
        // Both stage sliders are set before any branch, so the level menu is ready whichever path
        // is taken.
        levelController.levelSlider.SetStageLevel(false);
        levelController.endlessLevelSlider.SetStageLevel(true);
        
        // Returning to the scene with failedToShop set opens the shop directly. The flag is
        // cleared so the next entry doesn't repeat this path.
        if (!GlobalManager.firstEnterUIScene && GlobalManager.failedToShop)
        {
            GlobalManager.failedToShop = false;
            shopController.Initialize();
            // Escape in the shop goes to shopController.lastState, so this makes Back lead to
            // level select.
            shopController.lastState = UIState.Level;
            mainMenu.SetActiveRecursively(false);
            background.SetActiveRecursively(false);
            player.SetActiveRecursively(true);
            
            shopMenu.SetActiveRecursively(true);
            moneyShow.SetActiveRecursively(true);
            interludeGUITexture.enabled = true;
            interludeGUITexture.color = Color.black;
            interludeIn = true;
            // Fade-in progress uses Clamp01 of (now - interludeStartTime), which stays at 0 for
            // the first 0.3 s. The screen therefore stays black that long before clearing.
            interludeStartTime = Time.time + 0.3f;
            state = UIState.Shop;
            enterAnimation = false;
                
            backgroundMusic.Play();
        }
        else if (!GlobalManager.firstEnterUIScene && GlobalManager.restartToPrepare)
        {
            // Same idea as the shop path, but it opens the prepare screen and leaves the shop menu
            // hidden.
            GlobalManager.restartToPrepare = false;
            shopController.Initialize();
            prepareMenu.SetActiveRecursively(true);
            mainMenu.SetActiveRecursively(false);
            background.SetActiveRecursively(false);
            player.SetActiveRecursively(true);
            moneyShow.SetActiveRecursively(true);
            
            interludeGUITexture.enabled = true;
            interludeGUITexture.color = Color.black;
            interludeIn = true;
            interludeStartTime = Time.time + 0.3f;
            state = UIState.Prepare;
            enterAnimation = false;
                
            backgroundMusic.Play();
        }
        else if (!GlobalManager.firstEnterUIScene)
        {
            // On an ordinary return, the level menu reopens on the endless or normal list,
            // matching the stage that was last selected.
            if (GlobalManager.selectedStageIsEndless)
            {
                levelController.endlessMenu = true;
                state = UIState.EndlessLevel;
            }
            else
            {
                levelController.endlessMenu = false;
                state = UIState.Level;
            }

			Platform.ShowFeatureView(0);

            levelMenu.SetActiveRecursively(true);
            guiTexture.enabled = true;
            interludeGUITexture.enabled = true;
            interludeGUITexture.color = Color.black;
            interludeIn = true;
            interludeStartTime = Time.time + 0.3f;
            enterAnimation = false;
                
            backgroundMusic.Play();
            shopController.Initialize();
        }
        else
        {
        	// First entry: the main menu stays hidden until Update sees the fake-loading time
        	// pass. shopController.Initialize is still called so shop data is ready.
        	isFakeLoading = true;
        	GlobalManager.directStart = false;
            shopController.Initialize();
        }
        // These two initialise on every entry path.
        innerPurchaseController.Initialize();
        limitedPurchaseController.Initialize();
        
        SetMusicVolumn();
        SetSoundVolumn();
        
        #region Tutorial

        // The shop tutorial prefab is loaded only while tutorial entry 13 is not done, so
        // shopTutorial stays null afterwards. The code that uses it is guarded by inShopTutorial
        // or by the same flag.
        if (!GlobalManager.tutorialList[13])
        {
            GameObject tutorial = Instantiate(Resources.Load(GlobalManager.tutorialPrefabName[13])) as GameObject;
            shopTutorial = tutorial.GetComponent<ShopTutorial>();
            tutorial.SetActiveRecursively(false);
        }
        #endregion
	}

    // Update is called once per frame
    void Update()
    {
    	// Ends fake loading once. It shows the main menu, starts the background animation and sets
    	// enterAnimation, so Update stays idle until StopEnterMove clears it.
    	if (isFakeLoading && Time.time - startTime > Platform.fakeLoadingTimeLeft)
    	{
    		isFakeLoading = false;
    		Platform.HideFakeLoading();
    		
    		enterAnimation = true;
    		mainMenu.SetActiveRecursively(true);
            GlobalManager.firstEnterUIScene = false;
            backgroundController.StartAnimate();
    	}
    	
        // Nothing below runs during the intro animation or the fake load: no fades, no Escape
        // handling.
        if (enterAnimation || isFakeLoading)
        {
            return;
        }
        
        // Fade-out phase. The texture is enabled lazily because LateUpdate sets only the flag.
        if (interludeOut)
        {
            if (!interludeGUITexture.enabled)
            {
                interludeGUITexture.enabled = true;
            }
            
            // Each frame lerps from the colour already reached, so the fade compounds and depends
            // on frame rate. For example, at 0.8 s elapsed the factor is 0.4; an alpha of 0.4
            // becomes 0.4 + 0.6 × 0.4 = 0.64.
            interludeGUITexture.color = Color.Lerp(interludeGUITexture.color, Color.black, Mathf.Clamp01((Time.time - interludeStartTime) * 0.5f));
            // The menu swap happens once the overlay is mostly opaque, so the player doesn't see
            // menus popping in and out.
            if (interludeGUITexture.color.a > 0.6f)
            {
                // Each case swaps GameObjects according to the pair (old state, new state). Pairs
                // not listed change no objects here, but state still becomes newState below.
                switch (newState)
                {
                    case UIState.Main:
                        if (state == UIState.Level || state == UIState.EndlessLevel)
                        {
                            levelMenu.SetActiveRecursively(false);
                            mainMenu.SetActiveRecursively(true);
                            guiTexture.enabled = false;
                        }
                        else if (state == UIState.Shop)
                        {
                            shopMenu.SetActiveRecursively(false);
                            mainMenu.SetActiveRecursively(true);
                            background.SetActiveRecursively(true);
                            player.SetActiveRecursively(false);
                            moneyShow.SetActiveRecursively(false);
                        }
                        
                    // Going back to Main locks main-menu touch and enables the centre texture when
                    // a daily bonus or limited offer is pending. The pop-up itself opens in the
                    // fade-in branch, once the screen has cleared.
                    if (GlobalManager.ShowFisrtLoginDays())
                    {
                        mainMenuController.canTouch = false;
                        guiTexture.enabled = true;
                    }
                    else if (GlobalManager.showLimited && GlobalManager.popLimited)
                    {
                        mainMenuController.canTouch = false;
                        guiTexture.enabled = true;
                    }
                    break;
                        
                    case UIState.Level:
					// The feature view is shown whenever level select opens through a fade.
					// LateUpdate closes it when leaving level select.
					Platform.ShowFeatureView(0);
                    if (state == UIState.Main)
                    {
                        levelController.endlessMenu = false;
                        mainMenu.SetActiveRecursively(false);
						levelMenu.SetActiveRecursively(true);
                        guiTexture.enabled = true;
                    }
                    else if (state == UIState.Prepare)
                    {
                        levelController.endlessMenu = false;
                        levelMenu.SetActiveRecursively(true);
                        prepareMenu.SetActiveRecursively(false);
                        background.SetActiveRecursively(true);
                        guiTexture.enabled = true;
                        player.SetActiveRecursively(false);
                        moneyShow.SetActiveRecursively(false);
                    }
                    else if (state == UIState.Shop)
                    {
                    	levelController.endlessMenu = false;
                        levelMenu.SetActiveRecursively(true);
                        mainMenu.SetActiveRecursively(false);
                        shopMenu.SetActiveRecursively(false);
                        background.SetActiveRecursively(true);
                        guiTexture.enabled = true;
                        player.SetActiveRecursively(false);
                        moneyShow.SetActiveRecursively(false);
                    }
                    break;
                    
                    case UIState.EndlessLevel:
					Platform.ShowFeatureView(0);
                    if (state == UIState.Main)
                    {
                    	levelController.endlessMenu = true;
                        mainMenu.SetActiveRecursively(false);
                        levelMenu.SetActiveRecursively(true);
                        guiTexture.enabled = true;
                    }
                    else if (state == UIState.Prepare)
                    {
                    	levelController.endlessMenu = true;
                        levelMenu.SetActiveRecursively(true);
                        prepareMenu.SetActiveRecursively(false);
                        background.SetActiveRecursively(true);
                        guiTexture.enabled = true;
                        player.SetActiveRecursively(false);
                        moneyShow.SetActiveRecursively(false);
                    }
                    break;
                    
                    case UIState.Shop:
                    if (state == UIState.Main)
                    {
                        mainMenu.SetActiveRecursively(false);
                        background.SetActiveRecursively(false);
                        shopMenu.SetActiveRecursively(true);
                        player.SetActiveRecursively(true);
                        moneyShow.SetActiveRecursively(true);
                    }
                    else if (state == UIState.Prepare)
                    {
                        prepareMenu.SetActiveRecursively(false);
                        shopMenu.SetActiveRecursively(true);
                    }
                        
                    // Entering the shop during the shop tutorial stops the current step and
                    // restricts touch on the money, prepare and shop controllers. The fade-in
                    // branch restarts the step.
                    if (inShopTutorial)
                    {
                        shopTutorial.StopCurrentTutorial();
                        moneyController.SetNotTouchInTutorial();
                        prepareController.ResetTouch();
                        shopController.StopTouchInTutorial();
                    }
                    
                    // The state is still the old screen at this point, so the shop remembers where
                    // Escape should return to.
                    shopController.lastState = state;
                    break;
                    
                    case UIState.Prepare:
                    if (state == UIState.Level || state == UIState.EndlessLevel)
                    {
                        levelMenu.SetActiveRecursively(false);
                        prepareMenu.SetActiveRecursively(true);
                        guiTexture.enabled = false;
                        background.SetActiveRecursively(false);
                        player.SetActiveRecursively(true);
                        moneyShow.SetActiveRecursively(true);
                    }
                    else if (state == UIState.Shop)
                    {
                        shopMenu.SetActiveRecursively(false);
                        prepareMenu.SetActiveRecursively(true);
                    }
                    
                        // The shop tutorial starts only on the normal, non-endless stage list with
                        // stage 2 selected, and only while tutorial 13 is unfinished.
                        if (!GlobalManager.tutorialList[13] && !levelController.endlessMenu && GlobalManager.selectedStage == 2)
                        {
                            moneyController.SetNotTouchInTutorial();
                            prepareController.StopTouchInTutorial();
                            shopTutorial.gameObject.SetActiveRecursively(true);
                            inShopTutorial = true;
                        }
                        break;
                        
                case UIState.StartGame:
                    // Sets the loadKitchen flag and reloads the scene named "UI". Resources are
                    // unloaded first unless GlobalManager.useEffects is on.
                    GlobalManager.loadKitchen = true;
                    if (!GlobalManager.useEffects)
                    {
                        UnloadResource();
                    }
                    Application.LoadLevel("UI");
                    break;
                        
                    // The fade reaches black before the application quits.
                    case UIState.QuitGame:
                        Application.Quit();
                        break;
                }

                // The new state is stored only now, after the swap, and the fade-in starts from
                // this moment.
                state = newState;
                interludeOut = false;
                interludeIn = true;
                interludeStartTime = Time.time;
            }
        }
        else if (interludeIn)
        {
            // Same compounding lerp toward clear. At 0.2 s elapsed the factor is 0.1, so alpha
            // goes from 1 to 0.9 in that frame.
            interludeGUITexture.color = Color.Lerp(interludeGUITexture.color, Color.clear, Mathf.Clamp01((Time.time - interludeStartTime) * 0.5f));
            // Below 0.05 alpha, the fade snaps fully clear and the texture is disabled, which
            // makes canTouchButton true again.
            if (interludeGUITexture.color.a < 0.05f)
            {
                interludeIn = false;
                interludeGUITexture.enabled = false;
                interludeGUITexture.color = Color.clear;

                // Tutorial steps that were stopped when the fade began are restarted here, once
                // the screen is visible.
                if (inShopTutorial)
                {
                    shopTutorial.StartCurrentTutorial();
                }
                
                // Arriving at Main can open the daily bonus, or else the limited-purchase offer.
                // In both cases the state moves straight to that pop-up without going through
                // LateUpdate.
                if (GlobalManager.ShowFisrtLoginDays() && state == UIState.Main)
                {
                    dailyBonusMenu.SetActiveRecursively(true);
                    guiTexture.enabled = true;
                    state = UIState.DailyBonus;
                }
                else if (GlobalManager.showLimited && GlobalManager.popLimited && state == UIState.Main)
                {
                    limitedPurchaseMenu.SetActiveRecursively(true);
                    guiTexture.enabled = true;
                    state = UIState.LimitedPurchase;
                }
            }
        }
        else if (!inShopTutorial && Input.GetKeyDown(KeyCode.Escape))
        {
            PlayButtonSound();
            // Escape maps each screen to its parent screen. It only runs with no fade active and
            // outside the shop tutorial. States not listed here, such as DailyBonus and
            // LimitedPurchaseSuccess, ignore it.
            switch (state)
            {
                case UIState.Main:
                    ChangeState(UIState.Quit);
                    break;
                
                case UIState.Prepare:
                    if (GlobalManager.selectedStageIsEndless)
                    {
                        ChangeState(UIState.EndlessLevel);
                    }
                    else
                    {
                        ChangeState(UIState.Level);
                    }
                    break;
                
                case UIState.Quit:
                case UIState.Level:
                case UIState.EndlessLevel:
                case UIState.LimitedPurchase:
                case UIState.Options:
                case UIState.QuitGame:
                case UIState.ShowFullScreen:
                    ChangeState(UIState.Main);
                    break;
                    
                case UIState.Shop:
                    // The shop returns to wherever it was entered from, as stored when the fade
                    // into the shop swapped menus.
                    ChangeState(shopController.lastState);
                    break;
                    
                case UIState.LevelUp:
                    ChangeState(UIState.Shop);
                    break;
                    
                case UIState.InnerPurchase:
                    // ChangeToInnerPurchaseState stored the screen that opened the purchase menu;
                    // Escape goes back there.
                    ChangeState(innerPurchaseController.lastState);
                    break;
                    
                case UIState.Tutorial:
                    ChangeState(UIState.Options);
                    break;
                    
                case UIState.Credits:
                    ChangeState(UIState.Options);
                    break;
            }
        }
    }
    
    /// <summary>
    /// Applies pending requests after all Update calls in the frame. Buttons can therefore call
    /// ChangeState at any point in the frame, and the change is applied together once.
    /// </summary>
    void LateUpdate()
    {
        // A request made during a fade is kept until the fade ends, then applied.
        if (existChangeRequest && !interludeOut && !interludeIn)
        {
            // Pop-ups (quit, options, purchases, level up, bonus) change state right away.
            // Whole-screen swaps only set interludeOut, and Update commits the state later.
            switch (newState)
            {
                case UIState.Main:
                    if (state == UIState.Quit || state == UIState.QuitGame)
                    {
                        quitMenu.SetActiveRecursively(false);
                        mainMenuController.enabled = true;
                        guiTexture.enabled = false;
                        state = newState;
                        Platform.CloseFullScreen();
                    }
                    else if (state == UIState.DailyBonus)
                    {
                        dailyBonusMenu.SetActiveRecursively(false);
                        mainMenuController.enabled = true;
                        mainMenuController.canTouch = true;
                        guiTexture.enabled = false;
                        state = newState;
                    }
                    else if (state == UIState.Options)
                    {
                        optionsMenu.SetActiveRecursively(false);
                        mainMenuController.enabled = true;
                        guiTexture.enabled = false;
                        state = newState;
                    }
                    else if (state == UIState.LimitedPurchaseSuccess)
                    {
                        limitedPurchaseMenu.SetActiveRecursively(false);
                        limitedPurchaseSueccessMenu.SetActiveRecursively(false);
                        mainMenuController.enabled = true;
                        guiTexture.enabled = false;
                        levelUpPurchaseMask.enabled = false;
                        state = newState;
                    }
                    else if (state == UIState.LimitedPurchase)
                    {
                        limitedPurchaseMenu.SetActiveRecursively(false);
                        mainMenuController.enabled = true;
                        mainMenuController.canTouch = true;
                        guiTexture.enabled = false;
                        state = newState;
                    }
                    else if (state == UIState.Level || state == UIState.EndlessLevel)
                    {
                        // Leaving level select or the shop for Main goes through a fade; for level
                        // select the feature view is also closed first.
                        interludeOut = true;
                        interludeStartTime = Time.time;
                        Platform.CloseFeatureView();
                    }
                    
                    else if (state == UIState.Shop)
                    {
                        interludeOut = true;
                        interludeStartTime = Time.time;
                    }
                    else if (state == UIState.ShowFullScreen)
                    {
                        // Closing the full-screen view moves on to the daily bonus or the limited
                        // offer if either is pending. Only otherwise does it give control back to
                        // the main menu.
                        if (Platform.isFullScreenShowing)
                        {
                            Platform.CloseFullScreen();
                            Platform.isFullScreenShowing = false;
                        }
                        
                        if (showDailyBonus)
                        {
                            state = UIState.DailyBonus;
                            guiTexture.enabled = true;
                            dailyBonusMenu.SetActiveRecursively(true);
                        }
                        else if (GlobalManager.showLimited && GlobalManager.popLimited)
                        {
                            state = UIState.LimitedPurchase;
                            guiTexture.enabled = true;
                            limitedPurchaseMenu.SetActiveRecursively(true);
                        }
                        else
                        {
                            state = UIState.Main;
                            mainMenuController.enabled = true;
                            guiTexture.enabled = false;
                            state = newState;
                        }
                    }
                    break;
                    
                // Opens the bonus over the main menu and blocks main-menu touch until the bonus
                // returns to Main.
                case UIState.DailyBonus:
                    dailyBonusMenu.SetActiveRecursively(true);
                    mainMenuController.canTouch = false;
                    guiTexture.enabled = true;
                    state = newState;
                    break;
                    
                case UIState.ShowFullScreen:
                    Platform.ShowFullScreen();
                    state = newState;
                    break;
                    
                case UIState.Quit:
                    // Disables the main menu behind the quit dialog. The full-screen exit view is
                    // shown only when the platform reports it ready.
                    mainMenuController.enabled = false;
                    quitMenu.SetActiveRecursively(true);
                    quitMenuController.SetLayout();
                    guiTexture.enabled = true;
                    if (Platform.IsFullScreenReady())
                    {
                    	Platform.ShowFullScreenExit();
                    }
                    state = newState;
                    break;
                    
                case UIState.Options:
                    // Options can be entered from Main, from Tutorial, or from any other state;
                    // the other states are handled like Credits. fromMain tells the options menu
                    // which of these happened.
                    if (state == UIState.Main)
                    {
                        optionMenuController.fromMain = true;
                        mainMenuController.enabled = false;
                        optionsMenu.SetActiveRecursively(true);
                        guiTexture.enabled = true;
                    }
                    else if (state == UIState.Tutorial)
                    {
                        optionMenuController.fromMain = false;
                        tutorialMenu.SetActiveRecursively(false);
                        optionMenuController.enabled = true;
                        levelUpPurchaseMask.enabled = false;
                    }
                    else
                    {
                        // Here Credits is assumed to be the screen being closed.
                        optionMenuController.fromMain = false;
                        creditsMenu.SetActiveRecursively(false);
                        optionMenuController.enabled = true;
                        levelUpPurchaseMask.enabled = false;
                    }
                    state = newState;
                    break;
                    
                case UIState.LimitedPurchase:
                    if (state == UIState.Main)
                    {
                        mainMenuController.enabled = false;
                        limitedPurchaseMenu.SetActiveRecursively(true);
                        guiTexture.enabled = true;
                    }
                    else if (state == UIState.InnerPurchase)
                    {
                        innerPurchaseMenu.SetActiveRecursively(false);
                        levelUpPurchaseMask.enabled = false;
                        limitedPurchaseController.notMove = true;
                        limitedPurchaseController.enabled = true;
                    }
                    state = newState;
                    break;
                    
                case UIState.LimitedPurchaseSuccess:
                    // Disables the limited-offer controller while the success menu and mask are
                    // shown on top.
                    limitedPurchaseController.enabled = false;
                    limitedPurchaseSueccessMenu.SetActiveRecursively(true);
                    levelUpPurchaseMask.enabled = true;
                    state = UIState.LimitedPurchaseSuccess;
                    break;
                    
                case UIState.Tutorial:
                    optionMenuController.enabled = false;
                    tutorialMenu.SetActiveRecursively(true);
                    levelUpPurchaseMask.enabled = true;
                    state = newState;
                    break;
                    
                case UIState.Credits:
                    optionMenuController.enabled = false;
                    creditsMenu.SetActiveRecursively(true);
                    levelUpPurchaseMask.enabled = true;
                    state = newState;
                    break;
                    
                case UIState.LevelUp:
                    // Level up opens over the shop with shop and money input disabled. From any
                    // other state it hides the inner-purchase menu instead.
                    if (state == UIState.Shop)
                    {
                        shopController.SetScriptEnableState(false);
                        moneyController.enabled = false;
                    }
                    else
                    {
                        innerPurchaseMenu.SetActiveRecursively(false);
                    }
                    
                    if (inShopTutorial)
                    {
                        shopTutorial.StopCurrentTutorial();
                        levelUpController.StopTouchInTutorial();
                    }
                    levelUpPurchaseMask.enabled = true;
                    levelUpMenu.SetActiveRecursively(true);
                    state = newState;
                    break;
                    
                case UIState.InnerPurchase:
                    // Whatever screen opens the purchase menu has its input disabled or its menu
                    // hidden; then the mask and the purchase menu are shown.
                    if (state == UIState.Prepare)
                    {
                        prepareController.enabled = false;
                        moneyController.enabled = false;
                    }
                    else if (state == UIState.Shop)
                    {
                        shopController.SetScriptEnableState(false);
                        moneyController.enabled = false;
                    }
                    else if (state == UIState.LevelUp)
                    {
                        levelUpMenu.SetActiveRecursively(false);
                    }
                    else if (state == UIState.LimitedPurchase)
                    {
                        innerPurchaseMenu.SetActiveRecursively(false);
                        limitedPurchaseController.enabled = false;
                    }
                    else
                    {
                        innerPurchaseMenu.SetActiveRecursively(false);
                    }

                    
                    // The purchase menu is turned on after the branches above, so the branches
                    // that hide it only reset it before it opens again.
                    levelUpPurchaseMask.enabled = true;
                    innerPurchaseMenu.SetActiveRecursively(true);
                    state = newState;
                    break;
                    
                case UIState.Shop:
                    // Returning from the level-up or purchase pop-up re-enables shop and money
                    // input in place. Arriving from another screen goes through a fade.
                    if (state == UIState.LevelUp)
                    {
                        levelUpPurchaseMask.enabled = false;
                        levelUpMenu.SetActiveRecursively(false);
                        state = newState;
                        // The returnFromLevelUpMenu flag is set in both pop-up return paths, so
                        // the shop controller is told each time it regains input.
                        shopController.returnFromLevelUpMenu = true;
                        shopController.SetScriptEnableState(true);
                        moneyController.enabled = true;
                        if (inShopTutorial)
                        {
                            shopTutorial.StopCurrentTutorial();
                            moneyController.SetNotTouchInTutorial();
                            shopController.StopTouchInTutorial();
                            shopTutorial.StartCurrentTutorial();
                        }
                    }
                    else if (state == UIState.InnerPurchase)
                    {
                        levelUpPurchaseMask.enabled = false;
                        innerPurchaseMenu.SetActiveRecursively(false);
                        state = newState;
                        shopController.returnFromLevelUpMenu = true;
                        shopController.SetScriptEnableState(true);
                        moneyController.enabled = true;
                    }
                    else if (state == UIState.Prepare)
                    {
                        // Both branches start the same fade; the swap in Update uses the old state
                        // to choose what to hide.
                        interludeOut = true;
                        interludeStartTime = Time.time;
                    }
                    else
                    {
                        interludeOut = true;
                        interludeStartTime = Time.time;
                    }
                    break;
                    
                case UIState.Prepare:
                    // Closing the purchase pop-up over prepare re-enables prepare and money input
                    // without a fade. The other sources fade, and leaving level select also closes
                    // the feature view.
                    if (state == UIState.InnerPurchase)
                    {
                        levelUpPurchaseMask.enabled = false;
                        innerPurchaseMenu.SetActiveRecursively(false);
                        state = newState;
                        prepareController.returnFromInnerPurchaseMenu = true;
                        prepareController.enabled = true;
                        moneyController.enabled = true;
                    }
                    else if (state == UIState.Level || state == UIState.EndlessLevel)
                    {
                        interludeOut = true;
                        interludeStartTime = Time.time;
                        Platform.CloseFeatureView();
                    }
                    else
                    {
                        interludeOut = true;
                        interludeStartTime = Time.time;
                    }
                    break;
                    
                // QuitGame is stored at once, unlike other faded changes. FullScreenCloseCallBack
                // checks it to ignore the close event while the app is fading out to quit.
                case UIState.QuitGame:
                    state = newState;
                    Platform.CloseFullScreen();
                    interludeOut = true;
                    interludeStartTime = Time.time;
                    break;
                    
                // These only start a fade; Update sets the menus and state once the screen is
                // black.
                case UIState.Level:
                case UIState.EndlessLevel:
                case UIState.StartGame:
                    interludeOut = true;
                    interludeStartTime = Time.time;
                    break;
            }

            // The request is cleared even when no case matched, so an unsupported target is
            // dropped rather than retried.
            existChangeRequest = false;
        }
    }
    
    /// <summary>
    /// Only records the target; nothing visible changes until LateUpdate. A second call in the same
    /// frame replaces the first.
    /// </summary>
    public void ChangeState(UIState newState)
    {
        existChangeRequest = true;
        this.newState = newState;
    }
    
    /// <summary>
    /// Records the current screen as the purchase menu's return target at request time, before
    /// LateUpdate changes state.
    /// </summary>
    public void ChangeToInnerPurchaseState(bool isDollar)
    {
        existChangeRequest = true;
        newState = UIState.InnerPurchase;
        innerPurchaseController.ChangeMoneyType(isDollar);
        innerPurchaseController.lastState = state;
    }
    
    /// <summary>
    /// Passes the item to the level-up menu before it is shown by LateUpdate.
    /// </summary>
    public void ChangeToLevelUpStage(ShopItemButtonController shopItem)
    {
        existChangeRequest = true;
        newState = UIState.LevelUp;
        levelUpController.SetDisplayItem(shopItem);
    }
    
    /// <summary>
    /// Updates the global balance first, then sends the new total to the money display and the shop
    /// items.
    /// </summary>
    public void UseMoney(int money)
    {
        GlobalManager.ChangeMoney(-money);
        moneyController.ChangeShowMoney(GlobalManager.money);
        shopController.ChangeItemFontColor();
    }
    
    public void AddMoney(int money)
    {
        GlobalManager.ChangeMoney(money);
        moneyController.ChangeShowMoney(GlobalManager.money);
        shopController.ChangeItemFontColor();
    }
    
    /// <summary>
    /// Jewels are shown in both the money bar and the limited-offer menu, so both are refreshed
    /// along with the shop items.
    /// </summary>
    public void UseJewel(int jewel)
    {
        GlobalManager.ChangeJewel(-jewel);
        moneyController.ChangeShowJewel(GlobalManager.jewel);
        limitedPurchaseController.ChangeShowJewel(GlobalManager.jewel);
        shopController.ChangeItemFontColor();
    }
    
    public void AddJewel(int jewel)
    {
        GlobalManager.ChangeJewel(jewel);
        moneyController.ChangeShowJewel(GlobalManager.jewel);
        limitedPurchaseController.ChangeShowJewel(GlobalManager.jewel);
        shopController.ChangeItemFontColor();
    }
    
    /// <summary>
    /// Refreshes the jewel displays from the stored total without changing it.
    /// </summary>
    public void ShowNewJewel()
    {
        moneyController.ChangeShowJewel(GlobalManager.jewel);
        limitedPurchaseController.ChangeShowJewel(GlobalManager.jewel);
        shopController.ChangeItemFontColor();
    }
    
    public void ShowNewMoney()
    {
        moneyController.ChangeShowMoney(GlobalManager.money);
        shopController.ChangeItemFontColor();
    }
    
    public void StartMainMove()
    {
        mainMenuController.StartMove();
    }
    
    /// <summary>
    /// Called when the intro animation ends. It clears enterAnimation so Update runs again, then
    /// opens at most one pop-up in priority order: full-screen view, then daily bonus, then limited
    /// offer.
    /// </summary>
    public void StopEnterMove()
    {
        enterAnimation = false;
        // The result is kept so the ShowFullScreen-to-Main path can open the bonus once the
        // full-screen view closes.
        showDailyBonus = GlobalManager.ReadContinousLoginDays();

        PlayBackgroundMusic();
        // The full-screen view is skipped if one is already showing, if there is no current
        // activity, if it isn't ready, or on the very first open of the game.
        if (!Platform.isFullScreenShowing && Platform.currentActivity != null &&
        	Platform.IsFullScreenReady() && !GlobalManager.firstOpenGame)
        {
            mainMenuController.enabled = false;
        	ChangeState(UIState.ShowFullScreen);
        }
        else if (showDailyBonus)
        {
            mainMenuController.enabled = false;
        	ChangeState(UIState.DailyBonus);
        }
        else if (GlobalManager.showLimited && GlobalManager.popLimited)
        {
            mainMenuController.enabled = false;
        	ChangeState(UIState.LimitedPurchase);
        }
    }
    
    public void PlayButtonSound()
    {
        buttonSound.Play();
    }
    
    /// <summary>
    /// Replaces whatever clip enterSound had, so a later PlayEnterSound plays the level-up clip
    /// unless ChangeEnterSoundClip is called.
    /// </summary>
    public void PlayWeaponLevelUpSound()
    {
        enterSound.clip = levelUpClip;
        enterSound.Play();
    }
    
    /// <summary>
    /// The setting is treated as a percentage of AudioSource volume, so 75 gives 0.75.
    /// </summary>
    public void SetMusicVolumn()
    {
        backgroundMusic.volume = GlobalManager.musicVolume / 100f;
    }
    
    public void SetSoundVolumn()
    {
        // One sound-effect setting drives all three effect sources.
        enterSound.volume = slashSound.volume = buttonSound.volume = GlobalManager.seVolume / 100f;
    }
    
    public void PlayEnterSound()
    {
        enterSound.Play();
    }
    
    public void ChangeEnterSoundClip(AudioClip clip)
    {
        enterSound.clip = clip;
    }
    
    public void PlayBackgroundMusic()
    {
        backgroundMusic.Play();
    }
    
    public void PlaySlashSound()
    {
        slashSound.Play();
    }
    
    /// <summary>
    /// Lets the menu controllers release their own resources before Unity unloads assets nothing
    /// references any more.
    /// </summary>
    public void UnloadResource()
    {
        backgroundController.UnloadResource();
        dailyBonusController.UnloadResource();
        innerPurchaseController.UnloadResource();
        
        Resources.UnloadUnusedAssets();
    }
    
    /// <summary>
    /// While quitting, the close event is ignored so the app isn't sent back to the main menu
    /// during its exit fade. Otherwise it goes to Main, and LateUpdate's ShowFullScreen branch
    /// decides the next pop-up.
    /// </summary>
    public void FullScreenCloseCallBack()
    {
    	if (state == UIState.QuitGame)
    	{
    		return;
    	}
    	
    	Platform.isFullScreenShowing = false;
    	ChangeState(UIState.Main);
    }
    
    /// <summary>
    /// The tutorial methods below assume shopTutorial exists, which holds only while tutorial 13 is
    /// unfinished.
    /// </summary>
    public void StartEnhanceTutorial()
    {
        shopTutorial.StartEnhanceTutorial();
    }
    
    public void StopEnhanceTutorial()
    {
        levelUpController.StopTouchInTutorial();
        shopTutorial.StopEnhanceTutorial();
    }
    
    public void StopTagTutorial()
    {
        shopController.StopTouchInTutorial();
        shopTutorial.StopTagTutorial();
    }
    
    public void StopSlideTutorial()
    {
        shopTutorial.StopSlideTutorial();
    }
    
    /// <summary>
    /// These tutorial hooks each pass a single step's touch permission to the controller that owns
    /// that button.
    /// </summary>
    public void EnableShopButton()
    {
        prepareController.EnableShopButton();
    }
    
    public void EnableEnhanceButton()
    {
        shopController.SetTouchDefaultWeaponEnhance();
    }

    public void EnableUpgradeButton()
    {
        levelUpController.EnableUpgradeButton();
    }
    
    public void EnableQuitButton()
    {
        levelUpController.EnableCloseButton();
    }
    
    public void EnableTagButton()
    {
        shopController.EnableTagButton();
    }
    
    public void EnableShopSlide()
    {
        shopController.EnableSlideButton();
    }
    
    public void StopShopTouch()
    {
        shopController.StopTouchInTutorial();
    }

    public void EnableBackButton()
    {
        shopController.EnableBackButton();
    }
    
    /// <summary>
    /// Ends the shop tutorial. It resets touch on every controller the tutorial restricted and
    /// marks tutorial 13 done, so it never starts again.
    /// </summary>
    public void StopShopTutorial()
    {
        inShopTutorial = false;
        shopTutorial.StopCurrentTutorial();
        
        shopController.ResetTouch();
        levelUpController.ResetTouch();
        prepareController.ResetTouch();
        moneyController.ResetTouch();
        GlobalManager.tutorialList[13] = true;
    }
    
    public void DisableLimited()
    {
        limitedPurchaseController.DisableLimited();
        mainMenuController.DisableLimited();
    }
    
    /// <summary>
    /// Returns false when the limited-purchase controller reference is not set, for example before
    /// Awake has looked it up.
    /// </summary>
    public bool GetShopItemLimittedLock()
    {
        if (limitedPurchaseController == null)
        {
            return false;
        }
        return limitedPurchaseController.GetShopItemLimittedLock();
    }
}
