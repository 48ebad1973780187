/*
 * Runs a pre-game preparation screen on top of ButtonControll. Each frame, handleInput passes the
 * current touch position and phase through buttonBehaviour for up to six button textures, each
 * paired with four delegates built in Start. Releasing start, store or back changes the UI state,
 * the gun and melee tags swap the previewed weapon and its stat labels, and dragging on the player
 * area rotates the preview. While the player area is held, isLockPlayer stops the other buttons
 * from highlighting on drag-in or acting on release. OnEnable refreshes the preview and picks the
 * mission or endless panel, and the tutorial methods gate input through canTouch and
 * enableOnlyShopButton.
 */
using UnityEngine;

public class PrepareButtonController : ButtonControll {
	
	#region Weapon Duration Labels.
	
	/// <summary>
	/// Written into durationText by whichever weapon tag was last chosen, and by OnEnable, which
	/// always starts on the gun label.
	/// </summary>
	private const string GUN_DURATION_STRING = "Mag.Size :";
	
	private const string MELEE_DURATION_STRING = "Durability :";
	
	#endregion
	
	#region Touch Delegates.
	/// <summary>
	/// The delegate fields stay null until Start assigns them; handleInput hands them to
	/// buttonBehaviour on every frame.
	/// </summary>
	private ButtonControll.TouchDownMethod startTouchDownMethod;
	
	private ButtonControll.TouchDragInMethod startTouchDragInMethod;
	
	private ButtonControll.TouchDragOutMethod startTouchDragOutMethod;
	
	private ButtonControll.TouchUpMethod startTouchUpMethod;
	
	
		private ButtonControll.TouchDownMethod storeTouchDownMethod;
	
	private ButtonControll.TouchDragInMethod storeTouchDragInMethod;
	
	private ButtonControll.TouchDragOutMethod storeTouchDragOutMethod;
	
	private ButtonControll.TouchUpMethod storeTouchUpMethod;
	
	
		private ButtonControll.TouchDownMethod backTouchDownMethod;
	
	private ButtonControll.TouchDragInMethod backTouchDragInMethod;
	
	private ButtonControll.TouchDragOutMethod backTouchDragOutMethod;
	
	private ButtonControll.TouchUpMethod backTouchUpMethod;
	
	
		private ButtonControll.TouchDownMethod gunTagTouchDownMethod;
	
	private ButtonControll.TouchDragInMethod gunTagTouchDragInMethod;
	
	private ButtonControll.TouchDragOutMethod gunTagTouchDragOutMethod;
	
	private ButtonControll.TouchUpMethod gunTagTouchUpMethod;
	
	
		private ButtonControll.TouchDownMethod meleeTagTouchDownMethod;
	
	private ButtonControll.TouchDragInMethod meleeTagTouchDragInMethod;
	
	private ButtonControll.TouchDragOutMethod meleeTagTouchDragOutMethod;
	
	private ButtonControll.TouchUpMethod meleeTagTouchUpMethod;
	
	
		private ButtonControll.TouchDownMethod playerTouchDownMethod;
	
	private ButtonControll.TouchDragInMethod playerTouchDragInMethod;
	
	private ButtonControll.TouchDragOutMethod playerTouchDragOutMethod;
	
	private ButtonControll.TouchUpMethod playerTouchUpMethod;
	#endregion

	#region Internal Use.
	/// <summary>
	/// Reference x for the next rotation step; playerTouchDown overwrites it before any drag uses
	/// it.
	/// </summary>
	Vector2 lastPosition = new Vector2(-1,-1);
	
	Vector3 gunShowPosition = Vector3.zero;
	
	/// <summary>
	/// meleeTag is moved between this position and gunShowPosition, which differ only in z (2
	/// versus 0).
	/// </summary>
	Vector3 meleeShowPosition = new Vector3(0,0,2);
	
	/// <summary>
	/// Each drag flag makes the highlight apply once when a drag enters its button and reset once
	/// when it leaves.
	/// </summary>
	private bool isStartDragInArea;
	
	private bool isStoreDragInArea;
	
	private bool isBackDragInArea;
	
	private bool isGunTagDragInArea;
	
	private bool isMeleeTagDragInArea;
	
	/// <summary>
	/// True from a press on the player area until that touch ends, or until enable, disable or
	/// phase 3 clears it.
	/// </summary>
	private bool isLockPlayer;
	
