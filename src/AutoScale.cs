/*
 * Scales the GUITexture inset once from an 800x480 layout to the screen, so at 1600x960 every
 * value doubles.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class AutoScale : MonoBehaviour
{
	void Start()
	{
		guiTexture.pixelInset	= new Rect(guiTexture.pixelInset.x * Screen.width / 800, guiTexture.pixelInset.y * Screen.height / 480, guiTexture.pixelInset.width * Screen.width / 800, guiTexture.pixelInset.height * Screen.height / 480);
	}
}
