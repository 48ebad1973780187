using UnityEngine;

//class that is used to control level up button in shop
public class LevelUpButtonController : ButtonControll {
	private TouchDownMethod upgradeTouchDownMethod; //the method which will be called when touch down processes start on this level up button
	private TouchDragInMethod upgradeTouchDragInMethod; //the method that is called when touch position on screen is inside of level up button
	private TouchDragOutMethod upgradeTouchDragOutMethod; //the method that is called when touch position is outside of level up button
	private TouchUpMethod upgradeTouchUpMethod; //the method that is called when touch up process end on this button
	private TouchDownMethod closeTouchDownMethod; //the method which will be called when touch down processes start on this back button
	private TouchDragInMethod closeTouchDragInMethod; //the method that is called when touch position on screen is inside of back button
	private TouchDragOutMethod closeTouchDragOutMethod; //the method that is called when touch position is outside of back button
	private TouchUpMethod closeTouchUpMethod; //the method that is called when touch up process end on back button
	
	private bool isUpgradeDragInArea = false; //denotes whether the current touch position is inside of level up button or not
	private bool isCloseDragInArea = false; //denotes whether the current touch position is inside of back button or not
	public GUIText itemNameText; //text that shows the name of the gun,melee or character which is selected in shop
	public GUITexture itemPicture; //picture of gun,melee,or character which is selected in shop
	public GUIText itemLvText; //text the shows the next level of the selected gun,melee or character 
	public GUITexture itemLvBackground; //the visible background of shop level up when it is level x
	public GUITexture[] itemLv; //the guitexture of star which is placed visibly or not visibly according to the level of object which is selected in shop
	public GUIText itemDamgeText; //text that will show current damage of the weapon or character
	public GUIText itemDurationText; //the text that will show duration or magazine value of the current weapon or character
	public GUIText itemDutationTitle; //the object that will be used to show duration or magazine title of the current weapon or character
	public GUIText itemCostText; //the text that will show cost of the current upgrade process of the weapon or character
	public GUITexture itemCostType; //the gui texture that will be used to write the cost type of the upgrade process
	public GUIText itemDamageUpText; //the text that will show damage up when upgraded
	public GUIText itemDurationUpText; //the text that will show duration up or magazine up when upgraded
	public Texture2D[] costTypeTexture; //the texture that will be used to change the cost type
	private ShopItemButtonController shopItem; //the shop item that is currently selected
	
	private const string LEVEL_PREFIX = "LV "; //denotes prefix that would be written before the level
	private const string LEVEL_MAX = "MAX"; //when the level is 5, so the max level, we will show the max level level
	private const string DURATION_TEXT = "DUR. :"; //that text is used to write for duration types
	private const string MAGSINE_TEXT = "MAG. :"; //that text is used to write for magnize types
	private const string LIFE_TEXT = "HP :"; //that upgrade is used to write for life based upgrades, which is used when upgrading character
	
	private Rect characterRect = new Rect(200, 57, 155, 235); //the rect of character picture
	private Rect weaponRect = new Rect(168, 93, 225, 164); //the rect of weapon picture
	
	private bool enableOnlyUpgradeButton = false; //is set to true when we only want to use upgrade button in shop
	private bool enableOnlyCloseButton = false; //is set to true when we only want to use close button in shop
	bool resetted; //it is used to determine whether the rect scale rset process has been done with it or not
	bool enterMove; //determines whether it is the first animation or not
	bool inverseMove; //it is used to inverse the first animation, it is done by showing the sub-menu at first then changing the position to the end position
	float startTime; //the start time of the animation
	Vector3 startPostion = new Vector3(0, -1, 0); //the starting position of the animation
	Vector3 middlePosition = new Vector3(0, 0.04f, 0); //the middle position of the animaiton
	Vector3 endPosition = Vector3.zero; //the end position of the animaiton
	float moveSpeed = 2.0f; //the speed of the first animation
	bool canTouch = true; //it si used to stop the touching the object too
	
	//method that is called when the gui texture or pressed by the user
	private void upgradeTouchDown() { 
		SetScaleAndColor(this.buttons[0] ); //we set its scale to one
	}
	
	private void upgradeDragIn() {		
		//if this gui texture isn't in drag in area
		if(!this.isUpgradeDragInArea) {
			this.isUpgradeDragInArea = true; //we set it is in drag in area to true
			SetScaleAndColor(this.buttons[0] ); //we set its scale to one
		}
	}
		
