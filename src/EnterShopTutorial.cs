/*
 * Bounces a board into view and then points at the shop button. After Init has parked the board at
 * 0.5, StartTutorial moves it down past rest to -0.01 and then back up to zero. When it settles,
 * the finger arrow appears and ShopTutorial enables the shop button. It uses Time.time, so it only
 * moves while time is running.
 */
using UnityEngine;

public class EnterShopTutorial : MonoBehaviour {
	public FingerScaleAnimate enterShopArrow;
	public Transform boardTr;
	public ShopTutorial shopTutorial;
	
	bool enterMove;
	bool inverseMove;
	
	float startTime;
	
	float moveSpeed = 1.5f;
	Vector3 startPos = new Vector3(0, 0.5f, 0);
	Vector3 middlePos = new Vector3(0, -0.01f, 0);
	Vector3 endPos = Vector3.zero;
	
	public void Init () {
		boardTr.localPosition = startPos;
		
		enterShopArrow.Init();
	}
	
	void Update () {
		if(enterMove) {
			if(!inverseMove) {
				boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, middlePos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
				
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
					
					// The arrow and the button both wait until the board has settled, so the
					// player cannot press the shop button while the board is still moving.
					enterShopArrow.ShowUp();
			
					startTime = Time.time;
					
					shopTutorial.EnableShopButton();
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
}
