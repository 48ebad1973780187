/*
 * Drives one shop entry (character, gun or melee) whose level runs from -1 (not owned) to 5
 * (maxed). handleInput turns mouse or first-touch input into a phase and position each frame. It
 * feeds these to buttonBehaviour for the enhance, buy, stock and show buttons, whose callbacks buy
 * through LevelUp, equip through the state setter and ShopSlider, or open the level-up and
 * purchase screens. Prices come from GlobalManager's per-item jewel and money tables indexed by
 * the next level, and everywhere a jewel price above zero is checked before the money price. New
 * levels go to GlobalManager and ArrayPrefs, and ShopItemLevelController shows them.
 */
using UnityEngine;

public class ShopItemButtonController : ButtonControll
{
    public const string LOCK_LEVEL = "?";
    public const string MAX_LEVEL = "MAXED";
    private const string FAST_SPEED = "Fast";
    private const string SLOW_SPEED = "Slow";
	/// <summary>
	/// Delegate sets for the four buttons, built in Start and handed to buttonBehaviour on every
	/// input frame; each set routes press, drag-in, drag-out and release for one button.
	/// </summary>
	private TouchDownMethod buyTouchDownMethod;
	private TouchDragInMethod buyTouchDragInMethod;
	private TouchDragOutMethod buyTouchDragOutMethod;
	private TouchUpMethod buyTouchUpMethod;
	
	private TouchDownMethod stockTouchDownMethod;
	private TouchDragInMethod stockTouchDragInMethod;
	private TouchDragOutMethod stockTouchDragOutMethod;
	private TouchUpMethod stockTouchUpMethod;
	
	private TouchDownMethod enhanceTouchDownMethod;
	private TouchDragInMethod enhanceTouchDragInMethod;
	private TouchDragOutMethod enhanceTouchDragOutMethod;
	private TouchUpMethod enhanceTouchUpMethod;
	
	private TouchDownMethod showTouchDownMethod;
	private TouchDragInMethod showTouchDragInMethod;
	private TouchDragOutMethod showTouchDragOutMethod;
	private TouchUpMethod showTouchUpMethod;
	
	/// <summary>
	/// Each flag is set when a press lands on its button and cleared on drag-out, so a release acts
	/// only if the press started there; dragging back in does not re-arm it, since the drag-in
	/// callbacks are empty.
	/// </summary>
	private bool isBuyDragInArea = false;
	private bool isStockDragInArea = false;
	private bool isEnhanceDragInArea = false;
	private bool isShowDragInArea = false;
	
	public ShopItemType type;
	public int itemIndex;
	public string itemName;
	public GUITexture itemPicture;
	public GUITexture hint;
	
	public float damage;
	public bool isDouble;
	public bool isShotGun;
	public float damageUp;
	public float duration;
	public float durationUp;
	public float extra;
	public ShopItemLevelController shopItemLevelController;
	
	/// <summary>
	/// Item level: -1 means not owned, 0 to 5 are owned levels with 5 the maximum; Initialize
	/// clamps loaded values into that range.
	/// </summary>
	private int _level;
	/// <summary>
	/// Last mouse position and phase, used to tell a held, unmoved button (repeat the previous
	/// phase) from a drag (phase 2).
	/// </summary>
	private Vector2 lastPosition;
	private int lastPhase;
	private ShopSlider shopSlider;
	/// <summary>
	/// canTouch blocks all input in handleInput and onlyTouchEnhance lets only the enhance button
	/// through; both are set by SetOnlyTouchEnhance, ResetTouch and SetNotTouchInTutorial.
	/// </summary>
	private bool canTouch = true;
	
	private bool onlyTouchEnhance = false;
	private ShopItemState _state;
	
	void Awake()
	{
		// Cached in Awake because Start and every callback use it; the item must sit under a
		// parent that has a ShopSlider.
		shopSlider = transform.parent.GetComponent<ShopSlider>();
	}

