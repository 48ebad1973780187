/*
 * Shows a revive panel with a slide-in, a countdown and three buttons. On a normal enable it
 * slides from y 1 down past y -0.05 and settles at y 0, then runs a five-step countdown that calls
 * GameController.OnDieQuit if nothing is pressed. buttons[0] spends 5 jewels to revive, or opens
 * innerPurchaseMenu if there are too few. buttons[1] quits, and buttons[2] always opens
 * innerPurchaseMenu. Opening the menu disables this component and stamps outTime; the menu's close
 * button sets notMoveOnEnable and re-enables it, so OnEnable resumes the countdown instead of
 * replaying the slide-in.
 */
using UnityEngine;

public class SaveButtonController : ButtonControll
{
    /// <summary>
    /// Twelve delegates wrapping the handlers below, built once in Start and passed to
    /// buttonBehaviour on every handleInput call; handleInput fixes which buttons index each group
    /// of four belongs to.
    /// </summary>
    private ButtonControll.TouchDownMethod saveTouchDownMethod;

    private ButtonControll.TouchDragInMethod saveTouchDragInMethod;

    private ButtonControll.TouchDragOutMethod saveTouchDragOutMethod;

    private ButtonControll.TouchUpMethod saveTouchUpMethod;

    private ButtonControll.TouchDownMethod closeTouchDownMethod;

    private ButtonControll.TouchDragInMethod closeTouchDragInMethod;

    private ButtonControll.TouchDragOutMethod closeTouchDragOutMethod;

    private ButtonControll.TouchUpMethod closeTouchUpMethod;

    private ButtonControll.TouchDownMethod addJewelTouchDownMethod;

    private ButtonControll.TouchDragInMethod addJewelTouchDragInMethod;

    private ButtonControll.TouchDragOutMethod addJewelTouchDragOutMethod;

    private ButtonControll.TouchUpMethod addJewelTouchUpMethod;

    /// <summary>
    /// Per-button latches, true while a drag is inside that button, so repeated drag-in or drag-out
    /// calls apply or undo the highlight only once.
    /// </summary>
    private bool isSaveDragInArea;

    private bool isCloseDragInArea;

    private bool isAddJewelDragInArea;

    /// <summary>
    /// The countdown display; its texture steps through timingTextureArray[0] to [4], so that array
    /// needs at least five entries.
    /// </summary>
    public GUITexture timing;

    /// <summary>
    /// Set to -1 by OnEnable before the first tick, then runs from 0 to 4; one second after it
    /// reaches 4 the game quits.
    /// </summary>
    private int timingIndex;

    public Texture2D[] timingTextureArray;

    public GUIText jewelAmountText;

    public GameObject innerPurchaseMenu;

    public GUIText jewelText;

    /// <summary>
    /// Set by the purchase menu just before it re-enables this component; OnEnable reads it and
    /// clears it.
    /// </summary>
    public bool notMoveOnEnable;

    /// <summary>
    /// The slide-in path: from y 1 down to a small overshoot below rest, then back up to y 0, with
    /// z kept at -10 at every stage.
    /// </summary>
    private Vector3 startPosition = new Vector3(0f, 1f, -10f);

    private Vector3 middlePosition = new Vector3(0f, -0.05f, -10f);

    private Vector3 endPostion = new Vector3(0f, 0f, -10f);

    /// <summary>
    /// enterMove stays true for the whole slide-in; inverseMove selects its second leg, from the
    /// overshoot back up to rest.
    /// </summary>
    private bool enterMove;

    private bool inverseMove;

    private float moveSpeed = 3f;

    /// <summary>
    /// Timer origin reused for each slide leg and each countdown step; OnEnable shifts it forward
    /// to skip the time the purchase menu was open.
    /// </summary>
    private float startTime;

    private bool soundPlayed;

    /// <summary>
    /// Realtime at which the purchase menu was opened, read by OnEnable to pause the countdown
    /// across the visit.
    /// </summary>
    private float outTime;

    private void saveTouchDown()
    {
        this.SetScaleAndColor(this.buttons[0]);
    }

    private void saveDragIn()
    {
        if (!this.isSaveDragInArea)
        {
            this.SetScaleAndColor(this.buttons[0]);
            this.isSaveDragInArea = true;
        }
    }

    private void saveDragOut()
    {
        if (this.isSaveDragInArea)
        {
            this.isSaveDragInArea = false;
            this.ResetScaleAndColor(this.buttons[0]);
        }
    }

