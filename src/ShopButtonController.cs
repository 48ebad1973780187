/*
 * Runs the shop screen's touch input. Each frame, handleInput passes the current touch to the
 * handlers of one or more controls: the back button, a player-preview area, a slider area and
 * three category tags for gun, melee and character. Dragging in the player area rotates
 * playerController, and dragging in the slider area moves whichever ShopSlider is active. Touching
 * a tag makes its slider the active one in shopSlider and updates the labels, the tag scales and
 * the afford hints. Tutorial methods can block all input or limit it to one control through
 * canTouch and the enableOnly flags. Start builds the handler delegates and measures widths, so it
 * has to run before any input is handled.
 */
using UnityEngine;

public class ShopButtonController : ButtonControll
{
	private const string GUN_DURATION_STRING = "Mag.Size :";
	private const string MELEE_DURATION_STRING = "Durability :";
	private const string CHARACTER_DURATION_STRING = "Life :";
	
	private const string GUN_EXTRA_STRING = "Speed :";
	private const string MELEE_EXTRA_STRING = "Range :";
	private const string CHARACTER_EXTRA_STRING = "Speed :";
	
	/// <summary>
	/// Gets a rotation step from player-area drags, and is restarted when the shop opens fresh.
	/// </summary>
	public UIPlayerController playerController;
	public Transform playerShow;
	
	private TouchDownMethod backTouchDownMethod; 
	private TouchDragInMethod backTouchDragInMethod;
	private TouchDragOutMethod backTouchDragOutMethod;
	private TouchUpMethod backTouchUpMethod;
	
	private TouchDownMethod playerTouchDownMethod;
	private TouchDragInMethod playerTouchDragInMethod;
	private TouchDragOutMethod playerTouchDragOutMethod;
	private TouchUpMethod playerTouchUpMethod;
	
	private TouchDownMethod sliderTouchDownMethod;
	private TouchDragInMethod sliderTouchDragInMethod;
	private TouchDragOutMethod sliderTouchDragOutMethod;
	private TouchUpMethod sliderTouchUpMethod;
	
	private TouchDownMethod gunTagTouchDownMethod;
	private TouchDragInMethod gunTagTouchDragInMethod;
	private TouchDragOutMethod gunTagTouchDragOutMethod;
	private TouchUpMethod gunTagTouchUpMethod;
	
	private TouchDownMethod meleeTagTouchDownMethod;
	private TouchDragInMethod meleeTagTouchDragInMethod;
	private TouchDragOutMethod meleeTagTouchDragOutMethod;
	private TouchUpMethod meleeTagTouchUpMethod;
	
	private TouchDownMethod characterTagTouchDownMethod;
	private TouchDragInMethod characterTagTouchDragInMethod;
	private TouchDragOutMethod characterTagTouchDragOutMethod;
	private TouchUpMethod characterTagTouchUpMethod;
	
	/// <summary>
	/// Set while a drag keeps the back button highlighted, so backDragOut only resets its look
	/// once.
	/// </summary>
	private bool isBackDragInArea = false;
	private bool isLockPlayer = false;
	/// <summary>
	/// Previous touch position, shared by player and slider drags; each drag step uses its x delta
	/// and then overwrites it.
	/// </summary>
	private Vector2 lastPosition = new Vector2( -1, -1 );
	/// <summary>
	/// Divides raw pixel movement into a fraction of the player area's width; it is read from
	/// buttons[1] in Start.
	/// </summary>
	private float playerRectWidth;
	
	private bool isLockSlider = false;
	/// <summary>
	/// Stays false until the touch moves away from sliderBeginPosition, so a tap without motion
	/// never calls Slide.
	/// </summary>
	private bool isSlide = false;
	private Vector2 sliderBeginPosition;
	
	public UIState lastState;
	
	public ShopSlider gunSlider;
	public ShopSlider meleeSlider;
	public ShopSlider characterSlider;
	
