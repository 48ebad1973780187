/*
 * Shows a coin icon and count above the player for one second after the last call. Counts that
 * arrive while it is visible are added up, so 3 and then 2 within the second shows 5.
 */
using UnityEngine;

public class ShowCoinController : MonoBehaviour {
	public GUITexture coinShow;
	public GUIText coinTimes;
	private float showTime = 1.0f;
	
	float startShowTime = 0;
	PlayerController pc;
	int curTimes = 0;
	
	void Start () {
		pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
	}
	
	void Update () {
		
		if (Time.time-startShowTime > showTime) {
			if (coinShow.enabled==true) {
				coinShow.enabled = coinTimes.enabled = false;
			}
		}
		else {
			SetTransform();
		}
	}
	
	public void SetShowCoinTimes (int times) {
		if (coinShow.enabled==true)
			curTimes += times;
		else
			curTimes = times;
		startShowTime = Time.time;
		coinTimes.text = curTimes.ToString();
		SetTransform();
		coinShow.enabled = coinTimes.enabled = true;
	}
	
	private void SetTransform () {
		Vector3 point = Camera.main.WorldToScreenPoint(pc.transform.position+pc.transform.up*4);
		// The point lies 4 units along the player's up; dividing by the screen size turns it into
		// the 0 to 1 screen fractions that GUI elements use.
		transform.position = new Vector3(point.x/Screen.width, point.y/Screen.height, -1);
	}
}
