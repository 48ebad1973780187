/*
 * Scales the bar's inset from 800x480 to the screen once, then each frame sets its width to the
 * first Health's fraction, so at 30 of 120 health the bar is a quarter wide.
 */
using UnityEngine;


public class BarDisplay : MonoBehaviour
{
	public Health[]		health;
	
	private float		px;
	
	private float		py;
	
	private float		pw;
	
	private float		ph;
	
	protected Health	curHealth;
	
	private void Start()
	{
		px					= guiTexture.pixelInset.x * Screen.width / 800;
		
		py					= guiTexture.pixelInset.y * Screen.height / 480;
		
		pw					= guiTexture.pixelInset.width  * Screen.width / 800;
		
		ph					= guiTexture.pixelInset.height * Screen.height / 480;	
		
		guiTexture.pixelInset = new Rect(px, py, pw, ph);
		
		curHealth			= health[0];
	}
	
	private void Update()
	{
		guiTexture.pixelInset = new Rect(px, py, pw * curHealth.getHealth / curHealth.getMaxHealth, ph);
	}
}