	// Use this for initialization
	protected override void Start ()
	{
		base.Start();

		buyTouchDownMethod = new TouchDownMethod(buyTouchDown);
		buyTouchDragInMethod = new TouchDragInMethod(buyDragIn);
		buyTouchDragOutMethod = new TouchDragOutMethod(buyDragOut);
		buyTouchUpMethod = new TouchUpMethod(buyTouchUp);
		
		stockTouchDownMethod = new TouchDownMethod(stockTouchDown);
		stockTouchDragInMethod = new TouchDragInMethod(stockDragIn);
		stockTouchDragOutMethod = new TouchDragOutMethod(stockDragOut);
		stockTouchUpMethod = new TouchUpMethod(stockTouchUp);
		
		enhanceTouchDownMethod = new TouchDownMethod(enhanceTouchDown);
		enhanceTouchDragInMethod = new TouchDragInMethod(enhanceDragIn);
		enhanceTouchDragOutMethod = new TouchDragOutMethod(enhanceDragOut);
		enhanceTouchUpMethod = new TouchUpMethod(enhanceTouchUp);
		
		showTouchDownMethod = new TouchDownMethod(showTouchDown);
		showTouchDragInMethod = new TouchDragInMethod(showDragIn);
		showTouchDragOutMethod = new TouchDragOutMethod(showDragOut);
		showTouchUpMethod = new TouchUpMethod(showTouchUp);
		
		// The character already selected as the player is shown in the slider as soon as the shop
		// starts.
		if(type == ShopItemType.Character && itemIndex == GlobalManager.selectedPlayer)
		{
			shopSlider.ShowItem(this);
		}
	}
	
	#region Buy Section
	
	private void buyTouchDown()
	{
		// Buying is possible only while the item is locked; the press highlights buttons[0] and
		// arms the release.
		if(_state == ShopItemState.Lock && !isBuyDragInArea)
		{
			isBuyDragInArea = true;
			SetScaleAndColor(buttons[0]);
		}
	}
	
	private void buyDragIn()
	{
	}
	
	private void buyDragOut()
	{
		if(isBuyDragInArea)
		{
			isBuyDragInArea = false;
			ResetScaleAndColor(buttons[0]);
		}
	}
	
	private void buyTouchUp()
	{
		// On release the item is shown first, then LevelUp attempts the purchase; from level -1 it
		// buys level 0, so success makes the item owned and immediately equipped.
		if(isBuyDragInArea && _state == ShopItemState.Lock)
		{
			shopSlider.ShowItem(this);
			ResetScaleAndColor(buttons[0]);
			
			UIController.GetInstance().PlayButtonSound();
			
			//LevelUp function return false if player don't have enough money
			if(LevelUp())
			{
				state = ShopItemState.Equip;
				shopSlider.EquipItem(this);
				// Purchase analytics is sent per item type, keyed by itemName.
				switch(type)
				{
				case ShopItemType.Gun:
					Platform.GunPurchaseFlurrySend(itemName);
					break;
				case ShopItemType.Melee:
					Platform.MeleePurchaseFlurrySend(itemName);
					break;
				case ShopItemType.Character:
					Platform.CharacterPurchaseFlurrySend(itemName);
					break;
				}
				
				// Marks tutorial entry 13 as done on the first successful buy through this button.
				if(!GlobalManager.tutorialList[13])
				{
					GlobalManager.SetTutorial(13);
				}
			}
			else
			{
				// Not enough currency: open the purchase screen, passing whether this item's
				// level-0 price is in jewels (true) or money (false).
				if(type == ShopItemType.Character)
				{
					UIController.GetInstance().ChangeToInnerPurchaseState(GlobalManager.characterLevelUpNeedJewel[itemIndex][0] > 0);
				}
				else if(type == ShopItemType.Gun)
				{
					UIController.GetInstance().ChangeToInnerPurchaseState(GlobalManager.gunLevelUpNeedJewel[itemIndex][0] > 0);
				}
				else
				{
					UIController.GetInstance().ChangeToInnerPurchaseState(GlobalManager.meleeLevelUpNeedJewel[itemIndex][0] > 0);
				}
			}
		}
	}
	
	#endregion
	
	#region Stock Section
	
	private void stockTouchDown()
	{
		// Equipping works only from Unequip; the state setter swaps which buttons are visible and
		// ShopSlider.EquipItem is told of the new item.
		if(_state == ShopItemState.Unequip && !isStockDragInArea)
		{
			isStockDragInArea = true;
			SetScaleAndColor(buttons[1]);
		}
	}
	
	private void stockDragIn()
	{
	}
	
	private void stockDragOut()
	{
		if(isStockDragInArea)
		{
			isStockDragInArea = false;
			ResetScaleAndColor(buttons[1]);
		}
	}
	
	private void stockTouchUp()
	{
		if(isStockDragInArea && _state == ShopItemState.Unequip)
		{
			state = ShopItemState.Equip;
			shopSlider.EquipItem(this);
			ResetScaleAndColor(buttons[1]);
			
			UIController.GetInstance().PlayButtonSound();
		}
	}
	
	#endregion
	
	#region Enhance Section
	
	private void enhanceTouchDown()
	{
		// Enhance accepts presses in any state but Lock.
		if(_state != ShopItemState.Lock && !isEnhanceDragInArea)
		{
			isEnhanceDragInArea = true;
			SetScaleAndColor(buttons[2]);		
		}
	}
	
