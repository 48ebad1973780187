/*
 * Runs the pause menu, with resume, restart, return-to-menu and options buttons. On enable, a
 * button group slides in from the right and a mission group from the left, each overshooting and
 * settling, and input waits until both arrive. Escape resumes at any time, even during the slide.
 * Options hands control to an options object and disables this component. ResumePause reverses
 * that, and the resumeFromOptions flag makes the following OnEnable skip the slide-in.
 */
using UnityEngine;

public class PauseButtonController : ButtonControll {
  private TouchDownMethod resumeTouchDownMethod;
  private TouchDragInMethod resumeTouchDragInMethod;
  private TouchDragOutMethod resumeTouchDragOutMethod;
  private TouchUpMethod resumeTouchUpMethod;
  private TouchDownMethod restartTouchDownMethod;
  private TouchDragInMethod restartTouchDragInMethod;
  private TouchDragOutMethod restartTouchDragOutMethod;
  private TouchUpMethod restartTouchUpMethod;
  private TouchDownMethod menuTouchDownMethod;
  private TouchDragInMethod menuTouchDragInMethod;
  private TouchDragOutMethod menuTouchDragOutMethod;
  private TouchUpMethod menuTouchUpMethod;
  private TouchDownMethod optionsTouchDownMethod;
  private TouchDragInMethod optionsTouchDragInMethod;
  private TouchDragOutMethod optionsTouchDragOutMethod;
  private TouchUpMethod optionsTouchUpMethod;

  /// <summary>
  /// Drag-in flags keep each button's highlight from being re-applied, and let drag-out restore
  /// only a highlighted button.
  /// </summary>
  private bool isResumeDragInArea = false;
  private bool isRestartDragInArea = false;
  private bool isMenuDragInArea = false;
  private bool isOptionsDragInArea = false;

  /// <summary>
  /// Scene references: the group of menu buttons, the options object and its mask that the options
  /// button shows.
  /// </summary>
  public Transform buttonGroup;
  public GameObject optionsController;
  public GUITexture optionsMask;
  private float pauseStartTime = 0f;

  // Mission
  public Transform missionGroup;

  /// <summary>
  /// The button group starts at x 0.4, overshoots to -0.01 and settles at 0. The mission group
  /// starts at -0.5, overshoots to 0.02 and settles at 0. In endless mode, Start moves the button
  /// targets.
  /// </summary>
  private Vector3 buttonGroupStartPosition = new Vector3(0.4f, 0f, 0f);
  private Vector3 buttonGroupMiddlePosition = new Vector3(-0.01f, 0f, 0f);
  private Vector3 buttonGroupEndPosition = Vector3.zero;
  private Vector3 missionGroupStartPosition = new Vector3(-0.5f, 0f, 0f);
  private Vector3 missionGroupMiddlePosition = new Vector3(0.02f, 0f, 0f);
  private Vector3 missionGroupEndPosition = Vector3.zero;
  private float moveSpeed = 3f;
  private bool enterMove = false;
  private bool inverseMove = false;
  /// <summary>
  /// Set by ResumePause, so the next OnEnable keeps positions instead of replaying the slide-in.
  /// </summary>
  private bool resumeFromOptions = false;

  private void resumeTouchDown() {
    SetScaleAndColor(buttons[0]);
  }

  private void resumeDragIn() {
    if (!isResumeDragInArea) {
      SetScaleAndColor(buttons[0]);
      isResumeDragInArea = true;
    }
  }

  private void resumeDragOut() {
    if (isResumeDragInArea) {
      isResumeDragInArea = false;
      ResetScaleAndColor(buttons[0]);
    }
  }

  /// <summary>
  /// Resumes the game on touch up and restores the button's look.
  /// </summary>
  private void resumeTouchUp() {
    isResumeDragInArea = false;
    ResetScaleAndColor(buttons[0]);
    GameController.GetInstance().OnGameResume();
    AudioController.GetInstance().PlayButtonSound();
  }

  private void restartTouchDown() {
    SetScaleAndColor(buttons[1]);
  }

