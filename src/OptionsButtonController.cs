/*
 * Runs the options panel: a close button, an auto-aim toggle, music and sound-effect volume
 * sliders, and help and credits buttons. Start wraps each control's four touch handlers in
 * delegates, records the slider track geometry and places both knobs from the saved volumes.
 * handleInput passes the current touch position and phase, with those delegates, to
 * buttonBehaviour once per control. While a slider is being dragged, its lock flag stops close,
 * help and credits from reacting. When enabled with fromMain set, the panel first slides up from
 * below, overshoots slightly and settles at the origin, and input is ignored until that finishes.
 */
using UnityEngine;

public class OptionsButtonController : ButtonControll {
  /// <summary>
  /// Delegates wrapping the handlers below, four per control; they are built once in Start and
  /// passed to buttonBehaviour by handleInput.
  /// </summary>
  private TouchDownMethod closeTouchDownMethod;
  private TouchDragInMethod closeTouchDragInMethod;
  private TouchDragOutMethod closeTouchDragOutMethod;
  private TouchUpMethod closeTouchUpMethod;
  private TouchDownMethod autoAimTouchDownMethod;
  private TouchDragInMethod autoAimTouchDragInMethod;
  private TouchDragOutMethod autoAimTouchDragOutMethod;
  private TouchUpMethod autoAimTouchUpMethod;
  private TouchDownMethod musicSliderBarTouchDownMethod;
  private TouchDragInMethod musicSliderBarTouchDragInMethod;
  private TouchDragOutMethod musicSliderBarTouchDragOutMethod;
  private TouchUpMethod musicSliderBarTouchUpMethod;
  private TouchDownMethod seSliderBarTouchDownMethod;
  private TouchDragInMethod seSliderBarTouchDragInMethod;
  private TouchDragOutMethod seSliderBarTouchDragOutMethod;
  private TouchUpMethod seSliderBarTouchUpMethod;
  private TouchDownMethod helpTouchDownMethod;
  private TouchDragInMethod helpTouchDragInMethod;
  private TouchDragOutMethod helpTouchDragOutMethod;
  private TouchUpMethod helpTouchUpMethod;
  private TouchDownMethod creditsTouchDownMethod;
  private TouchDragInMethod creditsTouchDragInMethod;
  private TouchDragOutMethod creditsTouchDragOutMethod;
  private TouchUpMethod creditsTouchUpMethod;

  /// <summary>
  /// Drag-in flags make a repeated drag-in highlight a button only once, and let drag-out restore
  /// only a button that is currently highlighted.
  /// </summary>
  private bool isCloseDragInArea = false;
  private bool isAutoAimDragInArea = false;
  /// <summary>
  /// Slider locks are set on a slider's touch down. While either is set, close, help and credits
  /// neither highlight on drag-in nor act on touch-up. They are cleared when handleInput sees phase
  /// 3, and again in OnEnable.
  /// </summary>
  private bool isLockSESliderBar;
  private bool isLockMusicSliderBar;
  private bool isHelpDragInArea = false;
  private bool isCreditsDragInArea = false;

  public float maxValue = 100f;
  public float minValue = 0f;

  private bool _fromMain = false;

  /// <summary>
  /// Volume values as percentages from 0 to 100, matching GlobalManager's volumes and the saved
  /// PlayerPrefs values.
  /// </summary>
  private float currentMusicValue = 0;
  private float currentSEValue = 0;

  /// <summary>
  /// Track left edge and width are read in Start from buttons[2] before it is widened. Both sliders
  /// map against these values, and sliderHalfWidth comes from the music knob's width.
  /// </summary>
  private float sliderBackgroundLeft;
  private float sliderBackgroundWidth;
  private float sliderHalfWidth;

  /// <summary>
  /// Slide-in path: start one unit below, overshoot to y 0.03, then settle at zero.
  /// </summary>
  private Vector3 startPosition = new Vector3(0f, -1f, 0f);
  private Vector3 middlePosition = new Vector3(0f, 0.03f, 0f);
  private Vector3 endPostion = Vector3.zero;
  /// <summary>
  /// The lerp factor is elapsed real time times moveSpeed, so it reaches 1 after 0.5 s at a speed
  /// of 2.
  /// </summary>
  private float moveSpeed = 2f;
  private bool enterMove = false;
  private bool inverseMove = false;
  private float startTime = 0f;