	/// <summary>
	/// Width in pixels of the player area (buttons[5]), used to turn a drag into a rotation
	/// fraction: with a width of 200, a 50 px drag calls SetRotate(0.25).
	/// </summary>
	private float playerRectWidth;
	
	public bool isTouchLock
	{
		get
		{
			return isLockPlayer;
		}
	}
	
	public UIPlayerController playerController;
	
	public Transform playerShow;
	
	public GUIText characterName;
	
	public GUIText characterLife;
	
	public GUIText weaponName;
	
	public GUIText weaponDamage;
	
	public GUIText weaponDuration;
	
	public GUIText durationText;
	
	public GUITexture missionTitle;
	
	public GUITexture endlessTitle;
	
	public GUITexture affordHint;
	
	public GUIText missionDescription;
	
	public GUIText endlessDescription;
	
	public GUIText bestRecordTitle;
	
	public GUIText bestRecord;
	
	public GUIText killRecordTitle;
	
	public GUIText killRecord;
	
	public Transform meleeTag;
	
	public PrepareBonusController missionController;
	
	public ShopButtonController shopButtonController;
	
	public GUITexture playerBg;
	
	/// <summary>
	/// Set when returning from the inner purchase menu.
	/// The player preview is then kept as it was.
	/// </summary>
	public bool returnFromInnerPurchaseMenu;
	
	/// <summary>
	/// Reapplied to playerShow on every enable that is not a return from the purchase menu.
	/// </summary>
	private Vector3 playerPos = new Vector3(0,0.9f,0f);
	
	/// <summary>
	/// bgXPos and bgYPos are given for an 800x480 layout and scaled once in Start; on a 1600-wide
	/// screen, 152 becomes 304.
	/// </summary>
	private float bgXPos = 152;
	
	private float bgYPos = 61;
	
	#endregion
	
	#region Touch Methods.
	void startTouchDown()
	{
		SetScaleAndColor(buttons[0]);
	}
	
	/// <summary>
	/// Highlights only when the drag is not already inside and the player area is not being held.
	/// </summary>
	void startDragIn()
	{
		if( !(isStartDragInArea || isLockPlayer) )
		{
			SetScaleAndColor(buttons[0]);
			
			isStartDragInArea = true;	
		}
	}
	
	void startDragOut()
	{
		if( isStartDragInArea )
		{
			ResetScaleAndColor(buttons[0]);
			
			isStartDragInArea = false;	
		}
	}
	
	/// <summary>
	/// The visual reset always happens; the state change is skipped if the touch began on the
	/// player area.
	/// </summary>
	void startTouchUp()
	{
		ResetScaleAndColor(buttons[0]);
		
		isStartDragInArea = false;
			
		if( !isLockPlayer )
		{
			UIController.GetInstance().PlayButtonSound();
			
			UIController.GetInstance().ChangeState(UIState.StartGame);
		}
	}
	
	void storeTouchDown()
	{
		SetScaleAndColor(buttons[1]);
	}
	
	void storeDragIn()
	{
		if( !(isStoreDragInArea || isLockPlayer) )
		{
			isStoreDragInArea = true;
			
			SetScaleAndColor(buttons[1]);
		}
	}
	
	void storeDragOut()
	{
		if( isStoreDragInArea )
		{
			ResetScaleAndColor(buttons[1]);
			
			isStoreDragInArea = false;			
		}
	}
	
	void storeTouchUp()
	{
		ResetScaleAndColor(buttons[1]);
		
		isStoreDragInArea = false;
		
		if( !isLockPlayer )
		{
			UIController.GetInstance().PlayButtonSound();
			
			UIController.GetInstance().ChangeState(UIState.Shop);
		}
	}
	
	void backTouchDown()
	{
		SetScaleAndColor(buttons[2]);
	}
	
	void backDragIn()
	{
		if( !(isBackDragInArea || isLockPlayer) )
		{
			isBackDragInArea = true;
			
			SetScaleAndColor(buttons[2]);
		}
	}
	
	void backDragOut()
	{
		if( isBackDragInArea )
		{
			isBackDragInArea = false;
			
			ResetScaleAndColor(buttons[2]);
		}
	}
	
