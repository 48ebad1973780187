/*
 * Drives a horizontally scrolling shop panel. Drag input calls Slide, which moves the panel within
 * clamped bounds. On release, StopSlide picks a snap target, and Update eases the panel toward it;
 * canTouchButton is true only once the panel gets there. Initialize sets each item to locked,
 * unequipped or equipped from GlobalManager values, records the equipped character, gun and melee,
 * and sizes the scroll range. ShowItem previews an item against the equipped item of its type,
 * while EquipItem replaces that equipped item and updates the player preview.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopSlider : MonoBehaviour
{
	public enum SlideState{
		Sliding,
		SlideEnd,
		ReachEnd
	}
	
	/// <summary>
	/// Limit on the last per-step drag offset: StopSlide treats a smaller one as a slow drop that
	/// snaps to the nearest stop, and a larger one as a flick to the next stop in the drag
	/// direction.
	/// </summary>
	private const float MAX_SLIDE_DISTANCE = 0.05f;
	/// <summary>
	/// Spacing of snap stops inside one unit of travel; StopSlide targets a whole number plus or
	/// minus one or two of these.
	/// </summary>
	private const float DELTA_POSITION = 0.33f;
	/// <summary>
	/// Equals half of DELTA_POSITION, so StopSlide also uses it as the halfway test for choosing
	/// the nearest stop.
	/// </summary>
	private const float BOUNDARY_OFFSET = 0.165f;//边界左右多余的位置
	
	public GUIText itemNameText;//显示当前装备的物品的名称
	public GUIText itemDamageText;//显示当前装备的武器的攻击力
	public GUIText itemDurationText;//显示当前装备的武器的持续时间
	public GUIText itemExtraText;
	public GUITexture damageChange;
	public GUITexture durationChange;
	public GUITexture extraChange;
	public Texture2D upTexture;
	public Texture2D downTexture;
	public Transform selectedLight;//用来指示当前装备了的物品
	public List<ShopItemButtonController> shopItemList;
	public UIPlayerController playerController;
	
	private int pageItemAmount = 6;
	
	//商城界面滑动的最大距离
	private float maxPosition;
	
	private ShopItemButtonController equipedCharacter;
	private ShopItemButtonController equipedGun;
	private ShopItemButtonController equipedMelee;
	
	private SlideState state;//设置当前界面的状态
	/// <summary>
	/// Target eased toward by Update; it is Vector3.zero until StopSlide first sets it.
	/// </summary>
	private Vector3 sliderEndPosition;
	//记录上一帧的移动偏移值，方便进行滑动动画
	private float lastTouchOffset;
	
	public SlideState curState{
		get{
			return this.state;
		}
	}
	
	//设置当前是否可以按商城的按钮，只有当前页面滑动完成后才能按到上面的按钮
	public bool canTouchButton{
		get{
			return this.state == SlideState.ReachEnd;
		}
	}
	
	#region 初始化，设置顺序是编辑器中设置，OnEnable，Initialize
	
	/// <summary>
	/// Reopening skips any unfinished easing: the panel jumps to the last snap target and is
	/// touchable at once.
	/// </summary>
	void OnEnable(){
		this.state = SlideState.ReachEnd;
		this.transform.position = sliderEndPosition;
	}
	
	//滑动动画
	void Update(){
		if(this.state == SlideState.SlideEnd){
			// Each frame closes deltaTime*10 of the remaining gap, about 17% at 60 fps, so the
			// 0.001 test below is what ends the animation.
			this.transform.position = Vector3.Lerp(transform.position, this.sliderEndPosition, Time.deltaTime * 10.0f);
			if(Mathf.Abs(this.transform.position.x - sliderEndPosition.x) < 0.001f){
				this.transform.position = sliderEndPosition;
				this.state = SlideState.ReachEnd;
				// Settling on a target left of -0.1 counts as having scrolled during the shop
				// tutorial.
				if(this.sliderEndPosition.x < -0.1f && UIController.GetInstance().inShopTutorial){
					UIController.GetInstance().StopSlideTutorial();
				}
			}
		}
	}
	
	//选中并装备相应的物品
	public void EquipItem(ShopItemButtonController shopItem){
		int itemIndex = shopItem.itemIndex;
		switch(shopItem.type){
		case ShopItemType.Character:
			if(GlobalManager.characterLevel[itemIndex] < 0){
				GlobalManager.characterLevel[itemIndex] = 0;
			}
			if(this.equipedCharacter != shopItem){
				this.equipedCharacter.state = ShopItemState.Unequip;
				playerController.EquipCharacter(itemIndex);
				this.equipedCharacter = shopItem;
			}
			break;
		case ShopItemType.Gun:
			if(GlobalManager.gunLevel[itemIndex] < 0){
				GlobalManager.gunLevel[itemIndex] = 0;
			}
			if(this.equipedGun != shopItem){
				this.equipedGun.state = ShopItemState.Unequip;
				playerController.EquipGun(itemIndex);
				this.equipedGun = shopItem;
			}
			break;
		case ShopItemType.Melee:
			if(GlobalManager.meleeLevel[itemIndex] < 0){
				GlobalManager.meleeLevel[itemIndex] = 0;
			}
			if(this.equipedMelee != shopItem){
				this.equipedMelee.state = ShopItemState.Unequip;
				playerController.EquipMelee(itemIndex);
				this.equipedMelee = shopItem;
			}
			break;
		}
		itemNameText.text = shopItem.itemName;
		itemDamageText.text = shopItem.getDamage;
		itemDurationText.text = shopItem.getDuration;
		itemExtraText.text = shopItem.getExtra;
		this.damageChange.enabled = false;
		this.durationChange.enabled = false;
		this.extraChange.enabled = false;
		//设置选中框
		selectedLight.parent = shopItem.transform;
		selectedLight.localPosition = Vector3.zero;
	}
	
	//预览物品
	public void ShowItem(ShopItemButtonController shopItem){
		int itemIndex = shopItem.itemIndex;
		switch(shopItem.type){
		case ShopItemType.Character:
			playerController.ShowCharacter(itemIndex);
			break;
		case ShopItemType.Gun:
			playerController.ShowGun(itemIndex);
			break;
		case ShopItemType.Melee:
			playerController.ShowMelee(itemIndex);
			break;
		}
		itemNameText.text = shopItem.itemName;
		itemDurationText.text = shopItem.getDuration;
		itemDamageText.text = shopItem.getDamage;
		itemExtraText.text = shopItem.getExtra;
		this.damageChange.enabled = true;
		this.durationChange.enabled = true;
		this.extraChange.enabled = true;
		ShowItemChange(shopItem);
		//设置选中框
		selectedLight.parent = shopItem.transform;
		selectedLight.localPosition = Vector3.zero;
	}
	
	//滑动
	public void Slide(float offset){
		state = SlideState.Sliding;
		if(transform.position.x + offset <= BOUNDARY_OFFSET && transform.position.x + offset >= -maxPosition - BOUNDARY_OFFSET){
			transform.position += Vector3.right * offset;
		}
		else if(transform.position.x + offset > BOUNDARY_OFFSET){
			transform.position = new Vector3(BOUNDARY_OFFSET, transform.position.y, transform.position.z);
		}
		else if(transform.position.x + offset < -maxPosition - BOUNDARY_OFFSET){
			transform.position = new Vector3(-maxPosition - BOUNDARY_OFFSET, transform.position.y, transform.position.z);
		}

		lastTouchOffset = offset;
	}
	
	//每一页滑动，让每一页在中间，就mod DELTA_POSITION
	public void StopSlide(bool directionIsLeft){
		if(state == SlideState.ReachEnd){
			return ;
		}
		this.state = SlideState.SlideEnd;
		float target = this.transform.position.x;
		int page = Mathf.FloorToInt(target);//确定滑动了几页
		float displayment = 0.0f;
		if(target > 0.0f){
			displayment = 0.0f;
		}
		else if(target < -maxPosition){
			displayment = -maxPosition;
		}
		else if(Mathf.Abs(lastTouchOffset) < MAX_SLIDE_DISTANCE){
			if(target - page < BOUNDARY_OFFSET){
				displayment = page;
			}
			else if(target - page - DELTA_POSITION < BOUNDARY_OFFSET){
				displayment = page + 0.01f + DELTA_POSITION;
			}
            else if(target - page - DELTA_POSITION * 2 < BOUNDARY_OFFSET){
                displayment = page + 0.01f + DELTA_POSITION * 2;
            }
			else{
				displayment = page + 1;
			}
		}
		else{
			//滑动判定
			if(lastTouchOffset < 0.0f){
				page = Mathf.CeilToInt(target);
				if(page - target < BOUNDARY_OFFSET - 0.055f){
					displayment = page;
				}
				else if(page - target - DELTA_POSITION < 0.0f){
					displayment = page - DELTA_POSITION;
				}
				else if(page - target - DELTA_POSITION * 2 < 0.0f){
					displayment = page - DELTA_POSITION * 2;
				}
				else{
					displayment = page - 1;
				}
			}
			else{
				// Flick right, measured from the whole number below: x = -0.8 gives page -1 and
				// remainder 0.2, so the target is -1 + 0.34 = -0.66.
				page = Mathf.FloorToInt(target);
				if(target - page < BOUNDARY_OFFSET - 0.055f){
					displayment = page;
				}
				else if(target - page - DELTA_POSITION < 0.0f){
					displayment = page + 0.01f + DELTA_POSITION;
				}
                else if(target - page - DELTA_POSITION * 2 < 0.0f){
                    displayment = page + 0.01f + DELTA_POSITION * 2;
                }
				else{
					displayment = page + 1;
				}
			}
		}
		sliderEndPosition = new Vector3(displayment, 0, 0);
		if(this.sliderEndPosition.x < -0.1f && UIController.GetInstance().inShopTutorial){
			UIController.GetInstance().StopShopTouch();
		}
	}
	
	//重新设置当前的状态，等商城重新打开的时候进行调用
	public void ResetShow(){
		// Character goes last, so its stats, selector and scroll position are what stay visible.
		ShowEquipedGun();
		ShowEquipedCharacter();
	}
	
	//得到武器和人物的各项数值
	public string gunName{
		get{
			if(this.equipedGun){
				return this.equipedGun.itemName;
			}
			return string.Empty;
		}
	}
	
	public bool gunIsDouble{
		get{
			if(this.equipedGun){
				return this.equipedGun.isDouble;
			}
			return false;
		}
	}
	
	public int gunLevel{
		get{
			if(this.equipedGun){
				return this.equipedGun.level;
			}
			return -1;
		}
	}
	
	public float gunDamage{
		get{
			if(this.equipedGun){
				// Base value plus per-level growth: damage 10, damageUp 2, level 3 gives 16, as in
				// the other stat getters.
				return this.equipedGun.damage + this.equipedGun.damageUp * this.equipedGun.level;
			}
			return -1.0f;
		}
	}
	
	public float gunDuration{
		get{
			if(this.equipedGun){
				return this.equipedGun.duration + this.equipedGun.durationUp * this.equipedGun.level;
			}
			return -1.0f;
		}
	}
	
	public string meleeName{
		get{
			if(this.equipedMelee){
				return this.equipedMelee.itemName;
			}
			return string.Empty;
		}
	}
	
	public int meleeLevel{
		get{
			if(this.equipedMelee){
				return this.equipedMelee.level;
			}
			return -1;
		}
	}
	
	public float meleeDamage{
		get{
			if(this.equipedMelee){
				return this.equipedMelee.damage + this.equipedMelee.damageUp * this.equipedMelee.level;
			}
			return -1.0f;
		}
	}
	
	public float meleeDuration{
		get{
			if(this.equipedMelee){
				return this.equipedMelee.duration + this.equipedMelee.durationUp * this.equipedMelee.level;
			}
			return -1.0f;
		}
	}
	
	public string characterName{
		get{
			if(this.equipedCharacter){
				return this.equipedCharacter.itemName;
			}
			return string.Empty;
		}
	}
	
	public float characterDamage{
		get{
			if(this.equipedCharacter){
				return this.equipedCharacter.damage + this.equipedCharacter.damageUp * this.equipedCharacter.level;
			}
			return -1.0f;
		}
	}
	
	public float characterDuration{
		get{
			if(this.equipedCharacter){
				return this.equipedCharacter.duration + this.equipedCharacter.durationUp * this.equipedCharacter.level;
			}
			return -1.0f;
		}
	}

	/// <summary>
	/// maxPosition is (offset - 1), plus half the leftover count rounded down times DELTA_POSITION,
	/// plus 0.01, all divisions being integer. With 10 items, offset = 9 / 6 = 1, giving 0 + (5 /
	/// 2) * 0.33 + 0.01 = 0.67.
	/// </summary>
	public void Initialize(){
        int offset = (this.shopItemList.Count - 1) / pageItemAmount;
        this.maxPosition = (offset - 1) + ((shopItemList.Count - offset * pageItemAmount + 1) / 2) * DELTA_POSITION + 0.01f;
		for(int i = 0; i < this.shopItemList.Count; i++){
			// An item whose index matches the saved selection becomes equipped and scrolls the
			// panel to itself, so with several equipped items the last in list order sets the
			// scroll. State is set before each item's own Initialize runs.
			switch(shopItemList[i].type){
			case ShopItemType.Character:
				if(GlobalManager.characterLevel[this.shopItemList[i].itemIndex] < 0){
					this.shopItemList[i].state = ShopItemState.Lock;
				}
				else if(GlobalManager.selectedPlayer != this.shopItemList[i].itemIndex){
					this.shopItemList[i].state = ShopItemState.Unequip;
				}
				else{
					this.shopItemList[i].state = ShopItemState.Equip;
					this.equipedCharacter = this.shopItemList[i];
					ResetTransform(this.equipedCharacter);
				}
				break;
			case ShopItemType.Gun:
				if(GlobalManager.gunLevel[this.shopItemList[i].itemIndex] < 0){
					this.shopItemList[i].state = ShopItemState.Lock;
				}
				else if(GlobalManager.selectedGun != this.shopItemList[i].itemIndex){
					this.shopItemList[i].state = ShopItemState.Unequip;
				}
				else{
					this.shopItemList[i].state = ShopItemState.Equip;
					this.equipedGun = this.shopItemList[i];
					ResetTransform(this.equipedGun);
				}
				break;
			case ShopItemType.Melee:
				if(GlobalManager.meleeLevel[this.shopItemList[i].itemIndex] < 0){
					this.shopItemList[i].state = ShopItemState.Lock;
				}
				else if(GlobalManager.selectedMelee != this.shopItemList[i].itemIndex){
					this.shopItemList[i].state = ShopItemState.Unequip;
				}
				else{
					this.shopItemList[i].state = ShopItemState.Equip;
					this.equipedMelee = this.shopItemList[i];
					ResetTransform(this.equipedMelee);
				}
				break;
			}
			shopItemList[i].Initialize();
		}
		ChangeItemFontColor();
	}
	
	/// <summary>
	/// Disabling this component also halts the easing in Update.
	/// </summary>
	public void SetScriptEnableState(bool on){
		this.enabled = on;
		for(int i = 0; i < this.shopItemList.Count; i++){
			this.shopItemList[i].enabled = on;
		}
	}
	
	public void ShowEquipedGun(){
		if(this.equipedGun){
			ShowItem(this.equipedGun);
			ResetTransform(this.equipedGun);
		}
	}
	
	public void ShowEquipedMelee(){
		if(this.equipedMelee){
			ShowItem(this.equipedMelee);
			ResetTransform(this.equipedMelee);
		}
	}
	
	public void ShowEquipedCharacter(){
		if(this.equipedCharacter){
			ShowItem(this.equipedCharacter);
			ResetTransform(this.equipedCharacter);
		}
	}
	
	/// <summary>
	/// Local x 1.4 floors to 1 and moves the panel to x = -1, capped at -maxPosition. Only the
	/// transform changes; sliderEndPosition stays, so a later OnEnable jumps back to the last snap
	/// target.
	/// </summary>
	private void ResetTransform(ShopItemButtonController equipedItem){
		float offset = Mathf.Floor(equipedItem.transform.localPosition.x);
		if(offset > maxPosition){
			offset = maxPosition;
		}
		transform.position = new Vector3(-offset, transform.position.y, transform.position.z);
	}
	
	#endregion
	
	//每次显示物品的栏目在变化的时候调用的方法
	public void ResetShowText(ShopItemButtonController shopItem){
		itemDurationText.text = shopItem.getDuration;
		itemDamageText.text = shopItem.getDamage;
		itemExtraText.text = shopItem.getExtra;
		ShowItemChange(shopItem);
	}
	
	public void SetDefaultWeaponEnhance(){
		if(this.equipedMelee){
			this.equipedMelee.SetOnlyTouchEnhance();
		}
	}
	
	public void SetNotTouchInTutorial()
	{
        for(int i = 0; i < this.shopItemList.Count; i++){
            this.shopItemList[i].SetNotTouchInTutorial();
        }
	}
	
	public void ResetTouch()
	{
        for(int i = 0; i < this.shopItemList.Count; i++){
            this.shopItemList[i].ResetTouch();
        }
	}
	
	/// <summary>
	/// Indices at or past Count return null instead of reaching the list, the same bound used by
	/// GetName and Unlock.
	/// </summary>
	public Texture GetTexture(int index){
		if(index < shopItemList.Count){
			return this.shopItemList[index].itemPicture.texture;
		}
		return null;
	}
	
	public string GetName(int index){
		if(index < shopItemList.Count){
			return this.shopItemList[index].itemName;
		}
		return string.Empty;
	}
	
	public void Unlock(int index){
		if(index < shopItemList.Count){
			this.shopItemList[index].Unlock();
		}
	}
	
	public void ChangeItemFontColor(){
		for(int i = 0; i < this.shopItemList.Count; i++){
			this.shopItemList[i].ChangeFontColor();
		}
	}
	
	/// <summary>
	/// For damage, duration and extra, the item reports a delta against the equipped item of its
	/// type: magnitude under 0.0001 clears the arrow, positive shows upTexture, negative
	/// downTexture. The equipped item is dereferenced, so it must be recorded.
	/// </summary>
	private void ShowItemChange(ShopItemButtonController shopItem){
		float delta = 0.0f;
		switch(shopItem.type)
		{
		case ShopItemType.Character:
			delta = shopItem.GetDamageDelta(this.equipedCharacter.GetDamage());
			if(Mathf.Abs(delta) < 0.0001){
				this.damageChange.texture = null;
			}
			else if(delta > 0.0f){
				this.damageChange.texture = this.upTexture;
			}
			else if(delta < 0.0f){
				this.damageChange.texture = this.downTexture;
			}
			
			delta = shopItem.GetDurationDelta(this.equipedCharacter.GetDuration());
			if(Mathf.Abs(delta) < 0.0001){
				this.durationChange.texture = null;
			}
			else if(delta > 0.0f){
				this.durationChange.texture = this.upTexture;
			}
			else if(delta < 0.0f){
				this.durationChange.texture = this.downTexture;
			}
			
			delta = shopItem.GetExtraDelta(this.equipedCharacter.extra);
			if(Mathf.Abs(delta) < 0.0001){
				this.extraChange.texture = null;
			}
			else if(delta > 0.0f){
				this.extraChange.texture = this.upTexture;
			}
			else if(delta < 0.0f){
				this.extraChange.texture = this.downTexture;
			}
			
			break;
		case ShopItemType.Gun:
			delta = shopItem.GetDamageDelta(this.equipedGun.GetDamage());
			if(Mathf.Abs(delta) < 0.0001){
				this.damageChange.texture = null;
			}
			else if(delta > 0.0f){
				this.damageChange.texture = this.upTexture;
			}
			else if(delta < 0.0f){
				this.damageChange.texture = this.downTexture;
			}
			
			delta = shopItem.GetDurationDelta(this.equipedGun.GetDuration());
			if(Mathf.Abs(delta) < 0.0001){
				this.durationChange.texture = null;
			}
			else if(delta > 0.0f){
				this.durationChange.texture = this.upTexture;
			}
			else if(delta < 0.0f){
				this.durationChange.texture = this.downTexture;
			}
			
			delta = shopItem.GetExtraDelta(this.equipedGun.extra);
			if(Mathf.Abs(delta) < 0.0001){
				this.extraChange.texture = null;
			}
			else if(delta > 0.0f){
				this.extraChange.texture = this.upTexture;
			}
			else if(delta < 0.0f){
				this.extraChange.texture = this.downTexture;
			}
			break;
		case ShopItemType.Melee:
			delta = shopItem.GetDamageDelta(this.equipedMelee.GetDamage());
			if(Mathf.Abs(delta) < 0.0001){
				this.damageChange.texture = null;
			}
			else if(delta > 0.0f){
				this.damageChange.texture = this.upTexture;
			}
			else if(delta < 0.0f){
				this.damageChange.texture = this.downTexture;
			}
			
			delta = shopItem.GetDurationDelta(this.equipedMelee.GetDuration());
			if(Mathf.Abs(delta) < 0.0001){
				this.durationChange.texture = null;
			}
			else if(delta > 0.0f){
				this.durationChange.texture = this.upTexture;
			}
			else if(delta < 0.0f){
				this.durationChange.texture = this.downTexture;
			}
			
			delta = shopItem.GetExtraDelta(this.equipedMelee.extra);
			if(Mathf.Abs(delta) < 0.0001){
				this.extraChange.texture = null;
			}
			else if(delta > 0.0f){
				this.extraChange.texture = this.upTexture;
			}
			else if(delta < 0.0f){
				this.extraChange.texture = this.downTexture;
			}
			break;
		}
	}
	
	/// <summary>
	/// Returns true at the first item that reports it, and false for an empty list.
	/// </summary>
	public bool needShowAffordHint()
	{
		for(int i=0;i<this.shopItemList.Count;i++)
		{
			if(shopItemList[i].needShowAffordHint())
				return true;
		}
		return false;
	}
}