  private void closeTouchDown() {
    SetScaleAndColor(buttons[0]);
  }

  private void closeDragIn() {
    if (!isCloseDragInArea && !isLockSESliderBar && !isLockMusicSliderBar) {
      isCloseDragInArea = true;
      SetScaleAndColor(buttons[0]);
    }
  }

  private void closeDragOut() {
    if (isCloseDragInArea) {
      isCloseDragInArea = false;
      ResetScaleAndColor(buttons[0]);
    }
  }

  /// <summary>
  /// The flag is cleared even when a slider is locked, so the next gesture starts fresh. The lock
  /// stops a slider drag that ends over this button from closing the panel.
  /// </summary>
  private void closeTouchUp() {
    isCloseDragInArea = false;
    if (!isLockSESliderBar && !isLockMusicSliderBar) {
      UIController.GetInstance().ChangeState(UIState.Main);
      ResetScaleAndColor(buttons[0]);
      UIController.GetInstance().PlayButtonSound();
    }
  }

  /// <summary>
  /// Toggles on touch down, not touch up. The visibility of buttons[1]'s texture mirrors the
  /// setting, which is saved as 1 or 0 under "_AUTO_AIM".
  /// </summary>
  private void autoAimTouchDown() {
    if (GlobalManager.autoAim) {
      GlobalManager.autoAim = false;
      buttons[1].buttonGUITexture.enabled = false;
      PlayerPrefs.SetInt("_AUTO_AIM", 0);
    } else {
      GlobalManager.autoAim = true;
      buttons[1].buttonGUITexture.enabled = true;
      PlayerPrefs.SetInt("_AUTO_AIM", 1);
    }
    UIController.GetInstance().PlayButtonSound();
  }

  /// <summary>
  /// Auto-aim drag events only track the flag; they change nothing on screen.
  /// </summary>
  private void autoAimDragIn() {
    if (!isAutoAimDragInArea) {
      isAutoAimDragInArea = true;
    }
  }

  private void autoAimDragOut() {
    if (isAutoAimDragInArea) {
      isAutoAimDragInArea = false;
    }
  }

  private void autoAimTouchUp() {
    isAutoAimDragInArea = false;
  }

  //SESlider
  //==============================================================================
  private void seSliderBarTouchDown() {
    // Setting the lock before the first update lets later drag-in and drag-out events keep moving
    // this knob.
    isLockSESliderBar = true;
    SetSESlider();
  }

  private void seSliderBarDragIn() {
    if (isLockSESliderBar) {
      SetSESlider();
    }
  }

  /// <summary>
  /// Leaving the track still moves the knob, because SetSESlider clamps the position to the track
  /// ends.
  /// </summary>
  private void seSliderBarDragOut() {
    if (isLockSESliderBar) {
      SetSESlider();
    }
  }

  private void seSliderBarTouchUp() {
  }

  /// <summary>
  /// Maps the touch x onto the track as a percentage. For example, with left 100, width 200 and x
  /// 150, the value is 50 / 200 * 100 = 25. With x 350 it gives 125, which is clamped to 100.
  /// </summary>
  private void SetSESlider() {
    currentSEValue = (position.x - sliderBackgroundLeft) / sliderBackgroundWidth * 100;
    if (currentSEValue < 0f) {
      currentSEValue = 0f;
    } else if (currentSEValue > 100f) {
      currentSEValue = 100f;
    }
    // Converts the value back to pixels and centres the knob on it. Continuing the example with a
    // half width of 10, the knob goes to 25 / 100 * 200 + 100 - 10 = 140. Y, width and height are
    // kept.
    buttons[5].buttonGUITexture.pixelInset = new Rect(currentSEValue / 100 * sliderBackgroundWidth + sliderBackgroundLeft - sliderHalfWidth, buttons[5].buttonGUITexture.pixelInset.y, buttons[5].buttonGUITexture.pixelInset.width, buttons[5].buttonGUITexture.pixelInset.height);
    // The value is stored globally and in PlayerPrefs before the controller is asked to apply it.
    GlobalManager.seVolume = currentSEValue;
    PlayerPrefs.SetFloat("_SE_VOLUME", currentSEValue);
    UIController.GetInstance().SetSoundVolumn();
  }
  //==============================================================================