	private void upgradeDragOut() {
		//if the this gui texture was in drag in area
		if(this.isUpgradeDragInArea) {
		    this.isUpgradeDragInArea = false; //we set it isn't in drag in area
		    ResetScaleAndColor(this.buttons[0] ); //we reset its scale to back to normal
		}
	}
		
	private void upgradeTouchUp() {
		this.isUpgradeDragInArea = false; //we set is drag in area to false 
		ResetScaleAndColor(this.buttons[0] ); //we reset its scale
		//if upgrade process is success
		if(this.shopItem.LevelUp()) {
			this.SetDisplayItem(this.shopItem); //we update the view according to the shop item is selected
			UIController.GetInstance().PlayWeaponLevelUpSound(); //we play enhance level up sound
			if(this.shopItem.type == ShopItemType.Gun) {
				switch(this.shopItem.level) {
				case 1:
					Platform.GunUpgrade1FlurrySend(this.shopItem.itemName);
					break;
				case 2:
					Platform.GunUpgrade2FlurrySend(this.shopItem.itemName);
					break;
				case 3:
					Platform.GunUpgrade3FlurrySend(this.shopItem.itemName);
					break;
				case 4:
					Platform.GunUpgrade4FlurrySend(this.shopItem.itemName);
					break;
				case 5:
					Platform.GunUpgrade5FlurrySend(this.shopItem.itemName);
					break;
				}	
			}else if(this.shopItem.type == ShopItemType.Melee) {
				switch(this.shopItem.level) {
				case 1:
					Platform.MeleeUpgrade1FlurrySend(this.shopItem.itemName);
					break;
				case 2:
					Platform.MeleeUpgrade2FlurrySend(this.shopItem.itemName);
					break;
				case 3:
					Platform.MeleeUpgrade3FlurrySend(this.shopItem.itemName);
					break;
				case 4:
					Platform.MeleeUpgrade4FlurrySend(this.shopItem.itemName);
					break;
				case 5:
					Platform.MeleeUpgrade5FlurrySend(this.shopItem.itemName);
					break;
				}	
			}else {
				switch(this.shopItem.level) {
				case 1:
					Platform.CharacterUpgrade1FlurrySend(this.shopItem.itemName);
					break;
				case 2:
					Platform.CharacterUpgrade2FlurrySend(this.shopItem.itemName);
					break;
				case 3:
					Platform.CharacterUpgrade3FlurrySend(this.shopItem.itemName);
					break;
				case 4:
					Platform.CharacterUpgrade4FlurrySend(this.shopItem.itemName);
					break;
				case 5:
					Platform.CharacterUpgrade5FlurrySend(this.shopItem.itemName);
					break;
				}	
			}
			if(!GlobalManager.tutorialList[13]){
				GlobalManager.SetTutorial(13);
			}
			if(UIController.GetInstance().inShopTutorial) {
				UIController.GetInstance().StopEnhanceTutorial();
				GlobalManager.SetTutorial(13);
				return;
			}
			if(this.shopItem.level == 5) {
				SetDark(this.buttons[0]);
				this.enableOnlyUpgradeButton = false;
				this.enableOnlyCloseButton = true;
			}
		}else{ //otherwise
			UIController.GetInstance().PlayButtonSound(); //we play button sound
			if(UIController.GetInstance().inShopTutorial) {
				UIController.GetInstance().StopEnhanceTutorial();
				GlobalManager.SetTutorial(13);
				return;
			}
			
			if(this.shopItem.level == 5) {
				UIController.GetInstance().ChangeState(UIState.Shop);
			} else {
				this.shopItem.ChangeToPurchase(); //we change the state of shopitem to purchase
			}
		}
	}
		
	//method that is called when the this gui texture or pressed by the user
	private void closeTouchDown() {
		SetScaleAndColor(this.buttons[1]); //we set its scale to one
	}
	
	private void closeDragIn() {	
		//if this gui texture isn't in drag in area
		if(!this.isCloseDragInArea) {
			this.isCloseDragInArea = true; //we set it is in drag in area to true
			SetScaleAndColor(this.buttons[1]); //we set its scale to one
		}
	}
		
	private void closeDragOut() {
		//if the this gui texture was in drag in area
		if(this.isCloseDragInArea) {
		    this.isCloseDragInArea = false; //we set it isn't in drag in area
		    ResetScaleAndColor(this.buttons[1]); //we reset its scale to back to normal
		}
	}
		
