/*
 * Shows a rating prompt that slides in when enabled and then takes two buttons. Rate calls
 * Platform.Rate and close just dismisses; both, and the Escape key, re-enable touch on
 * finishController, hide finishMask and deactivate this object recursively. OnEnable puts the
 * panel at startPosition and starts a two-stage move, first up to middlePosition and then back to
 * endPostion. Touches are ignored until that move is done. Initialize loads the character
 * textures, picking full or "_low" versions based on GlobalManager.useEffects.
 */
using UnityEngine;

public class RateButtonController : ButtonControll {
	
	#region Touch Delegates.
		private ButtonControll.TouchDownMethod	rateTouchDownMethod;
	
	private ButtonControll.TouchDragInMethod rateTouchDragInMethod;
	
	private ButtonControll.TouchDragOutMethod rateTouchDragOutMethod;
	
	private ButtonControll.TouchUpMethod rateTouchUpMethod;
	
	
		private ButtonControll.TouchDownMethod closeTouchDownMethod;
	
	private ButtonControll.TouchDragInMethod closeTouchDragInMethod;
	
	private ButtonControll.TouchDragOutMethod closeTouchDragOutMethod;
	
	private ButtonControll.TouchUpMethod closeTouchUpMethod;
	
	#endregion
	
	#region Internal Use.
	private bool isRateDragInArea;
	
	private bool isCloseDragInArea;
	
	public FinishController finishController;
	
	public GUITexture finishMask;
	
	public GUITexture chara1;
	public GUITexture chara2;
	
	/// <summary>
	/// enterMove is true while sliding in; inverseMove marks the second stage, from middlePosition
	/// to endPostion.
	/// </summary>
	private bool enterMove = false;
	private bool inverseMove = false;
	
	/// <summary>
	/// Uses realtimeSinceStartup, so the slide is not affected by Time.timeScale.
	/// </summary>
	private float startTime;
	
	private Vector3 startPosition = new Vector3(0,-1f,0);
	
	private Vector3 middlePosition = new Vector3(0, 0.03f, 0);
	
	private Vector3 endPostion = Vector3.zero;
	
	/// <summary>
	/// The lerp factor (elapsed × 2) reaches 1, and is clamped there, after 0.5 s of each stage.
	/// </summary>
	private float moveSpeed = 2;
	#endregion
	
	#region Touch Methods.
	void rateTouchDown()
	{
		SetScaleAndColor(buttons[0]);
	}
	
	void rateDragIn()
	{
		if( !isRateDragInArea )
		{
			isRateDragInArea = true;	
		
			SetScaleAndColor(buttons[0]);
		}
	}
	
	void rateDragOut()
	{
		if( isRateDragInArea )
		{
			isRateDragInArea = false;
			
			ResetScaleAndColor(buttons[0]);
		}
	}
	
	void rateTouchUp()
	{
		isRateDragInArea = false;
		
		ResetScaleAndColor(buttons[0]);
		
		//Go to Rate page.
		AudioController.GetInstance().PlayButtonSound();
		
		Platform.Rate();
		
		finishController.ResetTouch();
		
		finishMask.enabled = false;
		
		this.gameObject.SetActiveRecursively(false);
	}
	
	void closeTouchDown()
	{
		SetScaleAndColor(buttons[1]);
	}
	
	void closeDragIn()
	{
		if( !isCloseDragInArea )
		{
			isCloseDragInArea = true;	
		
			SetScaleAndColor(buttons[1]);
		}
	}
	
	void closeDragOut()
	{
		if( isCloseDragInArea )
		{
			isCloseDragInArea = false;
			
			ResetScaleAndColor(buttons[1]);
		}
	}
	
	void closeTouchUp()
	{
		isCloseDragInArea = false;
		
		//Just close.
		AudioController.GetInstance().PlayButtonSound();
		
		ResetScaleAndColor(buttons[1]);
		
		finishController.ResetTouch();
		
		finishMask.enabled = false;
		
		this.gameObject.SetActiveRecursively(false);
	}
	#endregion
	
