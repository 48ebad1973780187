/*
 * Runs the pause options menu: it slides the panel in from below, then passes each frame's touch
 * through the base class's buttonBehaviour to five controls: close, the auto-aim toggle, the music
 * and sound-effect volume tracks, and help. A touch that starts on a slider sets a lock flag,
 * which keeps close and help from reacting until handleInput sees phase 3. Each slider move writes
 * the volume to GlobalManager and PlayerPrefs and then calls AudioController. Help disables this
 * component and shows the tutorial object, which sets fromTutorial before re-enabling it so
 * OnEnable skips the slide-in; Escape resumes the game at any point, even mid-animation.
 */
using UnityEngine;

public class PauseOptionsButtonController : ButtonControll
{
	private ButtonControll.TouchDownMethod closeTouchDownMethod;
	private ButtonControll.TouchDragInMethod closeTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod closeTouchDragOutMethod;
	private ButtonControll.TouchUpMethod closeTouchUpMethod;
	
	private ButtonControll.TouchDownMethod autoAimTouchDownMethod;
	private ButtonControll.TouchDragInMethod autoAimTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod autoAimTouchDragOutMethod;
	private ButtonControll.TouchUpMethod autoAimTouchUpMethod;
	
	private ButtonControll.TouchDownMethod musicSliderBarTouchDownMethod;
	private ButtonControll.TouchDragInMethod musicSliderBarTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod musicSliderBarTouchDragOutMethod;
	private ButtonControll.TouchUpMethod musicSliderBarTouchUpMethod;

	private ButtonControll.TouchDownMethod seSliderBarTouchDownMethod;
	private ButtonControll.TouchDragInMethod seSliderBarTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod seSliderBarTouchDragOutMethod;
	private ButtonControll.TouchUpMethod seSliderBarTouchUpMethod;

	private ButtonControll.TouchDownMethod helpTouchDownMethod;
	private ButtonControll.TouchDragInMethod helpTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod helpTouchDragOutMethod;
	private ButtonControll.TouchUpMethod helpTouchUpMethod;

	/// <summary>
	/// The drag-in flags make the highlight and reset calls fire once per entry or exit instead of
	/// every frame. The two lock flags mark a slider drag in progress and are cleared in OnEnable
	/// and when phase is 3.
	/// </summary>
	private bool isCloseDragInArea;
	private bool isAutoAimDragInArea;
	private bool isLockSESliderBar;
	private bool isLockMusicSliderBar;
	private bool isHelpDragInArea;
	
	public PauseButtonController pauseController;
	public GameObject pauseTutorial;
	
	private bool _fromTutorial;
	
	public float minValue;
	public float maxValue = 100f;

	// sliderBackground
	private float currentMusicValue;
	/// <summary>
	/// Volumes on a 0 to 100 scale, seeded from GlobalManager in Start and clamped to that range by
	/// SetMusicSlider and SetSESlider.
	/// </summary>
	private float currentSEValue;

	/// <summary>
	/// Track left edge and width in pixels, read from buttons[2] before Start widens its hit area;
	/// the value and knob math for both sliders uses these unwidened numbers.
	/// </summary>
	private float sliderBackgroundLeft;
	private float sliderBackgroundWidth;

	/// <summary>
	/// Half the knob width, subtracted so the knob's centre, not its left edge, sits at the value
	/// position.
	/// </summary>
	private float sliderHalfWidth;
	
	/// <summary>
	/// enterMove stays true while the slide-in runs, inverseMove marks the second leg from
	/// middlePosition down to endPostion, and startTime is the real-time start of the current leg.
	/// </summary>
	private bool enterMove;
	private bool inverseMove;
	private float startTime;
	
	/// <summary>
	/// middlePosition sits 0.03 above endPostion, so the panel overshoots slightly upward and then
	/// settles back.
	/// </summary>
	private Vector3 startPosition = new Vector3 (0, -1, 0);
	private Vector3 middlePosition = new Vector3 (0, 0.03f, 0);
	private Vector3 endPostion = Vector3.zero;
	