	/// <summary>
	/// The active slider, pointed at one of the three by the ShowXSlider methods; handleInput calls
	/// StopSlide on it, so it has to be set before input arrives, which OnEnable does on a fresh
	/// open.
	/// </summary>
	private ShopSlider shopSlider;
	
	public GUIText durationText;
	public GUIText extraText;
	
	public GUITexture gunHint;
	public GUITexture meleeHint;
	public GUITexture characterHint;
	
	/// <summary>
	/// When true, OnEnable keeps the current slider and player pose and clears the flag, so the
	/// reset is skipped only once.
	/// </summary>
	public bool returnFromLevelUpMenu = false;
	
	/// <summary>
	/// canTouch blocks all input; the enableOnly flags are checked in the order tag, back, slide,
	/// and the first one set limits dispatch to that single control.
	/// </summary>
	private bool canTouch = true;
	private bool enableOnlyTagButton = false;
	private bool enableOnlyBackButton = false;
	private bool enableOnlySlide = false;
	
	private float shopSliderWidth;
	
	public GUITexture playerBg;
	
	/// <summary>
	/// Base positions for the player preview and its background at an 800x480 reference; Start
	/// rescales them to the real screen.
	/// </summary>
	private Vector3 playerPos = new Vector3( 5.1f, 2.7f, 0f );
	private float bgXPos = -90f;
	private float bgYPos = 144f;
	private float scaleWidth = 0.03f;
	private float scaleHeight = 0.02f;
	
	/// <summary>
	/// True while a player rotation or slider drag is in progress.
	/// </summary>
	public bool isTouchLock {
		get {
			return isLockPlayer || isLockSlider;
		}
	}
	
	private void backTouchDown(){
		SetScaleAndColor(buttons[0]);
	}

	private void backDragIn(){
		// The lock checks keep a drag that began on the player or slider area from lighting up the
		// back button as it passes over.
		if(isBackDragInArea == false && isLockPlayer == false && isLockSlider == false){
			isBackDragInArea = true;
			SetScaleAndColor(buttons[0]);
		}
	}

	private void backDragOut(){
		if(isBackDragInArea == true){
			isBackDragInArea = false;
			ResetScaleAndColor(buttons[0]);	
		}
	}
		
	private void backTouchUp(){
		isBackDragInArea = false;
		// The state only changes when no drag lock is held, but the highlight reset and the
		// tutorial stop below run either way.
		if(isLockPlayer == false && isLockSlider == false){
			UIController.GetInstance().PlayButtonSound();
			UIController.GetInstance().ChangeState(lastState);
		}
		ResetScaleAndColor(buttons[0]);
		
		if(UIController.GetInstance().inShopTutorial)
			UIController.GetInstance().StopShopTutorial();
	}

	private void playerTouchDown(){
		isLockPlayer = true;
		// Starts the rotation drag; later drag events measure from this position.
		lastPosition = position;
	}

	private void playerDragIn(){
		if(isLockPlayer == true){
			// Example: with playerRectWidth 200, moving from x 100 to x 150 calls SetRotate(0.25).
			float xMove = position.x - lastPosition.x;
			playerController.SetRotate( xMove / playerRectWidth);
			lastPosition = position;
		}
	}

	private void playerDragOut(){
		if(isLockPlayer == true){
			float xMove = position.x - lastPosition.x;
			playerController.SetRotate( xMove / playerRectWidth);
			lastPosition = position;
		}
	}

	private void playerTouchUp(){
		isLockPlayer = false;
	}

	private void sliderTouchDown(){
		isLockSlider = true;
		lastPosition = position;
		sliderBeginPosition = position;
		
		isSlide = false;
	}
	
	private void sliderDragIn(){
		if(isLockSlider == true){
			
			// The first move off the start point turns sliding on, plays the sound and moves
			// lastPosition up to here, so that step slides by 0; a start at (100,50) and then
			// (110,50) gives Slide(0), and only later moves add distance.
			if(isSlide == false && position!=sliderBeginPosition){
				isSlide = true;
				UIController.GetInstance().PlaySlashSound();
				lastPosition = position;
			}
			
			if(isSlide == true){
				float xMove = position.x - lastPosition.x;
				shopSlider.Slide( xMove / shopSliderWidth );
				lastPosition = position;
			}
		}
	}
	
