/*
 * Runs the credits panel. Each enable puts it at y = -1, slides it up past its resting place to y
 * = 0.03 and then back down to 0; only after that does Update pass frames to the base class for
 * input. Input drives the single close button in buttons[0] through the four delegates built in
 * Start, and releasing on it switches the UI to the Options state. Timing uses
 * Time.realtimeSinceStartup, which keeps running while Time.timeScale is 0.
 */
using UnityEngine;

/// <summary>
/// Credits menu button handler.
/// </summary>
public class CreditsButtonController : ButtonControll
{
    private ButtonControll.TouchDownMethod closeTouchDownMethod;
    private ButtonControll.TouchDragInMethod closeTouchDragInMethod;
    private ButtonControll.TouchDragOutMethod closeTouchDragOutMethod;
    private ButtonControll.TouchUpMethod closeTouchUpMethod;

    /// <summary>
    /// Set once a drag enters the close button, so the drag handlers change its look only on the
    /// frame the touch crosses the edge.
    /// </summary>
    private bool isCloseDragInArea;

    private bool enterMove;
    private bool inverseMove;
    private float startTime;

	private Vector3 startPosition = new Vector3(0.0f, -1.0f, 0.0f);
    private Vector3 middlePosition = new Vector3(0.0f, 0.03f, 0.0f);
    private Vector3 endPostion = Vector3.zero;
    private float moveSpeed = 2.0f;

    private void closeTouchDown()
    {
        SetScaleAndColor(buttons[0]);
    }

    private void closeDragIn()
    {
        if (!isCloseDragInArea)
        {
            isCloseDragInArea = true;
            SetScaleAndColor(buttons[0]);
        }
    }

    /// <summary>
    /// buttonBehaviour calls this on every frame the position lies outside the button, including
    /// idle frames, which report (-1,-1); the flag lets only the first such call reset the look.
    /// </summary>
    private void closeDragOut()
    {
        if (isCloseDragInArea)
        {
            isCloseDragInArea = false;
            ResetScaleAndColor(buttons[0]);
        }
    }

    private void closeTouchUp()
    {
        isCloseDragInArea = false;
        UIController.GetInstance().PlayButtonSound();
        ResetScaleAndColor(buttons[0]);

        UIController.GetInstance().ChangeState(UIState.Options);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

		transform.position = startPosition;
		// Both legs of the slide measure their progress from this moment.
		startTime = Time.realtimeSinceStartup;
		enterMove = true;
		inverseMove = false;
    }

    protected override void Start()
    {
        base.Start();

        closeTouchDownMethod = new ButtonControll.TouchDownMethod(closeTouchDown);
        closeTouchDragInMethod = new ButtonControll.TouchDragInMethod(closeDragIn);
        closeTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(closeDragOut);
        closeTouchUpMethod = new ButtonControll.TouchUpMethod(closeTouchUp);
    }

    protected override void Update()
    {
        if (enterMove)
        {
            if (!inverseMove)
            {
                // t grows with elapsed time and reaches 1 after 1 / moveSpeed = 0.5 s, so the
                // panel eases toward the target and lands on it by then at the latest.
                transform.position = Vector3.Lerp(transform.position, middlePosition, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
                // Counts as arrived within 0.005 below the target; snapping and restarting the
                // clock begins the settle-back leg.
                if (middlePosition.y - transform.position.y < 0.005f)
                {
                    transform.position = middlePosition;
                    inverseMove = true;
                    startTime = Time.realtimeSinceStartup;
                }
            }
            else
            {
				transform.position = Vector3.Lerp(transform.position, endPostion, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
                if (transform.position.y - endPostion.y < 0.005f)
                {
					transform.position = endPostion;
					enterMove = false;
                }
            }
        }
        else
        {
            // Input, including the canTouchButton check, is skipped until the entry slide has
            // finished.
            base.Update();
        }
    }

    /// <summary>
    /// Handles the input from player (Cross-platform).
    /// phase 0: none
    /// phase 1: touch down
    /// phase 2: touch drag
    /// phase 3: touch up
    /// </summary>
    protected override void handleInput()
    {
        base.handleInput();
        
        //Handler close button
        buttonBehaviour(position, phase, buttons[0].buttonGUITexture, closeTouchDownMethod, closeTouchDragInMethod, closeTouchDragOutMethod, closeTouchUpMethod);

    }

}