	/// <summary>
	/// Scales elapsed seconds into the Lerp factor, so the factor reaches 1 after 0.5 s of real
	/// time on each leg.
	/// </summary>
	private float moveSpeed = 2;
	
	private void closeTouchDown ()
	{
		SetScaleAndColor (buttons [0]); 
	}
	
	private void closeDragIn ()
	{
		// Ignored while a slider is locked, so dragging a volume knob across the close button does
		// not highlight it.
		if (!isCloseDragInArea && !isLockSESliderBar && !isLockMusicSliderBar) {
			isCloseDragInArea = true;
			
			SetScaleAndColor (buttons [0]);
		}
	}
	
	private void closeDragOut ()
	{
		if (isCloseDragInArea) {
			isCloseDragInArea = false;
			ResetScaleAndColor (buttons [0]);
		}
	}
	
	private void closeTouchUp ()
	{
		// Cleared even when a slider is locked, so a later drag-in can highlight the button again.
		isCloseDragInArea = false;

		// A touch that began on a slider and ends over close does not resume the game.
		if (!isLockSESliderBar && !isLockMusicSliderBar) {
			
			ResetScaleAndColor (buttons [0]);
			
			pauseController.ResumePause ();

			AudioController.GetInstance ().PlayButtonSound ();
		}
	}
	
	private void autoAimTouchDown ()
	{
		// Toggles on touch-down, not touch-up. buttons[1]'s texture acts as the tick, PlayerPrefs
		// stores 1 or 0 under _AUTO_AIM, and GameController is told the new state.
		if (GlobalManager.autoAim) {
			GlobalManager.autoAim = false;
			buttons [1].buttonGUITexture.enabled = false;
			PlayerPrefs.SetInt ("_AUTO_AIM", 0);
			
			GameController.GetInstance ().OnChangeLockAimState (false);
		} else {
			GlobalManager.autoAim = true;
			buttons [1].buttonGUITexture.enabled = true;
			PlayerPrefs.SetInt ("_AUTO_AIM", 1);
			
			GameController.GetInstance ().OnChangeLockAimState (true);
		}

		AudioController.GetInstance ().PlayButtonSound ();
	}
	
	private void autoAimDragIn ()
	{
		// Only tracks the flag; the toggle has no highlight.
		if (!isAutoAimDragInArea) {
			isAutoAimDragInArea = true;
		}
	}
	
	private void autoAimDragOut ()
	{
		if (isAutoAimDragInArea) {
			isAutoAimDragInArea = false;
		}
	}
	
	private void autoAimTouchUp ()
	{
		isAutoAimDragInArea = false;
	}
	
	private void seSliderBarTouchDown ()
	{
		// Locking on touch-down is what lets later drag events move this slider; a drag that
		// starts elsewhere and crosses the track is ignored by seSliderBarDragIn.
		isLockSESliderBar = true;
		SetSESlider ();
	}
	
	private void seSliderBarDragIn ()
	{
		if (isLockSESliderBar) {
			SetSESlider ();
		}
	}
	
	private void seSliderBarDragOut ()
	{
		// Dragging outside the track still updates the value, so it pins to 0 or 100 instead of
		// stopping where the finger left the track.
		if (isLockSESliderBar) {
			SetSESlider ();
		}		
	}
	
	/// <summary>
	/// Nothing to do here; handleInput releases the lock when phase is 3.
	/// </summary>
	private void seSliderBarTouchUp ()
	{
	}	
	
