/*
 * Walks the player from a shop description to the enhance button using one board and several
 * finger animations. After Init and StartTutorial the board bounces into view; after 0.6 s a tap
 * ends the description. If GlobalManager.useEffects is set, a slide demonstration comes next and
 * StopSlideTutorial leads on to the tag step. Otherwise the tutorial goes straight to the tag
 * step, where the board drops to tagPos, the tag arrow shows and ShopTutorial enables its tag
 * button. StopTagTutorial returns the board to zero, shows the enhance arrow and enables the
 * enhance button. The branches in Update are checked in order, so only the first flag that is set
 * is acted on each frame.
 */
using UnityEngine;

public class EnterEnhanceTutorial : MonoBehaviour {
	public FingerSlideAnimate slideAnimate;
	public FingerScaleAnimate tagArrow;
	public FingerScaleAnimate enterEnhanceArrow;
	public Transform boardTr;
	public ShopTutorial shopTutorial;
	
	public GUIText shopText;
	
	public GUIText tagText;
	public GUIText enterEnhanceText;
	public GUIText slideText;
	public GUIText tintText;
	
	bool enterMove;
	bool inverseMove;
	
	float startTime;
	
	// step
	bool showShopDescription;
	bool showTag;
	bool showSlide;
	
	float moveSpeed = 1.5f;
	Vector3 startPos = new Vector3(0, 0.5f, 0);
	Vector3 middlePos = new Vector3(0, -0.01f, 0);
	Vector3 endPos = Vector3.zero;
	
	/// <summary>
	/// Both slidePos and endPos are zero, so in the slide step the board simply moves back to the
	/// origin.
	/// </summary>
	Vector3 slidePos = Vector3.zero;
	/// <summary>
	/// The board slides down by this amount so that the tag button and its arrow are not covered.
	/// </summary>
	Vector3 tagPos = new Vector3(0, -0.3f, 0);
	
	/// <summary>
	/// Must run before StartTutorial: it parks the board at 0.5, hides every text and arrow, and
	/// selects the description step as the first step.
	/// </summary>
	public void Init () {
		boardTr.localPosition = startPos;
		
		enterEnhanceArrow.enabled = false;
		tintText.enabled = false;
		enterEnhanceText.enabled = false;
		tagText.enabled = false;
		slideText.enabled = false;
		
		showShopDescription = true;
		showTag = false;
		showSlide = false;
		
		tagArrow.Init();
		slideAnimate.Init();
		enterEnhanceArrow.Init();
	}
	
	void Update () {
		// The description step first runs the dip-and-settle bounce; after that it reads input.
		if(showShopDescription) {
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
						
						startTime =  Time.time;
					}
				}
			} else {
				// wait 0.6s
				if(!tintText.enabled) {
					if(Time.time - startTime > 0.6f) {
						tintText.enabled = true;
					} else {
						return;
					}
				}
				
				// Both platform branches do the same thing and differ only in which input they
				// accept: a single new touch on Android, or the left mouse button elsewhere.
				if(Application.platform == RuntimePlatform.Android) {
					if(Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began) {
						// Both choices clear showShopDescription and set enterMove, so on the next
						// frame Update runs either the slide branch or the tag branch.
						if(GlobalManager.useEffects) {
							showShopDescription = false;
							startTime = Time.time;
							
							shopText.enabled = false;
							tintText.enabled = false;
							slideText.enabled = true;
							
							enterMove = true;
							
							showSlide = true;
							slideAnimate.ShowUp();
						} else {
							showShopDescription = false;
							startTime = Time.time;
							
							shopText.enabled = false;
							tintText.enabled = false;
							tagText.enabled = true;
							
							enterMove = true;
							
							showTag = true;
							
							slideAnimate.Disappear();
						}
					}
				} else {
					if(Input.GetMouseButtonDown(0)) {
						if(GlobalManager.useEffects) {
							showShopDescription = false;
							startTime = Time.time;
							
							shopText.enabled = false;
							tintText.enabled = false;
							slideText.enabled = true;
							
							enterMove = true;
							
							showSlide = true;
							slideAnimate.ShowUp();
						} else {
							showShopDescription = false;
							startTime = Time.time;
							
							shopText.enabled = false;
							tintText.enabled = false;
							tagText.enabled = true;
							
							enterMove = true;
							
							showTag = true;
							
							slideAnimate.Disappear();
						}
					}
				}
			}
		} else if(showSlide) {
			// The board is already at zero after the description, so this usually completes at
			// once, shows the finger slide and waits for StopSlideTutorial.
			if(enterMove) {
				boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, slidePos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
				
				boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, endPos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
				
				if(endPos.y - boardTr.localPosition.y < 0.005f) {
					inverseMove = false;
					enterMove = false;
					boardTr.localPosition = endPos;
					
					startTime = Time.time;
					 
					slideAnimate.ShowUp();
				}
			}
		} else if(showTag) {
			// The board moves down from 0 to -0.3, so this fires once it is within 0.005 of
			// tagPos.
			if(enterMove) {
				boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, tagPos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
				
				if(boardTr.localPosition.y - tagPos.y < 0.005f) {
					enterMove = false;
					boardTr.localPosition = tagPos;
					
					tagArrow.ShowUp();
					
					startTime = Time.time;
					 
					shopTutorial.EnableTagButton();
				}
			}
		} else if(enterMove) {
			// This is reached only after StopTagTutorial clears showTag; the board climbs from
			// -0.3 back to zero.
			boardTr.localPosition = Vector3.Lerp(boardTr.localPosition, endPos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
			
			if(endPos.y - boardTr.localPosition.y < 0.005f) {
				enterMove = false;
				boardTr.localPosition = endPos;
					
				enterEnhanceArrow.ShowUp();
			
				startTime = Time.time;
				
				shopTutorial.EnableEnhanceButton();
			}
		}
	}
	
	/// <summary>
	/// Does not reset the step flags, so Init must have run before this.
	/// </summary>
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
	/// Setting enterMove with every step flag cleared hands control to the last branch of Update.
	/// </summary>
	public void StopTagTutorial() {
		showTag = false;
		enterMove = true;
		startTime = Time.time;
		
		tagText.enabled = false;
		enterEnhanceText.enabled = true;
		
		tagArrow.Disappear();
	}
	
	/// <summary>
	/// The tag text and showTag are set here, but the board only moves to tagPos on the next
	/// frames, through the tag branch.
	/// </summary>
	public void StopSlideTutorial() {
		startTime = Time.time;
		
		slideText.enabled = false;
		tagText.enabled = true;

		slideAnimate.Disappear();

		showSlide = false;
		enterMove = true;
		
		showTag = true;
	}
}
