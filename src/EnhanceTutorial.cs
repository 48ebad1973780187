/*
 * Runs the shop's upgrade step and then its quit step on one sliding board. Init must run first:
 * it parks the board above view, hides both arrows and the quit text, and selects the upgrade
 * phase. StartTutorial bounces the board down into place, then shows the upgrade arrow and lets
 * ShopTutorial enable its upgrade button. StartQuitTutorial switches text and arrow and slides the
 * board down to quitPos, after which the quit arrow appears and the quit button is enabled. Timing
 * uses Time.time, so the move only advances while time is running.
 */
using UnityEngine;

public class EnhanceTutorial : MonoBehaviour {
	public FingerScaleAnimate upgradeArrow;
	public Transform boardTr;
	public ShopTutorial shopTutorial;
	public GUIText upgradeText;
	
	public GUIText quitText;
	public FingerScaleAnimate quitArrow;
	
	bool enterMove;
	bool inverseMove;
	
	float startTime;
	bool inUpgradeTutorial;
	
	float moveSpeed = 1.5f;
	Vector3 startPos = new Vector3(0, 0.5f, 0);
	Vector3 middlePos = new Vector3(0, -0.01f, 0);
	Vector3 endPos = Vector3.zero;
	
	Vector3 quitPos = new Vector3(0, -0.28f, 0);
	
	/// <summary>
	/// Without this call inUpgradeTutorial stays false, and StartTutorial would run the quit slide
	/// instead of the upgrade bounce.
	/// </summary>
	public void Init () {
		boardTr.localPosition = startPos;
		
		upgradeArrow.Init();
		quitArrow.Init();
		
		quitText.enabled = false;
		
		inUpgradeTutorial = true;
	}
	
	void Update () {
		if(inUpgradeTutorial) {
			if(enterMove) {
				if(!inverseMove) {
					boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, middlePos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
				
					// The board comes down from 0.5 toward -0.01, so this fires once it is within
					// 0.005 above the dip point; it then rises back to zero.
					if(boardTr.localPosition.y - middlePos.y < 0.005f) {
						inverseMove = true;
						boardTr.localPosition = middlePos;
						
						startTime = Time.time;
					}
				} else {
					boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, endPos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
				
					if(endPos.y - boardTr.localPosition.y < 0.005f) {
						inverseMove = false;
						enterMove = false;
						boardTr.localPosition = endPos;
					
						upgradeArrow.ShowUp();
						
						startTime = Time.time;
						
						shopTutorial.EnableUpgradeButton();
					}
				}
			}
		} else {
			// The board starts this leg at zero and moves down to -0.28; there is no bounce in
			// this phase.
			if(enterMove) {
				boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, quitPos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
				
				if(boardTr.localPosition.y - quitPos.y < 0.005f) {
					enterMove = false;
					boardTr.localPosition = quitPos;
					
					quitArrow.ShowUp();
			
					startTime = Time.time;
					
					shopTutorial.EnableEnableQuitButton();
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
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// This sets enterMove again, so the board keeps moving without another StartTutorial call.
	/// </summary>
	public void StartQuitTutorial() {
		inUpgradeTutorial = false;
		
		upgradeText.enabled = false;
		upgradeArrow.Disappear();
		
		quitText.enabled = true;
		
		startTime = Time.time;
		enterMove = true;
	}
}
