/*
 * Bazooka muzzle flash. Each enable restarts a 0.15-second muzzle display. Meanwhile a ring spins
 * and grows, roughly doubling each second, and the light faces the camera until the flash hides.
 */
using UnityEngine;

public class BazookaMuzzleFalshAnimate : MonoBehaviour {
	public Transform ring;
	public GameObject muzzle;
	public Transform gunLight;
	
	
	// Timer
	private float startTime;
	
	// Use for lighting, lookAt turret
	private Transform cameraTr;
	
	void OnEnable(){
		startTime = Time.time;
		ring.localScale = Vector3.one;
		if(gunLight && !GlobalManager.useEffects)
			gunLight.gameObject.SetActiveRecursively(false);
	}
	
	void Awake(){
		cameraTr = Camera.main.transform;
   	}
		
	void Update () {
		ring.RotateAround(transform.forward, 1.7f * Time.deltaTime);
		ring.localScale *= 1 + Time.deltaTime * 0.7f;
		if(gunLight && GlobalManager.useEffects) {
			gunLight.LookAt(cameraTr);
		}
		
		if(muzzle.active && Time.time > startTime + 0.15f){
			muzzle.active = false;
			if(gunLight)
				gunLight.gameObject.SetActiveRecursively(false);
		}
	}
}
