/*
 * Runs the main menu's seven buttons. Buttons 0 to 5 change style on press and on release either
 * switch the UI state (Level, EndlessLevel, Shop, Options) or call Platform to show more games or
 * rate. Button 6 opens the LimitedPurchase state and uses a light/dark style. After StartMove, the
 * menu slides in from x=0.5, overshoots to x=-0.02 and settles at zero. base.Update is skipped
 * during the slide and whenever canTouch is false. Button 6 takes input only while canTouchLimited
 * is set. OnEnable, Start, the end of the slide and DisableLimited set that flag from
 * GlobalManager flags and the shop's limited lock.
 */
using UnityEngine;

public class MainMenuController : ButtonControll
{
	//Button Touch Method
	private ButtonControll.TouchDownMethod normalModeTouchDownMethod;
	/// <summary>
	/// Each group of four delegates is built in Start and passed together to buttonBehaviour. The
	/// fixed buttons indexes are: normal 0, endless 1, more games 2, store 3, options 4, rate 5,
	/// limited 6.
	/// </summary>
	private ButtonControll.TouchDragInMethod normalModeTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod normalModeTouchDragOutMethod;
	private ButtonControll.TouchUpMethod normalModeTouchUpMethod;

	private ButtonControll.TouchDownMethod endlessModeTouchDownMethod;
	private ButtonControll.TouchDragInMethod endlessModeTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod endlessModeTouchDragOutMethod;
	private ButtonControll.TouchUpMethod endlessModeTouchUpMethod;

	private ButtonControll.TouchDownMethod moreGameTouchDownMethod;
	private ButtonControll.TouchDragInMethod moreGameTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod moreGameTouchDragOutMethod;
	private ButtonControll.TouchUpMethod moreGameTouchUpMethod;

	private ButtonControll.TouchDownMethod storeTouchDownMethod;
	private ButtonControll.TouchDragInMethod storeTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod storeTouchDragOutMethod;
	private ButtonControll.TouchUpMethod storeTouchUpMethod;

	private ButtonControll.TouchDownMethod optionsTouchDownMethod;
	private ButtonControll.TouchDragInMethod optionsTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod optionsTouchDragOutMethod;
	private ButtonControll.TouchUpMethod optionsTouchUpMethod;

	private ButtonControll.TouchDownMethod rateTouchDownMethod;
	private ButtonControll.TouchDragInMethod rateTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod rateTouchDragOutMethod;
	private ButtonControll.TouchUpMethod rateTouchUpMethod;

	private ButtonControll.TouchDownMethod limitedTouchDownMethod;
	private ButtonControll.TouchDragInMethod limitedTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod limitedTouchDragOutMethod;
	private ButtonControll.TouchUpMethod limitedTouchUpMethod;

	/// <summary>
	/// When false, Update returns before base.Update once the slide is over. It is not checked
	/// while the menu is still moving.
	/// </summary>
	public bool canTouch = true;

	//Check if touch event performed inside button area
	private bool isNormalModeDragInArea;
	/// <summary>
	/// Each flag is set by drag-in and cleared by drag-out, touch-up and OnEnable, so a button is
	/// restyled only when the finger crosses its edge.
	/// </summary>
	private bool isEndlessModeDragInArea;
	private bool isMoreGameDragInArea;
	private bool isStoreDragInArea;
	private bool isOptionsDragInArea;
	private bool isRateDragInArea;
	private bool isLimitedDragInArea;
	/// <summary>
	/// Its Show, ShowUp and Disapper calls are always paired with a matching change to
	/// canTouchLimited.
	/// </summary>
	public LimitedPurchaseAnimate limitedAnimte;

	//Move Info
	private Vector3 startPosition = new Vector3(0.5f, 0f, 0f);
	/// <summary>
	/// The first leg moves left from 0.5 and overshoots 0.02 past the origin. The second leg
	/// returns right to 0.
	/// </summary>
	private Vector3 middlePosition = new Vector3 (-0.02f, 0f, 0f);
	private Vector3 endPosition = Vector3.zero;
	private bool enterMove;
	private bool inverseMove;
	/// <summary>
	/// Time.time at the start of the current leg; it uses scaled game time.
	/// </summary>
	private float startTime;
	private float moveSpeed = 2;
	/// <summary>
	/// Starts false, so button 6 ignores input until one of the gates below opens it.
	/// </summary>
	private bool canTouchLimited;

	//Touch Event Method
	private void normalModeTouchDown()
	{
		SetScaleAndColor (buttons [0]);
	}

	private void normalModeDragIn()
	{
		// The guard keeps repeated drag-in events from reapplying the highlight.
		if (!isNormalModeDragInArea) {
			isNormalModeDragInArea = true;
			SetScaleAndColor (buttons [0]);
		}
	}

