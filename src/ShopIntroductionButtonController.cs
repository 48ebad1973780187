/*
 * Shows a popup that slides up from below, overshoots a little, settles, and only then reacts to
 * touches on a store button and a close button. Update first checks Escape, then runs the
 * two-stage entry motion, and once that ends passes touches to handleInput. Store leaves for the
 * shop through GameController after setting a global flag and closing the platform feature view;
 * close and Escape both hide the mask, reset the finish screen's touch and deactivate the popup.
 * Initialize picks the character texture by name and shares it with the endless intro controller.
 */
using UnityEngine;

public class ShopIntroductionButtonController : ButtonControll
{
	private TouchDownMethod storeTouchDownMethod;
	private TouchDragInMethod storeTouchDragInMethod; 
	private TouchDragOutMethod storeTouchDragOutMethod;
	private TouchUpMethod storeTouchUpMethod;
	
	private TouchDownMethod closeTouchDownMethod;
	private TouchDragInMethod closeTouchDragInMethod;
	private TouchDragOutMethod closeTouchDragOutMethod;
	private TouchUpMethod closeTouchUpMethod;
	
	private bool isStoreDragInArea = false;
	private bool isCloseDragInArea = false;
	
	public FinishController finishController;
	
	public GUITexture finishMask;
	
	public GUITexture character;
	
	/// <summary>
	/// enterMove means the entry motion is still running; inverseMove means it is in the second
	/// stage, settling back down.
	/// </summary>
	private bool enterMove = false;
	private bool inverseMove = false;
	private float startTime;
	/// <summary>
	/// Start below the screen, rise to 0.03 above the rest height, then settle at 0.
	/// </summary>
	private Vector3 startPosition = new Vector3( 0.0f, -1f , 0f );
	private Vector3 middlePosition = new Vector3( 0.0f, 0.03f, 0f );
	private Vector3 endPostion = new Vector3( 0.0f, 0.0f, 0f );
	/// <summary>
	/// The lerp factor reaches 1 after 1/moveSpeed = 0.5 s of real time in each stage.
	/// </summary>
	private float moveSpeed = 2.0f;

	public EndlessIntroButtonController endlessIntroButtonController;

	private void storeTouchDown(){
			SetScaleAndColor(buttons[0]);
	}

	private void storeDragIn(){
		if(isStoreDragInArea == false){
			isStoreDragInArea = true;
			SetScaleAndColor(buttons[0]);
		}
	}

	private void storeDragOut(){
		if(isStoreDragInArea == true){
			isStoreDragInArea = false;
			ResetScaleAndColor(buttons[0]);	
		}
	}
		
	private void storeTouchUp(){
		isStoreDragInArea = false;
		ResetScaleAndColor(buttons[0]);
		AudioController.GetInstance().PlayButtonSound();

		// Sets the flag before returning so that code elsewhere can see the player came here from
		// this popup.
		GlobalManager.failedToShop = true ;
		Platform.CloseFeatureView();
		GameController.GetInstance().GameReturn();
	}

	private void closeTouchDown(){
		SetScaleAndColor(buttons[1]);
	}

	private void closeDragIn(){
		if(isCloseDragInArea == false){
			isCloseDragInArea = true;
			SetScaleAndColor(buttons[1]);
		}
	}

	private void closeDragOut(){
		if(isCloseDragInArea == true){
			isCloseDragInArea = false;
			ResetScaleAndColor(buttons[1]);	
		}
	}
		
	private void closeTouchUp(){
		isCloseDragInArea = false;
		AudioController.GetInstance().PlayButtonSound();
		ResetScaleAndColor(buttons[1]);
		
		// The same teardown as the Escape path in Update.
		finishController.ResetTouch();
		finishMask.enabled = false;
		this.gameObject.SetActiveRecursively(false);
	}
	
	protected override void OnEnable(){
		base.OnEnable();
		
		this.transform.position = startPosition;
		// Uses real time, so the motion runs even when game time is scaled.
		startTime = Time.realtimeSinceStartup;
		enterMove = true;
		inverseMove = false;
	}
	
	protected override void Start(){
		base.Start();
		
		storeTouchDownMethod = new TouchDownMethod(storeTouchDown);
		storeTouchDragInMethod = new TouchDragInMethod(storeDragIn);
		storeTouchDragOutMethod = new TouchDragOutMethod(storeDragOut);
		storeTouchUpMethod = new TouchUpMethod(storeTouchUp);
		
		closeTouchDownMethod = new TouchDownMethod(closeTouchDown);
		closeTouchDragInMethod = new TouchDragInMethod(closeDragIn);
		closeTouchDragOutMethod = new TouchDragOutMethod(closeDragOut);
		closeTouchUpMethod = new TouchUpMethod(closeTouchUp);

	}
	protected override void Update () {
		// Escape closes the popup even during the entry motion.
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			finishController.ResetTouch();
			finishMask.enabled = false;
			this.gameObject.SetActiveRecursively(false);
		}
		
		if(enterMove == true){
			if(inverseMove == false){
				// Lerping from the current position toward the target with a growing factor brings
				// it in quickly; it snaps once within 0.005 of the target.
				this.transform.position = Vector3.Lerp( this.transform.position , middlePosition , Mathf.Clamp01( ( Time.realtimeSinceStartup - startTime ) * moveSpeed ));	
				if(middlePosition.y - this.transform.position.y < 0.005f){
					this.transform.position = middlePosition;
					inverseMove = true;
					startTime = Time.realtimeSinceStartup;
				}
			}
			else{
				this.transform.position = Vector3.Lerp( this.transform.position , endPostion , Mathf.Clamp01( ( Time.realtimeSinceStartup - startTime ) * moveSpeed) ) ;
				// The distance is measured from above because this stage moves downward from 0.03
				// to 0.
				if(this.transform.position.y - endPostion.y < 0.005f){
					this.transform.position = endPostion;
					enterMove = false;
				}
			}
		}
		else{
			// Touches are handled only after the entry motion has finished.
			handleInput();
		}
	}
	
	protected override void   handleInput(){
		base.handleInput();
		
		buttonBehaviour(position, phase, buttons[0].buttonGUITexture, storeTouchDownMethod, storeTouchDragInMethod, storeTouchDragOutMethod, storeTouchUpMethod);	
		buttonBehaviour(position, phase, buttons[1].buttonGUITexture, closeTouchDownMethod, closeTouchDragInMethod, closeTouchDragOutMethod, closeTouchUpMethod);	
	}
	
	public void Initialize(){
		
		Texture2D t = null;
		// Chooses the texture named after the character object, or its "_low" version when effects
		// are off.
		if(GlobalManager.useEffects){
			t = (Texture2D)Resources.Load( character.gameObject.name );
        }
        else{
			t = (Texture2D)Resources.Load( character.gameObject.name +"_low" );
		}

		character.texture = t;
		
		endlessIntroButtonController.Initialize(t);
	}
}