  private void restartDragIn() {
    if (!isRestartDragInArea) {
      SetScaleAndColor(buttons[1]);
      isRestartDragInArea = true;
    }
  }

  private void restartDragOut() {
    if (isRestartDragInArea) {
      isRestartDragInArea = false;
      ResetScaleAndColor(buttons[1]);
    }
  }

  private void restartTouchUp() {
    isRestartDragInArea = false;
    ResetScaleAndColor(buttons[1]);
    // Restart and return to menu both close the platform feature view after their action.
    GameController.GetInstance().GameRestart();
    AudioController.GetInstance().PlayButtonSound();
    Platform.CloseFeatureView();
  }

  private void menuTouchDown() {
    SetScaleAndColor(buttons[2]);
  }

  private void menuDragIn() {
    if (!isMenuDragInArea) {
      SetScaleAndColor(buttons[2]);
      isMenuDragInArea = true;
    }
  }

  private void menuDragOut() {
    if (isMenuDragInArea) {
      isMenuDragInArea = false;
      ResetScaleAndColor(buttons[2]);
    }
  }

  private void menuTouchUp() {
    isMenuDragInArea = false;
    ResetScaleAndColor(buttons[2]);
    GameController.GetInstance().GameReturn();
    AudioController.GetInstance().PlayButtonSound();
    Platform.CloseFeatureView();
  }

  private void optionsTouchDown() {
    SetScaleAndColor(buttons[3]);
  }

  private void optionsDragIn() {
    if (!isOptionsDragInArea) {
      SetScaleAndColor(buttons[3]);
      isOptionsDragInArea = true;
    }
  }

  private void optionsDragOut() {
    if (isOptionsDragInArea) {
      isOptionsDragInArea = false;
      ResetScaleAndColor(buttons[3]);
    }
  }

  /// <summary>
  /// Shows options and its mask, then disables this component, which stops its Update and so its
  /// input, until ResumePause re-enables it.
  /// </summary>
  private void optionsTouchUp() {
    isOptionsDragInArea = false;
    ResetScaleAndColor(buttons[3]);
    optionsController.SetActiveRecursively(true);
    optionsMask.enabled = true;
    enabled = false;

    AudioController.GetInstance().PlayButtonSound();
  }

  protected override void OnEnable() {
    base.OnEnable();
    // Hide the mission group if endless mode
    if (GlobalManager.selectedStageIsEndless) {
      // The mission group is hidden on each enable in endless mode, and is not re-shown here.
      missionGroup.gameObject.SetActiveRecursively(false);
    }
    if (!resumeFromOptions) {
      enterMove = true;
      buttonGroup.position = buttonGroupStartPosition;
      pauseStartTime = Time.realtimeSinceStartup;
      missionGroup.position = missionGroupStartPosition;
      inverseMove = false;
    } else {
      // The flag is consumed here, so only one enable after options skips the slide-in.
      resumeFromOptions = false;
    }
  }

  // Use this for initialization
  protected override void Start() {
    base.Start();
    resumeTouchDownMethod = new TouchDownMethod(resumeTouchDown);
    resumeTouchDragInMethod = new TouchDragInMethod(resumeDragIn);
    resumeTouchDragOutMethod = new TouchDragOutMethod(resumeDragOut);
    resumeTouchUpMethod = new TouchUpMethod(resumeTouchUp);
    restartTouchDownMethod = new TouchDownMethod(restartTouchDown);
    restartTouchDragInMethod = new TouchDragInMethod(restartDragIn);
    restartTouchDragOutMethod = new TouchDragOutMethod(restartDragOut);
    restartTouchUpMethod = new TouchUpMethod(restartTouchUp);
    menuTouchDownMethod = new TouchDownMethod(menuTouchDown);
    menuTouchDragInMethod = new TouchDragInMethod(menuDragIn);
    menuTouchDragOutMethod = new TouchDragOutMethod(menuDragOut);
    menuTouchUpMethod = new TouchUpMethod(menuTouchUp);
    optionsTouchDownMethod = new TouchDownMethod(optionsTouchDown);
    optionsTouchDragInMethod = new TouchDragInMethod(optionsDragIn);
    optionsTouchDragOutMethod = new TouchDragOutMethod(optionsDragOut);
    optionsTouchUpMethod = new TouchUpMethod(optionsTouchUp);

    // Shift the button group in endless mode
    if (GlobalManager.selectedStageIsEndless) {
      // Start runs before the first Update, so these endless-mode targets still apply to the first
      // slide-in.
      buttonGroupMiddlePosition = new Vector3(-0.25f, 0f, 0f);
      buttonGroupEndPosition = new Vector3(-0.24f, 0f, 0f);
    }
  }