  //MusicSlider
  //==============================================================================
  private void musicSliderBarTouchDown() {
    isLockMusicSliderBar = true;
    SetMusicSlider();
  }

  private void musicSliderBarDragIn() {
    if (isLockMusicSliderBar) {
      SetMusicSlider();
    }
  }

  private void musicSliderBarDragOut() {
    if (isLockMusicSliderBar) {
      SetMusicSlider();
    }
  }

  private void musicSliderBarTouchUp() {
  }

  /// <summary>
  /// Same mapping and clamping as SetSESlider, but for the buttons[4] knob, musicVolume,
  /// "_MUSIC_VOLUME" and SetMusicVolumn.
  /// </summary>
  private void SetMusicSlider() {
    currentMusicValue = (position.x - sliderBackgroundLeft) / sliderBackgroundWidth * 100;
    if (currentMusicValue < 0f) {
      currentMusicValue = 0f;
    } else if (currentMusicValue > 100f) {
      currentMusicValue = 100f;
    }
    buttons[4].buttonGUITexture.pixelInset = new Rect(currentMusicValue / 100 * sliderBackgroundWidth + sliderBackgroundLeft - sliderHalfWidth, buttons[4].buttonGUITexture.pixelInset.y, buttons[4].buttonGUITexture.pixelInset.width, buttons[4].buttonGUITexture.pixelInset.height);
    GlobalManager.musicVolume = currentMusicValue;
    PlayerPrefs.SetFloat("_MUSIC_VOLUME", currentMusicValue);
    UIController.GetInstance().SetMusicVolumn();
  }
  //==============================================================================

  private void helpTouchDown() {
    SetScaleAndColor(buttons[6]);
  }

  private void helpDragIn() {
    if (!isHelpDragInArea && !isLockSESliderBar && !isLockMusicSliderBar) {
      isHelpDragInArea = true;
      SetScaleAndColor(buttons[6]);
    }
  }

  private void helpDragOut() {
    if (isHelpDragInArea) {
      isHelpDragInArea = false;
      ResetScaleAndColor(buttons[6]);
    }
  }

  /// <summary>
  /// Like closeTouchUp, the state change to Tutorial is skipped while a slider is locked.
  /// </summary>
  private void helpTouchUp() {
    isHelpDragInArea = false;
    if (!isLockSESliderBar && !isLockMusicSliderBar) {
      ResetScaleAndColor(buttons[6]);
      UIController.GetInstance().PlayButtonSound();
      UIController.GetInstance().ChangeState(UIState.Tutorial);
    }
  }

  private void creditsTouchDown() {
    SetScaleAndColor(buttons[7]);
  }

  private void creditsDragIn() {
    if (!isCreditsDragInArea && !isLockSESliderBar && !isLockMusicSliderBar) {
      isCreditsDragInArea = true;
      SetScaleAndColor(buttons[7]);
    }
  }

  private void creditsDragOut() {
    if (isCreditsDragInArea) {
      isCreditsDragInArea = false;
      ResetScaleAndColor(buttons[7]);
    }
  }

  /// <summary>
  /// The switch to the Credits state is skipped while a slider is locked.
  /// </summary>
  private void creditsTouchUp() {
    isCreditsDragInArea = false;
    if (!isLockSESliderBar && !isLockMusicSliderBar) {
      ResetScaleAndColor(buttons[7]);
      UIController.GetInstance().PlayButtonSound();
      UIController.GetInstance().ChangeState(UIState.Credits);
    }
  }