	/// <summary>
	/// Goes back to the endless level list or the normal level list, depending on which kind of
	/// stage is selected.
	/// </summary>
	void backTouchUp()
	{
		ResetScaleAndColor(buttons[2]);
		
		isBackDragInArea = false;
		
		if( !isLockPlayer )
		{
			UIController.GetInstance().PlayButtonSound();
			
			if(GlobalManager.selectedStageIsEndless)
			{
				UIController.GetInstance().ChangeState(UIState.EndlessLevel);
			}
			else
			{
				UIController.GetInstance().ChangeState(UIState.Level);
			}
		}
	}
	
	/// <summary>
	/// The tags give no press feedback; only their touch-up does anything.
	/// </summary>
	void gunTagTouchDown()
	{

	}
	
	void gunTagDragIn()
	{
		if( !(isGunTagDragInArea || isLockPlayer) )
		{
			isGunTagDragInArea = true;
		}
	}
	
	void gunTagDragOut()
	{
		if( isGunTagDragInArea )
		{
			isGunTagDragInArea = false;
		}
	}
	
	/// <summary>
	/// Switches the preview to the selected gun and fills in the gun's name, damage and magazine
	/// text.
	/// </summary>
	void gunTagTouchUp()
	{
		isGunTagDragInArea = false;
		
		if( !isLockPlayer )
		{
			meleeTag.position = gunShowPosition;
			
			playerController.ShowGun(GlobalManager.selectedGun);
			
			durationText.text = GUN_DURATION_STRING;

			UIController.GetInstance().PlayButtonSound();
			
			weaponName.text = playerController.gunName;
			
			bool isDouble = playerController.gunIsDouble;
			
			weaponDamage.text = playerController.gunDamage.ToString();
			
			// A double gun shows half its gunDuration per weapon, so 30 is shown as "15 x2".
			if(isDouble)
			{
				weaponDuration.text = (playerController.gunDuration/2).ToString() + " x2";
			}
			else
			{
				weaponDuration.text = playerController.gunDuration.ToString();
			}
		}
	}
	
	void meleeTagTouchDown()
	{
		
	}
	
	void meleeTagDragIn()
	{
		if( !(isMeleeTagDragInArea || isLockPlayer) )
		{
			isMeleeTagDragInArea = true;
		}
	}
	
	void meleeTagDragOut()
	{
		if( isMeleeTagDragInArea )
		{
			isMeleeTagDragInArea = false;
		}
	}
	
	/// <summary>
	/// Same as the gun tag, but for the selected melee weapon, and without the double case.
	/// </summary>
	void meleeTagTouchUp()
	{
		isMeleeTagDragInArea = false;
		
		if( !isLockPlayer )
		{
			meleeTag.position = meleeShowPosition;
			
			playerController.ShowMelee(GlobalManager.selectedMelee);
			
			durationText.text = MELEE_DURATION_STRING;
			
			UIController.GetInstance().PlayButtonSound();
			
			weaponName.text = playerController.meleeName;
			
			weaponDamage.text = playerController.meleeDamage.ToString();
			
			weaponDuration.text = playerController.meleeDuration.ToString();
		}
	}
	
	/// <summary>
	/// Locks the other buttons and stores the start point for the first rotation step.
	/// </summary>
	void playerTouchDown()
	{
		isLockPlayer = true;
		
		lastPosition = position;
	}
	
	/// <summary>
	/// Rotation is applied per event from the last stored x, so the steps add up to the whole drag
	/// distance.
	/// </summary>
	void playerDragIn()
	{
		if( isLockPlayer )
		{
			float moveValue = position.x - lastPosition.x;
			
			playerController.SetRotate( moveValue / playerRectWidth );
			
			lastPosition = position;
		}
	}
	
	/// <summary>
	/// Keeps rotating after the finger leaves the player area, as long as the lock is held.
	/// </summary>
	void playerDragOut()
	{
		if( isLockPlayer )
		{
			float moveValue = position.x - lastPosition.x;
			
			playerController.SetRotate( moveValue / playerRectWidth );
			
			lastPosition = position;
		}
	}
	
	void playerTouchUp()
	{
		isLockPlayer = false;
	}
	
	#endregion
	
	/// <summary>
	/// Clears any lock left over from an earlier touch before the screen is shown again.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		
		isLockPlayer = false;

