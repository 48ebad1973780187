/*
 * Handles the in-game pause, weapon-switch and super-attack buttons every frame. It reads the
 * mouse on non-Android platforms and, on Android, the first touch that neither joystick has
 * latched. Pause acts on release. Switch and super act on press, and an in-area flag stops them
 * repeating while the finger is held. Outside the tutorial, switch visibility follows the player's
 * melee lock and super follows whether a super attack is available. During the tutorial, the
 * VisibleState mask set by SetVisible decides which buttons respond.
 */
using UnityEngine;

public class GameButtonController : ButtonControll {
	
	/// <summary>
	/// These are bit flags, one per button. All (7) is Pause|Switch|Super.
	/// </summary>
	public enum VisibleState{
		None = 0,
		Pause = 1,
		Switch = 2,
		Super = 4,
		All = 7
	}
	
	PlayerController pc;
	
	private TouchDownMethod pauseTouchDownMethod;
	private TouchDragInMethod pauseTouchDragInMethod;
	private TouchDragOutMethod pauseTouchDragOutMethod;
	private TouchUpMethod pauseTouchUpMethod;
	
	private TouchDownMethod switchTouchDownMethod;
	private TouchDragInMethod switchTouchDragInMethod;
	private TouchDragOutMethod switchTouchDragOutMethod;
	private TouchUpMethod switchTouchUpMethod;
	
	
	private TouchDownMethod superTouchDownMethod;
	private TouchDragInMethod superTouchDragInMethod;
	private TouchDragOutMethod superTouchDragOutMethod;
	private TouchUpMethod superTouchUpMethod;
	
	
	private bool isPauseDragInArea = false;
	private bool isSwitchDragInArea = false;
	private bool isSuperDragInArea = false;
	
	
	private VisibleState state = VisibleState.Pause | VisibleState.Switch | VisibleState.Super;
	
	void pauseTouchDown(){
		
		SetDark(buttons[0]);
	}
	void pauseDragIn(){
		if(!isPauseDragInArea){
			
			SetDark(buttons[0]);
			isPauseDragInArea = true;
		}
	}
	void pauseDragOut(){
		if(isPauseDragInArea){
			
			isPauseDragInArea = false;
			ResetDark(buttons[0]);
		}
	}
	void pauseTouchUp(){
		
		isPauseDragInArea = false;
		ResetDark(buttons[0]);
		
		GameController.GetInstance().OnGamePause();
		
		AudioController.GetInstance().PlayButtonSound();
	}
	
	/// <summary>
	/// Changes weapon on press. The flag blocks a second change until switchDragOut clears it.
	/// </summary>
	void switchTouchDown(){
		if(!isSwitchDragInArea){
			
			SetDark(buttons[1]);
			pc.ChangeWeapon();
			AudioController.GetInstance().PlayButtonSound();
			isSwitchDragInArea = true;
		}
	}
	void switchDragIn(){
		if(!isSwitchDragInArea){
			
			SetDark(buttons[1]);
			isSwitchDragInArea = true;
		}
	}
	void switchDragOut(){
		
		if(isSwitchDragInArea){
			
			ResetDark(buttons[1]);
			isSwitchDragInArea = false;
		}		
	}
	
	/// <summary>
	/// Release only undarkens the button. It does not clear isSwitchDragInArea.
	/// </summary>
	void switchTouchUp(){
		
		ResetDark(buttons[1]);	
	}
	
	void superTouchDown(){
		if(!isSuperDragInArea){
			
			SetDark(buttons[2]);
			// Power-up is skipped while the player is invincible, but the button sound still
			// plays.
			if(!pc.isInvincible){
				pc.PowerUp();	
			}
			
			AudioController.GetInstance().PlayButtonSound();
			isSuperDragInArea = true;
		}
	}
	void superDragIn(){
		if(!isSuperDragInArea){
			
			SetDark(buttons[2]);
			isSuperDragInArea = true;
		}
	}
	void superDragOut(){
		if(isSuperDragInArea){
			
			ResetDark(buttons[2]);
			isSuperDragInArea = false;
		}
	}
	
	void superTouchUp(){
		ResetDark(buttons[2]);
	}
	
	protected override void Start(){
		
		base.Start();
		// Start requires an object tagged Player that carries a PlayerController. pc is used on
		// every frame afterwards.
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		
		pc = player.GetComponent<PlayerController>();

		pauseTouchDownMethod = pauseTouchDown;
		pauseTouchDragInMethod = pauseDragIn;
		pauseTouchDragOutMethod = pauseDragOut;
		pauseTouchUpMethod = pauseTouchUp;
		
		switchTouchDownMethod = switchTouchDown;
		switchTouchDragInMethod = switchDragIn;
		switchTouchDragOutMethod = switchDragOut;
		switchTouchUpMethod = switchTouchUp;
		                   
		superTouchDownMethod = superTouchDown;
		superTouchDragInMethod = superDragIn;
		superTouchDragOutMethod = superDragOut;
		superTouchUpMethod = superTouchUp;
		
		state = VisibleState.None | VisibleState.Pause | VisibleState.Switch | VisibleState.Super;
	}
	