	private void enhanceDragIn()
	{
	}
	
	private void enhanceDragOut()
	{
		if(isEnhanceDragInArea)
		{
			isEnhanceDragInArea = false;
			ResetScaleAndColor(buttons[2]);
		}
	}

	private void enhanceTouchUp()
	{
		if(isEnhanceDragInArea && _state != ShopItemState.Lock)
		{
			// At level 5 no level-up screen opens, but the item is still shown and the click sound
			// plays.
			if(_level < 5)
			{
				UIController.GetInstance ().ChangeToLevelUpStage(this);
			}
			shopSlider.ShowItem(this);
			ResetScaleAndColor(buttons[2]);
			
			UIController.GetInstance().PlayButtonSound();
		}
	}
	
	#endregion
	
	/// <summary>
	/// Tries to raise the item one level and pay for it, returning false with nothing changed when
	/// the item is at 5 or the player cannot afford the step. The target level is 0 from -1 and
	/// _level + 1 otherwise. Example: _level 2 targets 3; if the jewel table holds 0 at index 3 and
	/// the money table 500 while money is 400, the money check fails and false is returned. On
	/// success the level is stored before UseJewel or UseMoney is called with the price.
	/// </summary>
	public bool LevelUp()
	{
		switch(type)
		{
		case ShopItemType.Character:
			if(_level >= 5)
			{
				return false;
			}
			
			int characterNewLevel = _level < 0 ? 0: _level + 1;
			// A positive jewel price means the step is charged in jewels only; otherwise the money
			// table sets the price.
			if(GlobalManager.characterLevelUpNeedJewel[itemIndex][characterNewLevel] > 0 && 
				GlobalManager.jewel < GlobalManager.characterLevelUpNeedJewel[itemIndex][characterNewLevel])
			{
				return false;
			}
			if(GlobalManager.characterLevelUpNeedJewel[itemIndex][characterNewLevel] <= 0 && 
				GlobalManager.money < GlobalManager.characterLevelUpNeedMoney[itemIndex][characterNewLevel])
			{
				return false;
			}
			
			// Global array, field and saved per-index value are kept equal; Initialize later reads
			// the global array back.
			GlobalManager.characterLevel[itemIndex] = characterNewLevel;
			_level = characterNewLevel;
			ArrayPrefs.SetInt("_CHARACTER_LEVEL", itemIndex, _level);
			if(GlobalManager.characterLevelUpNeedJewel[itemIndex][characterNewLevel] > 0)
			{
				UIController.GetInstance().UseJewel(GlobalManager.characterLevelUpNeedJewel[itemIndex][characterNewLevel]);
			}
			else
			{
				UIController.GetInstance().UseMoney(GlobalManager.characterLevelUpNeedMoney[itemIndex][characterNewLevel]);
			}
			break;
		case ShopItemType.Gun:
			if(_level >= 5)
			{
				return false;
			}
			
			int gunNewLevel = _level < 0 ? 0: _level + 1;
			if(GlobalManager.gunLevelUpNeedJewel[itemIndex][gunNewLevel] > 0 && 
				GlobalManager.jewel < GlobalManager.gunLevelUpNeedJewel[itemIndex][gunNewLevel])
			{
				return false;
			}
			if(GlobalManager.gunLevelUpNeedJewel[itemIndex][gunNewLevel] <= 0 && 
				GlobalManager.money < GlobalManager.gunLevelUpNeedMoney[itemIndex][gunNewLevel])
			{
				return false;
			}
			
			GlobalManager.gunLevel[itemIndex] = gunNewLevel;
			_level = gunNewLevel;
			ArrayPrefs.SetInt("_GUN_LEVEL", itemIndex, _level);
			if(GlobalManager.gunLevelUpNeedJewel[itemIndex][gunNewLevel] > 0)
			{
				UIController.GetInstance().UseJewel(GlobalManager.gunLevelUpNeedJewel[itemIndex][gunNewLevel]);
			}
			else
			{
				UIController.GetInstance().UseMoney(GlobalManager.gunLevelUpNeedMoney[itemIndex][gunNewLevel]);
			}
			break;
		case ShopItemType.Melee:
			if(_level >= 5)
			{
				return false;
			}
			
			int meleeNewLevel = _level < 0 ? 0: _level + 1;
			if(GlobalManager.meleeLevelUpNeedJewel[itemIndex][meleeNewLevel] > 0 && 
				GlobalManager.jewel < GlobalManager.meleeLevelUpNeedJewel[itemIndex][meleeNewLevel])
			{
				return false;
			}
			if(GlobalManager.meleeLevelUpNeedJewel[itemIndex][meleeNewLevel] <= 0 && 
				GlobalManager.money < GlobalManager.meleeLevelUpNeedMoney[itemIndex][meleeNewLevel])
			{
				return false;
			}
			
			GlobalManager.meleeLevel[itemIndex] = meleeNewLevel;
			_level = meleeNewLevel;
			ArrayPrefs.SetInt("_MELEE_LEVEL", itemIndex, _level);
			if(GlobalManager.meleeLevelUpNeedJewel[itemIndex][meleeNewLevel] > 0)
			{
				UIController.GetInstance().UseJewel(GlobalManager.meleeLevelUpNeedJewel[itemIndex][meleeNewLevel]);
			}
			else
			{
				UIController.GetInstance().UseMoney(GlobalManager.meleeLevelUpNeedMoney[itemIndex][meleeNewLevel]);
			}
			break;
		}

		// Refreshes the level bar, which lights levelTexture entries 0 through _level.
		shopItemLevelController.SetLevel(_level);
		return true;
	}
	