		// The purchase-menu flag only lasts for one enable: it is cleared here, so the next enable
		// does a full refresh.
		if(!returnFromInnerPurchaseMenu)
		{
			playerController.Restart();
	
			playerShow.position = playerPos;
			
			playerController.transform.rotation = Quaternion.identity;
			
			// On the very first enable this runs before Start and uses the unscaled 152/61; Start
			// then sets the scaled values.
			playerBg.pixelInset = new Rect(bgXPos,bgYPos,playerBg.pixelInset.width,playerBg.pixelInset.height);
			
			characterName.text = playerController.characterName;
			
			characterLife.text = playerController.characterDuration.ToString();
			
			meleeTag.position = gunShowPosition;
			
			weaponName.text = playerController.gunName;
			
			durationText.text = GUN_DURATION_STRING;
			
			bool isDouble = playerController.gunIsDouble;
			
			weaponDamage.text = playerController.gunDamage.ToString();
			
			if(isDouble)
			{
				weaponDuration.text = (playerController.gunDuration/2).ToString() + " x2";
			}
			else
			{
				weaponDuration.text = playerController.gunDuration.ToString();
			}
			
			missionController.SetMission();
		}
		else
		{
			returnFromInnerPurchaseMenu = false;
		}

		// The panel choice runs on every enable, including returns from the purchase menu, where
		// the preview itself is left as it was.
		if(GlobalManager.selectedStageIsEndless)
		{
			missionTitle.enabled = false;
			
			missionDescription.enabled = false;
			
			missionController.HideMission();
			
			endlessTitle.enabled = true;
			
			endlessDescription.enabled = true;
			
			bestRecord.enabled = true;
			
			bestRecordTitle.enabled = true;
			
			killRecordTitle.enabled = true;
			
			killRecord.enabled = true;
			
			// Any selectedEndlessStage other than 0 shows the second set of endless records.
			if(GlobalManager.selectedEndlessStage == 0)//Endless 1
			{
				bestRecord.text = GlobalManager.endless1BestWave.ToString();
				
				killRecord.text = GlobalManager.endless1KillAmount.ToString();
			}
			else
			{
				bestRecord.text = GlobalManager.endless2BestWave.ToString();
				
				killRecord.text = GlobalManager.endless2KillAmount.ToString();
			}
		}
		else
		{
			missionTitle.enabled = true;
			
			missionDescription.enabled = true;
			
			missionController.ShowMission();
			
			endlessTitle.enabled = false;
			
			endlessDescription.enabled = false;
			
			bestRecord.enabled = false;
			
			bestRecordTitle.enabled = false;
			
			killRecordTitle.enabled = false;
			
			killRecord.enabled = false;
		}

