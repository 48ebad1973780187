/*
 * Runs the movement step of OperationTutorial. Init caches the OperationTutorial on the same
 * object and hides the arrow. StartTutorial raises the board from wherever it is, past 0.01, and
 * settles it at zero. It then shows the arrow, lets OperationTutorial enable the left joystick and
 * gives control to PlayerMoveController. The pmc field must be assigned before StartTutorial;
 * OperationTutorial.Begin does this.
 */
using UnityEngine;

public class MoveTutorial : MonoBehaviour {
	public GUITexture moveArrow;
	public GUIText moveText;	
	
	public Transform boardTr;
	
	public PlayerMoveController pmc;
	
	OperationTutorial operationTutorial;
	
	bool enterMove;
	bool inverseMove;
	
	float startTime;
	
	float moveSpeed = 2.0f;
	Vector3 middlePos = new Vector3(0, 0.01f, 0);
	Vector3 endPos = Vector3.zero;
	
	public void Init () {
		moveArrow.enabled = false;
		
		// This assumes an OperationTutorial sits on the same GameObject; its callbacks are used
		// when the board settles.
		operationTutorial = GetComponent<OperationTutorial>();
	}
	
	void Update () {
		if(enterMove) {
			if(!inverseMove) {
				boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, middlePos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
			
				// This board moves upward (from -0.4 as OperationTutorial places it), so the test
				// is the mirror of the dropping boards.
				if(middlePos.y - boardTr.localPosition.y < 0.005f) {
					inverseMove = true;
					boardTr.localPosition = middlePos;
					
					startTime = Time.time;
				}
			} else {
				boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, endPos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
			
				if(boardTr.localPosition.y - endPos.y < 0.005f) {
					inverseMove = false;
					enterMove = false;
					boardTr.localPosition = endPos;
					
					moveArrow.enabled = true;
					
					startTime = Time.time;
					
					// The joystick is enabled before the player move controller starts its move
					// tutorial, so input is live when that tutorial begins.
					operationTutorial.OnMoveTutorialShowOver();
					
					pmc.StartMoveTutorial(operationTutorial);
				}
			}
		}
	}
	
	public void StartTutorial() {
		startTime = Time.time;
		enterMove = true;
		inverseMove = false;
		
		enabled = true;
	}
	
	public void StopTutorial() {
		enabled = false;
		moveArrow.enabled = false;
		
		moveText.enabled = false;
	}
}