	#region Show Section
	
	private void showTouchDown()
	{
		// The show button needs no state check: any press on it arms a release that shows this
		// item in the slider.
		if(!isShowDragInArea)
		{
			isShowDragInArea = true;
		}
	}
	
	private void showDragIn()
	{
	}
	
	private void showDragOut()
	{
		if(isShowDragInArea)
		{
			isShowDragInArea = false;
		}
	}

	private void showTouchUp()
	{
		if(isShowDragInArea)
		{
			UIController.GetInstance().PlayButtonSound();
			shopSlider.ShowItem(this);
		}
	}
	
	#endregion
	
	/// <summary>
	/// Builds one phase code and position per frame: 0 nothing, 1 press, 2 drag, 3 release, with
	/// (-1, -1) when there is no pointer. Non-Android platforms read mouse button 0; Android reads
	/// only the first touch.
	/// </summary>
	protected override void handleInput()
	{
        if (!canTouch)
        {
            return;
        }
		
		// Reset each frame so that an Android frame with no touches reports phase 0.
		phase = 0;
		position = new Vector2(-1, -1);
		
		if(Application.platform != RuntimePlatform.Android)
		{
			if(Input.GetMouseButtonDown(0))
			{
				phase = 1;
				position = Input.mousePosition;
				lastPosition = position;
				lastPhase = phase;
			}
			else if(Input.GetMouseButton(0))
			{
				Vector2 currentPosition = Input.mousePosition;
				// lastPosition is set only on press, so the comparison is with where the press
				// began: a mouse held there repeats lastPhase (1 right after the press), any other
				// position gives 2.
				if(lastPosition != currentPosition)
				{
					phase = 2;
				}
				else
				{
					phase = lastPhase;
				}
				position = Input.mousePosition;
				lastPhase = phase;
			}
			else if(Input.GetMouseButtonUp(0))
			{
				phase = 3;
				position = Input.mousePosition;
			}
			else
			{
				phase = 0;
				position = new Vector2(-1, -1);
			}
		}
		else
		{
			int touchCount = Input.touchCount;
			if(touchCount > 0)
			{
				Touch touch = Input.touches[0];
				if(touch.phase == TouchPhase.Began)
				{
					phase = 1;
					position = touch.position;
					lastPhase = phase;
				}
				else if(touch.phase == TouchPhase.Stationary)
				{
					// A still finger repeats the previous phase, as the mouse branch does; Ended
					// and Canceled both count as release.
					phase = lastPhase;
					position = touch.position;
				}
				else if(touch.phase == TouchPhase.Moved)
				{
					phase = 2;
					position = touch.position;
					lastPhase = phase;
				}
				else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					phase = 3;
					position = touch.position;
				}
				else
				{
					phase = 0;
					position = new Vector2(-1, -1);
				}
			}
		}

		// While the slider disallows button touches only new presses are dropped; drags and
		// releases still pass, so a press already in progress can finish.
		if(!shopSlider.canTouchButton && phase == 1)
		{
			return;
		}
		
		// Enhance is dispatched before the early return so SetOnlyTouchEnhance can leave it as the
		// only active button.
		buttonBehaviour(position, phase, buttons[2].buttonGUITexture, 
			enhanceTouchDownMethod, enhanceTouchDragInMethod, enhanceTouchDragOutMethod, enhanceTouchUpMethod);

		if(onlyTouchEnhance)
		{
			return;
		}
		