		// Re-checked on each enable, so the hint follows the current result of NeedShowAffordHint.
		if(shopButtonController.NeedShowAffordHint()) 
		{
			affordHint.enabled = true;
		}
		else
		{
			affordHint.enabled = false;
		}
	}
	
	/// <summary>
	/// Stops a touch that was cut short by deactivation from leaving the other buttons blocked.
	/// </summary>
	void OnDisable()
	{
		isLockPlayer = false;
	}
	
	/// <summary>
	/// Builds every touch delegate, reads the player-area width and scales the background position
	/// to the screen.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		#region Set method for delegate.
		
			startTouchDownMethod = new ButtonControll.TouchDownMethod(startTouchDown);
		
		startTouchDragInMethod = new ButtonControll.TouchDragInMethod(startDragIn);
		
		startTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(startDragOut);
		
		startTouchUpMethod = new ButtonControll.TouchUpMethod(startTouchUp);
		
			storeTouchDownMethod = new ButtonControll.TouchDownMethod(storeTouchDown);
		
		storeTouchDragInMethod = new ButtonControll.TouchDragInMethod(storeDragIn);
		
		storeTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(storeDragOut);
		
		storeTouchUpMethod = new ButtonControll.TouchUpMethod(storeTouchUp);
		
			backTouchDownMethod = new ButtonControll.TouchDownMethod(backTouchDown);
		
		backTouchDragInMethod = new ButtonControll.TouchDragInMethod(backDragIn);
		
		backTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(backDragOut);
		
		backTouchUpMethod = new ButtonControll.TouchUpMethod(backTouchUp);
		
			gunTagTouchDownMethod = new ButtonControll.TouchDownMethod(gunTagTouchDown);
		
		gunTagTouchDragInMethod = new ButtonControll.TouchDragInMethod(gunTagDragIn);
		
		gunTagTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(gunTagDragOut);
		
		gunTagTouchUpMethod = new ButtonControll.TouchUpMethod(gunTagTouchUp);
		
			meleeTagTouchDownMethod = new ButtonControll.TouchDownMethod(meleeTagTouchDown);
		
		meleeTagTouchDragInMethod = new ButtonControll.TouchDragInMethod(meleeTagDragIn);
		
		meleeTagTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(meleeTagDragOut);
		
		meleeTagTouchUpMethod = new ButtonControll.TouchUpMethod(meleeTagTouchUp);
		
			playerTouchDownMethod = new ButtonControll.TouchDownMethod(playerTouchDown);
		
		playerTouchDragInMethod = new ButtonControll.TouchDragInMethod(playerDragIn);
		
		playerTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(playerDragOut);
		
		playerTouchUpMethod = new ButtonControll.TouchUpMethod(playerTouchUp);
		
		#endregion
		
		playerRectWidth = buttons[5].buttonGUITexture.pixelInset.width;
		
		// Scales the fields in place; this is done only here, in Start, so the factor is applied
		// once.
		bgXPos *= (float)Screen.width/800;
		
		bgYPos *= (float)Screen.height/480;
		
		playerBg.pixelInset = new Rect(bgXPos,bgYPos,playerBg.pixelInset.width,playerBg.pixelInset.height);
	}
	
	/// <summary>
	/// While false, Update returns before base.Update, so this controller skips that frame's input
	/// entirely.
	/// </summary>
	bool canTouch = true;
	
	protected override void Update()
	{
		if(!canTouch)
		{
			return;
		}
		
		base.Update();
	}
	
	/// <summary>
	/// When set, handleInput handles the store button and then returns before the other five.
	/// </summary>
	bool enableOnlyShopButton;
	
	/// <summary>
	/// The store button is handled first so that it still works when enableOnlyShopButton cuts off
	/// the rest.
	/// </summary>
	protected override void handleInput()
	{
		base.handleInput();
		
		#region Handle Touch.
		
		buttonBehaviour(
			position,
			phase,
			buttons[1].buttonGUITexture,
			storeTouchDownMethod,
			storeTouchDragInMethod,
			storeTouchDragOutMethod,
			storeTouchUpMethod
		);
		
		
		
		if( enableOnlyShopButton )
		{
			return;
		}
		
		buttonBehaviour(
			position,
			phase,
			buttons[0].buttonGUITexture,
			startTouchDownMethod,
			startTouchDragInMethod,
			startTouchDragOutMethod,
			startTouchUpMethod
		);
		
		
		
		
		buttonBehaviour(
			position,
			phase,
			buttons[2].buttonGUITexture,
			backTouchDownMethod,
			backTouchDragInMethod,
			backTouchDragOutMethod,
			backTouchUpMethod
		);
		
		
		
			buttonBehaviour(
			position,
			phase,
			buttons[3].buttonGUITexture,
			gunTagTouchDownMethod,
			gunTagTouchDragInMethod,
			gunTagTouchDragOutMethod,
			gunTagTouchUpMethod
		);
		
		
		
			buttonBehaviour(
			position,
			phase,
			buttons[4].buttonGUITexture,
			meleeTagTouchDownMethod,
			meleeTagTouchDragInMethod,
			meleeTagTouchDragOutMethod,
			meleeTagTouchUpMethod
		);
		
		
		
			buttonBehaviour(
			position,
			phase,
			buttons[5].buttonGUITexture,
			playerTouchDownMethod,
			playerTouchDragInMethod,
			playerTouchDragOutMethod,
			playerTouchUpMethod
		);
		
		#endregion
		
		// When phase is 3, the lock is cleared after every button has had the event, separately
		// from the player area's own touch-up.
		if( phase == 3 )
		{
			isLockPlayer = false;
		}
	}

	/// <summary>
	/// Blocks all input until EnableShopButton or ResetTouch is called.
	/// </summary>
	public void StopTouchInTutorial()
	{
		canTouch = false;
	}
	
	/// <summary>
	/// Turns input back on, but only for the store button.
	/// </summary>
	public void EnableShopButton()
	{
		canTouch = true;
		
		enableOnlyShopButton = true;
	}
	
	/// <summary>
	/// Turns full input back on.
	/// </summary>
	public void ResetTouch()
	{
		canTouch = true;
		
		enableOnlyShopButton = false;
	}
}
