/*
 * Stretches the GUITexture inset's size from 800x480 to the screen at start, leaving its position
 * unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class AutoScalePlayerBg : MonoBehaviour
{
	void Start()
	{
		guiTexture.pixelInset	= new Rect(guiTexture.pixelInset.x, guiTexture.pixelInset.y, guiTexture.pixelInset.width * Screen.width / 800, guiTexture.pixelInset.height * Screen.height / 480);
	}
}
