/*
 * Shows the player's money and jewel counts, each next to an add button. Releasing either button
 * plays a sound and calls ChangeToInnerPurchaseState with false for money or true for jewel,
 * unless UIController.isTouchLock is set. The counters are filled from GlobalManager in Start and
 * updated later through ChangeShowMoney and ChangeShowJewel, which clamp to the range 0 to MAX.
 * SetNotTouchInTutorial turns off all input until ResetTouch is called.
 */
using UnityEngine;

public class MoneyButtonController : ButtonControll
{
	//Button Touch Method
	private ButtonControll.TouchDownMethod addMoneyTouchDownMethod;
	/// <summary>
	/// Built in Start and passed in pairs of four to buttonBehaviour in handleInput. Money is
	/// buttons[0] and jewel is buttons[1].
	/// </summary>
	private ButtonControll.TouchDragInMethod addMoneyTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod addMoneyTouchDragOutMethod;
	private ButtonControll.TouchUpMethod addMoneyTouchUpMethod;

	private ButtonControll.TouchDownMethod addJewelTouchDownMethod;
	private ButtonControll.TouchDragInMethod addJewelTouchDragInMethod;
	private ButtonControll.TouchDragOutMethod addJewelTouchDragOutMethod;
	private ButtonControll.TouchUpMethod addJewelTouchUpMethod;
	
	//Check if touch event performed inside button area
	private bool isAddMoneyDragInArea;
	/// <summary>
	/// Set only by drag-in, so each button is highlighted once per entry rather than on every drag
	/// event.
	/// </summary>
	private bool isAddJewelDragInArea;
	
	//Money and Jewle Text
	public GUIText moneyText;
	public GUIText jewelText;

	/// <summary>
	/// When false, handleInput returns before base.handleInput, so neither button reacts.
	/// </summary>
	private bool canTouch = true;
	
	//Touch Event Method
	private void addMoneyTouchDown()
	{
		SetScaleAndColor (buttons [0]);
	}
	
	private void addMoneyDragIn()
	{
		// A drag-in is ignored while the touch lock is on, so a locked button is never
		// highlighted. Drag-out still clears any earlier highlight.
		if (!isAddMoneyDragInArea && !UIController.GetInstance ().isTouchLock) {
			isAddMoneyDragInArea = true;
			SetScaleAndColor (buttons [0]);
		}
	}
	
	private void addMoneyDragOut()
	{
		if (isAddMoneyDragInArea) {
			isAddMoneyDragInArea = false;
			ResetScaleAndColor (buttons [0]);
		}
	}
	
	private void addMoneyTouchUp()
	{
		isAddMoneyDragInArea = false;
		// The style is reset before the lock check, so a release during the lock still removes the
		// highlight but opens nothing.
		ResetScaleAndColor (buttons [0]);
		if (UIController.GetInstance ().isTouchLock) {
			return;
		}
		UIController.GetInstance ().PlayButtonSound ();
		UIController.GetInstance ().ChangeToInnerPurchaseState (false);
	}
	
	public void ChangeShowMoney(int money)
	{
		// Only the displayed text is clamped; GlobalManager's values are not changed. For example,
		// -5 shows "0", and any value above MAX_MONEY shows MAX_MONEY.
		if (money < 0) {
			money = 0;
		} else if (money > GlobalManager.MAX_MONEY) {
			money = GlobalManager.MAX_MONEY;
		}
		moneyText.text = money.ToString ();
	}
		
	private void addJewelTouchDown()
	{
		SetScaleAndColor (buttons [1]);
	}
	
	private void addJewelDragIn()
	{
		if (!isAddJewelDragInArea && !UIController.GetInstance ().isTouchLock) {
			isAddJewelDragInArea = true;
			SetScaleAndColor (buttons [1]);
		}
	}
	
	private void addJewelDragOut()
	{
		if (isAddJewelDragInArea) {
			isAddJewelDragInArea = false;
			ResetScaleAndColor (buttons [1]);
		}
	}
	
	private void addJewelTouchUp()
	{
		isAddJewelDragInArea = false;
		ResetScaleAndColor (buttons [1]);
		if (UIController.GetInstance ().isTouchLock) {
			return;
		}
		UIController.GetInstance ().PlayButtonSound ();
		UIController.GetInstance().ChangeToInnerPurchaseState(true);
	}
	
	public void ChangeShowJewel(int jewel)
	{
		// This clamps the same way, between 0 and MAX_JEWEL.
		if (jewel < 0) {
			jewel = 0;
		} else if (jewel > GlobalManager.MAX_JEWEL) {
			jewel = GlobalManager.MAX_JEWEL;
		}
		jewelText.text = jewel.ToString ();
	}
	
	//Processing
	protected override void Start () {
		base.Start ();
		addMoneyTouchDownMethod = new ButtonControll.TouchDownMethod (addMoneyTouchDown);
		addMoneyTouchDragInMethod = new ButtonControll.TouchDragInMethod (addMoneyDragIn);
		addMoneyTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (addMoneyDragOut);
		addMoneyTouchUpMethod = new ButtonControll.TouchUpMethod (addMoneyTouchUp);
		
		addJewelTouchDownMethod = new ButtonControll.TouchDownMethod (addJewelTouchDown);
		addJewelTouchDragInMethod = new ButtonControll.TouchDragInMethod (addJewelDragIn);
		addJewelTouchDragOutMethod = new ButtonControll.TouchDragOutMethod (addJewelDragOut);
		addJewelTouchUpMethod = new ButtonControll.TouchUpMethod (addJewelTouchUp);

		// The initial text comes straight from GlobalManager.money and jewel. Later updates go
		// through the clamping setters above.
		moneyText.text = GlobalManager.money.ToString();
		jewelText.text = GlobalManager.jewel.ToString();
	}
	
	protected override void handleInput () {
		if (!canTouch) {
			return;
		}
		base.handleInput ();
		buttonBehaviour (position, phase, buttons[0].buttonGUITexture, 
		                 addMoneyTouchDownMethod, addMoneyTouchDragInMethod, addMoneyTouchDragOutMethod, addMoneyTouchUpMethod);
		buttonBehaviour (position, phase, buttons[1].buttonGUITexture, 
		                 addJewelTouchDownMethod, addJewelTouchDragInMethod, addJewelTouchDragOutMethod, addJewelTouchUpMethod);
	}

	/// <summary>
	/// Stays in effect until ResetTouch is called.
	/// </summary>
	public void SetNotTouchInTutorial() {
		canTouch = false;
	}

	public void ResetTouch() {
		canTouch = true;
	}
}
