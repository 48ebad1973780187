/*
 * Runs the pause tutorial panel: it slides in the same way as the options menu, then offers
 * previous and next buttons that page a TutorialSlider with a slash sound, plus a close button.
 * After the slide-in, each frame compares the slider's curPage with 0 and with
 * TutorialSlider.maxPage. It darkens and disables previous on the first page and next on the last,
 * and only enabled buttons are passed to buttonBehaviour. Close and Escape both set fromTutorial
 * on the options controller before enabling it, then deactivate this object, so the options panel
 * reappears without its slide-in.
 */
using UnityEngine;

public class PauseTutorialButtonController : ButtonControll
{
	private ButtonControll.TouchDownMethod previousLevelTouchDownMethod;
	private ButtonControll.TouchDragInMethod previousLevelTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod previousLevelTouchDragOutMethod;
	private ButtonControll.TouchUpMethod previousLevelTouchUpMethod;
	
	private ButtonControll.TouchDownMethod succeedLevelTouchDownMethod;
	private ButtonControll.TouchDragInMethod succeedLevelTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod succeedLevelTouchDragOutMethod;
	private ButtonControll.TouchUpMethod succeedLevelTouchUpMethod;
	
	private ButtonControll.TouchDownMethod closeTouchDownMethod;
	private ButtonControll.TouchDragInMethod closeTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod closeTouchDragOutMethod;
	private ButtonControll.TouchUpMethod closeTouchUpMethod;

	/// <summary>
	/// Make the highlight and reset calls fire once per drag entry or exit.
	/// </summary>
	private bool isPreviousLevelDragInArea;
	private bool isSucceedLevelDragInArea;
	private bool isCloseDragInArea;
	
	public TutorialSlider tutorialSlider;
	public PauseOptionsButtonController pauseOptionMenuController;

	public AudioClip slashSound;
	
	private bool enterMove;
	private bool inverseMove;
	private float startTime;
	
	/// <summary>
	/// The same two-leg slide-in as the options menu: up from y -1 to 0.03, then down to 0.
	/// </summary>
	private Vector3 startPosition = new Vector3 (0, -1, 0);
	private Vector3 middlePosition = new Vector3 (0, 0.03f, 0);
	private Vector3 endPostion = Vector3.zero;
	
	private float moveSpeed = 2;
	
	/// <summary>
	/// Whether previous and next accept touches; they flip only when the page crosses a boundary,
	/// so SetDark and ResetDark run once per change.
	/// </summary>
	private bool canTouchPrevious = false;
	private bool canTouchSuccess = false;
	
	private void previousLevelTouchDown ()
	{
		SetScaleAndColor (buttons [0]);
	}
	
	private void previousLevelDragIn ()
	{
		if (!isPreviousLevelDragInArea) {
			isPreviousLevelDragInArea = true;
			
			SetScaleAndColor (buttons [0]);
		}
	}
	
	private void previousLevelDragOut ()
	{
		if (isPreviousLevelDragInArea) {
			isPreviousLevelDragInArea = false;
			
			ResetScaleAndColor (buttons [0]);
		}
	}
	
	/// <summary>
	/// Reachable only while canTouchPrevious is true, which Update sets in the same frame only when
	/// curPage is not 0.
	/// </summary>
	private void previousLevelTouchUp ()
	{
		isPreviousLevelDragInArea = false;
		ResetScaleAndColor (buttons [0]);

		tutorialSlider.Slide (false);
		AudioController.GetInstance ().Play (slashSound);
	}
	
	private void succeedLevelTouchDown ()
	{
		SetScaleAndColor (buttons [1]);
	}
	
	private void succeedLevelDragIn ()
	{
		if (!isSucceedLevelDragInArea) {
			isSucceedLevelDragInArea = true;
			
			SetScaleAndColor (buttons [1]);
		}
	}
	
	private void succeedLevelDragOut ()
	{
		if (isSucceedLevelDragInArea) {
			isSucceedLevelDragInArea = false;
			
			ResetScaleAndColor (buttons [1]);
		}
	}
	
	/// <summary>
	/// Reachable only while canTouchSuccess is true, which means curPage was not maxPage when
	/// Update checked it this frame.
	/// </summary>
	private void succeedLevelTouchUp ()
	{
		isSucceedLevelDragInArea = false;
		ResetScaleAndColor (buttons [1]);

		tutorialSlider.Slide (true);
		AudioController.GetInstance ().Play(slashSound);
	}

	private void closeTouchDown ()
	{
		SetScaleAndColor (buttons [2]);
	}
	
	private void closeDragIn ()
	{
		if (!isCloseDragInArea) {
			isCloseDragInArea = true;
			
			SetScaleAndColor (buttons [2]);
		}
	}
	
	private void closeDragOut ()
	{
		if (isCloseDragInArea) {
			isCloseDragInArea = false;

			ResetScaleAndColor (buttons [2]);
		}
	}
	