  /// <summary>
  /// Write-only. It is read only in OnEnable, so it must be set before the panel is enabled to
  /// choose whether the slide-in plays.
  /// </summary>
  public bool fromMain {
    set {
      _fromMain = value;
    }
  }

  protected override void OnEnable() {
    base.OnEnable();
    // Release the slider locks
    isLockSESliderBar = isLockMusicSliderBar = false;
    // Without fromMain, the panel keeps its current position and no animation runs.
    if (_fromMain) {
      transform.position = startPosition;
      // Real time since startup is used so the slide does not depend on Time.timeScale.
      startTime = Time.realtimeSinceStartup;
      enterMove = true;
      inverseMove = false;
    }
  }

  // Use this for initialization
  protected override void Start() {
    base.Start();

    closeTouchDownMethod = new TouchDownMethod(closeTouchDown);
    closeTouchDragInMethod = new TouchDragInMethod(closeDragIn);
    closeTouchDragOutMethod = new TouchDragOutMethod(closeDragOut);
    closeTouchUpMethod = new TouchUpMethod(closeTouchUp);
    autoAimTouchDownMethod = new TouchDownMethod(autoAimTouchDown);
    autoAimTouchDragInMethod = new TouchDragInMethod(autoAimDragIn);
    autoAimTouchDragOutMethod = new TouchDragOutMethod(autoAimDragOut);
    autoAimTouchUpMethod = new TouchUpMethod(autoAimTouchUp);
    musicSliderBarTouchDownMethod = new TouchDownMethod(musicSliderBarTouchDown);
    musicSliderBarTouchDragInMethod = new TouchDragInMethod(musicSliderBarDragIn);
    musicSliderBarTouchDragOutMethod = new TouchDragOutMethod(musicSliderBarDragOut);
    musicSliderBarTouchUpMethod = new TouchUpMethod(musicSliderBarTouchUp);
    seSliderBarTouchDownMethod = new TouchDownMethod(seSliderBarTouchDown);
    seSliderBarTouchDragInMethod = new TouchDragInMethod(seSliderBarDragIn);
    seSliderBarTouchDragOutMethod = new TouchDragOutMethod(seSliderBarDragOut);
    seSliderBarTouchUpMethod = new TouchUpMethod(seSliderBarTouchUp);
    helpTouchDownMethod = new TouchDownMethod(helpTouchDown);
    helpTouchDragInMethod = new TouchDragInMethod(helpDragIn);
    helpTouchDragOutMethod = new TouchDragOutMethod(helpDragOut);
    helpTouchUpMethod = new TouchUpMethod(helpTouchUp);
    creditsTouchDownMethod = new TouchDownMethod(creditsTouchDown);
    creditsTouchDragInMethod = new TouchDragInMethod(creditsDragIn);
    creditsTouchDragOutMethod = new TouchDragOutMethod(creditsDragOut);
    creditsTouchUpMethod = new TouchUpMethod(creditsTouchUp);

    // Syncs the auto-aim texture with the stored setting when the panel first starts.
    if (GlobalManager.autoAim) {
      buttons[1].buttonGUITexture.enabled = true;
    } else {
      buttons[1].buttonGUITexture.enabled = false;
    }
    // The original track rectangle is captured before the touch areas are widened, so value
    // mapping ignores the extra margin.
    sliderBackgroundLeft = buttons[2].buttonGUITexture.pixelInset.x;
    sliderBackgroundWidth = buttons[2].buttonGUITexture.pixelInset.width;
    // Both track touch areas widen by 40 * Screen.width / 800 px on each side. At a screen width
    // of 1600 that is 80 px each side, 160 px in total. Touches in the margin clamp to 0 or 100.
    buttons[2].buttonGUITexture.pixelInset = new Rect(buttons[2].buttonGUITexture.pixelInset.x - 40 * Screen.width / 800f, buttons[2].buttonGUITexture.pixelInset.y, buttons[2].buttonGUITexture.pixelInset.width + 80 * Screen.width / 800f, buttons[2].buttonGUITexture.pixelInset.height);
    buttons[3].buttonGUITexture.pixelInset = new Rect(buttons[3].buttonGUITexture.pixelInset.x - 40 * Screen.width / 800f, buttons[3].buttonGUITexture.pixelInset.y, buttons[3].buttonGUITexture.pixelInset.width + 80 * Screen.width / 800f, buttons[3].buttonGUITexture.pixelInset.height);
    currentMusicValue = GlobalManager.musicVolume;
    currentSEValue = GlobalManager.seVolume;
    // Half the music knob's width, used to centre both knobs.
    sliderHalfWidth = buttons[4].buttonGUITexture.pixelInset.width / 2;
    buttons[4].buttonGUITexture.pixelInset = new Rect(currentMusicValue / 100 * sliderBackgroundWidth + sliderBackgroundLeft - sliderHalfWidth, buttons[4].buttonGUITexture.pixelInset.y, buttons[4].buttonGUITexture.pixelInset.width, buttons[4].buttonGUITexture.pixelInset.height);
    buttons[5].buttonGUITexture.pixelInset = new Rect(currentSEValue / 100 * sliderBackgroundWidth + sliderBackgroundLeft - sliderHalfWidth, buttons[5].buttonGUITexture.pixelInset.y, buttons[5].buttonGUITexture.pixelInset.width, buttons[5].buttonGUITexture.pixelInset.height);
  }

