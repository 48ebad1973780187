using UnityEngine;

//class is used to control Get 2x money button in the limited purchase menu
public class LimitedPurchaseButtonController : ButtonControll {	
	private TouchDownMethod buyTouchDownMethod; //the method which will be called when touch down processes start on this buy button	
	private TouchDragInMethod buyTouchDragInMethod; //the method that is called when touch position on screen is inside of buy button	
	private TouchDragOutMethod buyTouchDragOutMethod; //the method that is called when touch position is outside of buy button	
	private TouchUpMethod buyTouchUpMethod; //the method that is called when touch up process end on this button
	private TouchDownMethod closeTouchDownMethod; //the method which will be called when touch down processes start on this close button	
	private TouchDragInMethod closeTouchDragInMethod; //the method that is called when touch position on screen is inside of close button	
	private TouchDragOutMethod closeTouchDragOutMethod; //the method that is called when touch position is outside of close button	
	private TouchUpMethod closeTouchUpMethod; //the method that is called when touch up process end on close button
	private TouchDownMethod addJewelTouchDownMethod; //the method which will be called when touch down processes start on this add jewel button	
	private TouchDragInMethod addJewelTouchDragInMethod; //the method that is called when touch position on screen is inside of add jewel button	
	private TouchDragOutMethod addJewelTouchDragOutMethod; //the method that is called when touch position is outside of add jewel button	
	private TouchUpMethod addJewelTouchUpMethod; //the method that is called when touch up process end on add jewel button
	
	private bool isBuyDragInArea = false; //denotes whether the current touch position is inside of buy button or not
	private bool isCloseDragInArea = false; //denotes whether the current touch position is inside of close button or not
	private bool isAddJewelDragInArea = false; //denotes whether the current touch position is inside of add jewel button or not
	public ShopButtonController shopButtonController; //the controller of the shop button in the order screen
	public GUIText jewel; //the jewel text in limited menu
	public int characterIndex; //character index that will be used to determine which of the characters are active
	public int gunIndex; //gun index that will be used to determine which of the guns are active
	public int meleeIndex; //melee weapon index that will be used to determine which of the melee weapons are active
	public int moneyAmount; //shows the amount of money that is paid in the limited purchase process
	public GUITexture giftTexture;
	public bool notMove;
	public int purchaseCost;
	
	private bool enterMove; //determines whether it is the first animation or not
	private bool inverseMove; //it is used to inverse the first animation, it is done by showing the sub-menu at first then changing the position to the end position
	private float startTime; //the start time of the animation
	private Vector3 startPosition = new Vector3(0, -1, 0); //the starting position of the animation
	private Vector3 middlePosition = new Vector3(0, 0.03f, 0); //the middle position of the animaiton
	private Vector3 endPostion = Vector3.zero; //the end position of the animaiton
	private float moveSpeed = 2.0f; //the speed of the first animation	
	private bool canBuy = true; //determines whether the user can buy this time or not
	
	//method that is called when the buy gui texture or pressed by the user
	private void buyTouchDown() { 
		SetLight(this.buttons[0]); //we set the light color
	}
	
	void buyDragIn() {		
		//if this gui texture isn't in drag in area
		if(!this.isBuyDragInArea) {
			this.isBuyDragInArea = true; //we set it is in drag in area to true
			SetLight(this.buttons[0]); //we set the light color
		}
	}

	void buyDragOut() {
		//if the this gui texture was in drag in area
		if(this.isBuyDragInArea) {
		    this.isBuyDragInArea = false; //we set it isn't in drag in area
		    ResetDark(this.buttons[0]); //we reset color to defaults
		}
	}
	
	void buyTouchUp() {
		this.isBuyDragInArea = false; //we set is drag in area to false 
		UIController.GetInstance().PlayButtonSound(); //we play button sound
		ResetDark(this.buttons[0]); //we un do the light color on the button
		Platform.LTOBuyFlurrySend("Buy");
		//if user has enough money to use the purchase
		if(GlobalManager.jewel >= purchaseCost){ //successfull purchase
			if(GlobalManager.characterLevel[shopButtonController.characterSlider.shopItemList[characterIndex].itemIndex] < 0){
				shopButtonController.characterSlider.Unlock(characterIndex);
			}				
			if(GlobalManager.gunLevel[shopButtonController.gunSlider.shopItemList[gunIndex].itemIndex] < 0){
				shopButtonController.gunSlider.Unlock(gunIndex);
			}
			if(GlobalManager.meleeLevel[shopButtonController.meleeSlider.shopItemList[meleeIndex].itemIndex] < 0){
				shopButtonController.meleeSlider.Unlock(meleeIndex);
			}
			Platform.LTOSuccessFlurrySend("Success");
			UIController.GetInstance().UseJewel(purchaseCost); //we use limited amount of jewels
			UIController.GetInstance().DisableLimited(); //we disable the limited menu
			UIController.GetInstance().ChangeState(UIState.LimitedPurchaseSuccess); //we change the limited menu to success menu
			UIController.GetInstance().AddMoney(moneyAmount); //we add money
		}
		else{ //otherwise not enough jewels
			UIController.GetInstance().ChangeToInnerPurchaseState(true); //we change to the innerpurchase state
		}
	}
	
