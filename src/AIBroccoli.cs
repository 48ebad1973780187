/*
 * Fires a flat fan of six low bullets once per attack swing by swinging the weapon slot around
 * shotCenter.
 */
using UnityEngine;

public class AIBroccoli : AITemplate {
	public Transform weaponSlot;
	public Transform shotCenter;
	public float shotRange;
	public GameObject bulletPrefab;
	public float bulletSpeed;
	public GameObject muzzleFlash;

	override public bool HitObject(){
		float normalizedTime=animationController.GetAttackTime();

//ダメージ処理
		if(!hitted && normalizedTime>hitTimeBegin){
			StartMuzzleFlash();
			// This steps the slot back 3.5 shotRange, so six steps forward place bullets from -2.5
			// to +2.5 shotRange; with shotRange 10 they go at -25, -15, -5, 5, 15 and 25 degrees.
			weaponSlot.RotateAround(shotCenter.position,Vector3.up,-3 * shotRange - shotRange / 2);
			for(int i=0;i<6;i++){
				weaponSlot.RotateAround(shotCenter.position,Vector3.up,shotRange);

				GameObject bullet=Spawner.Spawn(bulletPrefab,weaponSlot.position,weaponSlot.rotation);
				SimpleBullet simpleBullet=bullet.GetComponent<SimpleBullet>();
				simpleBullet.Initial(force,damage,3.5f,bulletSpeed);
				simpleBullet.SetLowHeight();
			}
			// The net offset after the loop is +2.5 shotRange, so this returns the slot to where
			// it started.
			weaponSlot.RotateAround(shotCenter.position,Vector3.up,-2 * shotRange - shotRange / 2);

			hitted=true;

			AudioController.GetInstance().Play(attackSound);

		}

//アニメーションが終わったかを確認
		if ((normalizedTime > hitTimeEnd) ||(normalizedTime < hitTimeBegin && hitted))
			return false;
		else
			return true;
	}

	private void StartMuzzleFlash(){
		if(!GlobalManager.useEffects)
			return;
		muzzleFlash.active=true;
	}

	override protected void StopAttackEffect(){
		muzzleFlash.active=false;
	}

}