	private void sliderDragOut(){
		if(isLockSlider == true){
			
			if(isSlide == false && position!=sliderBeginPosition){
				isSlide = true;
				UIController.GetInstance().PlaySlashSound();
				lastPosition = position;
			}
			
			if(isSlide == true){
				float xMove = position.x - lastPosition.x;
				shopSlider.Slide( xMove / shopSliderWidth );
				lastPosition = position;
			}
		}
	}
	
	private void sliderTouchUp(){
		isLockSlider = false;
		isSlide = false;
	}
	
	private void gunTagTouchDown(){
		// Re-touching the tag that is already shown does nothing, so there is no sound and no
		// rebuild.
		if(shopSlider!=gunSlider){
			UIController.GetInstance().PlayButtonSound();
			ShowGunSlider();
		}
	}
	
	private void gunTagDragIn(){
		// Drag-in switches the tag only when no drag lock is held, so sweeping across the tags
		// from the player or slider area does not change the category.
		if(shopSlider!=gunSlider && isLockPlayer == false && isLockSlider == false){
			UIController.GetInstance().PlayButtonSound();
			ShowGunSlider();
		}
	}
	
	private void gunTagDragOut(){
	}
	
	private void gunTagTouchUp(){
	}
	
	private void meleeTagTouchDown(){
		if(shopSlider!=meleeSlider){
			UIController.GetInstance().PlayButtonSound();
			ShowMeleeSlider();
			// The tag tutorial ends only when a switch to melee actually happens.
			if(UIController.GetInstance().inShopTutorial)
				UIController.GetInstance().StopTagTutorial();
		}
	}
	
	private void meleeTagDragIn(){
		if(shopSlider!=meleeSlider && isLockPlayer == false && isLockSlider == false){
			UIController.GetInstance().PlayButtonSound();
			ShowMeleeSlider();
			if(UIController.GetInstance().inShopTutorial)
				UIController.GetInstance().StopTagTutorial();
		}
	}
	
	private void meleeTagDragOut(){
	}
	
	private void meleeTagTouchUp(){
	}
	
	private void characterTagTouchDown(){
		if(shopSlider != characterSlider){
			UIController.GetInstance().PlayButtonSound();
			ShowCharacterSlider();
		}
	}
	
	private void characterTagDragIn(){
		if(shopSlider != characterSlider && isLockPlayer == false && isLockSlider == false){
			UIController.GetInstance().PlayButtonSound();
			ShowCharacterSlider();
		}
	}
	
	private void characterTagDragOut(){
	}
	
	private void characterTagTouchUp(){
	}
	
	protected override void OnEnable(){
		// Hides and greys the first three buttons (back, player area, slider area) by setting
		// their scale to zero.
		for(int i=0;i<3;i++){
			buttons[i].buttonGUITexture.transform.localScale = Vector3.zero;
			buttons[i].buttonGUITexture.color = Color.grey;
		}

			
		// Clears any drag state left over from before the last disable.
		isLockPlayer = false;
		isLockSlider = false;
		isSlide = false;
		isBackDragInArea = false;
		
		if(!returnFromLevelUpMenu){
			// A fresh open resets the preview pose and background and shows the gun category.
			playerController.Restart();
			
			playerShow.position = playerPos;
			playerController.transform.rotation = Quaternion.identity;
			
			playerBg.pixelInset = new Rect(bgXPos, bgYPos, playerBg.pixelInset.width, playerBg.pixelInset.height);
			
			ShowGunSlider();
		}
		else{
			returnFromLevelUpMenu = false;
		}
	}
	
	/// <summary>
	/// Passes initialization on to all three sliders; nothing here calls it.
	/// </summary>
	public void Initialize(){
		gunSlider.Initialize();
		meleeSlider.Initialize();
		characterSlider.Initialize();
	}
	
	void OnDisable(){
		isLockPlayer = false;
		isLockSlider = false;
		isSlide = false;
	}
	