	//method that is called when the close gui texture or pressed by the user
	private void closeTouchDown() {
		SetScaleAndColor(this.buttons[1]); //we set its scale to one
	}
	
	void closeDragIn() {		
		//if this gui texture isn't in drag in area
		if(!this.isCloseDragInArea) {
			this.isCloseDragInArea = true; //we set it is in drag in area to true
			SetScaleAndColor(this.buttons[1]); //we set its scale to one
		}
	}

	void closeDragOut() {
		//if the this gui texture was in drag in area
		if(this.isCloseDragInArea) {
		    this.isCloseDragInArea = false; //we set it isn't in drag in area
		    ResetScaleAndColor(this.buttons[1]); //we reset its scale to back to normal
		}
	}
	
	void closeTouchUp() {
		this.isCloseDragInArea = false; //we set is drag in area to false 
		UIController.GetInstance().PlayButtonSound(); //we play button sound
		ResetScaleAndColor(this.buttons[1]); //we reset its scale back
		UIController.GetInstance().ChangeState(UIState.Main); //we change the limited purchase ui state to main menu
	}
	
	//method that is called when the add jewel gui texture or pressed by the user
	private void addJewelTouchDown() { 
		SetScaleAndColor(this.buttons[2]); //we set its scale to one
	}
	
	void addJewelDragIn() {		
		//if this gui texture isn't in drag in area
		if(!this.isAddJewelDragInArea) {
			this.isAddJewelDragInArea = true; //we set it is in drag in area to true
			SetScaleAndColor(this.buttons[2]); //we set its scale to one
		}
	}

	void addJewelDragOut() {
		//if the this gui texture was in drag in area
		if(this.isAddJewelDragInArea) {
		    this.isAddJewelDragInArea = false; //we set it isn't in drag in area
		    ResetScaleAndColor(this.buttons[2]); //we reset its scale to back to normal
		}
	}
	
	void addJewelTouchUp() {
		this.isAddJewelDragInArea = false; //we set is drag in area to false 
		UIController.GetInstance().PlayButtonSound(); //we play button sound
		ResetScaleAndColor(this.buttons[2]); //we reset its scale back
		UIController.GetInstance().ChangeToInnerPurchaseState(true); //we change to the inner purchase state
	}
	
	protected override void OnEnable(){
		base.OnEnable (); //we call the methods which is on base class
		
		this.startTime = Time.realtimeSinceStartup;
		if(!notMove){
			this.gameObject.transform.position = startPosition; //we set the position to start position
			this.enterMove = true; //enter move is set to true	
			this.inverseMove = false; //we continue to animation by changing it to end position
		}else{
			notMove = false;
		}
	}
	
	protected override void Start(){
		base.Start (); //we call the start method on base class
		this.buyTouchDownMethod = new TouchDownMethod(buyTouchDown); //we assign the method that will be called when gui texture is pressed in
		this.buyTouchDragInMethod = new TouchDragInMethod(buyDragIn); //we assign the method that will be called when touch position is inside of this gui texture
		this.buyTouchDragOutMethod = new TouchDragOutMethod(buyDragOut); //we assign the method that will be called when touch position is outside of this gui texture
		this.buyTouchUpMethod = new TouchUpMethod(buyTouchUp); //we assign the method that will be called when this gui texture is touches on it.
		
		this.closeTouchDownMethod = new TouchDownMethod(closeTouchDown); //we assign the method that will be called when gui texture is pressed in
		this.closeTouchDragInMethod = new TouchDragInMethod(closeDragIn); //we assign the method that will be called when touch position is inside of this gui texture
		this.closeTouchDragOutMethod = new TouchDragOutMethod(closeDragOut); //we assign the method that will be called when touch position is outside of this gui texture
		this.closeTouchUpMethod = new TouchUpMethod(closeTouchUp); //we assign the method that will be called when this gui texture is touches on it.
		
		this.addJewelTouchDownMethod = new TouchDownMethod(addJewelTouchDown); //we assign the method that will be called when gui texture is pressed in
		this.addJewelTouchDragInMethod = new TouchDragInMethod(addJewelDragIn); //we assign the method that will be called when touch position is inside of this gui texture
		this.addJewelTouchDragOutMethod = new TouchDragOutMethod(addJewelDragOut); //we assign the method that will be called when touch position is outside of this gui texture
		this.addJewelTouchUpMethod = new TouchUpMethod(addJewelTouchUp); //we assign the method that will be called when this gui texture is touches on it.
		
		this.jewel.text = GlobalManager.jewel.ToString(); //we make the jewel count equal to current jewels
		if(GlobalManager.popLimited){
			GlobalManager.DisablePopLimited();	//if the limited is poped, we disable it	
		}
	}
	
