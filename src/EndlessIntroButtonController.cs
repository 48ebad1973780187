/*
 * Runs a pop-up panel shown over the finish screen. Each time it is enabled, the panel slides up
 * from y = -1, overshoots to y = 0.03 and settles back at y = 0. Only after that motion ends does
 * it pass touches to its single close button. Closing, by releasing that button or by pressing
 * Escape at any time, gives touch back to the FinishController, hides the finish mask and
 * deactivates the whole panel. Initialize swaps the character picture shown on it.
 */
using UnityEngine;

public class EndlessIntroButtonController : ButtonControll
{
	
	private TouchDownMethod closeTouchDownMethod;
	private TouchDragInMethod closeTouchDragInMethod;
	private TouchDragOutMethod closeTouchDragOutMethod;
	private TouchUpMethod closeTouchUpMethod;
	
	
	private bool isCloseDragInArea = false;
	
	
	public FinishController finishController;
	public GUITexture finishMask;
	public GUITexture character;
	
	
	/// <summary>
	/// The panel moves through these waypoints in order: start below the screen, overshoot a
	/// little, then settle at zero.
	/// </summary>
	private Vector3 startPosition = new Vector3(0, -1, 0);
    private Vector3 middlePosition = new Vector3(0, 0.03f, 0);
    private Vector3 endPostion = Vector3.zero;
    
    private float moveSpeed = 2f;
    private bool enterMove = false;
    private bool inverseMove = false;
    private float startTime;
	
	void closeTouchDown(){
		
		SetScaleAndColor(buttons[0]);
	}
	void closeDragIn(){
		
		if(!isCloseDragInArea){
		
			isCloseDragInArea = true;
			SetScaleAndColor(buttons[0]);
		}
	}
	void closeDragOut(){
		
		if(isCloseDragInArea){
			
			isCloseDragInArea = false;
			ResetScaleAndColor(buttons[0]);
		}
	}
	void closeTouchUp(){
		
		isCloseDragInArea = false;	
		AudioController.GetInstance().PlayButtonSound();
		ResetScaleAndColor(buttons[0]);
		
		finishController.ResetTouch();
		finishMask.enabled = false;
		gameObject.SetActiveRecursively(false);
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		transform.position = startPosition;
		// Timing uses realtimeSinceStartup, so the slide still runs when Time.timeScale is zero.
		startTime = Time.realtimeSinceStartup;
		enterMove = true;
		inverseMove = false;
	}
	
	protected override void Start(){
		
		base.Start();
		
		
		closeTouchDownMethod = closeTouchDown;
		closeTouchDragInMethod = closeDragIn;
		closeTouchDragOutMethod = closeDragOut;
		closeTouchUpMethod = closeTouchUp;
	}
	

	protected override void Update(){
			
		// Escape is checked before the slide, so it closes the panel even in the middle of the
		// motion.
		if(Input.GetKeyDown(KeyCode.Escape)){
			
			finishController.ResetTouch();
			finishMask.enabled = false;
			gameObject.SetActiveRecursively(false);
		}
		
		if(enterMove){
			
			if(!inverseMove){
			
				// The lerp factor is elapsed*2, so it reaches 1 after 0.5 s. The leg ends once y
				// passes 0.025, which is 0.03 minus 0.005.
				transform.position =  Vector3.Lerp(transform.position,middlePosition,Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
		
				float distance = middlePosition.y - transform.position.y;
			
				if(distance < 0.005f){
				
					transform.position = middlePosition;
					inverseMove = true;
					startTime = Time.realtimeSinceStartup;
				}
			}
			else{
				
				// The return leg restarts the clock at the overshoot point. It stops once y drops
				// below 0.005 and then snaps to zero.
				transform.position =  Vector3.Lerp(transform.position,endPostion,Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
		
				float distance = transform.position.y - endPostion.y ;
			
				if(distance < 0.005f){				
					transform.position = endPostion;
					enterMove = false;				
				}
			}	
		}
		else{
		
			// Input is read only once enterMove is false, so the close button cannot react while
			// the panel is moving.
			handleInput();
		}
	}
	
	protected override void handleInput(){
		
		base.handleInput();

		buttonBehaviour(position,phase,buttons[0].buttonGUITexture,closeTouchDownMethod,closeTouchDragInMethod,closeTouchDragOutMethod,closeTouchUpMethod);
	}
	
	public void Initialize(Texture2D texture){
		
		character.texture= texture;
	}
}