	/// <summary>
	/// Switches this script and the active slider on or off together.
	/// </summary>
	public void SetScriptEnableState(bool on)
	{
		this.enabled = on;
		shopSlider.SetScriptEnableState(on);
	}
	
	/// <summary>
	/// Unity calls this after the first OnEnable, so the position and inset set there are rescaled
	/// and applied again here.
	/// </summary>
	protected override void Start(){
		base.Start();

		backTouchDownMethod = new TouchDownMethod(backTouchDown);
		backTouchDragInMethod = new TouchDragInMethod(backDragIn);
		backTouchDragOutMethod = new TouchDragOutMethod(backDragOut);
		backTouchUpMethod = new TouchUpMethod(backTouchUp);
		
		playerTouchDownMethod = new TouchDownMethod(playerTouchDown);
		playerTouchDragInMethod = new TouchDragInMethod(playerDragIn);
		playerTouchDragOutMethod = new TouchDragOutMethod(playerDragOut);
		playerTouchUpMethod = new TouchUpMethod(playerTouchUp);
		
		sliderTouchDownMethod = new TouchDownMethod(sliderTouchDown);
		sliderTouchDragInMethod = new TouchDragInMethod(sliderDragIn);
		sliderTouchDragOutMethod = new TouchDragOutMethod(sliderDragOut);
		sliderTouchUpMethod = new TouchUpMethod(sliderTouchUp);
		
		gunTagTouchDownMethod = new TouchDownMethod( gunTagTouchDown );
		gunTagTouchDragInMethod = new TouchDragInMethod( gunTagDragIn );
		gunTagTouchDragOutMethod = new TouchDragOutMethod( gunTagDragOut );
		gunTagTouchUpMethod = new TouchUpMethod( gunTagTouchUp );
		
		meleeTagTouchDownMethod = new TouchDownMethod( meleeTagTouchDown );
		meleeTagTouchDragInMethod = new TouchDragInMethod( meleeTagDragIn );
		meleeTagTouchDragOutMethod = new TouchDragOutMethod( meleeTagDragOut );
		meleeTagTouchUpMethod = new TouchUpMethod( meleeTagTouchUp );
		
		characterTagTouchDownMethod = new TouchDownMethod( characterTagTouchDown );
		characterTagTouchDragInMethod = new TouchDragInMethod( characterTagDragIn );
		characterTagTouchDragOutMethod = new TouchDragOutMethod( characterTagDragOut );
		characterTagTouchUpMethod = new TouchUpMethod( characterTagTouchUp );
		
		// Input-area widths used as divisors for drag deltas; a zero width would produce infinite
		// or NaN values.
		playerRectWidth = buttons[1].buttonGUITexture.pixelInset.width;
		shopSliderWidth = buttons[2].buttonGUITexture.pixelInset.width;
		
		// Scales x by the aspect ratio relative to 800x480; at 1280x720 it becomes
		// 5.1*1280*480/720/800 ≈ 5.44, and at 800x480 it stays 5.1.
		playerPos = new Vector3( playerPos.x * Screen.width*480 / Screen.height/800 , playerPos.y , playerPos.z);
		playerShow.position = playerPos;
		
		// Pixel offsets scale on each axis separately; at 1600 pixels wide, bgXPos goes from -90
		// to -180.
		bgXPos *= Screen.width/800.0f;
		bgYPos *= Screen.height/480.0f;
		playerBg.pixelInset = new Rect(bgXPos, bgYPos, playerBg.pixelInset.width, playerBg.pixelInset.height);
	}
	
