/*
 * Twin-gun foe that fires a bullet from each side slot every attackCoolTime seconds while
 * attacking, and shows muzzle flashes only when effects are on.
 */
using UnityEngine;

public class AIBanana : AITemplate {
	public GameObject bulletPrefab;
	public Transform weaponSlotL;
	public Transform weaponSlotR;
	public GameObject muzzleFlashL;
	public GameObject muzzleFlashR;
	public float bulletSpeed;

	private float lastShotTime;

	override public bool HitObject(){
		// lastShotTime starts at 0, so the first shot waits until Time.time passes attackCoolTime.
		if(Time.time-lastShotTime > attackCoolTime){
			audio.Play();

			lastShotTime=Time.time;

			GameObject bullet=Spawner.Spawn(bulletPrefab,weaponSlotL.position,weaponSlotL.rotation);
			SimpleBullet simpleBullet=bullet.GetComponent<SimpleBullet>();
			simpleBullet.Initial(force,damage,3.3f,bulletSpeed);

			bullet=Spawner.Spawn(bulletPrefab,weaponSlotR.position,weaponSlotR.rotation);
			simpleBullet=bullet.GetComponent<SimpleBullet>();
			simpleBullet.Initial(force,damage,3.3f,bulletSpeed);
		}

		// This always returns false; firing is gated by the cooldown, not by clip time.
		return false;
	}

	override protected void StartAttackEffect(){
		if(!GlobalManager.useEffects)
			return;
		muzzleFlashL.SetActiveRecursively(true);
		muzzleFlashR.SetActiveRecursively(true);
	}
	override protected void StopAttackEffect(){
		if(!GlobalManager.useEffects)
			return;
		muzzleFlashL.SetActiveRecursively(false);
		muzzleFlashR.SetActiveRecursively(false);
	}
}
