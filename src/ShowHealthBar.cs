/*
 * Draws a screen-space health bar under this object each frame while it is rendered and the game
 * is not paused, and hides the bar otherwise.
 */
using UnityEngine;

public class ShowHealthBar : MonoBehaviour {
	
	public GUITexture background;
	public GUITexture foreground;
	
	private Health health;//随该物体移动的血槽的控制脚本
	private float width;//血槽的长度
	private float height;
	
	// Use this for initialization
	void Start () {
		health = GetComponent<Health>();
		this.background.enabled = false;
		this.background.transform.position = Vector3.zero;
		this.foreground.enabled = false;
		this.foreground.transform.position = Vector3.forward;//让该血条在物体的前面
		// Insets authored for an 800x480 screen are scaled to the current resolution.
		width = this.background.pixelInset.width * Screen.width/800f;
		height = this.background.pixelInset.height * Screen.height/480f;
		background.pixelInset = new Rect(0,0,width,height);
		foreground.pixelInset = new Rect(0,0,width,height);
	}
	
	void Update () {
		//只有当该物体在屏幕中可以看到的时候才显示血槽
		if(renderer.isVisible && !GameController.GetInstance().isPause){
			Vector3 position = Camera.main.WorldToScreenPoint(transform.position);//求得这个物体在屏幕中的显示位置
			background.pixelInset = new Rect(position.x - width/2, position.y, width, height);
			background.enabled = true;
			// Foreground is right-aligned with the background and covers the missing fraction:
			// width 100 at 30 of 100 health gives a 70-wide bar spanning x-20 to x+50.
			foreground.pixelInset = new Rect(position.x + width/2 - width * (1 - health.getHealth/health.getMaxHealth),position.y,width * (1 - health.getHealth/health.getMaxHealth),height);
			foreground.enabled = true;
		}
		else{
			this.background.enabled = false;
			this.foreground.enabled = false;
		}
	}
}
