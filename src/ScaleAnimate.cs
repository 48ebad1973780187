/*
 * Pulses an object's scale using real time, so it keeps moving while the game is frozen: x swings
 * by ±0.012 and y by ±0.006, and z stays at 1.
 */
using UnityEngine;

public class ScaleAnimate : MonoBehaviour {
	Vector3 scaleVector;
	
	void Start () {
		scaleVector = new Vector3(0.02f, 0.01f, 0);
	}
	
	void Update () {
		transform.localScale = scaleVector * (Mathf.PingPong(Time.realtimeSinceStartup * 2f, 1.2f) - 0.6f) + Vector3.forward;
	}
}