	private void SetSESlider ()
	{
		// Maps the touch x to 0 to 100 across the track. With left 200, width 400 and x 300 the
		// value is 25; x 150 gives -12.5, which is clamped to 0.
		currentSEValue = (position.x - sliderBackgroundLeft) / (sliderBackgroundWidth) * 100;
		if (currentSEValue < 0) {
			currentSEValue = 0;
		} else if (currentSEValue > 100) {
			currentSEValue = 100;
		}
		
		// Places knob buttons[5]: 25/100*400+200 = 300, and subtracting a half-width of 10 gives
		// an inset x of 290, which centres the knob on the touch; y and size stay the same.
		buttons [5].buttonGUITexture.pixelInset = new Rect (currentSEValue / 100 * sliderBackgroundWidth + sliderBackgroundLeft - sliderHalfWidth, buttons [5].buttonGUITexture.pixelInset.y, buttons [5].buttonGUITexture.pixelInset.width, buttons [5].buttonGUITexture.pixelInset.height);
		
		// Runs on every move, so PlayerPrefs is written on each frame of a drag.
		GlobalManager.seVolume = currentSEValue;
		PlayerPrefs.SetFloat ("_SE_VOLUME", currentSEValue);
		AudioController.GetInstance ().SetSoundVolumn ();
	}

	private void musicSliderBarTouchDown ()
	{
		// Uses the same lock-and-update scheme as the SE slider, driving knob buttons[4] and the
		// _MUSIC_VOLUME setting.
		isLockMusicSliderBar = true;
		SetMusicSlider ();
	}
	
	private void musicSliderBarDragIn ()
	{
		if (isLockMusicSliderBar) {
			SetMusicSlider ();
		}
	}
	
	private void musicSliderBarDragOut ()
	{
		if (isLockMusicSliderBar) {
			SetMusicSlider ();
		}		
	}
	
	private void musicSliderBarTouchUp ()
	{
	}	
	
	private void SetMusicSlider ()
	{
		currentMusicValue = (position.x - sliderBackgroundLeft) / (sliderBackgroundWidth) * 100;
		if (currentMusicValue < 0) {
			currentMusicValue = 0;
		} else if (currentMusicValue > 100) {
			currentMusicValue = 100;
		}
		
		buttons [4].buttonGUITexture.pixelInset = new Rect (currentMusicValue / 100 * sliderBackgroundWidth + sliderBackgroundLeft - sliderHalfWidth, buttons [4].buttonGUITexture.pixelInset.y, buttons [4].buttonGUITexture.pixelInset.width, buttons [4].buttonGUITexture.pixelInset.height);
		
		GlobalManager.musicVolume = currentMusicValue;
		PlayerPrefs.SetFloat ("_MUSIC_VOLUME", currentMusicValue);
		AudioController.GetInstance ().SetMusicVolumn ();
	}
	
	private void helpTouchDown ()
	{
		SetScaleAndColor (buttons [6]);
	}
	
	private void helpDragIn ()
	{
		// As with close, the help highlight is suppressed while a slider is locked.
		if (!isHelpDragInArea && !isLockSESliderBar && !isLockMusicSliderBar) {
			isHelpDragInArea = true;
			SetScaleAndColor (buttons [6]);
		}
	}
	
	private void helpDragOut ()
	{
		if (isHelpDragInArea) {
			isHelpDragInArea = false;
			ResetScaleAndColor (buttons [6]);
		}
	}
	
	private void helpTouchUp ()
	{
		isHelpDragInArea = false;

		if (!isLockSESliderBar && !isLockMusicSliderBar) {
			
			ResetScaleAndColor (buttons [6]);
			
			AudioController.GetInstance ().PlayButtonSound ();

			// Disabling this component stops its Update and input; pauseTutorial takes over until
			// its close button or Escape re-enables this one.
			this.enabled = false;
			pauseTutorial.SetActiveRecursively (true);
		}
	}

	/// <summary>
	/// Write-only. It must be set before enabled becomes true, because OnEnable reads it and then
	/// clears it.
	/// </summary>
	public bool fromTutorial {
		set {
			_fromTutorial = value;
		}
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		// Clears any lock left by a touch that was still held when the menu was last disabled.
		isLockSESliderBar = isLockMusicSliderBar = false;
		
		// Returning from the tutorial leaves the panel where it is; a normal open restarts the
		// slide-in from startPosition.
		if (!_fromTutorial) {
			transform.position = startPosition;
			
			startTime = Time.realtimeSinceStartup;
			
			enterMove = true;
			inverseMove = false;
		}else {
			// Reset so the next normal open animates again.
			_fromTutorial = false;
		}
	}
	
