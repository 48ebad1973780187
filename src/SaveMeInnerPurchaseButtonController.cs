/*
 * Runs a purchase panel opened over the revive panel. Each enable slides it up from local y -1 to
 * an overshoot at 0.04 and back to 0, and it handles touches only after it settles. buttons[0] to
 * buttons[5] pair by index with moneyTypeSwitcherArray[0] to [5], whose AddMoney runs on touch-up.
 * buttons[6] closes the panel and hands control back to saveButtonController, which resumes its
 * paused countdown. Initialize forwards to every switcher so each one can load its textures.
 */
using UnityEngine;

public class SaveMeInnerPurchaseButtonController : ButtonControll
{
    /// <summary>
    /// Twenty-eight delegates, four for each of seven buttons, built once in Start and handed to
    /// buttonBehaviour in handleInput.
    /// </summary>
    private ButtonControll.TouchDownMethod addMoney0TouchDownMethod;

    private ButtonControll.TouchDragInMethod addMoney0TouchDragInMethod;

    private ButtonControll.TouchDragOutMethod addMoney0TouchDragOutMethod;

    private ButtonControll.TouchUpMethod addMoney0TouchUpMethod;

    private ButtonControll.TouchDownMethod addMoney1TouchDownMethod;

    private ButtonControll.TouchDragInMethod addMoney1TouchDragInMethod;

    private ButtonControll.TouchDragOutMethod addMoney1TouchDragOutMethod;

    private ButtonControll.TouchUpMethod addMoney1TouchUpMethod;

    private ButtonControll.TouchDownMethod addMoney2TouchDownMethod;

    private ButtonControll.TouchDragInMethod addMoney2TouchDragInMethod;

    private ButtonControll.TouchDragOutMethod addMoney2TouchDragOutMethod;

    private ButtonControll.TouchUpMethod addMoney2TouchUpMethod;

    private ButtonControll.TouchDownMethod addMoney3TouchDownMethod;

    private ButtonControll.TouchDragInMethod addMoney3TouchDragInMethod;

    private ButtonControll.TouchDragOutMethod addMoney3TouchDragOutMethod;

    private ButtonControll.TouchUpMethod addMoney3TouchUpMethod;

    private ButtonControll.TouchDownMethod addMoney4TouchDownMethod;

    private ButtonControll.TouchDragInMethod addMoney4TouchDragInMethod;

    private ButtonControll.TouchDragOutMethod addMoney4TouchDragOutMethod;

    private ButtonControll.TouchUpMethod addMoney4TouchUpMethod;

    private ButtonControll.TouchDownMethod addMoney5TouchDownMethod;

    private ButtonControll.TouchDragInMethod addMoney5TouchDragInMethod;

    private ButtonControll.TouchDragOutMethod addMoney5TouchDragOutMethod;

    private ButtonControll.TouchUpMethod addMoney5TouchUpMethod;

    private ButtonControll.TouchDownMethod closeTouchDownMethod;

    private ButtonControll.TouchDragInMethod closeTouchDragInMethod;

    private ButtonControll.TouchDragOutMethod closeTouchDragOutMethod;

    private ButtonControll.TouchUpMethod closeTouchUpMethod;

    /// <summary>
    /// One drag latch per button: set on drag-in and cleared on drag-out or touch-up, so each
    /// highlight change happens once per crossing.
    /// </summary>
    private bool isAddMoney0DragInArea;

    private bool isAddMoney1DragInArea;

    private bool isAddMoney2DragInArea;

    private bool isAddMoney3DragInArea;

    private bool isAddMoney4DragInArea;

    private bool isAddMoney5DragInArea;

    private bool isCloseDragInArea;

    /// <summary>
    /// One switcher per purchase button; it must hold at least six entries, and Initialize touches
    /// every entry it holds.
    /// </summary>
    public SaveMeInnerPurchaseMoneySwitcher[] moneyTypeSwitcherArray;

    /// <summary>
    /// The revive panel that is re-enabled when this panel closes.
    /// </summary>
    public SaveButtonController saveButtonController;

    /// <summary>
    /// Local positions for the slide-in: below the rest point, a small overshoot above it, then
    /// rest at the origin.
    /// </summary>
    private Vector3 startPostion = new Vector3(0f, -1f, 0f);

    private Vector3 middlePosition = new Vector3(0f, 0.04f, 0f);

    private Vector3 endPosition = Vector3.zero;

    private bool enterMove;

    private bool inverseMove;

    /// <summary>
    /// At this rate the lerp factor reaches 1 after 0.5 s of a leg, so each leg's localPosition
    /// reaches its target by then.
    /// </summary>
    private float moveSpeed = 2f;

