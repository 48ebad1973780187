/*
 * Defines a tutorial step interface and a board tutorial that implements it. Begin pauses the game
 * and starts moving the board, which overshoots to middlePos and then settles at endPos. Show then
 * reveals the arrow, and the hint text follows 0.6 s later. After the text appears, a touch on
 * Android or a mouse click anywhere else marks the step done and hides the object. Callers poll
 * Archived and then call Destruct.
 */
using UnityEngine;

public interface ITutorial
{
    // 播放提示动画
    void Begin();
    // 显示各提示语
    void Show();
    // 提示动画是否播放完
    bool Archived();
    // 销毁提示
    void Destruct();
}

public class WithArrowTutorial : MonoBehaviour, ITutorial
{
    public Transform boardTr;
    public GUITexture arrowGUITexture;
    public GUIText tintText;

    /// <summary>
    /// The board drops from startPos past middlePos, then settles back at endPos.
    /// </summary>
    public Vector3 startPos = new Vector3(0, 0.5f, 0);
    public Vector3 middlePos = new Vector3(0, -0.02f, 0);
    public Vector3 endPos = Vector3.zero;
    float moveSpeed = 2;

    bool archived;
    bool enterMove;
    bool inverseMove;
    float startTime;

    void Start()
    {    
        boardTr.localPosition = startPos;
    }

    void Update()
    {
        if (enterMove)
        {
            if (!inverseMove)
            {
                // Unscaled real time is used because Begin sets timeScale to 0, which would freeze
                // Time.time.
                boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, middlePos, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
                // The absolute y values are compared, so the check works whether the target lies
                // above or below zero.
                if (Mathf.Abs(Mathf.Abs(boardTr.localPosition.y) - Mathf.Abs(middlePos.y)) < 0.005f)
                {
                    inverseMove = true;
                    boardTr.localPosition = middlePos;
                    startTime = Time.realtimeSinceStartup;
                }
            }
            else
            {
                boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, endPos, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
                if (Mathf.Abs(Mathf.Abs(endPos.y) - Mathf.Abs(boardTr.localPosition.y)) < 0.005f)
                {
                    inverseMove = false;
                    enterMove = false;
                    boardTr.localPosition = endPos;
                    // Show resets startTime, so the 0.6 s text delay counts from when the arrow
                    // appears.
                    Show();
                }
            }
        }

        // 等待动画播放结束并显示出箭头
        if (!arrowGUITexture.enabled) return;

        // 动画播放后停顿一会再显示箭头下方的文字
        if (!tintText.enabled && Time.realtimeSinceStartup - startTime > 0.6f)
            tintText.enabled = true;

        // 文字未显示，继续等待
        if (!tintText.enabled) return;
        
        // Android finishes on a single touch that has just begun, and other platforms on a left
        // mouse click.
        if (Application.platform == RuntimePlatform.Android)
        {
            // 监听触屏操作，结束运行
            if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
            {
                // Archived is set before End deactivates the object, so callers polling it can
                // still see the result.
                archived = true;
                End();
            }
        }
        else
        {
            // 监听鼠标点击，结束运行
            if (Input.GetMouseButtonDown(0))
            {
                archived = true;
                End();
            }
        }
    }

    #region 实现ITutorial接口

	// 开始教程
    public void Begin()
    {
        // Pauses game time, and the board animation relies on real time to keep running.
        Time.timeScale = 0;
        gameObject.SetActiveRecursively(true);

        // The arrow and text are hidden until the board has settled.
        arrowGUITexture.enabled = false;
        tintText.enabled = false;
        enterMove = true;
        inverseMove = false;

        startTime = Time.realtimeSinceStartup;
    }

    // 在正确的时间显示教程中的文字和箭头
    public void Show()
    {
        startTime = Time.realtimeSinceStartup;
        arrowGUITexture.enabled = true;
    }

    // 是否播放完动画
    public bool Archived()
    {
        return archived;
    }

    // 隐藏各元素
    void End()
    {
        // Only deactivates the object, and Destruct is still needed to destroy it.
        gameObject.SetActiveRecursively(false);
    }

    // 销毁
    public void Destruct()
    {
        Destroy(gameObject);
    }

    #endregion

}