	private void closeTouchUp ()
	{
		isCloseDragInArea = false;

		AudioController.GetInstance ().PlayButtonSound ();
		
		ResetScaleAndColor (buttons [2]);
		
		// fromTutorial is set before enabled, so the options controller's OnEnable sees it and
		// skips the slide-in.
		pauseOptionMenuController.fromTutorial = true;
		pauseOptionMenuController.enabled = true;
		// Deactivating the whole object stops this Update; OnEnable resets the animation and
		// button states on the next open.
		gameObject.SetActiveRecursively (false);
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		transform.position = startPosition;
		
		startTime = Time.realtimeSinceStartup;
		
		enterMove = true;
		inverseMove = false;
		
		// Starts with previous dark and next active without checking the page; after the slide-in,
		// Update compares against curPage and flips either one if needed.
		canTouchPrevious = false;
		canTouchSuccess = true;
		SetDark (buttons [0]);
	}
	
	protected override void Start ()
	{
		base.Start ();
		
		previousLevelTouchDownMethod = new ButtonControll.TouchDownMethod (previousLevelTouchDown);
		previousLevelTouchDragInMethod = new ButtonControll.TouchDragInMethod (previousLevelDragIn);
		previousLevelTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (previousLevelDragOut);
		previousLevelTouchUpMethod = new ButtonControll.TouchUpMethod (previousLevelTouchUp);
		
		succeedLevelTouchDownMethod = new ButtonControll.TouchDownMethod (succeedLevelTouchDown);
		succeedLevelTouchDragInMethod = new ButtonControll.TouchDragInMethod (succeedLevelDragIn);
		succeedLevelTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (succeedLevelDragOut);
		succeedLevelTouchUpMethod = new ButtonControll.TouchUpMethod (succeedLevelTouchUp);
		
		closeTouchDownMethod = new ButtonControll.TouchDownMethod (closeTouchDown);
		closeTouchDragInMethod = new ButtonControll.TouchDragInMethod (closeDragIn);
		closeTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (closeDragOut);
		closeTouchUpMethod = new ButtonControll.TouchUpMethod (closeTouchUp);
	}
	
	protected override void Update ()
	{
		//Press ESCAPE will return to the options menu
		if (Input.GetKeyDown (KeyCode.Escape)) {
			pauseOptionMenuController.fromTutorial = true;
			pauseOptionMenuController.enabled = true;
			gameObject.SetActiveRecursively (false);
			
			return;
		}
		
		//Menu enter the screen animation
		if (enterMove) {
			if (!inverseMove) {
				// Eases toward middlePosition with a real-time Lerp factor and snaps within 0.005.
				transform.position = Vector3.Lerp (transform.position, middlePosition, Mathf.Clamp01 ((Time.realtimeSinceStartup - startTime) * moveSpeed));
				
				if (middlePosition.y - transform.position.y < 0.005f) {
					transform.position = middlePosition;
					inverseMove = true;
					
					startTime = Time.realtimeSinceStartup;
				}
			}else {
				transform.position = Vector3.Lerp (transform.position, endPostion, Mathf.Clamp01 ((Time.realtimeSinceStartup - startTime) * moveSpeed));
				
				if (transform.position.y - endPostion.y < 0.005f) {
					transform.position = endPostion;
					enterMove = false;
				}
			}
		}else {
			// Acts only on a change: page 0 with previous enabled darkens it, and any other page
			// with previous disabled restores it.
			if (tutorialSlider.curPage == 0 && canTouchPrevious == true) {
				canTouchPrevious = false;
				SetDark (buttons [0]);
			}else if (tutorialSlider.curPage != 0 && canTouchPrevious == false) {
				canTouchPrevious = true;
				ResetDark (buttons [0]);
			}
			
			// Same pattern for next against maxPage, so the last page cannot be paged past.
			if (tutorialSlider.curPage == TutorialSlider.maxPage && canTouchSuccess == true) {
				canTouchSuccess = false;
				SetDark (buttons [1]);
			}else if (tutorialSlider.curPage != TutorialSlider.maxPage && canTouchSuccess == false) {
				canTouchSuccess = true;
				ResetDark (buttons [1]);
			}
	
			handleInput ();
		}
	}
	
	protected override void handleInput ()
	{
		base.handleInput ();
		
		// A disabled button gets no buttonBehaviour call, so it ignores touches entirely; close is
		// always live.
		if (canTouchPrevious) {
			buttonBehaviour (position, phase, buttons [0].buttonGUITexture, previousLevelTouchDownMethod, previousLevelTouchDragInMethod, previousLevelTouchDragOutMethod, previousLevelTouchUpMethod);
		}
		if (canTouchSuccess) {
			buttonBehaviour (position, phase, buttons [1].buttonGUITexture, succeedLevelTouchDownMethod, succeedLevelTouchDragInMethod, succeedLevelTouchDragOutMethod, succeedLevelTouchUpMethod);
		}
		buttonBehaviour (position, phase, buttons [2].buttonGUITexture, closeTouchDownMethod, closeTouchDragInMethod, closeTouchDragOutMethod, closeTouchUpMethod);
	}
}
