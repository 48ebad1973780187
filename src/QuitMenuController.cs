/*
 * Runs a three-button quit menu: confirm moves to the QuitGame state, more games calls
 * Platform.ShowMoreGames, and cancel returns to Main. Start builds the touch delegates and records
 * two layouts: each button's pixelInset as placed, and a copy with y fixed at 20 px scaled to the
 * screen height. It then applies one layout, based on Platform.IsFullScreenReady, together with
 * the matching title position. SetLayout reapplies that choice later, but only after Start has
 * filled the rects.
 */
using UnityEngine;

public class QuitMenuController : ButtonControll {
	
	#region Touch Delegates.
	private ButtonControll.TouchDownMethod	confirmTouchDownMethod;
	
	private ButtonControll.TouchDragInMethod confirmTouchDragInMethod;
	
	private ButtonControll.TouchDragOutMethod confirmTouchDragOutMethod;
	
	private ButtonControll.TouchUpMethod confirmTouchUpMethod;
	
	
		private ButtonControll.TouchDownMethod cancelTouchDownMethod;
	
	private ButtonControll.TouchDragInMethod cancelTouchDragInMethod;
	
	private ButtonControll.TouchDragOutMethod cancelTouchDragOutMethod;
	
	private ButtonControll.TouchUpMethod cancelTouchUpMethod;
	
		private ButtonControll.TouchDownMethod moreGameTouchDownMethod;
	
	private ButtonControll.TouchDragInMethod moreGameTouchDragInMethod;
	
	private ButtonControll.TouchDragOutMethod moreGameTouchDragOutMethod;
	
	private ButtonControll.TouchUpMethod moreGameTouchUpMethod;
	
	#endregion
	
	private bool isConfirmDragInArea;
	
	private bool isMoreGameDragInArea;
	
	private bool isCancelDragInArea;
	
	public Transform title;
	
	/// <summary>
	/// Title positions matching normalRect and adRect; they differ only in y (0.75 versus 0.94).
	/// </summary>
	private Vector3 normalPos = new Vector3(0.341f,0.75f,3f);
	
	private Vector3 adPos = new Vector3(0.341f,0.94f,3f);
	
	/// <summary>
	/// Filled in Start from the buttons' own insets; these arrays are null until Start has run.
	/// </summary>
	private Rect[] normalRect;
	
	private Rect[] adRect;
	
	/// <summary>
	/// Set at the end of Start; SetLayout checks it so it never reads the null arrays.
	/// </summary>
	private bool isStartReady = false;
	
	#region Touch Methods.
	void confirmTouchDown()
	{
		SetScaleAndColor(buttons[0]);
	}
	
	void confirmDragIn()
	{
		if( !isConfirmDragInArea )
		{
			isConfirmDragInArea = true;	
		
			SetScaleAndColor(buttons[0]);
		}
	}
	
	void confirmDragOut()
	{
		if( isConfirmDragInArea )
		{
			isConfirmDragInArea = false;
			
			ResetScaleAndColor(buttons[0]);
		}
	}
	
	/// <summary>
	/// Unlike the other menus, these buttons have no lock check: a release always acts.
	/// </summary>
	void confirmTouchUp()
	{
		isConfirmDragInArea = false;
		
		ResetScaleAndColor(buttons[0]);
		
		UIController.GetInstance().PlayButtonSound();
		
		UIController.GetInstance().ChangeState(UIState.QuitGame);
	}
	
	void moreGameTouchDown()
	{
		SetScaleAndColor(buttons[1]);
	}
	
	void moreGameDragIn()
	{
		if( !isMoreGameDragInArea )
		{
			isMoreGameDragInArea = true;	
		
			SetScaleAndColor(buttons[1]);
		}
	}
	
	void moreGameDragOut()
	{
		if( isMoreGameDragInArea )
		{
			isMoreGameDragInArea = false;
			
			ResetScaleAndColor(buttons[1]);
		}
	}
	
	void moreGameTouchUp()
	{
		isMoreGameDragInArea = false;
		
		ResetScaleAndColor(buttons[1]);
		
		UIController.GetInstance().PlayButtonSound();
		
		Platform.ShowMoreGames();
	}

	void cancelTouchDown()
	{
		SetScaleAndColor(buttons[2]);
	}
	
	void cancelDragIn()
	{
		if( !isCancelDragInArea )
		{
			isCancelDragInArea = true;	
		
			SetScaleAndColor(buttons[2]);
		}
	}
	
