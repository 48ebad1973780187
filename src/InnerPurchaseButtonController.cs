/// <summary>
/// Drives the in-app purchase panel. When enabled, the panel slides up from below, overshoots
/// slightly and settles at the origin, and Update hands control to the base class only after that
/// animation ends. handleInput passes each of seven GUI textures in buttons, with its four touch
/// delegates, to buttonBehaviour. Buttons 0 to 5 pair by index with moneyTypeSwitcherArray and
/// forward a touch-up to that switcher's AddMoney, while buttons[6] returns the UI to lastState.
/// ChangeMoneyType swaps the title artwork and pushes the currency choice to every switcher, and
/// Initialize forwards texture loading to them.
/// </summary>
public class InnerPurchaseButtonController : ButtonControll
{
	public UnityEngine.GUITexture background;
	public UnityEngine.GUITexture title;
	
	/// <summary>
	/// ChangeMoneyType shows index 0 for the dollar type and index 1 for the jewel type, so this
	/// array needs at least two entries.
	/// </summary>
	public UnityEngine.Texture2D[] titleTexture;
	
	/// <summary>
	/// Entry n is the switcher whose AddMoney runs when buttons[n] is released, for n from 0 to 5.
	/// ChangeMoneyType and Initialize walk the whole array.
	/// </summary>
	public InnerPurchaseMoneyTypeSwitcher[] moneyTypeSwitcherArray;
	
	//Touch methods
	TouchDownMethod addMoney0TouchDownMethod;
	/// <summary>
	/// These delegates are null until Start wraps the handlers. handleInput then passes the same
	/// instances to buttonBehaviour every frame.
	/// </summary>
	TouchDragInMethod addMoney0TouchDragInMethod;
	TouchDragOutMethod addMoney0TouchDragOutMethod;
	TouchUpMethod addMoney0TouchUpMethod;
	
	TouchDownMethod addMoney1TouchDownMethod;
	TouchDragInMethod addMoney1TouchDragInMethod;
	TouchDragOutMethod addMoney1TouchDragOutMethod;
	TouchUpMethod addMoney1TouchUpMethod;
	
	TouchDownMethod addMoney2TouchDownMethod;
	TouchDragInMethod addMoney2TouchDragInMethod;
	TouchDragOutMethod addMoney2TouchDragOutMethod;
	TouchUpMethod addMoney2TouchUpMethod;
	
	TouchDownMethod addMoney3TouchDownMethod;
	TouchDragInMethod addMoney3TouchDragInMethod;
	TouchDragOutMethod addMoney3TouchDragOutMethod;
	TouchUpMethod addMoney3TouchUpMethod;
	
	TouchDownMethod addMoney4TouchDownMethod;
	TouchDragInMethod addMoney4TouchDragInMethod;
	TouchDragOutMethod addMoney4TouchDragOutMethod;
	TouchUpMethod addMoney4TouchUpMethod;
	
	TouchDownMethod addMoney5TouchDownMethod;
	TouchDragInMethod addMoney5TouchDragInMethod;
	TouchDragOutMethod addMoney5TouchDragOutMethod;
	TouchUpMethod addMoney5TouchUpMethod;

	TouchDownMethod closeTouchDownMethod; 
	TouchDragInMethod closeTouchDragInMethod;
	TouchDragOutMethod closeTouchDragOutMethod;
	TouchUpMethod closeTouchUpMethod;
	
	/// <summary>
	/// The close button passes this value to ChangeState. It starts as UIState.Shop and, being
	/// public, other code can change it.
	/// </summary>
	public UIState lastState = UIState.Shop;
	
	//For changing money type
	UnityEngine.Rect dollarTitleRect = new UnityEngine.Rect(329,341,152,37);
	/// <summary>
	/// Both title rects are given in an 800x480 reference layout, and RescaleRect converts them to
	/// the real screen size once, guarded by rescaled.
	/// </summary>
	UnityEngine.Rect jewelTitleRect = new UnityEngine.Rect(285,341,234,37);
	bool rescaled = false;
	
