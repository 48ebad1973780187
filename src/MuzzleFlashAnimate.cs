/*
 * Drives a muzzle flash: with effects on, its optional light turns to face the main camera each
 * frame, and with effects off it is deactivated on enable; machine gun flashes also get a random
 * scale.
 */
using UnityEngine;

/**
 * 
 * MuzzleFlash Animation을 제어
 * 
 **/
public class MuzzleFlashAnimate : MonoBehaviour
{
	public enum MuzzleType
	{
		MachineGun,
		ShotGun
	}
	
	public MuzzleType				type = MuzzleType.MachineGun;
	
	public Transform				gunLight;
	
	private Transform				cameraTr;
	
	private void Awake()
	{
		cameraTr = Camera.main.transform;
	}
	
	private void OnEnable()
	{
		if(gunLight && !GlobalManager.useEffects)
		{
			gunLight.gameObject.SetActiveRecursively(false);
		}
		//지연효과를 빼고 효과만 표시
		else if(gunLight && GlobalManager.useEffects)
		{
			gunLight.LookAt(cameraTr);
		}
	}
	
	private void Update()
	{
		if(gunLight && GlobalManager.useEffects)
		{
			gunLight.LookAt(cameraTr);
		}
		//크기를 랜덤하게 조절
		if(type == MuzzleType.MachineGun && Time.timeScale != 0)
		{
			// Skipped while time is paused; 2 × 0.5–1.2 gives a scale from 1 to 2.4.
			transform.localScale = Vector3.one * 2 * Random.Range(0.5f, 1.2f);
		}
	}
}
