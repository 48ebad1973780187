/*
 * Runs the endless-mode results panel. Start reads the score, kill count and wave from
 * GameController. It records the kills for the selected stage, shows that stage's best wave, and
 * adds the money earned less the last wave's score. Each enable slides the panel down from y = 1,
 * past -0.05 and back to 0, and then stamps a result texture by shrinking it from scale 2 to 0
 * with a sound. Two buttons share the input: buttons[0] restarts the game and buttons[1] returns,
 * and both close the feature view first. While Platform reports a full-screen view, Escape closes
 * it and button input is skipped.
 */
using UnityEngine;

public class EndlessFinishButtonController : ButtonControll
{
	private ButtonControll.TouchDownMethod restartTouchDownMethod;
	private ButtonControll.TouchDragInMethod restartTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod restartTouchDragOutMethod;
	private ButtonControll.TouchUpMethod restartTouchUpMethod;
	
	private ButtonControll.TouchDownMethod nextTouchDownMethod;
	private ButtonControll.TouchDragInMethod nextTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod nextTouchDragOutMethod;
	private ButtonControll.TouchUpMethod nextTouchUpMethod;
	
	/// <summary>
	/// One flag per button, so dragging onto one button changes only its own look.
	/// </summary>
	private bool isRestartDragInArea = false;
	private bool isNextDragInArea = false;

	public GUITexture resultTexture;
	public GUIText bestWaveText;
	public GUIText curWaveText;
	public GUIText moneyText;
	public GUIText killText;

	private int money;

	private bool enterMove;
	private bool inverseMove;
	
	private float startTime;

	private bool showResult;

	private Vector3 startPosition = new Vector3(0.0f, 1.0f, 0.0f);
	private Vector3 middlePosition = new Vector3(0.0f, -0.05f, 0.0f);
	private Vector3 endPostion = Vector3.zero;
	private float moveSpeed = 3.0f;

	/// <summary>
	/// The result stamp starts at twice the base size and passes slightly below zero before
	/// settling at zero.
	/// </summary>
	private Vector3 startScale = new Vector3(2.0f, 2.0f, 1.0f);
	private Vector3 middleScale = new Vector3(-0.05f, -0.03f, 0.0f);
	private Vector3 endScale = Vector3.zero;
	private float scaleSpeed = 2.5f;

	private void restartTouchDown()
	{
		SetScaleAndColor(buttons[0]);
	}
	
	private void restartDragIn()
	{
		if(!isRestartDragInArea)
		{
			SetScaleAndColor(buttons[0]);
			isRestartDragInArea = true;
		}
	}
	
	private void restartDragOut()
	{
		if(isRestartDragInArea)
		{
			isRestartDragInArea = false;
			ResetScaleAndColor(buttons[0]);
		}
	}
	
	private void restartTouchUp()
	{
		isRestartDragInArea = false;
		ResetScaleAndColor(buttons[0]);
		AudioController.GetInstance().PlayButtonSound();
        Platform.CloseFeatureView();
		GameController.GetInstance().GameRestart();
	}

	private void nextTouchDown()
	{
		SetScaleAndColor(buttons[1]);
	}
	
	private void nextDragIn()
	{
		if(!isNextDragInArea)
		{
			SetScaleAndColor(buttons[1]);
			isNextDragInArea = true;
		}
	}
	
	private void nextDragOut()
	{
		if(isNextDragInArea)
		{
			isNextDragInArea = false;
			ResetScaleAndColor(buttons[1]);
		}
	}
	
	private void nextTouchUp()
	{
		isNextDragInArea = false;
		ResetScaleAndColor(buttons[1]);
		AudioController.GetInstance().PlayButtonSound();
        Platform.CloseFeatureView();
		GameController.GetInstance().GameReturn();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		transform.position = startPosition;
		startTime = Time.realtimeSinceStartup;
		enterMove = true;
		inverseMove = false;
	}
	
