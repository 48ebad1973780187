/*
 * Slides the switch-weapon tutorial board into place and then hands control to the player
 * controller. Init hides the text and arrow and finds the OperationTutorial on the same object.
 * StartTutorial shows the text and starts the move, and Update eases the board to endPos, then
 * shows the arrow, notifies OperationTutorial and starts the switch step on the PlayerController.
 * StopTutorial hides the text and arrow.
 */
using UnityEngine;

public class SwitchTutorial : MonoBehaviour
{
    public GUITexture switchArrow;
    public GUIText switchText;
    public Transform boardTr;
    public PlayerController pc;
    
    OperationTutorial operationTutorial;
        
    bool enterMove;
    float startTime;
    float moveSpeed = 2;

    Vector3 endPos = new Vector3(0.15f, 0.5f, 0);
    
    public void Init()
    {
        switchText.enabled = false;
        switchArrow.enabled = false;
        // OperationTutorial must be on the same GameObject, because Update calls it when the move
        // ends.
        operationTutorial = GetComponent<OperationTutorial>();
    }

    void Update(){
        if(enterMove){
            // The Lerp factor reaches 1 after 0.5 s at moveSpeed 2, snapping the board onto
            // endPos.
            boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, endPos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
            // Both x and y must be within 0.005 of endPos before the move counts as finished.
            if(endPos.x - boardTr.localPosition.x < 0.005f){
                if(endPos.y - boardTr.localPosition.y < 0.005f){
                    boardTr.localPosition = endPos;
                    switchArrow.enabled = true;
                    operationTutorial.OnSwitchTutorialShowOver();   
                    enterMove = false;
                    // Runs once, since enterMove is cleared just before.
                    pc.StartSwitchTutorial(operationTutorial);
                }                            
            }
        }        
    }

    public void StartTutorial(){
        enterMove = true;
        startTime = Time.time;
        switchText.enabled = true;
        enabled = true;
    }
    
    public void StopTutorial(){
        enabled = false;
        switchArrow.enabled = false;
        switchText.enabled = false;
    }
}