	protected override void Update(){
		if(enterMove) { //if the enter move is true
			if(!this.inverseMove) { //and if the inverse move is false
				//we continue to animate the popup's first stage, which shows the popup at the first by showing is in the blurred background
				this.gameObject.transform.position = Vector3.Lerp(this.gameObject.transform.position, middlePosition, Mathf.Clamp01( (Time.realtimeSinceStartup - startTime) * moveSpeed ) );
				if(middlePosition.y - this.gameObject.transform.position.y < 0.005f ) { //close enough to the middle level
					this.gameObject.transform.position = middlePosition; //we set the position to the middle position
					this.inverseMove = true; //inverse move is made true
					startTime = Time.realtimeSinceStartup; //start time is reset again
				}
			}else{ //otherwise if inverse move is true
				//we continue to animate the popup's second stage, moving it to the end position
				this.gameObject.transform.position = Vector3.Lerp(this.gameObject.transform.position, this.endPostion, Mathf.Clamp01( (Time.realtimeSinceStartup - startTime) * moveSpeed ) );
				//close enough to the end position
				if(this.gameObject.transform.position.y - endPostion.y < 0.005f ) {
					this.gameObject.transform.position = endPostion; //we set the position to the end position
					enterMove = false; //we make enter move is false
				}
			}
		}else{ //otherwise , we simply continue the normal update with all animation ended
			base.Update();
		}
	}
	
	protected override void handleInput() {
		base.handleInput ();
		//on every frame, we continue to handle input for close button
		this.buttonBehaviour(this.position, this.phase, this.buttons[1].buttonGUITexture, closeTouchDownMethod, closeTouchDragInMethod, closeTouchDragOutMethod, closeTouchUpMethod );
		this.buttonBehaviour(this.position, this.phase, this.buttons[2].buttonGUITexture, addJewelTouchDownMethod, addJewelTouchDragInMethod, addJewelTouchDragOutMethod, addJewelTouchUpMethod );		
		if(canBuy) { //only buy if it can
			//on every frame, we continue to handle input for buy button
			this.buttonBehaviour(this.position, this.phase, this.buttons[0].buttonGUITexture, buyTouchDownMethod, buyTouchDragInMethod, buyTouchDragOutMethod, buyTouchUpMethod );
		}
	}
	
	//method is called when time the limited is ended
	public void DisableLimited() {
		ResetScale(this.buttons[0]); //we reset the scale of the buy button back
		SetDark(this.buttons[0]); //we make go to black
		//we make can buy variable false
		this.canBuy = false;
	}
	
	//method is called when the limited is ended or something similar has happened, so that the jewel on limited menu is changed
	public void ChangeShowJewel(int jewel) {
		if(jewel < 0) { //if it is less than zero
			jewel = 0; //we equal to zero
		}
		else if(jewel > 9999) { //otherwise if it has exceeded the limnit
			jewel = 9999; //we equal to the max jewel
		}
		this.jewel.text = jewel.ToString(); //we update the jewel
	}
	
	public void Initialize(){
		Texture2D giftTexture = null;
		if(GlobalManager.useEffects){
			giftTexture = (Texture2D)Resources.Load("gift_2");
		}else{
			giftTexture = (Texture2D)Resources.Load("gift_2_low");
		}
		this.giftTexture.texture = giftTexture;
	}
	
	public bool GetShopItemLimittedLock(){
		return (GlobalManager.characterLevel[shopButtonController.characterSlider.shopItemList[characterIndex].itemIndex] < 0 || GlobalManager.gunLevel[shopButtonController.gunSlider.shopItemList[gunIndex].itemIndex] < 0 || GlobalManager.meleeLevel[shopButtonController.meleeSlider.shopItemList[meleeIndex].itemIndex] < 0);
	}
}
