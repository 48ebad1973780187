/*
 * Full-screen grey hurt flash. Restart sets alpha to 0.25 and turns Update on. Update fades the
 * alpha linearly to zero over two thirds of a second and hides the flash once it drops below 0.03,
 * about 0.59 seconds in.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class GetHurtChangeColor : MonoBehaviour {
	// startTime for restart
	private float startTime, curAlpha;
	private float maxAlpha = 0.25f;
	
	void Start () {
		guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
		guiTexture.enabled = false;
		enabled = false;
	}	
	
	public void Restart () {
		startTime = Time.time;
		guiTexture.color = new Color(0.5f, 0.5f, 0.5f, maxAlpha);
		guiTexture.enabled = true;
		curAlpha = maxAlpha;
		enabled = true;
	}
	
	void Update () {
		curAlpha = Mathf.Lerp(maxAlpha, 0, Mathf.Clamp01((Time.time - startTime) * 1.5f));
		guiTexture.color = new Color(0.5f, 0.5f, 0.5f, curAlpha);
		
		if(curAlpha < 0.03f) {
			guiTexture.enabled = false ;
			enabled = false;
		}
	}
}