	protected override void Update(){
		
		handleInput();
	}
	/// <summary>
	/// Builds its own phase and position and does not call base.handleInput. Phase 0 means no input
	/// at position (-1,-1), 1 means down, 2 means held or moved, and 3 means up.
	/// </summary>
	protected override void handleInput(){
	
		int phase = 0;
		Vector2 position = new Vector2(-1,-1);
		
		if(Application.platform != RuntimePlatform.Android){
			
			if(Input.GetMouseButtonDown(0)){
				
				phase = 1;
				position = Input.mousePosition;
			}
			else if(Input.GetMouseButton(0)){
				
				phase = 2;
				position = Input.mousePosition;
			}
			else if(Input.GetMouseButtonUp(0)){
				
				phase = 3;
				position = Input.mousePosition;
			}
			else {
				
				phase = 0;
				position = new Vector2(-1,-1);
			}	
		}
		else{
			
			int n = Input.touchCount;
			
			// When not paused, the loop picks the first touch not latched by either joystick. For
			// example, with fingers 0 and 1 and the left stick on 0, finger 1 is used. If every
			// touch is latched, trueInput becomes false. While paused, touches[0] is used as is.
			if(n > 0){
				
				bool trueInput = true;
				Touch t = Input.touches[0];
				
				if(!GameController.GetInstance().isPause){
					
					for(int i=0; i<n; i++){
					
						t = Input.touches[i];
					
						if(t.fingerId != GameController.GetInstance().joystickLeft.latchedFinger && t.fingerId != GameController.GetInstance().joystickRight.latchedFinger){
							break;
						}
						
						if(i == n-1){
							trueInput = false;
						}
					}
				}
				
				if(!trueInput){
					phase = 0;
					position = new Vector2(-1,-1);
					
					// With only joystick fingers down, the switch highlight is released so it does
					// not stay dark.
					switchDragOut();
				}
				else if(t.phase == TouchPhase.Began){
					
					phase = 1;
					position = t.position;
				}
				else if(t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary){
					
					phase = 2;
					position = t.position;
				}
				else if(t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended){
					
					phase = 3;
					position = t.position;
				}
				else {
				
					phase = 0;
					position = new Vector2(-1,-1);
				}	
			}
		}

		// The pause button works only outside the tutorial.
		if(!GameController.GetInstance().inTutorial){
			
			buttonBehaviour(position,phase,buttons[0].buttonGUITexture,pauseTouchDownMethod,pauseTouchDragInMethod,pauseTouchDragOutMethod,pauseTouchUpMethod);

			// When melee is locked, the switch button is hidden and gets no input.
			if(!pc.isLockMelee){
				
				buttonBehaviour(position,phase,buttons[1].buttonGUITexture,switchTouchDownMethod,switchTouchDragInMethod,switchTouchDragOutMethod,switchTouchUpMethod);
			
				if(!buttons[1].buttonGUITexture.enabled){
					buttons[1].buttonGUITexture.enabled = true;
				}
			}
			else{
				
				if(buttons[1].buttonGUITexture.enabled){
					buttons[1].buttonGUITexture.enabled = false;
				}
			}
		
			if(pc.canSuperAttack){
			
				buttons[2].buttonGUITexture.enabled = true;
				
				buttonBehaviour(position,phase,buttons[2].buttonGUITexture,superTouchDownMethod,superTouchDragInMethod,superTouchDragOutMethod,superTouchUpMethod);
			}
			else{
			
				// Hiding super also undarkens it, so it does not reappear dark.
				if(buttons[2].buttonGUITexture.enabled){
					buttons[2].buttonGUITexture.enabled = false;
					ResetDark(buttons[2]);
				}
			}
		}
		else{
		
			// In the tutorial, a button responds only if its bit is set in state.
			if((state & VisibleState.Switch) != 0){
				
				buttonBehaviour(position,phase,buttons[1].buttonGUITexture,switchTouchDownMethod,switchTouchDragInMethod,switchTouchDragOutMethod,switchTouchUpMethod);
			}
			
			if((state & VisibleState.Super) != 0){
				
				if(pc.canSuperAttack){
			
					buttons[2].buttonGUITexture.enabled = true;
				
					buttonBehaviour(position,phase,buttons[2].buttonGUITexture,superTouchDownMethod,superTouchDragInMethod,superTouchDragOutMethod,superTouchUpMethod);
				}
				else{
			
					if(buttons[2].buttonGUITexture.enabled){
						buttons[2].buttonGUITexture.enabled = false;
						ResetDark(buttons[2]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Stores the mask and shows or hides the pause and switch textures. Super's texture is left to
	/// handleInput, which ties it to canSuperAttack.
	/// </summary>
	public void SetVisible(VisibleState state){
		
		this.state = state;
		
		if((state & VisibleState.Pause) != 0){
			
			buttons[0].buttonGUITexture.enabled = true;
		}
		else{
			
			buttons[0].buttonGUITexture.enabled = false;
		}
		
		if((state & VisibleState.Switch) != 0){
			
			buttons[1].buttonGUITexture.enabled = true;
		}
		else{
			
			buttons[1].buttonGUITexture.enabled = false;
		}
	
	}
}
