/*
 * Shows a text board while the game is frozen and closes it on a tap. Begin stops time, hides the
 * tint text and starts the board's dip-and-settle move, which ends by calling Show. The tint text
 * appears 0.6 s after the last clock reset, and from then on a single touch or a left click marks
 * the tutorial archived and hides the object.
 */
using UnityEngine;

public class NormalTutorial : MonoBehaviour, ITutorial {
	public Transform boardTr;
	public GUIText tintText;
	
	bool archived;
	bool enterMove;
	bool inverseMove;
	
	float startTime;
	float moveSpeed = 2.0f;
	Vector3 startPos = new Vector3(0, 0.5f, 0);
	Vector3 middlePos = new Vector3(0, -0.02f, 0);
	Vector3 endPos = Vector3.zero;
	
	void Start () {
		boardTr.localPosition = startPos;
	}
	
	void Update () {
		if(enterMove) {
			if(!inverseMove) {
				boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, middlePos, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
			
				if(boardTr.localPosition.y - middlePos.y < 0.005f) {
					inverseMove = true;
					boardTr.localPosition = middlePos;
					startTime = Time.realtimeSinceStartup;
				}
			} else {
				boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, endPos, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
			
				if(endPos.y - boardTr.localPosition.y < 0.005f) {
					inverseMove = false;
					enterMove = false;
					boardTr.localPosition = endPos;
					
					// Show restarts the clock, so the 0.6 s wait for the tint text counts again
					// from the moment the board settles.
					Show();
				}
			}
		}
		
		// wait 0.6s
		
		if(!tintText.enabled) {
			// startTime is also set by Begin and again when the board reaches the dip point, so
			// this check measures from whichever reset came last.
			if(Time.realtimeSinceStartup - startTime > 0.6f) {
				tintText.enabled = true;
			} else {
				return;
			}
		}
		
		if(Application.platform == RuntimePlatform.Android) {
			if(Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began) {
				archived = true;
				End();
			}
		} else {
			if(Input.GetMouseButtonDown(0)) {
				archived = true;
				End();
			}
		}
	}
	
	public void Begin() {
		// With time frozen, only real time advances, so every timer in this class uses
		// realtimeSinceStartup.
		Time.timeScale = 0;
		
		gameObject.SetActiveRecursively(true);
		
		tintText.enabled = false;
		
		enterMove = true;
		inverseMove = false;
		startTime = Time.realtimeSinceStartup;
	}
	
	public void Show() {
		startTime = Time.realtimeSinceStartup;
	}
	
	public bool Archived() {
		return archived;
	}
	
	void End() {
		gameObject.SetActiveRecursively(false);
	}
	
	public void Destruct() {
		Destroy(gameObject);
	}
}
