/*
 * Shows the daily bonus panel. On its first Start it darkens the days not yet reached, awards the
 * bonus for the current login day and hides that day's check mark. Each enable slides the panel up
 * from y = -1, past 0.04 and back to 0; it then pops the check mark by shrinking it from scale 1
 * through -0.01 to 0. Only after both animations does Update accept Escape or the close button in
 * buttons[0], and both of these go back to the Main state with the button sound. The animations
 * run on Time.time, which follows scaled game time.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// DailyBonusMenu button handler.
/// </summary>
public class DailyBonusMenu : ButtonControll
{
    private ButtonControll.TouchDownMethod closeTouchDownMethod;
    private ButtonControll.TouchDragInMethod closeTouchDragInMethod;
    private ButtonControll.TouchDragOutMethod closeTouchDragOutMethod;
    private ButtonControll.TouchUpMethod closeTouchUpMethod;

    private bool isCloseDragInArea;

	/// <summary>
	/// Array to store all days daily bonus info.
	/// </summary>
	public List<DailyBonusController> dailyBonus;

    public GUITexture backgroundTexture;

	public UIState lastState;

	private int index = 0;
	
	private bool enterMove;
	private bool inverseMove;

	private float startTime;

	private Transform checkTr;
	private bool showCheck = false;

	private Vector3 startPostion = new Vector3(0.0f, -1.0f, 0.0f);
	private Vector3 middlePosition = new Vector3(0.0f, 0.04f, 0.0f);
	private Vector3 endPosition = Vector3.zero;
	private float moveSpeed = 1.0f;

	private Vector3 startSize = new Vector3(1.0f, 1.0f, 0.0f);
	/// <summary>
	/// The check's scale passes just below zero and then settles at zero, giving a small overshoot
	/// at the end of the pop.
	/// </summary>
	private Vector3 middleSize = new Vector3(-0.01f, -0.01f, 0.0f);
	private Vector3 endSize = Vector3.zero;
	private float scaleSpeed = 3.0f;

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
        ResetScaleAndColor(buttons[0]);

        UIController.GetInstance().ChangeState(UIState.Main);
        UIController.GetInstance().PlayButtonSound();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

		transform.position = startPostion;
		enterMove = true;
		inverseMove = false;

		startTime = Time.time;

		// A re-enable replays the slide and the check pop, but Start does not run again, so no
		// second bonus is awarded.
		showCheck = false;
    }
	
	protected override void Start ()
	{
		base.Start();
		
        closeTouchDownMethod = new ButtonControll.TouchDownMethod(closeTouchDown);
        closeTouchDragInMethod = new ButtonControll.TouchDragInMethod(closeDragIn);
        closeTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(closeDragOut);
        closeTouchUpMethod = new ButtonControll.TouchUpMethod(closeTouchUp);

		// Days after the current one stay dark. For example, with continousLoginDays = 2 and seven
		// entries, indices 3 to 6 are darkened and index 2 is the day awarded below.
		for(int i = GlobalManager.continousLoginDays + 1; i < dailyBonus.Count; ++i)
		{
			dailyBonus[i].SetDark();
		}
		
		// Once the login count reaches the list length, no entry gets its bonus here.
		if(GlobalManager.continousLoginDays < dailyBonus.Count)
		{
			dailyBonus[GlobalManager.continousLoginDays].AddDailyBonus();
		}
		
		// Past the last day the check goes on the last one.
		int checkDay = Mathf.Min(GlobalManager.continousLoginDays, dailyBonus.Count - 1);
		// The check starts hidden, and the pop animation in Update turns it back on after the
		// slide ends.
		dailyBonus[checkDay].check.enabled = false;
		checkTr = dailyBonus[checkDay].check.transform;

		GlobalManager.needShowDailyBounus = false;
	}
	
	protected override void Update ()
	{
		if(enterMove)
		{
			if(!inverseMove)
			{
				// Each frame eases from the current position, with t reaching 1 after 1 /
				// moveSpeed = 1 s of game time.
				transform.localPosition = Vector3.Lerp(transform.localPosition, middlePosition, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
				if(middlePosition.y - transform.position.y < 0.01f)
				{
					inverseMove = true;
					transform.localPosition = middlePosition;
					startTime = Time.time;
				}	
			}
			else
			{
				transform.localPosition = Vector3.Lerp(transform.localPosition, endPosition, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
				if(transform.position.y - endPosition.y < 0.005f)
				{
					inverseMove = false;
					enterMove = false;
					transform.localPosition = endPosition;
					showCheck = true;
					startTime = Time.time;
					// The check restarts at full size before it shrinks, and the shared
					// inverseMove flag is reset so the pop begins with its first leg.
					checkTr.localScale = startSize;
					checkTr.guiTexture.enabled = true;
				}	
			}

			return;
		}
		
		if(showCheck)
		{	
			if(!inverseMove)
			{
				checkTr.localScale = Vector3.Lerp(checkTr.localScale, middleSize, Mathf.Clamp01((Time.time - startTime) * scaleSpeed));
				// The first leg ends once the scale is within 0.005 of -0.01.
				if(checkTr.localScale.x - middleSize.x < 0.005f)
				{
					inverseMove = true;
					checkTr.localScale = middleSize;
					startTime = Time.time;
				}	
			}
			else
			{
				checkTr.localScale = Vector3.Lerp(checkTr.localScale, endSize, Mathf.Clamp01((Time.time - startTime) * scaleSpeed));
				if(endSize.x - checkTr.localScale.x < 0.005f)
				{
					inverseMove = false;
					showCheck = false;
					checkTr.localScale = endSize;
				}	
			}
			
			return;
		}
		
		// This check comes before base.Update, so Escape works even when canTouchButton is false.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
            UIController.GetInstance().ChangeState(UIState.Main);
            UIController.GetInstance().PlayButtonSound();
			return;
		}

		base.Update();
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

	/// <summary>
	/// Drops the panel's reference to its background texture.
	/// </summary>
	public void UnloadResource()
    {
        backgroundTexture.texture = null;
    }
}
