using UnityEngine;

/// <summary>
/// Button controller base class.Extends this class to handle buttons behavior.
/// </summary>
public abstract class ButtonControll : MonoBehaviour
{
	/// <summary>
	/// Buttons in this controller.
	/// </summary>
	public ButtonTexture[] buttons;

    private static Color lightColor = new Color(0.65f, 0.65f, 0.65f, 0.5f);

	protected TouchDownMethod[] touchDownMethodArray;
	protected TouchDragInMethod[] touchDragInMethodArray;
	protected TouchDragOutMethod[] touchDragOutMethodArray;
	protected TouchUpMethod[] touchUpMethodArray;

    protected int phase;
    protected Vector2 position;

    /// <summary>
    /// Initialize all buttons.
    /// </summary>
    protected virtual void OnEnable()
    {
		for(int i = 0; i < buttons.Length; ++i)
		{
			buttons[i].buttonGUITexture.transform.localScale = Vector3.zero;
			buttons[i].buttonGUITexture.color = Color.grey;
		}
    }

    /// <summary>
    /// Process each buttons pixel inset according to current screen resolution.
    /// </summary>
	protected virtual void Start ()
    {
		for(int i = 0; i < buttons.Length; ++i)
		{
			buttons[i].buttonGUITexture.pixelInset = 
				new Rect(
					buttons[i].buttonGUITexture.pixelInset.x * Screen.width / 800f, 
					buttons[i].buttonGUITexture.pixelInset.y * Screen.height / 480f, 
					buttons[i].buttonGUITexture.pixelInset.width * Screen.width / 800f, 
					buttons[i].buttonGUITexture.pixelInset.height * Screen.height / 480f
				);
		}
	}

    protected virtual void Update()
    {
		if(UIController.GetInstance().canTouchButton)
		{
        	handleInput();
		}
    }

    /// <summary>
    /// Handles the input from player (Cross-platform).
    /// phase 0: none
    /// phase 1: touch down
    /// phase 2: touch drag
    /// phase 3: touch up
    /// </summary>
    protected virtual void handleInput()
    {
        phase = 0;
        position = new Vector2(-1, -1);

        if (Application.platform != RuntimePlatform.Android)
        {
            if (Input.GetMouseButtonDown(0))
            {
                phase = 1;
                position = Input.mousePosition;
            }
            else if (Input.GetMouseButton(0))
            {
                phase = 2;
                position = Input.mousePosition;
            }
            else if (Input.GetMouseButtonUp(0))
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
            int totalTouches = Input.touchCount;
            if (totalTouches > 0)
            {
                Touch getTouch = Input.touches[0];

                if (getTouch.phase == TouchPhase.Began)
                {
                    phase = 1;
                    position = getTouch.position;
                }
                else if (getTouch.phase == TouchPhase.Moved || getTouch.phase == TouchPhase.Stationary)
                {
                    phase = 2;
                    position = getTouch.position;
                }
                else if (getTouch.phase == TouchPhase.Canceled || getTouch.phase == TouchPhase.Ended)
                {
                    phase = 3;
                    position = getTouch.position;
                }
                else
                {
                    phase = 0;
                    position = new Vector2(-1, -1);
                }
            }
        }
    }

    protected void buttonBehaviour(Vector2 touchPosition, int touchPhase, GUITexture guitexture, TouchDownMethod touchdown, TouchDragInMethod touchdragin, TouchDragOutMethod touchdragout, TouchUpMethod touchup)
    {
        Rect buttonRect = GetGuitextureScreenRect(guitexture);
        
        if (!inArea(touchPosition, buttonRect))
        {
            touchdragout();
            return;
        }

        if (touchPhase == 1)
        {
            touchdown();
        }
        
        if (touchPhase == 2)
        {
            touchdragin();
        }
        
        if (touchPhase == 3)
        {
            touchup();
        }
    }

	protected virtual Rect GetGuitextureScreenRect(GUITexture guitexture) 
	{
		return guitexture.GetScreenRect();
	}

    /// <summary>
    /// Check if a touch position in inside an area.
    /// </summary>
    /// <returns><c>true</c>, if the target position is in the area <c>false</c> otherwise.</returns>
    private bool inArea(Vector2 inputPos, Rect screenArea)
    {
        return inputPos.x > screenArea.x && inputPos.x < screenArea.x + screenArea.width && inputPos.y > screenArea.y && inputPos.y < screenArea.y + screenArea.height;
    }
    
    /// <summary>
    /// Resets the scale to zero.
    /// </summary>
    /// <param name="button">Target GUITexture.</param>
    protected void ResetScale(ButtonTexture button)
    {
		button.buttonGUITexture.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Sets the scale.
    /// </summary>
    /// <param name="button">Target GUITexture.</param>
    protected void SetScale(ButtonTexture button)
    {
		button.buttonGUITexture.transform.localScale = new Vector3(button.scale, button.scale, 0.0f);
    }

    /// <summary>
    /// Sets target Texture's color to darker.
    /// </summary>
    /// <param name="button">Button.</param>
    protected void SetDark(ButtonTexture button)
    {
        button.buttonGUITexture.color = Color.grey / 2;
    }
    
    /// <summary>
    /// Sets target Texture's color to lighter.
    /// </summary>
    /// <param name="button">Button .</param>
    protected void SetLight(ButtonTexture button)
    {
        button.buttonGUITexture.color = lightColor;
    }
    
    /// <summary>
    /// Sets target Texture's color to normal.
    /// </summary>
    /// <param name="button">Button .</param>
    protected void ResetDark(ButtonTexture button)
    {
        button.buttonGUITexture.color = Color.grey;
    }
    
    /// <summary>
    /// Sets the scale and color (Combine 2 methods above).
    /// </summary>
    /// <param name="button">Button .</param>
    protected void SetScaleAndColor(ButtonTexture button)
    {
		button.buttonGUITexture.transform.localScale = new Vector3(button.scale, button.scale, 0.0f);
		button.buttonGUITexture.color = lightColor;
    }

    /// <summary>
    /// Resets the scale and color.
    /// </summary>
    /// <param name="button">GUITexture.</param>
    protected void ResetScaleAndColor(ButtonTexture button)
    {
		button.buttonGUITexture.transform.localScale = Vector3.zero;
		button.buttonGUITexture.color = Color.grey;
    }

    protected delegate void TouchDownMethod();
    protected delegate void TouchDragInMethod();
    protected delegate void TouchDragOutMethod();
    protected delegate void TouchUpMethod();
}