    /// <summary>
    /// Realtime origin of the current slide leg.
    /// </summary>
    private float startTime;

    /// <summary>
    /// Purchase buttons highlight with SetLight and ResetDark, while the close button uses
    /// SetScaleAndColor and ResetScaleAndColor as the revive panel does.
    /// </summary>
    private void addMoney0TouchDown()
    {
        base.SetLight(buttons[0]);
    }

    private void addMoney0DragIn()
    {
        if (!this.isAddMoney0DragInArea)
        {
            this.isAddMoney0DragInArea = true;
            base.SetLight(buttons[0]);
        }
    }

    private void addMoney0DragOut()
    {
        if (this.isAddMoney0DragInArea)
        {
            this.isAddMoney0DragInArea = false;
            base.ResetDark(buttons[0]);
        }
    }

    /// <summary>
    /// Visuals are reset before AddMoney so the button does not stay lit. Nothing here closes the
    /// panel, so several purchases can be started in one visit.
    /// </summary>
    private void addMoney0TouchUp()
    {
        this.isAddMoney0DragInArea = false;
        base.ResetDark(buttons[0]);

        this.moneyTypeSwitcherArray[0].AddMoney();
        AudioController.GetInstance().PlayButtonSound();
    }

    /// <summary>
    /// Handlers 1 to 5 repeat the addMoney0 set with only the index changed; the button index and
    /// the switcher index must stay equal.
    /// </summary>
    private void addMoney1TouchDown()
    {
        this.SetLight(this.buttons[1]);
    }

    private void addMoney1DragIn()
    {
        if (!this.isAddMoney1DragInArea)
        {
            this.isAddMoney1DragInArea = true;
            this.SetLight(this.buttons[1]);
        }
    }

    private void addMoney1DragOut()
    {
        if (this.isAddMoney1DragInArea)
        {
            this.isAddMoney1DragInArea = false;
            this.ResetDark(this.buttons[1]);
        }
    }

    private void addMoney1TouchUp()
    {
        this.isAddMoney1DragInArea = false;
        this.ResetDark(this.buttons[1]);

        moneyTypeSwitcherArray[1].AddMoney();
        AudioController.GetInstance().PlayButtonSound();
    }

    private void addMoney2TouchDown()
    {
        this.SetLight(this.buttons[2]);
    }

    private void addMoney2DragIn()
    {
        if (!this.isAddMoney2DragInArea)
        {
            this.isAddMoney2DragInArea = true;
            this.SetLight(this.buttons[2]);
        }
    }

    private void addMoney2DragOut()
    {
        if (this.isAddMoney2DragInArea)
        {
            this.isAddMoney2DragInArea = false;
            this.ResetDark(this.buttons[2]);
        }
    }

    private void addMoney2TouchUp()
    {
        this.isAddMoney2DragInArea = false;
        this.ResetDark(this.buttons[2]);

        this.moneyTypeSwitcherArray[2].AddMoney();
        AudioController.GetInstance().PlayButtonSound();
    }

    private void addMoney3TouchDown()
    {
        this.SetLight(this.buttons[3]);
    }

    private void addMoney3DragIn()
    {
        if (!this.isAddMoney3DragInArea)
        {
            this.isAddMoney3DragInArea = true;
            this.SetLight(this.buttons[3]);
        }
    }

    private void addMoney3DragOut()
    {
        if (this.isAddMoney3DragInArea)
        {
            this.isAddMoney3DragInArea = false;
            this.ResetDark(this.buttons[3]);
        }
    }

    private void addMoney3TouchUp()
    {
        this.isAddMoney3DragInArea = false;
        this.ResetDark(this.buttons[3]);
        this.moneyTypeSwitcherArray[3].AddMoney();
        AudioController.GetInstance().PlayButtonSound();
    }

    private void addMoney4TouchDown()
    {
        this.SetLight(this.buttons[4]);
    }

    private void addMoney4DragIn()
    {
        if (!this.isAddMoney4DragInArea)
        {
            this.isAddMoney4DragInArea = true;
            this.SetLight(this.buttons[4]);
        }
    }

    private void addMoney4DragOut()
    {
        if (this.isAddMoney4DragInArea)
        {
            this.isAddMoney4DragInArea = false;
            this.ResetDark(this.buttons[4]);
        }
    }

    private void addMoney4TouchUp()
    {
        this.isAddMoney4DragInArea = false;
        this.ResetDark(this.buttons[4]);
        this.moneyTypeSwitcherArray[4].AddMoney();
        AudioController.GetInstance().PlayButtonSound();
    }

    private void addMoney5TouchDown()
    {
        this.SetLight(this.buttons[5]);
    }

    private void addMoney5DragIn()
    {
        if (!this.isAddMoney5DragInArea)
        {
            this.isAddMoney5DragInArea = true;
            this.SetLight(this.buttons[5]);
        }
    }