	protected override void Start ()
	{
		base.Start ();
		
		// The delegates are built once here and reused by handleInput every frame.
		closeTouchDownMethod = new ButtonControll.TouchDownMethod (closeTouchDown);
		closeTouchDragInMethod = new ButtonControll.TouchDragInMethod (closeDragIn);
		closeTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (closeDragOut);
		closeTouchUpMethod = new ButtonControll.TouchUpMethod (closeTouchUp);
		
		autoAimTouchDownMethod = new ButtonControll.TouchDownMethod (autoAimTouchDown);
		autoAimTouchDragInMethod = new ButtonControll.TouchDragInMethod (autoAimDragIn);
		autoAimTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (autoAimDragOut);
		autoAimTouchUpMethod = new ButtonControll.TouchUpMethod (autoAimTouchUp);
		
		musicSliderBarTouchDownMethod = new ButtonControll.TouchDownMethod (musicSliderBarTouchDown);
		musicSliderBarTouchDragInMethod = new ButtonControll.TouchDragInMethod (musicSliderBarDragIn);
		musicSliderBarTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (musicSliderBarDragOut);
		musicSliderBarTouchUpMethod = new ButtonControll.TouchUpMethod (musicSliderBarTouchUp);

		seSliderBarTouchDownMethod = new ButtonControll.TouchDownMethod (seSliderBarTouchDown);
		seSliderBarTouchDragInMethod = new ButtonControll.TouchDragInMethod (seSliderBarDragIn);
		seSliderBarTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (seSliderBarDragOut);
		seSliderBarTouchUpMethod = new ButtonControll.TouchUpMethod (seSliderBarTouchUp);

		helpTouchDownMethod = new ButtonControll.TouchDownMethod (helpTouchDown);
		helpTouchDragInMethod = new ButtonControll.TouchDragInMethod (helpDragIn);
		helpTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (helpDragOut);
		helpTouchUpMethod = new ButtonControll.TouchUpMethod (helpTouchUp);
		
		// Syncs the tick with the saved auto-aim state.
		if (GlobalManager.autoAim) {
			buttons [1].buttonGUITexture.enabled = true;
		} else {
			buttons [1].buttonGUITexture.enabled = false;
		}
		
		// Read before the widening below, so the value math uses the visible track and not the
		// larger hit area.
		sliderBackgroundLeft = buttons [2].buttonGUITexture.pixelInset.x;
		sliderBackgroundWidth = buttons [2].buttonGUITexture.pixelInset.width;

		// Widens both track hit areas by 40 px on each side at an 800 px-wide screen, scaled with
		// Screen.width: at 1600 px the inset x moves left by 80 and the width grows by 160.
		buttons [2].buttonGUITexture.pixelInset = new Rect (buttons [2].buttonGUITexture.pixelInset.x - 40 * Screen.width / 800f, buttons [2].buttonGUITexture.pixelInset.y, buttons [2].buttonGUITexture.pixelInset.width + 80 * Screen.width / 800f, buttons [2].buttonGUITexture.pixelInset.height);
		buttons [3].buttonGUITexture.pixelInset = new Rect (buttons [3].buttonGUITexture.pixelInset.x - 40 * Screen.width / 800f, buttons [3].buttonGUITexture.pixelInset.y, buttons [3].buttonGUITexture.pixelInset.width + 80 * Screen.width / 800f, buttons [3].buttonGUITexture.pixelInset.height);

		currentMusicValue = GlobalManager.musicVolume;
		currentSEValue = GlobalManager.seVolume;

		// The SE knob's position also uses this half-width.
		sliderHalfWidth = buttons [4].buttonGUITexture.pixelInset.width / 2;
		
		// Sets the initial knob positions from the saved volumes, using the same formula as
		// SetMusicSlider and SetSESlider.
		buttons [4].buttonGUITexture.pixelInset = new Rect (currentMusicValue / 100 * sliderBackgroundWidth + sliderBackgroundLeft - sliderHalfWidth, buttons [4].buttonGUITexture.pixelInset.y, buttons [4].buttonGUITexture.pixelInset.width, buttons [4].buttonGUITexture.pixelInset.height);
		buttons [5].buttonGUITexture.pixelInset = new Rect (currentSEValue / 100 * sliderBackgroundWidth + sliderBackgroundLeft - sliderHalfWidth, buttons [5].buttonGUITexture.pixelInset.y, buttons [5].buttonGUITexture.pixelInset.width, buttons [5].buttonGUITexture.pixelInset.height);

	}
	