  // Update is called once per frame
  protected override void Update() {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      GameController.GetInstance().OnGameResume();
      AudioController.GetInstance().PlayButtonSound();
      return;
    }

    if (enterMove) {
      if (!inverseMove) {
        // Both groups share one timer. The lerp factor, elapsed real time times 3, reaches 1 after
        // about 0.33 s.
        buttonGroup.position = Vector3.Lerp(buttonGroup.position, buttonGroupMiddlePosition, Mathf.Clamp01((Time.realtimeSinceStartup - pauseStartTime) * moveSpeed));
        missionGroup.position = Vector3.Lerp(missionGroup.position, missionGroupMiddlePosition, Mathf.Clamp01((Time.realtimeSinceStartup - pauseStartTime) * moveSpeed));
        // The two tests have opposite signs because the button group moves left and the mission
        // group moves right. Both must be within 0.01 before the snap and the return leg begin.
        if (buttonGroup.position.x - buttonGroupMiddlePosition.x < 0.01f) {
          if (missionGroupMiddlePosition.x - missionGroup.position.x < 0.01f) {
            buttonGroup.position = buttonGroupMiddlePosition;
            missionGroup.position = missionGroupMiddlePosition;
            inverseMove = true;
            pauseStartTime = Time.realtimeSinceStartup;
          }
        }
      }
      else {
        buttonGroup.position = Vector3.Lerp(buttonGroup.position, buttonGroupEndPosition, Mathf.Clamp01((Time.realtimeSinceStartup - pauseStartTime) * moveSpeed));
        missionGroup.position = Vector3.Lerp(missionGroup.position, missionGroupEndPosition, Mathf.Clamp01((Time.realtimeSinceStartup - pauseStartTime) * moveSpeed));
        // On the return leg the directions flip: the button group now moves right and the mission
        // group moves left, each snapping within 0.005.
        if (buttonGroupEndPosition.x - buttonGroup.position.x < 0.005f) {
          if (missionGroup.position.x - missionGroupEndPosition.x < 0.005f) {
            buttonGroup.position = buttonGroupEndPosition;
            missionGroup.position = missionGroupEndPosition;
            enterMove = false;
          }
        }
      }
      return;
    }
    // handleInput is called directly here rather than through base.Update.
    handleInput();
  }

  protected override void handleInput() {
    base.handleInput();
    buttonBehaviour(position, phase, buttons[0].buttonGUITexture, resumeTouchDownMethod, resumeTouchDragInMethod, resumeTouchDragOutMethod, resumeTouchUpMethod);
    buttonBehaviour(position, phase, buttons[1].buttonGUITexture, restartTouchDownMethod, restartTouchDragInMethod, restartTouchDragOutMethod, restartTouchUpMethod);
    buttonBehaviour(position, phase, buttons[2].buttonGUITexture, menuTouchDownMethod, menuTouchDragInMethod, menuTouchDragOutMethod, menuTouchUpMethod);
    buttonBehaviour(position, phase, buttons[3].buttonGUITexture, optionsTouchDownMethod, optionsTouchDragInMethod, optionsTouchDragOutMethod, optionsTouchUpMethod);
  }

    /// <summary>
    /// Called from outside to close options: it hides options and its mask, marks the return, and
    /// re-enables this component.
    /// </summary>
    public void ResumePause()
    {
        optionsController.SetActiveRecursively(false);
        optionsMask.enabled = false;
        resumeFromOptions = true;
        enabled = true;
    }
}