    private void addMoney5DragOut()
    {
        if (this.isAddMoney5DragInArea)
        {
            this.isAddMoney5DragInArea = false;
            this.ResetDark(this.buttons[5]);
        }
    }

    /// <summary>
    /// buttons[5] and moneyTypeSwitcherArray[5] are the last purchase pair, so buttons needs seven
    /// entries, counting close at index 6.
    /// </summary>
    private void addMoney5TouchUp()
    {
        this.isAddMoney5DragInArea = false;
        this.ResetDark(this.buttons[5]);
        this.moneyTypeSwitcherArray[5].AddMoney();
        AudioController.GetInstance().PlayButtonSound();
    }

    private void closeTouchDown()
    {
        this.SetScaleAndColor(this.buttons[6]);
    }

    private void closeDragIn()
    {
        if (!this.isCloseDragInArea)
        {
            this.isCloseDragInArea = true;
            this.SetScaleAndColor(this.buttons[6]);
        }
    }

    private void closeDragOut()
    {
        if (this.isCloseDragInArea)
        {
            this.isCloseDragInArea = false;
            this.ResetScaleAndColor(this.buttons[6]);
        }
    }

    private void closeTouchUp()
    {
        this.isCloseDragInArea = false;
        this.ResetScaleAndColor(this.buttons[6]);
        AudioController.GetInstance().PlayButtonSound();

        // The flag must be set before enabled becomes true. Enabling the revive panel calls its
        // OnEnable at once, and OnEnable reads the flag there to resume the countdown rather than
        // slide in again.
        this.saveButtonController.notMoveOnEnable = true;
        this.saveButtonController.enabled = true;
        // Deactivating this object and its children hides the panel; the next activation runs
        // OnEnable and slides it in again.
        base.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Every activation, including the one from the revive panel, restarts the slide-in from below,
    /// and input stays off until it ends.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        base.transform.position = this.startPostion;
        this.enterMove = true;
        this.inverseMove = false;
        this.startTime = Time.realtimeSinceStartup;
    }

    protected override void Start()
    {
        base.Start();

        // Built once here; handleInput reuses them on every frame after the slide-in.
        this.addMoney0TouchDownMethod = new ButtonControll.TouchDownMethod(this.addMoney0TouchDown);
        this.addMoney0TouchDragInMethod = new ButtonControll.TouchDragInMethod(this.addMoney0DragIn);
        this.addMoney0TouchDragOutMethod = new ButtonControll.TouchDragOutMethod(this.addMoney0DragOut);
        this.addMoney0TouchUpMethod = new ButtonControll.TouchUpMethod(this.addMoney0TouchUp);

        this.addMoney1TouchDownMethod = new ButtonControll.TouchDownMethod(this.addMoney1TouchDown);
        this.addMoney1TouchDragInMethod = new ButtonControll.TouchDragInMethod(this.addMoney1DragIn);
        this.addMoney1TouchDragOutMethod = new ButtonControll.TouchDragOutMethod(this.addMoney1DragOut);
        this.addMoney1TouchUpMethod = new ButtonControll.TouchUpMethod(this.addMoney1TouchUp);

        this.addMoney2TouchDownMethod = new ButtonControll.TouchDownMethod(this.addMoney2TouchDown);
        this.addMoney2TouchDragInMethod = new ButtonControll.TouchDragInMethod(this.addMoney2DragIn);
        this.addMoney2TouchDragOutMethod = new ButtonControll.TouchDragOutMethod(this.addMoney2DragOut);
        this.addMoney2TouchUpMethod = new ButtonControll.TouchUpMethod(this.addMoney2TouchUp);

        this.addMoney3TouchDownMethod = new ButtonControll.TouchDownMethod(this.addMoney3TouchDown);
        this.addMoney3TouchDragInMethod = new ButtonControll.TouchDragInMethod(this.addMoney3DragIn);
        this.addMoney3TouchDragOutMethod = new ButtonControll.TouchDragOutMethod(this.addMoney3DragOut);
        this.addMoney3TouchUpMethod = new ButtonControll.TouchUpMethod(this.addMoney3TouchUp);

        this.addMoney4TouchDownMethod = new ButtonControll.TouchDownMethod(this.addMoney4TouchDown);
        this.addMoney4TouchDragInMethod = new ButtonControll.TouchDragInMethod(this.addMoney4DragIn);
        this.addMoney4TouchDragOutMethod = new ButtonControll.TouchDragOutMethod(this.addMoney4DragOut);
        this.addMoney4TouchUpMethod = new ButtonControll.TouchUpMethod(this.addMoney4TouchUp);

        this.addMoney5TouchDownMethod = new ButtonControll.TouchDownMethod(this.addMoney5TouchDown);
        this.addMoney5TouchDragInMethod = new ButtonControll.TouchDragInMethod(this.addMoney5DragIn);
        this.addMoney5TouchDragOutMethod = new ButtonControll.TouchDragOutMethod(this.addMoney5DragOut);
        this.addMoney5TouchUpMethod = new ButtonControll.TouchUpMethod(this.addMoney5TouchUp);

        this.closeTouchDownMethod = new ButtonControll.TouchDownMethod(this.closeTouchDown);
        this.closeTouchDragInMethod = new ButtonControll.TouchDragInMethod(this.closeDragIn);
        this.closeTouchDragOutMethod = new ButtonControll.TouchDragOutMethod(this.closeDragOut);
        this.closeTouchUpMethod = new ButtonControll.TouchUpMethod(this.closeTouchUp);
    }