	protected override void Update ()
	{
		//Press ESCAPE will resume the game
		if (Input.GetKeyDown (KeyCode.Escape)) {
			pauseController.ResumePause ();

			AudioController.GetInstance ().PlayButtonSound ();

			return;
		}
		
		//Menu enter the screen animation
		if (enterMove) {
			if (!inverseMove) {
				// The Lerp factor grows with realtimeSinceStartup, which ignores Time.timeScale.
				// Each frame starts from the current position, so the motion eases out, and the
				// panel snaps once it is within 0.01 of middlePosition.
				transform.position = Vector3.Lerp (transform.position, middlePosition, Mathf.Clamp01 ((Time.realtimeSinceStartup - startTime) * moveSpeed));
				
				if (middlePosition.y - transform.position.y < 0.01f) {
					transform.position = middlePosition;
					inverseMove = true;
					
					// Restarts the clock so the downward leg begins with a small Lerp factor.
					startTime = Time.realtimeSinceStartup;
				}
			}else {
				transform.position = Vector3.Lerp (transform.position, endPostion, Mathf.Clamp01 ((Time.realtimeSinceStartup - startTime) * moveSpeed));
				
				// Snaps when within 0.005 of endPostion and hands over to input handling.
				if (transform.position.y - endPostion.y < 0.005f) {
					transform.position = endPostion;
					enterMove = false;
				}
			}
		}else {
			// Input is ignored while the panel is moving.
			handleInput ();
		}
	}
	
	protected override void handleInput ()
	{
		// Called first; position and phase, used below, are base-class members passed to every
		// buttonBehaviour call.
		base.handleInput ();
		// Indices 4 and 5 are the knobs and get no handlers; touches register on the tracks,
		// buttons[2] and buttons[3].
		buttonBehaviour (position, phase, buttons [0].buttonGUITexture, closeTouchDownMethod, closeTouchDragInMethod, closeTouchDragOutMethod, closeTouchUpMethod);
		buttonBehaviour (position, phase, buttons [1].buttonGUITexture, autoAimTouchDownMethod, autoAimTouchDragInMethod, autoAimTouchDragOutMethod, autoAimTouchUpMethod);
		buttonBehaviour (position, phase, buttons [2].buttonGUITexture, musicSliderBarTouchDownMethod, musicSliderBarTouchDragInMethod, musicSliderBarTouchDragOutMethod, musicSliderBarTouchUpMethod);
		buttonBehaviour (position, phase, buttons [3].buttonGUITexture, seSliderBarTouchDownMethod, seSliderBarTouchDragInMethod, seSliderBarTouchDragOutMethod, seSliderBarTouchUpMethod);
		buttonBehaviour (position, phase, buttons [6].buttonGUITexture, helpTouchDownMethod, helpTouchDragInMethod, helpTouchDragOutMethod, helpTouchUpMethod);
		
		// Released only after all five buttons have seen phase 3, so a close or help touch-up in
		// this same frame still sees the lock.
		if (phase == 3) {
			isLockSESliderBar = isLockMusicSliderBar = false;
		}
	}
}