	protected override void Start()
	{
		base.Start();
		
		restartTouchDownMethod = new ButtonControll.TouchDownMethod(restartTouchDown);
		restartTouchDragInMethod = new ButtonControll.TouchDragInMethod(restartDragIn);
		restartTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(restartDragOut);
		restartTouchUpMethod = new ButtonControll.TouchUpMethod(restartTouchUp);
		
		nextTouchDownMethod = new ButtonControll.TouchDownMethod(nextTouchDown);
		nextTouchDragInMethod = new ButtonControll.TouchDragInMethod(nextDragIn);
		nextTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(nextDragOut);
		nextTouchUpMethod = new ButtonControll.TouchUpMethod(nextTouchUp);

		// The stamp stays hidden until the slide ends, and Update enables it then.
		resultTexture.enabled = false;
		resultTexture.transform.localScale = startScale;

		money = GameController.GetInstance().getScore;
		moneyText.text = money.ToString();
		killText.text = GameController.GetInstance().getKillCount.ToString();

		// The kills are stored for whichever endless stage was selected, but a best wave and a
		// report exist only for stages 0 and 1; other stages show "0".
		GlobalManager.SetEndlessKill(GlobalManager.selectedEndlessStage, GameController.GetInstance().getKillCount);

		if(GlobalManager.selectedEndlessStage == 0)
		{
			bestWaveText.text = GlobalManager.endless1BestWave.ToString ();
            Platform.EndlessWave1FlurrySend(GameController.GetInstance().getEndlessWave.ToString());
		}
		else if(GlobalManager.selectedEndlessStage == 1)
		{
			bestWaveText.text = GlobalManager.endless2BestWave.ToString ();
            Platform.EndlessWave2FlurrySend(GameController.GetInstance().getEndlessWave.ToString());
		}
		else
		{
			bestWaveText.text = "0";
		}

		curWaveText.text = GameController.GetInstance().getEndlessWave.ToString();

		// Only the part of the score after the last wave is added. For example, a score of 500
		// with a last-wave score of 120 adds 380.
		GlobalManager.ChangeMoney(money - GameController.GetInstance().getLastWaveScore);

        Platform.ShowFeatureView(2);
		GlobalManager.finishTimes++;
		// Every third finish tries a full-screen view. For example, the count goes 2 to 3, and if
		// nothing is ready it drops back to 2, so the next finish tries again.
		if(GlobalManager.finishTimes % 3 == 0)
		{
			if(Platform.IsFullScreenReady())
			{
				Platform.ShowFullScreen();
			}
			else
			{
				GlobalManager.finishTimes--;
			}
		}
	}
	
	protected override void Update() 
	{
		if(Platform.isFullScreenShowing)
		{	
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				Platform.CloseFullScreen();
			}
		}

		// This override skips base.Update, so input here does not depend on canTouchButton, and it
		// is handled even while the panel is still sliding.
		if(!Platform.isFullScreenShowing)
		{
			handleInput();
		}

		if(enterMove)
		{
			if(!inverseMove)
			{
				// t reaches 1 after 1 / moveSpeed, about 0.33 s, so each leg lands on its target
				// by then at the latest.
				transform.position = Vector3.Lerp(transform.position, middlePosition, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
				// Moving downward, the panel counts as arrived within 0.01 above -0.05.
				if(transform.position.y - middlePosition.y < 0.01f)
				{
					transform.position = middlePosition;
					inverseMove = true;
					startTime = Time.realtimeSinceStartup;
				}	
			}
			else
			{
				transform.position = Vector3.Lerp(transform.position, endPostion, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
				if(endPostion.y - transform.position.y < 0.005f)
				{
					transform.position = endPostion;
					enterMove = false;
					startTime = Time.realtimeSinceStartup;
					showResult = true;
					inverseMove = false;
				}	
			}
			
			return;
		}
		
		if(showResult)
		{
			// Enabling the stamp and playing its sound once marks the start of the stamp
			// animation.
			if(!resultTexture.enabled)
			{
				resultTexture.enabled = true;
				AudioController.GetInstance().PlayCustomSound(0, false);
			}
			
			if(!inverseMove)
			{
				resultTexture.transform.localScale = Vector3.Lerp(resultTexture.transform.localScale, middleScale, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * scaleSpeed));
				// The first leg ends within 0.01 of -0.05 on the x axis; the y axis snaps to -0.03
				// at the same time.
				if(resultTexture.transform.localScale.x - middleScale.x < 0.01f)
				{
					resultTexture.transform.localScale = middleScale;
					inverseMove = true;
					startTime = Time.realtimeSinceStartup;
				}	
			}
			else
			{
				resultTexture.transform.localScale = Vector3.Lerp(resultTexture.transform.localScale, endScale, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * scaleSpeed));
				if(endScale.x - resultTexture.transform.localScale.x < 0.005f)
				{
					resultTexture.transform.localScale = endScale;
					showResult = false;
					startTime = Time.realtimeSinceStartup;
				}	
			}

			return;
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
		
		//Handler button
		buttonBehaviour(position, phase, buttons[0].buttonGUITexture, restartTouchDownMethod, restartTouchDragInMethod, restartTouchDragOutMethod, restartTouchUpMethod);
		// Both buttons get the same position and phase, so a touch outside either one triggers
		// that button's drag-out handler.
		buttonBehaviour(position, phase, buttons[1].buttonGUITexture, nextTouchDownMethod, nextTouchDragInMethod, nextTouchDragOutMethod, nextTouchUpMethod);	
	}
}
