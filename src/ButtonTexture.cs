/*
 * Inspector-serializable pairing of a GUITexture with a scale value.
 */
using UnityEngine;

[System.Serializable]
public class ButtonTexture
{
	public GUITexture			buttonGUITexture;
	
	public float				scale;
}