	private void closeTouchUp() {
		this.isCloseDragInArea = false; //we set is drag in area to false 
		ResetScaleAndColor(this.buttons[1]); //we reset its scale
		UIController.GetInstance().PlayButtonSound(); //we play button sound
		UIController.GetInstance().ChangeState(UIState.Shop); //on button up, we change the state to shop
	}
	
	protected override void OnEnable(){
		base.OnEnable (); //we call the methods which is on base class
		
		this.gameObject.transform.position = startPostion; //we set the position to start position
		this.enterMove = true; //enter move is set to true	
		this.inverseMove = false; //we continue to animation by changing it to end position
		this.startTime = Time.time; //we set the start time
		this.enableOnlyCloseButton = this.enableOnlyUpgradeButton = false; //we make enableonlyclose and enable only upgrade button false
	}
	
	protected override void Start(){
		base.Start (); //we call the start method on base class
		
		this.upgradeTouchDownMethod = new TouchDownMethod(upgradeTouchDown); //we assign the method that will be called when gui texture is pressed in
		this.upgradeTouchDragInMethod = new TouchDragInMethod(upgradeDragIn); //we assign the method that will be called when touch position is inside of this gui texture
		this.upgradeTouchDragOutMethod = new TouchDragOutMethod(upgradeDragOut); //we assign the method that will be called when touch position is outside of this gui texture
		this.upgradeTouchUpMethod = new TouchUpMethod(upgradeTouchUp); //we assign the method that will be called when this gui texture is touches on it.
		this.closeTouchDownMethod = new TouchDownMethod(closeTouchDown); //we assign the method that will be called when gui texture is pressed in
		this.closeTouchDragInMethod = new TouchDragInMethod(closeDragIn); //we assign the method that will be called when touch position is inside of this gui texture
		this.closeTouchDragOutMethod = new TouchDragOutMethod(closeDragOut); //we assign the method that will be called when touch position is outside of this gui texture
		this.closeTouchUpMethod = new TouchUpMethod(closeTouchUp); //we assign the method that will be called when this gui texture is touches on it.
	}	
	
	protected override void Update(){
		if(enterMove) { //if the enter move is true
			if(!this.inverseMove) { //and if the inverse move is false
				//we continue to animate the popup's first stage, which shows the popup at the first by showing is in the blurred background
				this.gameObject.transform.localPosition = Vector3.Lerp(this.gameObject.transform.localPosition, middlePosition, Mathf.Clamp01( (Time.time - startTime) * moveSpeed ) );
				if(middlePosition.y - this.gameObject.transform.position.y < 0.01f ) { //close enough to the middle level
					this.inverseMove = true; //inverse move is made true
					this.gameObject.transform.localPosition = middlePosition; //we set the position to the middle position
					startTime = Time.time; //start time is reset again
				}
			}else{ //otherwise if inverse move is true
				//we continue to animate the popup's second stage, moving it to the end position
				this.gameObject.transform.localPosition = Vector3.Lerp(this.gameObject.transform.localPosition, this.endPosition, Mathf.Clamp01( (Time.time - startTime) * moveSpeed ) );
				//close enough to the end position
				if(this.gameObject.transform.position.y - endPosition.y < 0.005f ) {
					this.inverseMove = false; //inverse move is made false
					enterMove = false; //we make enter move is false
					this.gameObject.transform.localPosition = endPosition; //we set the position to the end position
					if(UIController.GetInstance().inShopTutorial){
						UIController.GetInstance().StartEnhanceTutorial();
					}
				}
			}
		}else{ //otherwise , we simply continue the normal update with all animation ended
			base.Update();
		}
	}
	

	
	protected override void handleInput() {
		//if the touch is disabled
		if(!canTouch){
			return; //return nothing
		}
		base.handleInput (); //we call the method on base class
		
		//if enable only close button is false, we handle the upgrade button and its respective methods 
		if(!this.enableOnlyCloseButton)
			this.buttonBehaviour(this.position, this.phase, this.buttons[0].buttonGUITexture, upgradeTouchDownMethod, upgradeTouchDragInMethod, upgradeTouchDragOutMethod, upgradeTouchUpMethod );		
		//if enable only upgrade button is false, we handle the close button and its respective methods 
		if(!this.enableOnlyUpgradeButton)
			this.buttonBehaviour(this.position, this.phase, this.buttons[1].buttonGUITexture, closeTouchDownMethod, closeTouchDragInMethod, closeTouchDragOutMethod, closeTouchUpMethod );
		
	}
	