    /// <summary>
    /// Clears the latch and highlight first, so the button is not left pressed when the branch
    /// below disables this component.
    /// </summary>
    private void saveTouchUp()
    {
        this.isSaveDragInArea = false;
        this.ResetScaleAndColor(this.buttons[0]);

        // The 5 matches the "x5" cost label set in Start. With 7 jewels the player is charged 5
        // and revived; with 4 the purchase menu opens and the countdown pauses.
        if (GlobalManager.jewel >= 5)
        {
            GameController.GetInstance().UseJewel(5);
            GameController.GetInstance().OnRevive();
        }
        else
        {
            // Disabling the component stops Update, which freezes the countdown; outTime lets
            // OnEnable later add the paused span to startTime.
            this.enabled = false;
            this.innerPurchaseMenu.SetActiveRecursively(true);
            this.outTime = Time.realtimeSinceStartup;
        }
       
        AudioController.GetInstance().PlayButtonSound();
    }

    private void closeTouchDown()
    {
        this.SetScaleAndColor(this.buttons[1]);
    }

    private void closeDragIn()
    {
        if (!this.isCloseDragInArea)
        {
            this.SetScaleAndColor(this.buttons[1]);
            this.isCloseDragInArea = true;
        }
    }

    private void closeDragOut()
    {
        if (this.isCloseDragInArea)
        {
            this.isCloseDragInArea = false;
            this.ResetScaleAndColor(this.buttons[1]);
        }
    }

    private void closeTouchUp()
    {
        this.isCloseDragInArea = false;
        this.ResetScaleAndColor(this.buttons[1]);

        // Ends the run at once, the same call the countdown makes when it runs out.
        GameController.GetInstance().OnDieQuit();
        AudioController.GetInstance().PlayButtonSound();
    }

    private void addJewelTouchDown()
    {
        this.SetScaleAndColor(this.buttons[2]);
    }

    private void addJewelDragIn()
    {
        if (!this.isAddJewelDragInArea)
        {
            this.isAddJewelDragInArea = true;
            this.SetScaleAndColor(this.buttons[2]);
        }
    }

    private void addJewelDragOut()
    {
        if (this.isAddJewelDragInArea)
        {
            this.isAddJewelDragInArea = false;
            this.ResetScaleAndColor(this.buttons[2]);
        }
    }