  // Update is called once per frame
  protected override void Update() {
    // While the slide runs, Update returns before base.Update, so no input is handled.
    if (enterMove) {
      if (!inverseMove) {
        // Lerping from the current position with a factor that grows over time eases the panel in.
        // Once the factor reaches 1, it lands exactly on the target.
        transform.position = Vector3.Lerp(transform.position, middlePosition, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
        // Within 0.005 of the overshoot point, the panel snaps there and the timer restarts for
        // the return leg.
        if (middlePosition.y - transform.position.y < 0.005f) {
          transform.position = middlePosition;
          inverseMove = true;
          startTime = Time.realtimeSinceStartup;
        }
      }
      else {
        transform.position = Vector3.Lerp(transform.position, endPostion, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
        // Snaps to the rest position and ends the animation once the panel is within 0.005 of it.
        if (transform.position.y - endPostion.y < 0.005f) {
          transform.position = endPostion;
          enterMove = false;
        }
      }
      return;
    }
    base.Update();
  }

  protected override void handleInput() {
    base.handleInput();
    // Each control is tested against the same position and phase; buttons[4] and buttons[5] are
    // knobs only and get no handler.
    buttonBehaviour(position, phase, buttons[0].buttonGUITexture, closeTouchDownMethod, closeTouchDragInMethod, closeTouchDragOutMethod, closeTouchUpMethod);
    buttonBehaviour(position, phase, buttons[1].buttonGUITexture, autoAimTouchDownMethod, autoAimTouchDragInMethod, autoAimTouchDragOutMethod, autoAimTouchUpMethod);
    buttonBehaviour(position, phase, buttons[2].buttonGUITexture, musicSliderBarTouchDownMethod, musicSliderBarTouchDragInMethod, musicSliderBarTouchDragOutMethod, musicSliderBarTouchUpMethod);
    buttonBehaviour(position, phase, buttons[3].buttonGUITexture, seSliderBarTouchDownMethod, seSliderBarTouchDragInMethod, seSliderBarTouchDragOutMethod, seSliderBarTouchUpMethod);
    buttonBehaviour(position, phase, buttons[6].buttonGUITexture, helpTouchDownMethod, helpTouchDragInMethod, helpTouchDragOutMethod, helpTouchUpMethod);
    buttonBehaviour(position, phase, buttons[7].buttonGUITexture, creditsTouchDownMethod, creditsTouchDragInMethod, creditsTouchDragOutMethod, creditsTouchUpMethod);
    // Released only after every buttonBehaviour call. A touch-up in the same pass still sees the
    // lock, so a slider drag ending over close, help or credits does not trigger them.
    if (phase == 3) {
      isLockSESliderBar = isLockMusicSliderBar = false;
    }
  }
}