	protected override void   handleInput(){
		// Returns before the base reads the touch, so position and phase are not updated while
		// input is blocked.
		if(canTouch == false)
			return ;
		
		base.handleInput();
		
		if(enableOnlyTagButton == true){
			// Tutorial mode: only the melee tag (buttons[4]) responds.
			buttonBehaviour(position, phase, buttons[4].buttonGUITexture, meleeTagTouchDownMethod, meleeTagTouchDragInMethod, meleeTagTouchDragOutMethod, meleeTagTouchUpMethod);
		}
		else if(enableOnlyBackButton == true){
			buttonBehaviour(position, phase, buttons[0].buttonGUITexture, backTouchDownMethod, backTouchDragInMethod, backTouchDragOutMethod, backTouchUpMethod);
		}
		else if(enableOnlySlide == true ){
			buttonBehaviour(position, phase, buttons[2].buttonGUITexture, sliderTouchDownMethod, sliderTouchDragInMethod, sliderTouchDragOutMethod, sliderTouchUpMethod);
		
			// When phase is 3 the locks clear and StopSlide learns the direction: true when the
			// touch ended left of where the slider touch began.
			if(phase == 3){
				isLockPlayer = false;
				isLockSlider = false;
				isSlide = false;
				
				shopSlider.StopSlide( position.x - sliderBeginPosition.x < 0 );
			}
		}
		else{
			// Normal mode: every control gets each touch, so the handlers' own lock checks are
			// what keep drags from crossing over to other controls.
			buttonBehaviour(position, phase, buttons[0].buttonGUITexture, backTouchDownMethod, backTouchDragInMethod, backTouchDragOutMethod, backTouchUpMethod);
			buttonBehaviour(position, phase, buttons[1].buttonGUITexture, playerTouchDownMethod, playerTouchDragInMethod, playerTouchDragOutMethod, playerTouchUpMethod);
			buttonBehaviour(position, phase, buttons[2].buttonGUITexture, sliderTouchDownMethod, sliderTouchDragInMethod, sliderTouchDragOutMethod, sliderTouchUpMethod);
		
			buttonBehaviour(position, phase, buttons[3].buttonGUITexture, gunTagTouchDownMethod, gunTagTouchDragInMethod, gunTagTouchDragOutMethod, gunTagTouchUpMethod);
			buttonBehaviour(position, phase, buttons[4].buttonGUITexture, meleeTagTouchDownMethod, meleeTagTouchDragInMethod, meleeTagTouchDragOutMethod, meleeTagTouchUpMethod);
			buttonBehaviour(position, phase, buttons[5].buttonGUITexture, characterTagTouchDownMethod, characterTagTouchDragInMethod, characterTagTouchDragOutMethod, characterTagTouchUpMethod);
		
			if(phase == 3){
				isLockPlayer = false;
				isLockSlider = false;
				isSlide = false;
				
				// In normal mode StopSlide runs on every phase 3, using the last
				// sliderBeginPosition even if the slider area was not touched.
				shopSlider.StopSlide( position.x - sliderBeginPosition.x <0 );
			}
		}
	}
	
	/// <summary>
	/// Marks the selected tag with a fixed scale of 0.03 by 0.02.
	/// </summary>
	private void SetWidthScale(ButtonTexture button){
		button.buttonGUITexture.transform.localScale = new Vector3(scaleWidth,scaleHeight,0);
	}
	
	private void ShowGunSlider(){

		durationText.text = GUN_DURATION_STRING;
		extraText.text = GUN_EXTRA_STRING;
		
		shopSlider = gunSlider;
		
		// Only the chosen slider's GameObject stays active, and the other two are turned off.
		gunSlider.gameObject.SetActiveRecursively(true);
		meleeSlider.gameObject.SetActiveRecursively(false);
		characterSlider.gameObject.SetActiveRecursively(false);
		
		SetWidthScale(buttons[3]);
		ResetScale(buttons[4]);
		ResetScale(buttons[5]);
		
		// Refreshes the equipped items shown on screen; the character display is refreshed for
		// every category.
		characterSlider.ShowEquipedCharacter();
		gunSlider.ShowEquipedGun();
		
		// Has to come after shopSlider is assigned, because the hints are chosen by comparing
		// against it.
		ShowTagHint();
	}
	
