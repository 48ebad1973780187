/*
 * Animates a board into view for the shop's slide step. Init places it below view and prepares the
 * quit text and arrow. StartTutorial starts a two-phase move that overshoots slightly upward and
 * then settles, and when it finishes the quit arrow is shown and the back button is enabled
 * through ShopTutorial. StopTutorial disables the component and deactivates the whole object tree.
 */
using UnityEngine;

public class SlideTutorial : MonoBehaviour
{
    public Transform boardTr;
    public ShopTutorial shopTutorial;
    
    public GUIText quitText;
    public FingerScaleAnimate quitArrow;

    bool enterMove;
    bool inverseMove;
    float startTime;
    float moveSpeed = 1.5f;

    /// <summary>
    /// The board rises from startPos past middlePos, then settles back at endPos.
    /// </summary>
    Vector3 startPos = new Vector3(0, -0.6f, 0);
    Vector3 middlePos = new Vector3(0, 0.01f, 0);
    Vector3 endPos = Vector3.zero;
    
    public void Init()
    {
        boardTr.localPosition = startPos;

        quitText.enabled = true;
        quitArrow.Init();
    }

    void Update(){
        if(enterMove){
            if(!inverseMove){
                // The Lerp runs from the current position with a factor that reaches 1 after about
                // 0.67 s at moveSpeed 1.5, so the move eases and then snaps.
                boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, middlePos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
                // Only the y coordinates are compared, since all three positions have x and z of
                // zero.
                if(middlePos.y - boardTr.localPosition.y < 0.005f){
                    inverseMove = true;
                    boardTr.localPosition = middlePos;
                    startTime = Time.time;
                }
            }
            else{
                boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, endPos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
                if(boardTr.localPosition.y - endPos.y  < 0.005f){
                    inverseMove = false;
                    enterMove = false;
                    boardTr.localPosition = endPos;
                    // startTime is reset for the next use of the timer.
                    startTime = Time.time;
                    quitArrow.ShowUp();
                    shopTutorial.EnableBackButton();
                }
            }
        }        
    }

    public void StartTutorial(){
        startTime = Time.time;
        enterMove = true;
        inverseMove = false;
        enabled = true;
    }
    
    public void StopTutorial(){
        enabled = false;
        // Deactivates the whole object tree, including the text and the arrow.
        gameObject.SetActiveRecursively(false);        
    }
}
