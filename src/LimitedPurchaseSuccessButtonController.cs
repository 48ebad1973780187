/*
 * Animates a panel with a single close button into view each time it is enabled, then handles that
 * button. The panel starts at y=-1, rises to an overshoot at y=0.03, then settles at the origin.
 * Timing uses real time since startup. base.Update runs only once both legs have finished. The
 * touch delegates are built in Start and passed to buttonBehaviour in handleInput. Releasing the
 * button plays a sound and returns the UI to the Main state.
 */
using UnityEngine;

public class LimitedPurchaseSuccessButtonController : ButtonControll
{
	private ButtonControll.TouchDownMethod closeTouchDownMethod;
	private ButtonControll.TouchDragInMethod closeTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod closeTouchDragOutMethod;
	private ButtonControll.TouchUpMethod closeTouchUpMethod;
	/// <summary>
	/// Set by drag-in and cleared by drag-out and touch-up, so the button is restyled once per
	/// crossing of its edge rather than on every drag event.
	/// </summary>
	private bool isCloseDragInArea;
	private Vector3 startPosition = new Vector3 (0f, -1, 0f);
	private Vector3 middlePosition = new Vector3 (0f, 0.03f, 0f);
	private Vector3 endPostion = Vector3.zero;

	private bool enterMove;
	private bool inverseMove;
	private float startTime;
	/// <summary>
	/// Multiplies elapsed seconds into the Lerp weight, so the weight reaches 1 after 0.5 s.
	/// </summary>
	private float moveSpeed = 2;

	// __________________ Button Event __________________
	private void closeTouchDown(){
		SetScaleAndColor (buttons [0]);
	}
	private void closeDragIn(){
		if (!isCloseDragInArea) {
			isCloseDragInArea = true;
			SetScaleAndColor (buttons [0]);
		}
	}
	private void closeDragOut(){
		if (isCloseDragInArea) {
			isCloseDragInArea = false;
			ResetScaleAndColor (buttons [0]);
		}
	}
	private void closeTouchUp(){
		isCloseDragInArea = false;
		UIController.GetInstance ().PlayButtonSound ();
		ResetScaleAndColor (buttons [0]);
		UIController.GetInstance ().ChangeState(UIState.Main);
	}

	// __________________ Processing __________________

	protected override void OnEnable () {
		base.OnEnable ();
		// realtimeSinceStartup is not affected by Time.timeScale, so the slide still plays if the
		// game is paused.
		startTime = Time.realtimeSinceStartup;
		transform.position = startPosition;
		enterMove = true;
		inverseMove = false;
	}
	protected override void Start () {
		base.Start ();
		closeTouchDownMethod = new ButtonControll.TouchDownMethod (closeTouchDown);
		closeTouchDragInMethod = new ButtonControll.TouchDragInMethod (closeDragIn);
		closeTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (closeDragOut);
		closeTouchUpMethod = new ButtonControll.TouchUpMethod (closeTouchUp);
	}

	protected override void Update () {
		if (enterMove) {
			if (!inverseMove) {
				// This lerps from the current position, not a fixed start. At 0.25 s the weight is
				// 0.5, so the panel covers half the remaining gap that frame. At 0.5 s or later it
				// lands on the target.
				transform.position = Vector3.Lerp (transform.position, middlePosition,
					Mathf.Clamp01 ((Time.realtimeSinceStartup - startTime) * moveSpeed));
				// The panel is rising, so it snaps once it is within 0.005 below 0.03. The clock
				// then restarts for the downward leg.
				if (middlePosition.y - transform.position.y < 0.005f) {
					transform.position = middlePosition;
					inverseMove = true;
					startTime = Time.realtimeSinceStartup;
				}
			} else {
				transform.position = Vector3.Lerp (transform.position, endPostion,
					Mathf.Clamp01 ((Time.realtimeSinceStartup - startTime) * moveSpeed));
				if (transform.position.y - endPostion.y < 0.005f) {
					transform.position = endPostion;
					enterMove = false;
				}
			}
		} else {
			// Input is handled only when the panel is not moving.
			base.Update ();
		}
	}

	protected override void handleInput () {
		base.handleInput ();
		buttonBehaviour (position, phase, buttons[0].buttonGUITexture, closeTouchDownMethod, closeTouchDragInMethod, closeTouchDragOutMethod, closeTouchUpMethod);

	}
}