	private void ShowMeleeSlider(){

		durationText.text = MELEE_DURATION_STRING;
		extraText.text = MELEE_EXTRA_STRING;
		
		shopSlider = meleeSlider;
		
		gunSlider.gameObject.SetActiveRecursively(false);
		meleeSlider.gameObject.SetActiveRecursively(true);
		characterSlider.gameObject.SetActiveRecursively(false);
		
		ResetScale(buttons[3]);
		SetWidthScale(buttons[4]);
		ResetScale(buttons[5]);
		
		characterSlider.ShowEquipedCharacter();
		meleeSlider.ShowEquipedMelee();
		
		ShowTagHint();
	}
	
	private void ShowCharacterSlider(){

		durationText.text = CHARACTER_DURATION_STRING;
		extraText.text = CHARACTER_EXTRA_STRING;
		
		shopSlider = characterSlider;
		
		gunSlider.gameObject.SetActiveRecursively(false);
		meleeSlider.gameObject.SetActiveRecursively(false);
		characterSlider.gameObject.SetActiveRecursively(true);
		
		ResetScale(buttons[3]);
		ResetScale(buttons[4]);
		SetWidthScale(buttons[5]);
		
		gunSlider.ShowEquipedGun();
		characterSlider.ShowEquipedCharacter();
		
		ShowTagHint();
	}
	
	private void ShowTagHint(){
		// The selected tag's hint is always hidden; each other tag shows its hint when its slider
		// reports needShowAffordHint.
		if(shopSlider == gunSlider){
			gunHint.enabled = false;	
			meleeHint.enabled = meleeSlider.needShowAffordHint();
			characterHint.enabled = characterSlider.needShowAffordHint();
		}
		else if(shopSlider == meleeSlider){
			gunHint.enabled = gunSlider.needShowAffordHint();	
			meleeHint.enabled = false;
			characterHint.enabled = characterSlider.needShowAffordHint();
		}
		else if(shopSlider == characterSlider){
			gunHint.enabled = gunSlider.needShowAffordHint();	
			meleeHint.enabled = meleeSlider.needShowAffordHint();
			characterHint.enabled = false;
		}
	}
	
	
	/// <summary>
	/// Blocks all shop input and locks the gun and melee sliders for the tutorial.
	/// </summary>
	public void StopTouchInTutorial(){
		canTouch = false;
		
		meleeSlider.SetNotTouchInTutorial();
		gunSlider.SetNotTouchInTutorial();
	}
	
	public void SetTouchDefaultWeaponEnhance(){
		canTouch = false;
		
		meleeSlider.SetDefaultWeaponEnhance();
	}
	
	/// <summary>
	/// Lets input through again but only to the melee tag, and clears the other single-control
	/// modes.
	/// </summary>
	public void EnableTagButton(){
		meleeSlider.SetNotTouchInTutorial();
		
		canTouch = true;
		enableOnlyTagButton = true;
		enableOnlySlide = false;
		enableOnlyBackButton = false;
	}
	
	public void EnableSlideButton(){
		canTouch = true;
		enableOnlyTagButton = false;
		enableOnlySlide = true;
		enableOnlyBackButton = false;
	}
	
	public void EnableBackButton(){
		canTouch = true;
		enableOnlyTagButton = false;
		enableOnlySlide = false;
		enableOnlyBackButton = true;
	}
	
	/// <summary>
	/// Turns input back on and clears the tag and back restrictions; the slide restriction is left
	/// as it is.
	/// </summary>
	public void ResetTouch(){
		canTouch = true;
		enableOnlyBackButton = enableOnlyTagButton = false;
		gunSlider.ResetTouch();
		meleeSlider.ResetTouch();
	}
	
	public void ChangeItemFontColor(){
		ShowTagHint();
		
		characterSlider.ChangeItemFontColor();
		gunSlider.ChangeItemFontColor();
		meleeSlider.ChangeItemFontColor();
	}
	
	/// <summary>
	/// True if any of the three categories reports an affordable-item hint.
	/// </summary>
	public bool   NeedShowAffordHint(){
		return gunSlider.needShowAffordHint()|| meleeSlider.needShowAffordHint()|| characterSlider.needShowAffordHint();
	}
}