	private void normalModeDragOut()
	{
		if (isNormalModeDragInArea) {
			isNormalModeDragInArea = false;
			ResetScaleAndColor (buttons[0]);
		}
	}

	private void normalModeTouchUp()
	{
		// Clearing the flag first means the next touch on this button starts from the normal
		// state.
		isNormalModeDragInArea = false;
		UIController.GetInstance ().ChangeState (UIState.Level);
		ResetScaleAndColor (buttons[0]);
		UIController.GetInstance().PlayButtonSound ();
	}

	private void endlessModeTouchDown()
	{
		SetScaleAndColor (buttons [1]);
	}
	
	private void endlessModeDragIn()
	{
		if (!isEndlessModeDragInArea) {
			isEndlessModeDragInArea = true;
			SetScaleAndColor (buttons [1]);
		}
	}

	private void endlessModeDragOut()
	{
		if (isEndlessModeDragInArea) {
			isEndlessModeDragInArea = false;
			ResetScaleAndColor (buttons [1]);
		}
	}

	private void endlessModeTouchUp()
	{
		isEndlessModeDragInArea = false;
		UIController.GetInstance ().ChangeState (UIState.EndlessLevel);
		ResetScaleAndColor (buttons [1]);
		UIController.GetInstance().PlayButtonSound ();
	}

	private void moreGameTouchDown()
	{
		SetScaleAndColor (buttons [2]);
	}
	
	private void moreGameDragIn()
	{
		if (!isMoreGameDragInArea) {
			isMoreGameDragInArea = true;
			SetScaleAndColor (buttons [2]);
		}
	}
	
	private void moreGameDragOut()
	{
		if (isMoreGameDragInArea) {
			isMoreGameDragInArea = false;
			ResetScaleAndColor (buttons [2]);
		}
	}
	
	private void moreGameTouchUp()
	{
		isMoreGameDragInArea = false;
		ResetScaleAndColor (buttons[2]);
		UIController.GetInstance().PlayButtonSound ();
		// This button leaves the UI state unchanged; the menu stays up while Platform shows more
		// games.
		Platform.ShowMoreGames ();
	}

	private void storeTouchDown()
	{
		SetScaleAndColor (buttons [3]);
	}

	private void storeDragIn()
	{
		if (!isStoreDragInArea) {
			isStoreDragInArea = true;
			SetScaleAndColor (buttons [3]);
		}
	}

	private void storeDragOut()
	{
		if (isStoreDragInArea) {
			isStoreDragInArea = false;
			ResetScaleAndColor (buttons [3]);
		}
	}

	private void storeTouchUp()
	{
		isStoreDragInArea = false;
		UIController.GetInstance ().ChangeState (UIState.Shop);
		ResetScaleAndColor (buttons [3]);
		UIController.GetInstance().PlayButtonSound ();
	}

	private void optionsTouchDown()
	{
		SetScaleAndColor (buttons [4]);
	}
	
	private void optionsDragIn()
	{
		if (!isOptionsDragInArea) {
			isOptionsDragInArea = true;
			SetScaleAndColor (buttons [4]);
		}
	}
	
	private void optionsDragOut()
	{
		if (isOptionsDragInArea) {
			isOptionsDragInArea = false;
			ResetScaleAndColor (buttons [4]);
		}
	}
	
	private void optionsTouchUp()
	{
		isOptionsDragInArea = false;
		UIController.GetInstance ().ChangeState (UIState.Options);
		ResetScaleAndColor (buttons [4]);
		UIController.GetInstance().PlayButtonSound ();
	}

	private void rateTouchDown()
	{
		SetScaleAndColor (buttons [5]);
	}
	
	private void rateDragIn()
	{
		if (!isRateDragInArea) {
			isRateDragInArea = true;
			SetScaleAndColor (buttons [5]);
		}
	}
	
	private void rateDragOut()
	{
		if (isRateDragInArea) {
			isRateDragInArea = false;
			ResetScaleAndColor (buttons [5]);
		}
	}
	
	private void rateTouchUp()
	{
		isRateDragInArea = false;
		ResetScaleAndColor (buttons [5]);
		UIController.GetInstance().PlayButtonSound ();
		// Like more games, this stays on the menu and only calls Platform.Rate.
		Platform.Rate ();
	}

	private void limitedTouchDown()
	{
		// The limited button is styled with SetLight and ResetDark instead of the scale-and-color
		// pair the other six use.
		SetLight (buttons [6]);
	}

	private void limitedDragIn()
	{
		if (!isLimitedDragInArea) {
			isLimitedDragInArea = true;
			SetLight (buttons [6]);
		}
	}

