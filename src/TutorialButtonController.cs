/*
 * Drives the tutorial panel's entry animation and its three buttons. When enabled, the panel jumps
 * to y = -1, eases up past its rest spot to y = 0.03 and then settles at y = 0, and base.Update is
 * not called until that motion ends. After that, each frame reads tutorialSlider.curPage to grey
 * out the previous button on page 0 and the next button on page 1, and handleInput only passes
 * touches to buttons that are not greyed. Previous and next ask tutorialSlider to slide, and close
 * switches the UI to the Options state.
 */
using UnityEngine;

public class TutorialButtonController : ButtonControll
{
    private TouchDownMethod previousLevelTouchDownMethod;
    private TouchUpMethod previousLevelTouchUpMethod;
    private TouchDragInMethod previousLevelTouchDragInMethod;
    private TouchDragOutMethod previousLevelTouchDragOutMethod;

    private TouchDownMethod succeedLevelTouchDownMethod;
    private TouchUpMethod succeedLevelTouchUpMethod;
    private TouchDragInMethod succeedLevelTouchDragInMethod;
    private TouchDragOutMethod succeedLevelTouchDragOutMethod;

    private TouchDownMethod closeTouchDownMethod;
    private TouchUpMethod closeTouchUpMethod;
    private TouchDragInMethod closeTouchDragInMethod;
    private TouchDragOutMethod closeTouchDragOutMethod;

    /// <summary>
    /// Each flag is true while a dragged-in touch is over that button, so a drag-in highlights the
    /// button once and a drag-out resets it only if it was highlighted.
    /// </summary>
    private bool isPreviousLevelDragInArea;
    private bool isSucceedLevelDragInArea;
    private bool isCloseDragInArea;

    public TutorialSlider tutorialSlider;

    /// <summary>
    /// The entry path starts below the view, overshoots slightly above the rest spot, then settles
    /// at zero.
    /// </summary>
    private Vector3 startPosition = new Vector3(0, -1f, 0);
    private Vector3 middlePosition = new Vector3(0, 0.03f, 0);
    private Vector3 endPostion = Vector3.zero;

    private float moveSpeed = 2f;

    private bool enterMove = false;
    private bool inverseMove = false;
    private float startTime;

    /// <summary>
    /// These flags track whether the previous and next buttons accept touches; Update flips them
    /// from the slider's page and greys the matching button.
    /// </summary>
    private bool canTouchPrevious;
    private bool canTouchSuccess;

    void previousLevelTouchDown()
    {
        SetScaleAndColor(buttons[0]);
    }

    void previousLevelDragIn()
    {
        if (!isPreviousLevelDragInArea)
        {
            isPreviousLevelDragInArea = true;
            SetScaleAndColor(buttons[0]);
        }
    }

    void previousLevelDragOut()
    {
        if (isPreviousLevelDragInArea)
        {
            isPreviousLevelDragInArea = false;
            ResetScaleAndColor(buttons[0]);
        }
    }

    void previousLevelTouchUp()
    {
        // Cleared so that a later drag back in highlights the button again.
        isPreviousLevelDragInArea = false;
        UIController.GetInstance().PlaySlashSound();
        ResetScaleAndColor(buttons[0]);
        tutorialSlider.Slide(false);
    }
    void succeedLevelTouchDown()
    {
        SetScaleAndColor(buttons[1]);
    }

    void succeedLevelDragIn()
    {
        if (!isSucceedLevelDragInArea)
        {
            isSucceedLevelDragInArea = true;
            SetScaleAndColor(buttons[1]);
        }
    }

    void succeedLevelDragOut()
    {
        if (isSucceedLevelDragInArea)
        {
            isSucceedLevelDragInArea = false;
            ResetScaleAndColor(buttons[1]);
        }
    }

    void succeedLevelTouchUp()
    {
        isSucceedLevelDragInArea = false;
        UIController.GetInstance().PlaySlashSound();
        ResetScaleAndColor(buttons[1]);
        tutorialSlider.Slide(true);
    }

    void closeTouchDown()
    {
        SetScaleAndColor(buttons[2]);
    }

    void closeDragIn()
    {
        if (!isCloseDragInArea)
        {
            isCloseDragInArea = true;
            SetScaleAndColor(buttons[2]);
        }
    }

    void closeDragOut()
    {
        if (isCloseDragInArea)
        {
            isCloseDragInArea = false;
            ResetScaleAndColor(buttons[2]);
        }
    }

