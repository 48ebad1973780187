/// <summary>
/// Runs the level-select screen in normal or endless mode, chosen by endlessMenu. OnEnable shows
/// the matching slider and sets the heading. Update caches the slider's maximum page and dims the
/// previous and next buttons at the ends, and handleInput routes touches only to buttons whose
/// canTouch flag is set. SelectLevel records a tapped stage in GlobalManager unless it is locked.
/// nextTouchUp then saves that choice to PlayerPrefs, reads its stage info and moves to the prepare
/// state.
/// </summary>
public class LevelSelectButtonController : ButtonControll
{
	const string ENDLESS_PAGE = "Endless Mode";
	/// <summary>
	/// The chapter number is appended to this prefix and is derived from the stage index at ten
	/// stages per chapter.
	/// </summary>
	const string NORMAL_PAGE = "Chapter ";
	
	//Slider
	public UnityEngine.GUIText nameOfMap;
	public LevelSlider levelSlider;
	public LevelSlider endlessLevelSlider;
	public UnityEngine.GameObject levelPageIndicator;
	public UnityEngine.GUITexture[] levelPageGUITexture;
	public UnityEngine.Texture2D pageUnSelectedTexture;
	public UnityEngine.Texture2D pageSelectedTexture;
	
	/// <summary>
	/// SelectLevel sets this when the tapped stage is locked, and nextTouchUp does nothing while it
	/// is true.
	/// </summary>
	bool selectedIslock = false;
	
	TouchDownMethod previousLevelTouchDownMethod; 
	TouchDragInMethod previousLevelTouchDragInMethod;
	TouchDragOutMethod previousLevelTouchDragOutMethod; 
	TouchUpMethod previousLevelTouchUpMethod;
	TouchDownMethod succeedLevelTouchDownMethod;
	TouchDragInMethod succeedLevelTouchDragInMethod; 
	TouchDragOutMethod succeedLevelTouchDragOutMethod; 
	TouchUpMethod succeedLevelTouchUpMethod;
	TouchDownMethod backTouchDownMethod;
	TouchDragInMethod backTouchDragInMethod;
	TouchDragOutMethod backTouchDragOutMethod;
	TouchUpMethod backTouchUpMethod;
	
	bool isPreviousLevelDragInArea = false;
	bool isSucceedLevelDragInArea = false;
	bool isBackDragInArea = false;
	
	/// <summary>
	/// These flags decide whether handleInput routes touches to the previous button (buttons[0])
	/// and the next button (buttons[1]). In normal mode, Update keeps them in step with the slider
	/// page.
	/// </summary>
	bool canTouchPrevious = true;
	bool canTouchSuccess = true;
	
	/// <summary>
	/// -1 means not fetched yet, and Update asks levelSlider for the value until it is
	/// non-negative.
	/// </summary>
	int sliderMaxPage = -1;
	
	bool _endlessMenu = false;
	
	/// <summary>
	/// OnEnable reads this value, so it must be set before the object is enabled to take effect.
	/// </summary>
	public bool endlessMenu
	{
		get{return _endlessMenu;}
		set{_endlessMenu=value;}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		// Clears any drag state left from before the object was disabled.
		isPreviousLevelDragInArea = isSucceedLevelDragInArea = isBackDragInArea = false;
		string pageStr = string.Empty;
		if(_endlessMenu)
		{
			levelSlider.gameObject.SetActiveRecursively(false);
			levelPageIndicator.SetActiveRecursively(false);
			pageStr = ENDLESS_PAGE;
			GlobalManager.selectedStageIsEndless = true;
			// In endless mode both arrow buttons are hidden and left out of input. Update never
			// turns them back on, because its adjusting branch runs only in normal mode.
			canTouchPrevious = canTouchSuccess = false;
			buttons[0].buttonGUITexture.enabled = buttons[1].buttonGUITexture.enabled = false;
		}
		else
		{
			endlessLevelSlider.gameObject.SetActiveRecursively(false);
			// Example: a selectedStage of 23 gives 23/10+1 = 3, so the heading reads "Chapter 3".
			pageStr = NORMAL_PAGE + (GlobalManager.selectedStage/10+1).ToString() ;
			GlobalManager.selectedStageIsEndless = false;
			// Both flags start true here, and Update then darkens whichever end of the slider is
			// current.
			canTouchSuccess = canTouchPrevious = true;
			buttons[0].buttonGUITexture.enabled = buttons[1].buttonGUITexture.enabled = true;
		}
		nameOfMap.text = pageStr;
	}

