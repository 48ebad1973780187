/*
 * Loops a press, slide and release gesture with a finger texture. Init collapses the finger and
 * hides all three textures. ShowUp grows the finger in and turns on the trail, and Update then
 * cycles through Press, Slide, Up and Back. The first press calls UIController once to enable the
 * shop slide. Disappear hides everything and stops Update.
 */
using UnityEngine;

public class FingerSlideAnimate : MonoBehaviour {
	public GUITexture finger;
	public GUITexture slidePoint;
	public GUITexture slideTrail;
	
	Transform fingerTr;
	
	bool inShowUp;
	float startTime;
	
	/// <summary>
	/// The states run in this order and Back returns to Press, so the gesture repeats until
	/// Disappear is called.
	/// </summary>
	enum SlideState{Press, Slide, Up, Back};
	SlideState state;
	
	bool firstPress;
	
	float scaleSpeed = 1.2f;
	float moveSpeed = 0.1f;
	Vector3 pressSize = new Vector3(-0.02f, -0.02f, 0);
	Vector3 slidePos = new Vector3(-0.27f, 0, 0);
	
	void Awake () {
		fingerTr = finger.transform;
	}
	
	public void Init () {
		// Same collapse as in FingerScaleAnimate: the finger's drawn size goes to zero if its
		// scale started at zero.
		fingerTr.localScale -= new Vector3(finger.pixelInset.width / (float)Screen.width, finger.pixelInset.height / (float)Screen.height, 0);
	
		enabled = false;
		finger.enabled = false;
		slidePoint.enabled = false;
		slideTrail.enabled = false;
		
		state = SlideState.Press;
		firstPress = true;
	}
	
	void Update () {
		if(inShowUp) {
			fingerTr.localScale = Vector3.Lerp(fingerTr.localScale, Vector3.zero, Mathf.Clamp01((Time.time - startTime) * scaleSpeed));
			
			if(fingerTr.localScale.x > -0.005f) {
				fingerTr.localScale = Vector3.zero;
				inShowUp = false;
				
				slideTrail.enabled = true;
			}
		} else {
			// press
			if(state == SlideState.Press) {
				// Pressing shrinks the finger by 2% of the screen in each direction; the scale
				// moves from 0 down to -0.02.
				fingerTr.localScale = Vector3.Lerp(fingerTr.localScale, pressSize, Mathf.Clamp01((Time.time - startTime) * scaleSpeed));
				
				if(fingerTr.localScale.x - pressSize.x < 0.005f) {
					fingerTr.localScale = pressSize;
					state = SlideState.Slide;
					
					slidePoint.enabled = true;
					
					startTime = Time.time;
					
					// firstPress is only reset by Init, so the shop slide is enabled once for each
					// Init even though the gesture keeps repeating.
					if(firstPress) {
						UIController.GetInstance().EnableShopSlide();
						firstPress = false;
					}
				}
			} else if(state == SlideState.Slide) {
				// This moves the whole object, not just the finger. With moveSpeed 0.1 the
				// fraction reaches only 0.1 after 1 s, so this leg eases much more slowly than the
				// scaling legs.
				transform.localPosition = Vector3.Lerp(transform.localPosition, slidePos, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
			
				if(transform.localPosition.x - slidePos.x < 0.005f) {
					transform.localPosition = slidePos;
					state = SlideState.Up;
			
					slidePoint.enabled = false;
			
					startTime = Time.time;
				}
			} else if(state == SlideState.Up) {
				// The finger grows back to its full size (scale zero), which plays the release.
				fingerTr.localScale = Vector3.Lerp(fingerTr.localScale, Vector3.zero, Mathf.Clamp01((Time.time - startTime) * scaleSpeed));
				
				if(fingerTr.localScale.x > -0.005f) {
					fingerTr.localScale = Vector3.zero;
					state = SlideState.Back;
			
					startTime = Time.time;
				}
			} else if(state == SlideState.Back) {
				// The object moves from -0.27 back toward zero, so this fires within 0.005 of the
				// origin.
				transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, Mathf.Clamp01((Time.time - startTime) * moveSpeed));
			
				if(transform.localPosition.x > -0.005f) {
					transform.localPosition = Vector3.zero;
					state = SlideState.Press;
			
					slidePoint.enabled = false;
			
					startTime = Time.time;
				}
			}
		}
	}
	
	public void ShowUp() {
		startTime = Time.time;
		
		inShowUp = true;
		
		enabled = true;
		finger.enabled = true;
	}
	
	public void Disappear() {
		enabled = false;
		finger.enabled = false;
		slidePoint.enabled = false;
		slideTrail.enabled = false;
	}
}