    void closeTouchUp()
    {
        isCloseDragInArea = false;
        UIController.GetInstance().PlayButtonSound();
        ResetScaleAndColor(buttons[2]);
        UIController.GetInstance().ChangeState(UIState.Options);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        transform.position = startPosition;
        // Time.realtimeSinceStartup keeps the motion running even while Time.timeScale is zero.
        startTime = Time.realtimeSinceStartup;
        enterMove = true;
        inverseMove = false;
        // Matches page 0, where previous is greyed and next is live; Update then keeps both in
        // step with the slider.
        canTouchPrevious = false;
        canTouchSuccess = true;
        SetDark(buttons[0]);
    }

    protected override void Start()
    {
        base.Start();

        // The delegates are built once here and reused on every handleInput call.
        previousLevelTouchDownMethod = new TouchDownMethod(previousLevelTouchDown);
        previousLevelTouchDragInMethod = new TouchDragInMethod(previousLevelDragIn);
        previousLevelTouchDragOutMethod = new TouchDragOutMethod(previousLevelDragOut);
        previousLevelTouchUpMethod = new TouchUpMethod(previousLevelTouchUp);

        succeedLevelTouchDownMethod = new TouchDownMethod(succeedLevelTouchDown);
        succeedLevelTouchDragInMethod = new TouchDragInMethod(succeedLevelDragIn);
        succeedLevelTouchDragOutMethod = new TouchDragOutMethod(succeedLevelDragOut);
        succeedLevelTouchUpMethod = new TouchUpMethod(succeedLevelTouchUp);

        closeTouchDownMethod = new TouchDownMethod(closeTouchDown);
        closeTouchDragInMethod = new TouchDragInMethod(closeDragIn);
        closeTouchDragOutMethod = new TouchDragOutMethod(closeDragOut);
        closeTouchUpMethod = new TouchUpMethod(closeTouchUp);
    }

    protected override void Update()
    {
        if (enterMove)
        {
            if (!inverseMove)
            {
                // Lerps from the current position, so the motion eases out; with moveSpeed 2, t
                // reaches 1 at 0.5 s after startTime, which puts the panel on the target by then
                // at the latest.
                transform.position = Vector3.Lerp(transform.position, middlePosition, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));

                // Rising from y = -1, the panel snaps once it is within 0.005 below 0.03, then the
                // clock restarts for the drop to zero.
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

                // Coming down from 0.03, the motion ends once the panel is less than 0.005 above
                // zero.
                if (transform.position.y - endPostion.y < 0.005f)
                {
                    transform.position = endPostion;
                    enterMove = false;
                }
            }
        }
        else
        {
            // The flags change only when the page changes, so SetDark and ResetDark run once per
            // transition rather than every frame.
            if (tutorialSlider.curPage == 0 && canTouchPrevious)
            {
                canTouchPrevious = false;
                SetDark(buttons[0]);
            }
            else if (tutorialSlider.curPage != 0 && !canTouchPrevious)
            {
                canTouchPrevious = true;
                ResetDark(buttons[0]);
            }
            if (tutorialSlider.curPage == TutorialSlider.maxPage && canTouchSuccess)
            {
                canTouchSuccess = false;
                SetDark(buttons[1]);
            }
            else if (tutorialSlider.curPage != TutorialSlider.maxPage && !canTouchSuccess)
            {
                canTouchSuccess = true;
                ResetDark(buttons[1]);
            }
            // base.Update is skipped for the whole entry motion.
            base.Update();
        }
    }

    protected override void handleInput()
    {
        base.handleInput();

        // A greyed button gets no touch handling at all, so its callbacks cannot fire.
        if (canTouchPrevious)
        {
            buttonBehaviour(position, phase,
            buttons[0].buttonGUITexture,
            previousLevelTouchDownMethod,
            previousLevelTouchDragInMethod,
            previousLevelTouchDragOutMethod,
            previousLevelTouchUpMethod);
        }
        
        if (canTouchSuccess)
        {
            buttonBehaviour(position, phase,
            buttons[1].buttonGUITexture,
            succeedLevelTouchDownMethod,
            succeedLevelTouchDragInMethod,
            succeedLevelTouchDragOutMethod,
            succeedLevelTouchUpMethod);
        }
        // Close is always live.
        buttonBehaviour(position, phase,
            buttons[2].buttonGUITexture,
            closeTouchDownMethod,
            closeTouchDragInMethod,
            closeTouchDragOutMethod,
            closeTouchUpMethod);
    }
}