		buttonBehaviour(position, phase, buttons[0].buttonGUITexture, 
			buyTouchDownMethod, buyTouchDragInMethod, buyTouchDragOutMethod, buyTouchUpMethod);

		buttonBehaviour(position, phase, buttons[1].buttonGUITexture, 
			stockTouchDownMethod, stockTouchDragInMethod, stockTouchDragOutMethod, stockTouchUpMethod);
		
		// The show area uses buttons[4]; buttons[3] gets no input here and is only shown or hidden
		// by the state setter and moved by SetMaxLevel.
		buttonBehaviour(position, phase, buttons[4].buttonGUITexture, 
			showTouchDownMethod, showTouchDragInMethod, showTouchDragOutMethod, showTouchUpMethod);
	}
	
	/// <summary>
	/// Shifts the hit rectangle's x unless it lies at or beyond -10% of the screen width: x becomes
	/// 0.41 × (pixelInset.x + Screen.width) + 0.59 × x. Example: width 1000, inset x -100, rect x
	/// 200 gives 0.41 × 900 + 0.59 × 200 = 369 + 118 = 487.
	/// </summary>
	protected override Rect GetGuitextureScreenRect(GUITexture guitexture)
    {
        Rect rt = guitexture.GetScreenRect();
        
		if(rt.x > -Screen.width * 0.1f)
		{
			rt.x = (guitexture.pixelInset.x + Screen.width) * 0.41f + rt.x * 0.59f;
		}
        
        return rt;
    }
	
	/// <summary>
	/// Loads the saved level, clamps it to -1..5 and sets up the display: price tag when locked,
	/// level bar otherwise, with the max-level button layout at 5. The state setter reads _level,
	/// so a state set before this call uses the old level.
	/// </summary>
	public void Initialize()
	{
		switch(type)
		{
		case ShopItemType.Character:
			_level = GlobalManager.characterLevel[itemIndex];
			break;
		case ShopItemType.Gun:
			_level = GlobalManager.gunLevel[itemIndex];
			break;
		case ShopItemType.Melee:
			_level = GlobalManager.meleeLevel[itemIndex];
			break;
		}

		if(_level < -1)
		{
			_level = -1;
		}
		else if(_level > 5)
		{
			_level = 5;
		}
		
		if(_level == 5)
		{
			SetMaxLevel();
		}
		
		if(_level < 0)
		{
			// SetLock's first argument picks the currency icon: 1 for a jewel price, 0 for a money
			// price.
			switch(type)
			{
			case ShopItemType.Character:
				if(GlobalManager.characterLevelUpNeedJewel[itemIndex][0] > 0)
				{
					shopItemLevelController.SetLock(1, GlobalManager.characterLevelUpNeedJewel[itemIndex][0]);
				}
				else
				{
					shopItemLevelController.SetLock(0, GlobalManager.characterLevelUpNeedMoney[itemIndex][0]);
				}
				break;
			case ShopItemType.Gun:
				if(GlobalManager.gunLevelUpNeedJewel[itemIndex][0] > 0)
				{
					shopItemLevelController.SetLock(1, GlobalManager.gunLevelUpNeedJewel[itemIndex][0]);
				}
				else
				{
					shopItemLevelController.SetLock(0, GlobalManager.gunLevelUpNeedMoney[itemIndex][0]);					
				}
				break;
			case ShopItemType.Melee:
				if(GlobalManager.meleeLevelUpNeedJewel[itemIndex][0] > 0)
				{
					shopItemLevelController.SetLock(1, GlobalManager.meleeLevelUpNeedJewel[itemIndex][0]);
				}
				else
				{
					shopItemLevelController.SetLock(0, GlobalManager.meleeLevelUpNeedMoney[itemIndex][0]);					
				}
				break;
			}
		}
		else
		{
			shopItemLevelController.SetLevel(_level);
		}
		
		Texture2D shopImage = null;
		
		// The picture is a Resources asset named after this GameObject; with effects off the
		// "_low" variant is loaded instead.
		if(GlobalManager.useEffects)
		{
			shopImage = (Texture2D)Resources.Load(gameObject.name);
		}
		else
		{
			shopImage = (Texture2D)Resources.Load(gameObject.name + "_low");			
		}
		
		itemPicture.texture = shopImage;
	}
	
	/// <summary>
	/// Returns the next level's price as text and reports in isDollar whether it is a jewel price.
	/// At level 5 it returns MAX_LEVEL, with isDollar read from the jewel table at index 5.
	/// Example: level -1 reads index 0, the price of buying the item.
	/// </summary>
	public string GetLevelUpNeedMoney(out bool isDollar)
	{
		isDollar = false;
		int needMoney = 0;
        switch(type)
        {
        case ShopItemType.Character:
            if(_level >= 5)
            {
                if(GlobalManager.characterLevelUpNeedJewel[itemIndex][_level] > 0)
                {
                    isDollar = true;
                }
                else
                {
                    isDollar = false;
                }
                return MAX_LEVEL;
            }
            if(GlobalManager.characterLevelUpNeedJewel[itemIndex][_level + 1] > 0)
            {
                needMoney = GlobalManager.characterLevelUpNeedJewel[itemIndex][_level + 1];
                isDollar = true;
            }
            else
            {
                needMoney = GlobalManager.characterLevelUpNeedMoney[itemIndex][_level + 1];
                isDollar = false;
            }
            break;
        case ShopItemType.Gun:
            if(_level >= 5)
            {
                if(GlobalManager.gunLevelUpNeedJewel[itemIndex][_level] > 0)
                {
                    isDollar = true;
                }
                else
                {
                    isDollar = false;
                }
                return MAX_LEVEL;
            }
            if(GlobalManager.gunLevelUpNeedJewel[itemIndex][_level + 1] > 0)
            {
                needMoney = GlobalManager.gunLevelUpNeedJewel[itemIndex][_level + 1];
                isDollar = true;
            }
            else
            {
                needMoney = GlobalManager.gunLevelUpNeedMoney[itemIndex][_level + 1];
                isDollar = false;
            }
            break;
        case ShopItemType.Melee:
            if(_level >= 5)
            {
                if(GlobalManager.meleeLevelUpNeedJewel[itemIndex][_level] > 0)
                {
                    isDollar = true;
                }
                else
                {
                    isDollar = false;
                }
                return MAX_LEVEL;
            }
            if(GlobalManager.meleeLevelUpNeedJewel[itemIndex][_level + 1] > 0)
            {
                needMoney = GlobalManager.meleeLevelUpNeedJewel[itemIndex][_level + 1];
                isDollar = true;
            }
            else
            {
                needMoney = GlobalManager.meleeLevelUpNeedMoney[itemIndex][_level + 1];
                isDollar = false;
            }
            break;
        }
		return needMoney.ToString();
	}
	
	/// <summary>
	/// Stat getters add damageUp and durationUp once per level above 0; a locked item shows base
	/// values. Example: damage 10, damageUp 4, level 3 gives 22.
	/// </summary>
	public string getDamage { get { float tmpDamage = _level < 0 ? damage : damage + damageUp * _level; return ((int)tmpDamage).ToString(); } }
	public string getDamageUp { get { return ((int)damageUp).ToString(); } }
	public string getDuration 
	{
		get 
		{
			float tmpDuration = _level < 0 ? duration : duration + durationUp * _level; 
			// Casts before dividing, so halves and sixths are whole numbers: duration 31.7 with
			// isDouble gives 31 / 2 = 15 and the text "15 x2"; with isShotGun, 31 / 6 = 5.
			return isDouble ? ((int)tmpDuration/2).ToString() + " x2" : isShotGun ? ((int)tmpDuration/6).ToString() : ((int)tmpDuration).ToString();
		}
	}
	
	public string getLevelUpDuration
	{
		get
		{
			float tmpDuration = _level < 0 ? duration : duration + durationUp * _level;
			return isShotGun ? ((int)tmpDuration/6).ToString() : ((int)tmpDuration).ToString();
		}
	}

	public string getDurationUp { get { return isShotGun ? ((int)durationUp/6).ToString() : ((int)durationUp).ToString(); } }
	public string getExtra
	{
		get
		{
			// Guns describe extra as "Slow" below 0.5 and "Fast" otherwise; other items show it
			// with one decimal, e.g. 1.37 as "1.4".
			return type == ShopItemType.Gun ? (extra < 0.5f ? SLOW_SPEED : FAST_SPEED) : extra.ToString("F1");
		}
	}
	
	public int level
	{
		get
		{
			return _level;
		}
	}
	
	/// <summary>
	/// Deltas compare this item's current stats with a target; unlike the display getters they
	/// return unrounded floats, and duration applies the shotgun sixth but not the double halving.
	/// </summary>
	public float GetDamageDelta(float targetDamage)
	{
		float value = _level < 0 ? damage : damage + damageUp * _level; 
		return value - targetDamage;
	}
	
	public float GetDurationDelta(float targetDuration)
	{
		float value = _level < 0 ? duration : duration + durationUp * _level;
		value = isShotGun ? value/6 : value;
		return value - targetDuration;
	}
	
	public float GetExtraDelta(float targetExtra)
	{
		return extra - targetExtra;
	}
	
	public float GetDamage()
	{
		return _level < 0 ? damage : damage + damageUp * _level;
	}
	
	public float GetDuration()
	{
		float value = _level < 0 ? duration : duration + durationUp * _level;
		return isShotGun ? value/6 : value;
	}
	
	/// <summary>
	/// At the maximum level the stock button and buttons[3] are moved onto the buy button's pixel
	/// inset and the enhance button is hidden.
	/// </summary>
	public void SetMaxLevel()
	{
		buttons[1].buttonGUITexture.pixelInset = buttons[0].buttonGUITexture.pixelInset;
		buttons[3].buttonGUITexture.pixelInset = buttons[0].buttonGUITexture.pixelInset;
		buttons[2].buttonGUITexture.enabled = false;
	}
	
	public void ResetText()
	{
		shopSlider.ResetShowText(this);
	}
	
	/// <summary>
	/// Opens the purchase screen for the next level's currency, using the same next-level rule as
	/// LevelUp.
	/// </summary>
	public void ChangeToPurchase()
	{
		int tmpLevel = _level < 0 ? 0 : _level + 1;
		if(type == ShopItemType.Character)
		{
			UIController.GetInstance().ChangeToInnerPurchaseState(GlobalManager.characterLevelUpNeedJewel[itemIndex][tmpLevel] > 0);
		}
		else if(type == ShopItemType.Gun)
		{
			UIController.GetInstance().ChangeToInnerPurchaseState(GlobalManager.gunLevelUpNeedJewel[itemIndex][tmpLevel] > 0);
		}
		else
		{
			UIController.GetInstance().ChangeToInnerPurchaseState(GlobalManager.meleeLevelUpNeedJewel[itemIndex][tmpLevel] > 0);
		}
	}
	
	/// <summary>
	/// Three touch modes: only enhance, all buttons, or none; SetNotTouchInTutorial leaves canTouch
	/// false until one of the other two is called.
	/// </summary>
	public void SetOnlyTouchEnhance()
	{
		canTouch = true;
		onlyTouchEnhance = true;
	}
	
	public void ResetTouch()
	{
		onlyTouchEnhance = false;
		canTouch = true;
	}

	public void SetNotTouchInTutorial ()
	{
        canTouch = false;
	}
	
	/// <summary>
	/// Grants level 0 without charge and saves it, leaving the item unequipped; does nothing when
	/// the item is already owned.
	/// </summary>
	public void Unlock ()
	{
		if (_level < 0)
		{
			_level = 0;
			if (type == ShopItemType.Character)
			{
				GlobalManager.characterLevel[itemIndex] = _level;
				ArrayPrefs.SetInt("_CHARACTER_LEVEL", itemIndex, _level);
			}
			else if (type == ShopItemType.Gun)
			{
				GlobalManager.gunLevel[itemIndex] = _level;
				ArrayPrefs.SetInt("_GUN_LEVEL", itemIndex, _level);
			}
			else if (type == ShopItemType.Melee)
			{
				GlobalManager.meleeLevel[itemIndex] = _level;
				ArrayPrefs.SetInt("_MELEE_LEVEL", itemIndex, _level);
			}
			shopItemLevelController.SetLevel(_level);
			state = ShopItemState.Unequip;
		}
	}
	
	/// <summary>
	/// For a locked item, the price text colour is switched when the player cannot afford it and
	/// the hint is hidden. For an owned item, the hint shows when the next level is affordable and
	/// effects are on; at level 5 need stays false, so the hint is hidden.
	/// </summary>
	public void ChangeFontColor()
	{
		if (_level < 0)
		{
			bool need = false;
			if (type == ShopItemType.Character)
			{
				need = GlobalManager.characterLevelUpNeedJewel[itemIndex][0] > 0 ? 
					GlobalManager.jewel < GlobalManager.characterLevelUpNeedJewel[itemIndex][0] :
					GlobalManager.money < GlobalManager.characterLevelUpNeedMoney[itemIndex][0] ;
			}
			else if (type == ShopItemType.Gun)
			{
				need = GlobalManager.gunLevelUpNeedJewel[itemIndex][0] > 0 ? 
					GlobalManager.jewel < GlobalManager.gunLevelUpNeedJewel[itemIndex][0] :
					GlobalManager.money < GlobalManager.gunLevelUpNeedMoney[itemIndex][0]; 
			}
			else
			{
				need = GlobalManager.meleeLevelUpNeedJewel[itemIndex][0] > 0 ? 
					GlobalManager.jewel < GlobalManager.meleeLevelUpNeedJewel[itemIndex][0] :
					GlobalManager.money < GlobalManager.meleeLevelUpNeedMoney[itemIndex][0]; 
			}
			if (need)
			{
				shopItemLevelController.SetFontColor();
			}
			else
			{
				shopItemLevelController.ResetFontColor();
			}
			hint.enabled = false;
		}
		else
		{
			bool need = false;
			if (_level >= 0 && _level < 5)
			{
				if (type == ShopItemType.Character)
				{
					need = GlobalManager.characterLevelUpNeedJewel[itemIndex][_level + 1] > 0 ? 
						GlobalManager.jewel >= GlobalManager.characterLevelUpNeedJewel[itemIndex][_level + 1] :
						GlobalManager.money >= GlobalManager.characterLevelUpNeedMoney[itemIndex][_level + 1] ;
				}
				else if (type == ShopItemType.Gun)
				{
					need = GlobalManager.gunLevelUpNeedJewel[itemIndex][_level + 1] > 0 ? 
						GlobalManager.jewel >= GlobalManager.gunLevelUpNeedJewel[itemIndex][_level + 1] :
						GlobalManager.money >= GlobalManager.gunLevelUpNeedMoney[itemIndex][_level + 1]; 
				}
				else if (type == ShopItemType.Melee)
				{
					need = GlobalManager.meleeLevelUpNeedJewel[itemIndex][_level + 1] > 0 ? 
						GlobalManager.jewel >= GlobalManager.meleeLevelUpNeedJewel[itemIndex][_level + 1] :
						GlobalManager.money >= GlobalManager.meleeLevelUpNeedMoney[itemIndex][_level + 1]; 
				}
			}
			if (need && GlobalManager.useEffects)
			{
				hint.enabled = true;
			}
			else
			{
				hint.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Like the owned branch of ChangeFontColor but also covers a locked item (level -1 reads index
	/// 0); true when the next step is affordable, false at level 5.
	/// </summary>
	public bool needShowAffordHint ()
	{

		bool need = false;
		if (_level >= -1 && _level < 5)
		{
			if (type == ShopItemType.Character)
			{
				need = GlobalManager.characterLevelUpNeedJewel[itemIndex][_level + 1] > 0 ? 
					GlobalManager.jewel >= GlobalManager.characterLevelUpNeedJewel[itemIndex][_level + 1] :
					GlobalManager.money >= GlobalManager.characterLevelUpNeedMoney[itemIndex][_level + 1] ;
			}
			else if (type == ShopItemType.Gun)
			{
				need = GlobalManager.gunLevelUpNeedJewel[itemIndex][_level + 1] > 0 ? 
					GlobalManager.jewel >= GlobalManager.gunLevelUpNeedJewel[itemIndex][_level + 1] :
					GlobalManager.money >= GlobalManager.gunLevelUpNeedMoney[itemIndex][_level + 1]; 
			}
			else if (type == ShopItemType.Melee)
			{
				need = GlobalManager.meleeLevelUpNeedJewel[itemIndex][_level + 1] > 0 ? 
					GlobalManager.jewel >= GlobalManager.meleeLevelUpNeedJewel[itemIndex][_level + 1] :
					GlobalManager.money >= GlobalManager.meleeLevelUpNeedMoney[itemIndex][_level + 1]; 
			}
		}
		return need;
	}
	
	/// <summary>
	/// Write-only; each state picks visible buttons: buy only when locked, stock only when
	/// unequipped, buttons[3] only when equipped, enhance when owned below level 5. At level 5 the
	/// enhance button's visibility is left unchanged.
	/// </summary>
	public ShopItemState state
	{
		set
		{
			_state = value;
			switch(_state)
			{
			case ShopItemState.Lock:
				buttons[0].buttonGUITexture.enabled = true;
				buttons[1].buttonGUITexture.enabled = false;
				buttons[2].buttonGUITexture.enabled = false;
				buttons[3].buttonGUITexture.enabled = false;
				break;
			case ShopItemState.Equip:
				buttons[0].buttonGUITexture.enabled = false;
				buttons[1].buttonGUITexture.enabled = false;
				if(_level < 5)
				{
					buttons[2].buttonGUITexture.enabled = true;
				}
				buttons[3].buttonGUITexture.enabled = true;
				break;
			case ShopItemState.Unequip:
				buttons[0].buttonGUITexture.enabled = false;
				buttons[1].buttonGUITexture.enabled = true;
				if(_level < 5)
				{
					buttons[2].buttonGUITexture.enabled = true;
				}
				buttons[3].buttonGUITexture.enabled = false;
				break;
			}
		}
	}
}