    /// <summary>
    /// Takes the same menu-opening path as saveTouchUp's low-jewel branch, but does so whatever the
    /// jewel count is.
    /// </summary>
    private void addJewelTouchUp()
    {
        this.isAddJewelDragInArea = false;
        this.ResetScaleAndColor(this.buttons[2]);

        AudioController.GetInstance().PlayButtonSound();
        this.enabled = false;
        this.innerPurchaseMenu.SetActiveRecursively(true);
        this.outTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Clamps the value to the range 0 to GlobalManager.MAX_JEWEL before display: -3 shows "0", and
    /// any value above the cap shows the cap.
    /// </summary>
    public void ChangeShowJewel(int jewel)
    {
        if (jewel < 0)
        {
            jewel = 0;
        }
        else if (jewel > GlobalManager.MAX_JEWEL)
        {
            jewel = GlobalManager.MAX_JEWEL;
        }

        this.jewelText.text = jewel.ToString();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // A normal enable restarts the slide-in and hides the countdown; a timingIndex of -1 makes
        // the first tick show texture 0.
        if (!this.notMoveOnEnable)
        {
            base.transform.position = this.startPosition;
            this.startTime = Time.realtimeSinceStartup;
            this.enterMove = true;
            this.inverseMove = false;
            this.timingIndex = -1;
            this.timing.texture = this.timingTextureArray[0];
            this.timing.enabled = false;
        }
        else
		{
            // Clearing the flag makes the next ordinary enable slide in again. Shifting startTime
            // by the paused span keeps the countdown's elapsed time: with startTime 10.0, the menu
            // opened at outTime 10.6 and a re-enable at 15.6, startTime becomes 15.0, so 0.6 s
            // still count as elapsed.
            this.notMoveOnEnable = false;
            this.startTime = this.startTime + (Time.realtimeSinceStartup - this.outTime);
        }
    }

    protected override void Start()
    {
        base.Start();
        // Built once here and reused by every handleInput call.
        this.saveTouchDownMethod = new ButtonControll.TouchDownMethod(this.saveTouchDown);
        this.saveTouchDragInMethod = new ButtonControll.TouchDragInMethod(this.saveDragIn);
        this.saveTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(this.saveDragOut);
        this.saveTouchUpMethod = new ButtonControll.TouchUpMethod(this.saveTouchUp);
        this.closeTouchDownMethod = new ButtonControll.TouchDownMethod(this.closeTouchDown);
        this.closeTouchDragInMethod = new ButtonControll.TouchDragInMethod(this.closeDragIn);
        this.closeTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(this.closeDragOut);
        this.closeTouchUpMethod = new ButtonControll.TouchUpMethod(this.closeTouchUp);
        this.addJewelTouchDownMethod = new ButtonControll.TouchDownMethod(this.addJewelTouchDown);
        this.addJewelTouchDragInMethod = new ButtonControll.TouchDragInMethod(this.addJewelDragIn);
        this.addJewelTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(this.addJewelDragOut);
        this.addJewelTouchUpMethod = new ButtonControll.TouchUpMethod(this.addJewelTouchUp);

        this.jewelText.text = GlobalManager.jewel.ToString();

        this.jewelAmountText.text = "x" + 5;
    }

    protected override void Update()
    {
        // Input is ignored during the slide-in; the buttons respond only once the panel has come
        // to rest.
        if (this.enterMove)
        {
            if (!this.soundPlayed)
			{
                AudioController.GetInstance().PlayCustomSound(0, false);
                this.soundPlayed = true;
            }

            if (!this.inverseMove)
            {
                // The lerp factor grows by 3 per second from the leg's startTime, so it reaches 1
                // after about 0.33 s and the leg lands on its target by then at the latest.
                base.transform.position = Vector3.Lerp(base.transform.position, this.middlePosition, Mathf.Clamp01((Time.realtimeSinceStartup - this.startTime) * this.moveSpeed));
                // The panel moves down toward y -0.05, so this leg ends once it is within 0.01
                // above the overshoot point.
                if (base.transform.position.y - this.middlePosition.y < 0.01f)
                {
                    base.transform.position = this.middlePosition;
                    this.startTime = Time.realtimeSinceStartup;
                    this.inverseMove = true;
                }
            }
            else
            {
                base.transform.position = Vector3.Lerp(base.transform.position, this.endPostion, Mathf.Clamp01((Time.realtimeSinceStartup - this.startTime) * this.moveSpeed));
                // The panel moves up from -0.05, so this leg ends within 0.005 below y 0;
                // startTime then becomes the countdown's origin.
                if (this.endPostion.y - base.transform.position.y < 0.005f)
                {
                    base.transform.position = this.endPostion;
                    this.startTime = Time.realtimeSinceStartup;
                    this.enterMove = false;
                    this.soundPlayed = false;
                }
            }
        }
        else
        {
            // The first tick comes 0.3 s after landing and shows texture 0. One tick per second
            // follows until texture 4, and one more second calls OnDieQuit, about 5.3 s in all.
            // Each tick resets startTime.
            if ((Time.realtimeSinceStartup - this.startTime > 0.3f) && (this.timingIndex < 0))
            {
                this.timingIndex++;
                this.timing.texture = this.timingTextureArray[this.timingIndex];
                this.timing.enabled = true;
                AudioController.GetInstance().PlayCustomSound(1, false);
                this.startTime = Time.realtimeSinceStartup;
            }
            else if ((Time.realtimeSinceStartup - this.startTime > 1f) && (this.timingIndex < 4))
            {
                this.timingIndex++;
                this.timing.texture = this.timingTextureArray[this.timingIndex];
                AudioController.GetInstance().PlayCustomSound(1, false);
                this.startTime = Time.realtimeSinceStartup;
            }
            else if ((Time.realtimeSinceStartup - this.startTime > 1f) && (this.timingIndex == 4))
            {
                GameController.GetInstance().OnDieQuit();
                // Returning here skips handleInput on the frame the game quits.
                return;
            }

            this.handleInput();
        }
    }

    /// <summary>
    /// base.handleInput runs before the three buttonBehaviour calls, which read this.position and
    /// this.phase and check buttons 0, 1 and 2 in that order.
    /// </summary>
    protected override void handleInput()
    {
        base.handleInput();

        this.buttonBehaviour(this.position, this.phase, this.buttons[0].buttonGUITexture, this.saveTouchDownMethod, this.saveTouchDragInMethod, this.saveTouchDragOutMethod, this.saveTouchUpMethod);
        this.buttonBehaviour(this.position, this.phase, this.buttons[1].buttonGUITexture, this.closeTouchDownMethod, this.closeTouchDragInMethod, this.closeTouchDragOutMethod, this.closeTouchUpMethod);
        this.buttonBehaviour(this.position, this.phase, this.buttons[2].buttonGUITexture, this.addJewelTouchDownMethod, this.addJewelTouchDragInMethod, this.addJewelTouchDragOutMethod, this.addJewelTouchUpMethod);
    }
}