	protected override void Start()
	{
		base.Start();
		
		previousLevelTouchDownMethod=new TouchDownMethod(previousLevelTouchDown);
		previousLevelTouchDragInMethod=new TouchDragInMethod(previousLevelDragIn);
		previousLevelTouchDragOutMethod=new TouchDragOutMethod(previousLevelDragOut);
		previousLevelTouchUpMethod=new TouchUpMethod(previousLevelTouchUp);
		
		succeedLevelTouchDownMethod=new TouchDownMethod(succeedLevelTouchDown);
		succeedLevelTouchDragInMethod=new TouchDragInMethod(succeedLevelDragIn);
		succeedLevelTouchDragOutMethod=new TouchDragOutMethod(succeedLevelDragOut);
		succeedLevelTouchUpMethod=new TouchUpMethod(succeedLevelTouchUp);
		
		backTouchDownMethod=new TouchDownMethod(backTouchDown);
		backTouchDragInMethod=new TouchDragInMethod(backDragIn);
		backTouchDragOutMethod=new TouchDragOutMethod(backDragOut);
		backTouchUpMethod=new TouchUpMethod(backTouchUp);
	}
	
	void previousLevelTouchDown()
	{
		SetScaleAndColor(buttons[0]);
	}
	
	void previousLevelDragIn()
	{
		if(!isPreviousLevelDragInArea)
		{
			isPreviousLevelDragInArea = true;
			SetScaleAndColor(buttons[0]);
		}
	}
	
	void previousLevelDragOut()
	{
		if(isPreviousLevelDragInArea)
		{
			isPreviousLevelDragInArea = false;
			ResetScaleAndColor(buttons[0]);
		}
	}
	
	/// <summary>
	/// Releasing previous calls Slide(false) on the active slider, while releasing next calls
	/// Slide(true). Both then play the slash sound and reset the button's look.
	/// </summary>
	void previousLevelTouchUp()
	{
		isPreviousLevelDragInArea = false;
		if(!endlessMenu)
		{
			levelSlider.Slide(false);
		}
		else
		{
			endlessLevelSlider.Slide(false);
		}
		UIController.GetInstance().PlaySlashSound();
		ResetScaleAndColor(buttons[0]);
	}
	
	void succeedLevelTouchDown()
	{
		SetScaleAndColor(buttons[1]);
	}
	
	void succeedLevelDragIn()
	{
		if(!isSucceedLevelDragInArea)
		{
			isSucceedLevelDragInArea = true;
			SetScaleAndColor(buttons[1]);
		}
	}
	
	void succeedLevelDragOut()
	{
		if(isSucceedLevelDragInArea)
		{
			isSucceedLevelDragInArea = false;
			ResetScaleAndColor(buttons[1]);
		}
	}
	
	void succeedLevelTouchUp()
	{
		isSucceedLevelDragInArea = false;
		if(!endlessMenu)
		{
			levelSlider.Slide(true);
		}
		else
		{
			endlessLevelSlider.Slide(true);
		}
		UIController.GetInstance().PlaySlashSound();
		ResetScaleAndColor(buttons[1]);
	}
	
	void backTouchDown()
	{
		SetScaleAndColor(buttons[2]);
	}
	
	void backDragIn()
	{
		if(!isBackDragInArea)
		{
			isBackDragInArea = true;
			SetScaleAndColor(buttons[2]);
		}
	}
	
	void backDragOut()
	{
		if(isBackDragInArea)
		{
			isBackDragInArea = false;
			ResetScaleAndColor(buttons[2]);
		}
	}
	
	void backTouchUp()
	{
		isBackDragInArea = false;
		UIController.GetInstance().ChangeState(UIState.Main);
		UIController.GetInstance().PlayButtonSound();
		ResetScaleAndColor(buttons[2]);
	}
	