	private void limitedDragOut()
	{
		if (isLimitedDragInArea) {
			isLimitedDragInArea = false;
			ResetDark (buttons [6]);
		}
	}

	private void limitedTouchUp()
	{
		isLimitedDragInArea = false;
		ResetDark (buttons [6]);
		UIController.GetInstance().PlayButtonSound ();
		UIController.GetInstance ().ChangeState (UIState.LimitedPurchase);
		// After switching to the LimitedPurchase state, a "show" event is sent through Platform.
		Platform.LTOShowFlurrySend ("show");
	}

	//Processing
	void Awake()
	{
		if (GlobalManager.firstEnterUIScene) {
			// Only on the first entry to the UI scene is the menu moved offscreen, ready for the
			// StartMove slide. Later entries keep its current position.
			transform.position = startPosition;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable ();
		// The chained assignment clears all seven flags, so a highlight left over from the last
		// time the menu was disabled cannot block restyling on the next drag.
		isNormalModeDragInArea =
			isEndlessModeDragInArea =
			isMoreGameDragInArea =
			isStoreDragInArea =
			isOptionsDragInArea =
			isRateDragInArea = 
			isLimitedDragInArea = false;
		// On first entry, the limited button is decided when the slide finishes in Update. On
		// later enables it is decided here: shown and touchable only if showLimited and the shop
		// limited-lock check are both true, otherwise hidden and locked.
		if (!GlobalManager.firstEnterUIScene) {
			if (GlobalManager.showLimited && UIController.GetInstance ().GetShopItemLimittedLock ()) {
				limitedAnimte.Show ();
				canTouchLimited = true;
			} else {
				limitedAnimte.Disapper ();
				canTouchLimited = false;
			}
		}
	}
	
	protected override void Start () {
		base.Start ();
		normalModeTouchDownMethod = new ButtonControll.TouchDownMethod (normalModeTouchDown);
		normalModeTouchDragInMethod = new ButtonControll.TouchDragInMethod (normalModeDragIn);
		normalModeTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (normalModeDragOut);
		normalModeTouchUpMethod = new ButtonControll.TouchUpMethod (normalModeTouchUp);

		endlessModeTouchDownMethod = new ButtonControll.TouchDownMethod (endlessModeTouchDown);
		endlessModeTouchDragInMethod = new ButtonControll.TouchDragInMethod (endlessModeDragIn);
		endlessModeTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (endlessModeDragOut);
		endlessModeTouchUpMethod = new ButtonControll.TouchUpMethod (endlessModeTouchUp);

		moreGameTouchDownMethod = new ButtonControll.TouchDownMethod (moreGameTouchDown);
		moreGameTouchDragInMethod = new ButtonControll.TouchDragInMethod (moreGameDragIn);
		moreGameTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (moreGameDragOut);
		moreGameTouchUpMethod = new ButtonControll.TouchUpMethod (moreGameTouchUp);

		storeTouchDownMethod = new ButtonControll.TouchDownMethod (storeTouchDown);
		storeTouchDragInMethod = new ButtonControll.TouchDragInMethod (storeDragIn);
		storeTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (storeDragOut);
		storeTouchUpMethod = new ButtonControll.TouchUpMethod (storeTouchUp);

		optionsTouchDownMethod = new ButtonControll.TouchDownMethod (optionsTouchDown);
		optionsTouchDragInMethod = new ButtonControll.TouchDragInMethod (optionsDragIn);
		optionsTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (optionsDragOut);
		optionsTouchUpMethod = new ButtonControll.TouchUpMethod (optionsTouchUp);

		rateTouchDownMethod = new ButtonControll.TouchDownMethod (rateTouchDown);
		rateTouchDragInMethod = new ButtonControll.TouchDragInMethod (rateDragIn);
		rateTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (rateDragOut);
		rateTouchUpMethod = new ButtonControll.TouchUpMethod (rateTouchUp);

		limitedTouchDownMethod = new ButtonControll.TouchDownMethod (limitedTouchDown);
		limitedTouchDragInMethod = new ButtonControll.TouchDragInMethod (limitedDragIn);
		limitedTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (limitedDragOut);
		limitedTouchUpMethod = new ButtonControll.TouchUpMethod (limitedTouchUp);

		// If button 6's texture starts disabled, the animator component is switched off and Init
		// is called.
		if (!buttons [6].buttonGUITexture.enabled) {
			limitedAnimte.enabled = false;
			limitedAnimte.Init();
		}

		// All three must hold: the offer has not been shown yet, stageLevel[3] is at least 0, and
		// the shop lock check passes. Then showLimited is set, and the pop flag is set only when
		// PlayerPrefs has no "_LIMITED_POP" key.
		if(!GlobalManager.AlreadyShownLimited() && GlobalManager.stageLevel[3] >= 0 && 
			UIController.GetInstance().GetShopItemLimittedLock()) {
			GlobalManager.SetShowLimited();
			if(!PlayerPrefs.HasKey("_LIMITED_POP")) {
				GlobalManager.SetPopLimited();
			}
			// The button appears at once only if this is not the first entry and no enter
			// animation is running. Otherwise the end of the slide in Update reveals it.
			if(!GlobalManager.firstEnterUIScene && !UIController.GetInstance().enterAnimation) {
				limitedAnimte.ShowUp();
				canTouchLimited = true;
			}
		}
	}
	
	protected override void Update () {
		if (enterMove) {
			if(!inverseMove) {
				// As in the weight math below, the weight reaches 1 after 0.5 s of Time.time, so
				// each leg takes at most half a second.
				transform.position = Vector3.Lerp(transform.position, middlePosition, 
				                                  Mathf.Clamp01((Time.time - startTime) * moveSpeed));
				// The menu is moving left toward -0.02, so this finishes once x is within 0.01 of
				// it. For example, x=-0.011 gives 0.009, which is below 0.01.
				if(transform.position.x - middlePosition.x < 0.01f) {
					inverseMove = true;
					transform.position = middlePosition;
					startTime = Time.time;
				}
			} else {
				transform.position = Vector3.Lerp(transform.position, endPosition, 
				                                  Mathf.Clamp01((Time.time - startTime) * moveSpeed));
				// The menu is now moving right toward 0, so this finishes once x passes -0.001.
				if(endPosition.x - transform.position.x < 0.001f) {
					transform.position = endPosition;
					enterMove = false;
					// UIController is told the slide has ended before the limited button is given
					// the same showLimited and lock check used in OnEnable.
					UIController.GetInstance().StopEnterMove();
					if(GlobalManager.showLimited && UIController.GetInstance().GetShopItemLimittedLock()) {
						canTouchLimited = true;
						limitedAnimte.ShowUp();
					}
				}
			}
		} else {
			if(!canTouch) {
				// Skipping base.Update here blocks all menu input, the limited button included.
				return;
			}
			base.Update ();
		}
	}

	protected override void handleInput () {
		base.handleInput ();
		buttonBehaviour (position, phase, buttons[0].buttonGUITexture, 
		                 normalModeTouchDownMethod, normalModeTouchDragInMethod, normalModeTouchDragOutMethod, normalModeTouchUpMethod);
		buttonBehaviour (position, phase, buttons[1].buttonGUITexture, 
		                 endlessModeTouchDownMethod, endlessModeTouchDragInMethod, endlessModeTouchDragOutMethod, endlessModeTouchUpMethod);
		buttonBehaviour (position, phase, buttons[2].buttonGUITexture, 
		                 moreGameTouchDownMethod, moreGameTouchDragInMethod, moreGameTouchDragOutMethod, moreGameTouchUpMethod);
		buttonBehaviour (position, phase, buttons[3].buttonGUITexture, 
		                 storeTouchDownMethod, storeTouchDragInMethod, storeTouchDragOutMethod, storeTouchUpMethod);
		buttonBehaviour (position, phase, buttons[4].buttonGUITexture, 
		                 optionsTouchDownMethod, optionsTouchDragInMethod, optionsTouchDragOutMethod, optionsTouchUpMethod);
		buttonBehaviour (position, phase, buttons[5].buttonGUITexture, 
		                 rateTouchDownMethod, rateTouchDragInMethod, rateTouchDragOutMethod, rateTouchUpMethod);
		// The six regular buttons are processed first; only the limited button depends on
		// canTouchLimited.
		if(!canTouchLimited) {
			return;
		}
		buttonBehaviour (position, phase, buttons[6].buttonGUITexture, 
		                 limitedTouchDownMethod, limitedTouchDragInMethod, limitedTouchDragOutMethod, limitedTouchUpMethod);
	}

	/// <summary>
	/// Nothing moves until this is called. The first leg's timing starts from Time.time here,
	/// together with the slash sound.
	/// </summary>
	public void StartMove()
	{
		enterMove = true;
		startTime = Time.time;
		UIController.GetInstance ().PlaySlashSound ();
	}

	/// <summary>
	/// Clears the global flag and the local gate together and hides the button, so it neither shows
	/// nor takes input.
	/// </summary>
	public void DisableLimited() {
		GlobalManager.DisableLimited();
		canTouchLimited = false;
		limitedAnimte.Disapper();
	}
}
