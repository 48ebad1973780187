/*
 * A GUITexture marker whose inset is scaled from an 800 by 480 layout to the real screen once, at
 * Start.
 */
using UnityEngine;

public class GUITextureIndicator : MonoBehaviour {
	public Texture2D[] textures;
	public float displayTime;
	public int bindingIndex;
	private GUITexture gui;
	
	public void SetTexture(int type){
		guiTexture.texture = textures[type];
	}
	
	public bool isVisible{
		get{
			return gui.enabled;
		}
		set{
			gui.enabled = value;
		}
	}

	void Start () {
		gui = guiTexture;
		// Example: on a 1600 by 960 screen, inset (10, 20, 50, 50) becomes (20, 40, 100, 100).
		gui.pixelInset = new Rect(gui.pixelInset.x * Screen.width / 800f, gui.pixelInset.y * Screen.height/ 480f,
			gui.pixelInset.width * Screen.width / 800f, gui.pixelInset.height * Screen.height/ 480f);
	}
	
	public void SetPosition(float x, float y){
		gui.pixelInset = new Rect(x, y, gui.pixelInset.width, gui.pixelInset.height);
	}
}