	//this method is used to change the display according to the current item, item can be character, weapon or melee weapon
	public void SetDisplayItem(ShopItemButtonController shopItem) {
		this.shopItem = shopItem; //we assign the shop item to the current one that is assigned by its parameter
		this.itemNameText.text = shopItem.itemName; //we show the name of the item
		this.itemPicture.texture = shopItem.itemPicture.texture; //we show the item its own picture
		this.itemLvText.text = shopItem.level < 5 ? LEVEL_PREFIX + (shopItem.level+1).ToString() : LEVEL_MAX; //we show the level of current upgrade level, or show max if max is reached
		
		// itemdurationtitle is used to show the magazine or duration title according to the selected shop item
		this.itemDutationTitle.text = shopItem.type == ShopItemType.Gun ? MAGSINE_TEXT : shopItem.type == ShopItemType.Melee ? DURATION_TEXT : LIFE_TEXT; 
		
		//itemdamageuptext is used to show the damage up, by incrementing it from current to next
		this.itemDamageUpText.text = shopItem.level < 5 ? "+"+shopItem.getDamageUp : string.Empty; 
		//itemdurationuptext is used to show the duration up, by incrementing it from current to next
		this.itemDurationUpText.text = shopItem.level < 5 ? "+"+shopItem.getDurationUp : string.Empty; 
		
		//for every level, determines whether the level texture is enabled or disabled, since for higher level, stars will be disabled
		for(int i = 0; i < this.itemLv.Length; i++) {
			//if the index is less than level amount
		    if(i <= shopItem.level - 1) {
			    this.itemLv[i].enabled = true; //we make the star texture enabled
		    }
		    else {
			    this.itemLv[i].enabled = false; //we make the star texture disabled
		    }
		}
		
		bool isJewel = false; //the isJewel will be used to determine whether the current shop item costs jewels or not
		this.itemDamgeText.text = shopItem.getDamage; //we update the item dammge according to the selected shop item
		this.itemDurationText.text = shopItem.getLevelUpDuration; //we update the item duration according to the selected shop item
		this.itemCostText.text = shopItem.GetLevelUpNeedMoney(out isJewel); //we update the item cost text according to the selected shop item
		shopItem.ResetText(); //we call the method that will reset the shopitem's text
		//if the current item costs jewels or not, we change the texture of the current cost type according to the isJewel variable
		if(isJewel) {
			this.itemCostType.texture = this.costTypeTexture[1]; //jewel
		}
		else {
			this.itemCostType.texture = this.costTypeTexture[0]; //coin
		}
		 
		this.SetRectScale(); //we set the rect scale accordingly
		if(shopItem.type == ShopItemType.Character) {
			this.itemPicture.pixelInset = characterRect; //if it is character, we change the pixel inset to character
		}
		else {
			this.itemPicture.pixelInset = weaponRect; //else it is weapon
		}
		if(shopItem.level >= 5){
			shopItem.SetMaxLevel(); //we call the method that will set the shop item's max level
		}
	}
	
	//method that is used to arrange the rect according to the screen size
	private void SetRectScale() {
		//if it has already done so
		if(this.resetted) {
			return;
		}
		//we arrange the rect according to the current screenwidth and screenheight
		this.characterRect = new Rect(characterRect.x * Screen.width / 800f, characterRect.y * Screen.height / 480f, characterRect.width * Screen.width / 800f, characterRect.height * Screen.height / 480f);
		this.weaponRect = new Rect(weaponRect.x * Screen.width / 800f, weaponRect.y * Screen.height / 480f, weaponRect.width * Screen.width / 800f,weaponRect.height * Screen.height / 480f);

		this.resetted = true; //we set resetted to true
	}
	
	//method is called when upgrade button shouldn't be clickable anymore
	public void StopTouchInTutorial() {
		//we make the canTouch false
		canTouch = false;
	}
	
	//this is hardly commented because of its small method sizes
	public void EnableUpgradeButton(){
		canTouch = true;
		enableOnlyUpgradeButton = true;
		enableOnlyCloseButton = false;
	}
	
	public void EnableCloseButton(){
		canTouch = true;
		enableOnlyUpgradeButton = false;
		enableOnlyCloseButton = true;
	}
	
	public void ResetTouch(){
		canTouch = true;
		enableOnlyUpgradeButton = false;
		enableOnlyCloseButton = false;
	}
}