	/// <summary>
	/// Each flag records that a drag-in has already called SetLight on its button. Repeated drag-in
	/// events therefore act once, drag-out calls ResetDark only when the flag is set, and touch-up
	/// clears it.
	/// </summary>
	bool isAddMoney0DragInArea = false;
	bool isAddMoney1DragInArea = false;
	bool isAddMoney2DragInArea = false;
	bool isAddMoney3DragInArea = false;
	bool isAddMoney4DragInArea = false;
	bool isAddMoney5DragInArea = false;
	bool isCloseDragInArea = false;
	
	/// <summary>
	/// Entry animation path: the panel starts one unit below the origin, rises to a point slightly
	/// above it, then drops back to endPosition.
	/// </summary>
	UnityEngine.Vector3 startPostion = new UnityEngine.Vector3(0,-1,0);
	UnityEngine.Vector3 middlePosition = new UnityEngine.Vector3(0,0.04F,0);
	UnityEngine.Vector3 endPosition = UnityEngine.Vector3.zero;
	
	/// <summary>
	/// Multiplies elapsed time in the Lerp factor, so on each leg the factor reaches 1 after 0.5
	/// seconds.
	/// </summary>
	float moveSpeed = 2.0F;
	/// <summary>
	/// enterMove is true while the entry animation runs, inverseMove selects its second, downward
	/// leg, and startTime is when the current leg began.
	/// </summary>
	bool enterMove = false;
	bool inverseMove = false;
	float startTime = 0.0F;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		// Resetting these fields here makes the slide-in replay every time the panel is enabled,
		// and base.Update is skipped until the slide finishes.
		transform.position = startPostion;
		enterMove = true;
		inverseMove = false;
		startTime = UnityEngine.Time.time;
	}

	protected override void Start()
	{
		base.Start();
		
		// Each handler is wrapped once here, and handleInput reuses these delegate instances every
		// frame.
		addMoney0TouchDownMethod=new TouchDownMethod(addMoney0TouchDown);
		addMoney0TouchDragInMethod=new TouchDragInMethod(addMoney0DragIn);
		addMoney0TouchDragOutMethod=new TouchDragOutMethod(addMoney0DragOut);
		addMoney0TouchUpMethod=new TouchUpMethod(addMoney0TouchUp);
		
		addMoney1TouchDownMethod=new TouchDownMethod(addMoney1TouchDown);
		addMoney1TouchDragInMethod=new TouchDragInMethod(addMoney1DragIn);
		addMoney1TouchDragOutMethod=new TouchDragOutMethod(addMoney1DragOut);
		addMoney1TouchUpMethod=new TouchUpMethod(addMoney1TouchUp);
		
		addMoney2TouchDownMethod=new TouchDownMethod(addMoney2TouchDown);
		addMoney2TouchDragInMethod=new TouchDragInMethod(addMoney2DragIn);
		addMoney2TouchDragOutMethod=new TouchDragOutMethod(addMoney2DragOut);
		addMoney2TouchUpMethod=new TouchUpMethod(addMoney2TouchUp);
		
		addMoney3TouchDownMethod=new TouchDownMethod(addMoney3TouchDown);
		addMoney3TouchDragInMethod=new TouchDragInMethod(addMoney3DragIn);
		addMoney3TouchDragOutMethod=new TouchDragOutMethod(addMoney3DragOut);
		addMoney3TouchUpMethod=new TouchUpMethod(addMoney3TouchUp);
		
		addMoney4TouchDownMethod=new TouchDownMethod(addMoney4TouchDown);
		addMoney4TouchDragInMethod=new TouchDragInMethod(addMoney4DragIn);
		addMoney4TouchDragOutMethod=new TouchDragOutMethod(addMoney4DragOut);
		addMoney4TouchUpMethod=new TouchUpMethod(addMoney4TouchUp);
		
		addMoney5TouchDownMethod=new TouchDownMethod(addMoney5TouchDown);
		addMoney5TouchDragInMethod=new TouchDragInMethod(addMoney5DragIn);
		addMoney5TouchDragOutMethod=new TouchDragOutMethod(addMoney5DragOut);
		addMoney5TouchUpMethod=new TouchUpMethod(addMoney5TouchUp);
		
		closeTouchDownMethod=new TouchDownMethod(closeTouchDown);
		closeTouchDragInMethod=new TouchDragInMethod(closeDragIn);
		closeTouchDragOutMethod=new TouchDragOutMethod(closeDragOut);
		closeTouchUpMethod=new TouchUpMethod(closeTouchUp);
	}
	
	/// <summary>
	/// Buttons 0 to 5 follow the same pattern, shown here for index 0. Touch-down and drag-in call
	/// SetLight, drag-out and touch-up call ResetDark, and only touch-up starts a purchase.
	/// </summary>
	void addMoney0TouchDown()
	{
		SetLight(buttons[0]);
	}
	
	void addMoney0DragIn()
	{
		if(!isAddMoney0DragInArea)
		{
			isAddMoney0DragInArea = true;
			SetLight(buttons[0]);
		}
	}
	
	void addMoney0DragOut()
	{
		if(isAddMoney0DragInArea)
		{
			isAddMoney0DragInArea = false;
			ResetDark(buttons[0]);
		}
	}
	
	/// <summary>
	/// Clears the drag flag so the next gesture starts fresh. It then calls AddMoney on the
	/// switcher at the same index, whose current money type decides which product is requested.
	/// </summary>
	void addMoney0TouchUp()
	{
		isAddMoney0DragInArea = false;
		ResetDark(buttons[0]);
		moneyTypeSwitcherArray[0].AddMoney();
		UIController.GetInstance().PlayButtonSound();
	}
	
	void addMoney1TouchDown()
	{
		SetLight(buttons[1]);
	}
	
	void addMoney1DragIn()
	{
		if(!isAddMoney1DragInArea)
		{
			isAddMoney1DragInArea = true;
			SetLight(buttons[1]);
		}
	}
	
	void addMoney1DragOut()
	{
		if(isAddMoney1DragInArea)
		{
			isAddMoney1DragInArea = false;
			ResetDark(buttons[1]);
		}
	}
	
	void addMoney1TouchUp()
	{
		isAddMoney1DragInArea = false;
		ResetDark(buttons[1]);
		moneyTypeSwitcherArray[1].AddMoney();
		UIController.GetInstance().PlayButtonSound();
	}
	
	void addMoney2TouchDown()
	{
		SetLight(buttons[2]);
	}
	
	void addMoney2DragIn()
	{
		if(!isAddMoney2DragInArea)
		{
			isAddMoney2DragInArea = true;
			SetLight(buttons[2]);
		}
	}
	
	void addMoney2DragOut()
	{
		if(isAddMoney2DragInArea)
		{
			isAddMoney2DragInArea = false;
			ResetDark(buttons[2]);
		}
	}
	
	void addMoney2TouchUp()
	{
		isAddMoney2DragInArea = false;
		ResetDark(buttons[2]);
		moneyTypeSwitcherArray[2].AddMoney();
		UIController.GetInstance().PlayButtonSound();
	}
	
	void addMoney3TouchDown()
	{
		SetLight(buttons[3]);
	}
	
	void addMoney3DragIn()
	{
		if(!isAddMoney3DragInArea)
		{
			isAddMoney3DragInArea = true;
			SetLight(buttons[3]);
		}
	}
	
	void addMoney3DragOut()
	{
		if(isAddMoney3DragInArea)
		{
			isAddMoney3DragInArea = false;
			ResetDark(buttons[3]);
		}
	}
	
	void addMoney3TouchUp()
	{
		isAddMoney3DragInArea = false;
		ResetDark(buttons[3]);
		moneyTypeSwitcherArray[3].AddMoney();
		UIController.GetInstance().PlayButtonSound();
	}
	
	void addMoney4TouchDown()
	{
		SetLight(buttons[4]);
	}
	
	void addMoney4DragIn()
	{
		if(!isAddMoney4DragInArea)
		{
			isAddMoney4DragInArea = true;
			SetLight(buttons[4]);
		}
	}
	
	void addMoney4DragOut()
	{
		if(isAddMoney4DragInArea)
		{
			isAddMoney4DragInArea = false;
			ResetDark(buttons[4]);
		}
	}
	
	void addMoney4TouchUp()
	{
		isAddMoney4DragInArea = false;
		ResetDark(buttons[4]);
		moneyTypeSwitcherArray[4].AddMoney();
		UIController.GetInstance().PlayButtonSound();
	}
	
	void addMoney5TouchDown()
	{
		SetLight(buttons[5]);
	}
	
	void addMoney5DragIn()
	{
		if(!isAddMoney5DragInArea)
		{
			isAddMoney5DragInArea = true;
			SetLight(buttons[5]);
		}
	}
	
	void addMoney5DragOut()
	{
		if(isAddMoney5DragInArea)
		{
			isAddMoney5DragInArea = false;
			ResetDark(buttons[5]);
		}
	}
	
	void addMoney5TouchUp()
	{
		isAddMoney5DragInArea = false;
		ResetDark(buttons[5]);
		moneyTypeSwitcherArray[5].AddMoney();
		UIController.GetInstance().PlayButtonSound();
	}
	
	/// <summary>
	/// The close button uses SetScaleAndColor and ResetScaleAndColor instead of the SetLight and
	/// ResetDark pair used by the money buttons.
	/// </summary>
	void closeTouchDown()
	{
		SetScaleAndColor(buttons[6]);
	}
	
	void closeDragIn()
	{
		if(!isCloseDragInArea)
		{
			isCloseDragInArea = true;
			SetScaleAndColor(buttons[6]);
		}
	}
	
	void closeDragOut()
	{
		if(isCloseDragInArea)
		{
			isCloseDragInArea = false;
			ResetScaleAndColor(buttons[6]);
		}
	}
	
	void closeTouchUp()
	{
		isCloseDragInArea = false;
		ResetScaleAndColor(buttons[6]);
		// Leaves the panel by switching the UI controller to whatever lastState holds at this
		// moment.
		UIController.GetInstance().ChangeState(lastState);
		UIController.GetInstance().PlayButtonSound();
	}
	
	/// <summary>
	/// While enterMove is set, this override only animates and skips base.Update entirely. Normal
	/// base behaviour resumes once the panel has settled.
	/// </summary>
	protected override void Update()
	{
		if(enterMove)
		{
			if(!inverseMove)
			{
				// Lerps from the current position, not the start, with a factor that grows over
				// time. At 0.25 s into the leg the factor is 0.5, so that frame covers half the
				// remaining gap. From 0.5 s on the factor is 1 and the panel lands on the target.
				this.transform.localPosition = UnityEngine.Vector3.Lerp(this.transform.localPosition, middlePosition, UnityEngine.Mathf.Clamp01((UnityEngine.Time.time - startTime)*moveSpeed));
				// Once within 0.01 below the overshoot height, the panel snaps to it and the clock
				// restarts for the downward leg.
				if(middlePosition.y - this.transform.position.y<0.01F)
				{
					inverseMove = true;
					this.transform.localPosition = middlePosition;
					startTime = UnityEngine.Time.time;
				}
			}
			else
			{
				this.transform.localPosition = UnityEngine.Vector3.Lerp(this.transform.localPosition, endPosition, UnityEngine.Mathf.Clamp01((UnityEngine.Time.time - startTime)*moveSpeed));
				// Finishes once the panel is within 0.005 above endPosition: it snaps exactly
				// there and the animation ends.
				if(this.transform.position.y - endPosition.y<0.005F)
				{
					inverseMove = false;
					enterMove = false;
					this.transform.localPosition = endPosition;
				}
			}
		}
		else
		{
			base.Update();
		}
	}
	
	/// <summary>
	/// All seven buttons are checked each call with the position and phase from base.handleInput.
	/// buttons must therefore hold at least seven entries: the six money buttons followed by close.
	/// </summary>
	protected override void handleInput()
	{
		base.handleInput();
		
		buttonBehaviour(position, phase, buttons[0].buttonGUITexture,
			addMoney0TouchDownMethod,addMoney0TouchDragInMethod,addMoney0TouchDragOutMethod,addMoney0TouchUpMethod);
		buttonBehaviour(position, phase, buttons[1].buttonGUITexture,
			addMoney1TouchDownMethod,addMoney1TouchDragInMethod,addMoney1TouchDragOutMethod,addMoney1TouchUpMethod);
		buttonBehaviour(position, phase, buttons[2].buttonGUITexture,
			addMoney2TouchDownMethod,addMoney2TouchDragInMethod,addMoney2TouchDragOutMethod,addMoney2TouchUpMethod);
		buttonBehaviour(position, phase, buttons[3].buttonGUITexture,
			addMoney3TouchDownMethod,addMoney3TouchDragInMethod,addMoney3TouchDragOutMethod,addMoney3TouchUpMethod);
		buttonBehaviour(position, phase, buttons[4].buttonGUITexture,
			addMoney4TouchDownMethod,addMoney4TouchDragInMethod,addMoney4TouchDragOutMethod,addMoney4TouchUpMethod);
		buttonBehaviour(position, phase, buttons[5].buttonGUITexture,
			addMoney5TouchDownMethod,addMoney5TouchDragInMethod,addMoney5TouchDragOutMethod,addMoney5TouchUpMethod);
		buttonBehaviour(position, phase, buttons[6].buttonGUITexture,
			closeTouchDownMethod, closeTouchDragInMethod, closeTouchDragOutMethod, closeTouchUpMethod);
	}
	
	public void ChangeMoneyType(bool isDollar)
	{
		// The rects are scaled before first use, so pixelInset receives screen-sized values.
		RescaleRect();
		if(isDollar)
		{
			title.texture = titleTexture[0];
			title.pixelInset = dollarTitleRect;
		}
		else
		{
			title.texture = titleTexture[1];
			title.pixelInset = jewelTitleRect;
		}
		// Passes the choice on, so each switcher's artwork, amount label and later purchase
		// product match the title.
		for(int i=0;i<moneyTypeSwitcherArray.Length;i++)
		{
			moneyTypeSwitcherArray[i].ChangeMoneyType(isDollar);
		}
	}
	
	void RescaleRect()
	{
		if(rescaled)	return;
		// Example on a 1600x960 screen: dollarTitleRect (329,341,152,37) becomes (658,682,304,74),
		// and jewelTitleRect scales by the same factors of 2.
		dollarTitleRect = new UnityEngine.Rect(dollarTitleRect.x*UnityEngine.Screen.width/800, dollarTitleRect.y*UnityEngine.Screen.height/480, dollarTitleRect.width*UnityEngine.Screen.width/800, dollarTitleRect.height*UnityEngine.Screen.height/480);
		jewelTitleRect = new UnityEngine.Rect(jewelTitleRect.x*UnityEngine.Screen.width/800, jewelTitleRect.y*UnityEngine.Screen.height/480, jewelTitleRect.width*UnityEngine.Screen.width/800, jewelTitleRect.height*UnityEngine.Screen.height/480);
		// The flag is set after scaling so later calls keep the first scaled values instead of
		// multiplying them again.
		rescaled = true;
	}
	
	public void UnloadResource()
	{
		// Clears only the background texture reference, leaving the title and the switcher
		// textures as they are.
		background.texture = null;
	}
	
	/// <summary>
	/// Each switcher fills its texture arrays here, and its ChangeMoneyType later reads those
	/// arrays.
	/// </summary>
	public void Initialize()
	{
		for(int i=0;i<moneyTypeSwitcherArray.Length;i++)
		{
			moneyTypeSwitcherArray[i].Initialize();
		}
	}
}