	/// <summary>
	/// Loads each texture by its object's name from Resources; with effects off, the "_low" version
	/// is used, for example "chara" becomes "chara_low".
	/// </summary>
	public void Initialize()
	{
		Texture2D tempTexture = null;
		
		if (GlobalManager.useEffects)
		{
			tempTexture = (Texture2D)Resources.Load(chara1.gameObject.name); 
		}
		else
		{
			tempTexture = (Texture2D)Resources.Load(chara1.gameObject.name + "_low"); 
		}
		chara1.texture = tempTexture;
		
		if (GlobalManager.useEffects)
		{
			tempTexture = (Texture2D)Resources.Load(chara2.gameObject.name); 
		}
		else
		{
			tempTexture = (Texture2D)Resources.Load(chara2.gameObject.name + "_low"); 
		}
		chara2.texture = tempTexture;
	}
	
	/// <summary>
	/// Every enable starts a fresh slide from below the screen.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		
		this.transform.position = startPosition;
		
		startTime = Time.realtimeSinceStartup;
		
		enterMove = true;
		
		inverseMove = false;
	}
	
	protected override void Start()
	{
		base.Start();
		
		rateTouchDownMethod = new ButtonControll.TouchDownMethod(rateTouchDown);
		
		rateTouchDragInMethod = new ButtonControll.TouchDragInMethod(rateDragIn);
		
		rateTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(rateDragOut);
		
		rateTouchUpMethod = new ButtonControll.TouchUpMethod(rateTouchUp);
		
		
		closeTouchDownMethod = new ButtonControll.TouchDownMethod(closeTouchDown);
		
		closeTouchDragInMethod = new ButtonControll.TouchDragInMethod(closeDragIn);
		
		closeTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(closeDragOut);
		
		closeTouchUpMethod = new ButtonControll.TouchUpMethod(closeTouchUp);
	}
	
	/// <summary>
	/// Escape is checked before the slide logic, so it dismisses the prompt even while the panel is
	/// still moving.
	/// </summary>
	protected override void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			finishMask.enabled = false;
		
			finishController.ResetTouch();
			
			this.gameObject.SetActiveRecursively(false);
		}
		
		// Input is read only after the slide ends, so touches during the animation are ignored.
		if(!enterMove)
		{
			handleInput();
		}
		else
		{
			if(!inverseMove)
			{
				// Lerping from the current position with a growing factor makes the move slow down
				// near the target; after 0.25 s the factor is 0.5.
				this.transform.position = Vector3.Lerp(this.transform.position,middlePosition,Mathf.Clamp01( (Time.realtimeSinceStartup - startTime)*moveSpeed) );
				
				// Snaps to the middle within 0.005 and restarts the timer for the downward stage.
				if(middlePosition.y - this.transform.position.y < 0.005f)
				{
					this.transform.position = middlePosition;
					
					inverseMove = true;
					
					startTime = Time.realtimeSinceStartup;
				}
			}
			else
			{
				this.transform.position = Vector3.Lerp(this.transform.position,endPostion,Mathf.Clamp01( (Time.realtimeSinceStartup - startTime)*moveSpeed) );
				
				// The middle point is 0.03 above the end, so this stage moves down and ends when
				// it is within 0.005.
				if(this.transform.position.y - endPostion.y < 0.005f)
				{
					this.transform.position = endPostion;
					
					enterMove = false;
				}
			}
		}
	}
	
	protected override void  handleInput()
	{
		base.handleInput();
		
		#region Handle Touch.
		
		buttonBehaviour(
			position,
			phase,
			buttons[0].buttonGUITexture,
			rateTouchDownMethod,
			rateTouchDragInMethod,
			rateTouchDragOutMethod,
			rateTouchUpMethod
		);

		buttonBehaviour(
			position,
			phase,
			buttons[1].buttonGUITexture,
			closeTouchDownMethod,
			closeTouchDragInMethod,
			closeTouchDragOutMethod,
			closeTouchUpMethod
		);
		
		#endregion
	}
}