    protected override void Update()
    {
        if (this.enterMove)
        {
            if (!this.inverseMove)
            {
                // First leg: lerps localPosition up toward the overshoot at y 0.04.
                base.transform.localPosition = Vector3.Lerp(base.transform.localPosition, this.middlePosition, Mathf.Clamp01((Time.realtimeSinceStartup - this.startTime) * this.moveSpeed));
                if (this.middlePosition.y - base.transform.position.y < 0.01f)
                {
                    // When a leg ends, the position snaps exactly to its target, and startTime
                    // restarts so the second leg's factor begins from 0.
                    this.inverseMove = true;
                    base.transform.localPosition = this.middlePosition;
                    this.startTime = Time.realtimeSinceStartup;
                }
            }
            else
            {
                // Second leg: moves back down from 0.04 to rest at y 0. When it finishes, both
                // flags clear and input handling begins on the next frame.
                base.transform.localPosition = Vector3.Lerp(base.transform.localPosition, this.endPosition, Mathf.Clamp01((Time.realtimeSinceStartup - this.startTime) * this.moveSpeed));
                if (base.transform.position.y - this.endPosition.y < 0.005f)
                {
                    this.inverseMove = false;
                    this.enterMove = false;
                    base.transform.localPosition = endPosition;
                }
            }
        }
        else
        {
            this.handleInput();
        }
    }

    /// <summary>
    /// Each settled frame checks all seven buttons in order from 0 to 6, using the position and
    /// phase prepared by base.handleInput.
    /// </summary>
    protected override void handleInput()
    {
        base.handleInput();
        this.buttonBehaviour(this.position, this.phase, this.buttons[0].buttonGUITexture, this.addMoney0TouchDownMethod, this.addMoney0TouchDragInMethod, this.addMoney0TouchDragOutMethod, this.addMoney0TouchUpMethod);
        this.buttonBehaviour(this.position, this.phase, this.buttons[1].buttonGUITexture, this.addMoney1TouchDownMethod, this.addMoney1TouchDragInMethod, this.addMoney1TouchDragOutMethod, this.addMoney1TouchUpMethod);
        this.buttonBehaviour(this.position, this.phase, this.buttons[2].buttonGUITexture, this.addMoney2TouchDownMethod, this.addMoney2TouchDragInMethod, this.addMoney2TouchDragOutMethod, this.addMoney2TouchUpMethod);
        this.buttonBehaviour(this.position, this.phase, this.buttons[3].buttonGUITexture, this.addMoney3TouchDownMethod, this.addMoney3TouchDragInMethod, this.addMoney3TouchDragOutMethod, this.addMoney3TouchUpMethod);
        this.buttonBehaviour(this.position, this.phase, this.buttons[4].buttonGUITexture, this.addMoney4TouchDownMethod, this.addMoney4TouchDragInMethod, this.addMoney4TouchDragOutMethod, this.addMoney4TouchUpMethod);
        this.buttonBehaviour(this.position, this.phase, this.buttons[5].buttonGUITexture, this.addMoney5TouchDownMethod, this.addMoney5TouchDragInMethod, this.addMoney5TouchDragOutMethod, this.addMoney5TouchUpMethod);
        this.buttonBehaviour(this.position, this.phase, this.buttons[6].buttonGUITexture, this.closeTouchDownMethod, this.closeTouchDragInMethod, this.closeTouchDragOutMethod, this.closeTouchUpMethod);
    }

    /// <summary>
    /// Forwards to each switcher's Initialize, which reloads its textures for the current
    /// GlobalManager.useEffects setting; an empty array does nothing.
    /// </summary>
    public void Initialize()
    {
        for (int i = 0; i < this.moneyTypeSwitcherArray.Length; i++)
        {
            this.moneyTypeSwitcherArray[i].Initialize();
        }
    }
}