	protected override void Update()
	{
		// The Update that fetches the page count skips the button adjustment for that frame.
		if(sliderMaxPage<0)
		{
			sliderMaxPage = levelSlider.GetMaxPage();
		}
		else if(!endlessMenu) //Only normal need to adjust number color
		{
			int curPage = levelSlider.GetCurpage();
			// The flags change only on transitions, so SetDark and ResetDark run once per change
			// rather than every frame. At page 0 the previous button is dark and handleInput
			// ignores it.
			if(curPage==0 && canTouchPrevious)
			{
				canTouchPrevious = false;
				SetDark(buttons[0]);
			}
			else if(curPage!=0 && !canTouchPrevious)
			{
				canTouchPrevious = true;
				ResetDark(buttons[0]);
			}
			
			// Next is disabled when the current page equals the cached sliderMaxPage.
			if(curPage==sliderMaxPage && canTouchSuccess)
			{
				canTouchSuccess = false;
				SetDark(buttons[1]);
			}
			else if(curPage!=sliderMaxPage && !canTouchSuccess)
			{
				canTouchSuccess = true;
				ResetDark(buttons[1]);
			}
		}
		base.Update();
	}
	
	protected override void handleInput()
	{
		base.handleInput();
		
		// buttonBehaviour is skipped for a disabled button, so its handlers never fire and a dark
		// arrow cannot slide the levels.
		if(canTouchPrevious)
		buttonBehaviour(position, phase, buttons[0].buttonGUITexture,
			previousLevelTouchDownMethod,previousLevelTouchDragInMethod,previousLevelTouchDragOutMethod,previousLevelTouchUpMethod);
		if(canTouchSuccess)
		buttonBehaviour(position, phase, buttons[1].buttonGUITexture,
			succeedLevelTouchDownMethod,succeedLevelTouchDragInMethod,succeedLevelTouchDragOutMethod,succeedLevelTouchUpMethod);
		buttonBehaviour(position, phase, buttons[2].buttonGUITexture,
			backTouchDownMethod, backTouchDragInMethod, backTouchDragOutMethod, backTouchUpMethod);
	}
	
	/// <summary>
	/// Updates the heading and the page indicator for the tapped stage first. If the stage is
	/// locked (getLevel below 0), it then stops, and GlobalManager keeps the previous selection.
	/// </summary>
	public void SelectLevel(StageButtonController stageButtonController)
	{
		bool isEndless = stageButtonController.isEndless;
		int stage = stageButtonController.stageIndex;
		string pageStr = string.Empty;
		if(isEndless)
		{
			pageStr = ENDLESS_PAGE;
		}
		else
		{
			pageStr = NORMAL_PAGE + (stage/10+1).ToString();
			// Highlights page stage/10: stage 23 marks levelPageGUITexture[2] as selected and
			// every other page as unselected.
			for(int i=0;i<levelPageGUITexture.Length;i++)
			{
				if(i==stage/10)
				{
					levelPageGUITexture[i].texture = pageSelectedTexture;
				}
				else
				{
					levelPageGUITexture[i].texture = pageUnSelectedTexture;
				}
			}
		}
		nameOfMap.text = pageStr;
		if(stageButtonController.getLevel<0)
		{
			selectedIslock = true;
			return;
		}
		selectedIslock = false;
		
		// Endless and normal stage indices are stored in separate GlobalManager fields.
		if(isEndless)
		{
			GlobalManager.selectedEndlessStage = stage;
		}
		else
		{
			GlobalManager.selectedStage = stage;
		}
		GlobalManager.selectedStageIsEndless = isEndless;
	}
	
	public void nextTouchUp()
	{
		// Does nothing while the last tapped stage is locked.
		if(selectedIslock)	return;
		UIController.GetInstance().ChangeState(UIState.Prepare);
		UIController.GetInstance().PlayButtonSound();
		// The branch follows endlessMenu, not the tapped stage's isEndless, to choose the
		// PlayerPrefs key and the stage index. ReadStageInfo receives true for endless.
		if(endlessMenu)
		{
			UnityEngine.PlayerPrefs.SetInt("_LAST_SELECTED_ENDLESS_STAGE",GlobalManager.selectedEndlessStage);
			GlobalManager.ReadStageInfo(GlobalManager.selectedEndlessStage, true);
		}
		else
		{
			UnityEngine.PlayerPrefs.SetInt("_LAST_SELECTED_STAGE",GlobalManager.selectedStage);
			GlobalManager.ReadStageInfo(GlobalManager.selectedStage, false);
		}
	}
}
