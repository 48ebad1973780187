/*
 * Animates a finger GUITexture: after a grow-in it keeps pulsing in size until Disappear is
 * called.
 */
using UnityEngine;

public class FingerScaleAnimate : MonoBehaviour {
	bool inShowUp;
	float startTime;
	
	float scaleSpeed = 2;

	public void Init () {
		// A GUITexture's drawn size is its pixel inset plus its scale times the screen size.
		// Subtracting the inset as a fraction of the screen shrinks the drawn size to zero,
		// provided the scale started at zero.
		transform.localScale -= new Vector3(guiTexture.pixelInset.width / (float)Screen.width, guiTexture.pixelInset.height / (float)Screen.height, 0);
	
		enabled = false;
		guiTexture.enabled = false;
	}
	
	void Update () {
		if(inShowUp) {
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Mathf.Clamp01((Time.time - startTime) * scaleSpeed));
			
			// The scale is negative and rises toward zero, so this fires when the texture is
			// within 0.005 of full size.
			if(transform.localScale.x > -0.005f) {
				transform.localScale = Vector3.zero;
				inShowUp = false;
			}
		} else {
			// PingPong gives 0 to 1.2, so the factor runs from -0.6 to 0.6 and the scale from
			// -0.012 to 0.012 of the screen; at Time.time 0.6 the value is 1.2 and the scale is
			// 0.012.
			transform.localScale = (Mathf.PingPong(Time.time * 2f, 1.2f) - 0.6f) * new Vector3(0.02f, 0.02f, 0);
		}
	}
	
	public void ShowUp() {
		startTime = Time.time;
		
		inShowUp = true;
		
		enabled = true;
		guiTexture.enabled = true;
	}
	
	public void Disappear() {
		enabled = false;
		guiTexture.enabled = false;
	}
}