	void cancelDragOut()
	{
		if( isCancelDragInArea )
		{
			isCancelDragInArea = false;
			
			ResetScaleAndColor(buttons[2]);
		}
	}
	
	/// <summary>
	/// Switches to Main before playing the sound and resetting the button's look.
	/// </summary>
	void cancelTouchUp()
	{
		isCancelDragInArea = false;
		
		UIController.GetInstance().ChangeState(UIState.Main);
		
		UIController.GetInstance().PlayButtonSound();
		
		ResetScaleAndColor(buttons[2]);
	}
	#endregion
	
	protected override void Start()
	{
		base.Start();

		confirmTouchDownMethod = new ButtonControll.TouchDownMethod(confirmTouchDown);
		
		confirmTouchDragInMethod = new ButtonControll.TouchDragInMethod(confirmDragIn);
		
		confirmTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(confirmDragOut);
		
		confirmTouchUpMethod = new ButtonControll.TouchUpMethod(confirmTouchUp);
		
		
			cancelTouchDownMethod = new ButtonControll.TouchDownMethod(cancelTouchDown);
		
		cancelTouchDragInMethod = new ButtonControll.TouchDragInMethod(cancelDragIn);
		
		cancelTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(cancelDragOut);
		
		cancelTouchUpMethod = new ButtonControll.TouchUpMethod(cancelTouchUp);
		
		
		moreGameTouchDownMethod = new ButtonControll.TouchDownMethod(moreGameTouchDown);
		
		moreGameTouchDragInMethod = new ButtonControll.TouchDragInMethod(moreGameDragIn);
		
		moreGameTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(moreGameDragOut);
		
		moreGameTouchUpMethod = new ButtonControll.TouchUpMethod(moreGameTouchUp);

		normalRect = new Rect[3];
		
		adRect = new Rect[3];
		
		// The loop expects buttons to hold at least three entries: confirm, more games, cancel.
		for(int count=0;count<3;count++)
		{
			normalRect[count] = buttons[count].buttonGUITexture.pixelInset;
			
			// Keeps each button's x, width and height but moves it near the bottom: 20 px on a
			// 480-high design, so 40 px on a 960-high screen.
			adRect[count] = new Rect(
				normalRect[count].x,
				20 * Screen.height/480f,
				normalRect[count].width,
				normalRect[count].height
				);
		}
		
		
		// Matches the layout SetLayout applies, so the first display already fits the current
		// IsFullScreenReady result.
		if(Platform.IsFullScreenReady())
		{
			title.position = adPos;
			
			for(int count=0;count<3;count++)
			{
				buttons[count].buttonGUITexture.pixelInset = adRect[count];
			}
		}
		else
		{
			title.position = normalPos;
			
			for(int count=0;count<3;count++)
			{
				buttons[count].buttonGUITexture.pixelInset = normalRect[count];
			}
		}
		
		isStartReady = true;
	}
	
	protected override void handleInput()
	{
		base.handleInput();
		
		#region Handle Touch.
		
			buttonBehaviour(
			position,
			phase,
			buttons[0].buttonGUITexture,
			confirmTouchDownMethod,
			confirmTouchDragInMethod,
			confirmTouchDragOutMethod,
			confirmTouchUpMethod
		);
		
		buttonBehaviour(
			position,
			phase,
			buttons[1].buttonGUITexture,
			moreGameTouchDownMethod,
			moreGameTouchDragInMethod,
			moreGameTouchDragOutMethod,
			moreGameTouchUpMethod
		);
		
		
			buttonBehaviour(
			position,
			phase,
			buttons[2].buttonGUITexture,
			cancelTouchDownMethod,
			cancelTouchDragInMethod,
			cancelTouchDragOutMethod,
			cancelTouchUpMethod
		);
		
		#endregion
	}
	
	/// <summary>
	/// Called from outside to switch between the two layouts; it does nothing before Start has run.
	/// </summary>
	public void SetLayout()
	{
		if(!isStartReady)
		{
			return;
		}
		
		if(Platform.IsFullScreenReady())
		{
			title.position = adPos;
			
			for(int count=0;count<3;count++)
			{
				buttons[count].buttonGUITexture.pixelInset = adRect[count];
			}
		}
		else
		{
			title.position = normalPos;
			
			for(int count=0;count<3;count++)
			{
				buttons[count].buttonGUITexture.pixelInset = normalRect[count];
			}
		}
	}
}
