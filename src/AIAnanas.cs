/*
 * Ranged foe that fires one bullet per attack swing and, as its special move, smashes the ground
 * to push back and damage every NPC or player in a sphere around it. Both attacks are timed
 * against the clip's normalized time from the animation controller, and both set the shared hitted
 * flag so each one fires once.
 */
using UnityEngine;

public class AIAnanas : AITemplate {
	public GameObject bulletPrefab;
	public GameObject smashPrefab;
	public Transform weaponSlot;
	public float specialHitTime;
	public float specialHitRange;

	override public bool HitObject(){
		float normalizedTime=animationController.GetAttackTime();

//ダメージ処理
		if(!hitted && normalizedTime>hitTimeBegin){
			GameObject bullet=Spawner.Spawn(bulletPrefab,weaponSlot.position,weaponSlot.rotation);
			SimpleBullet simpleBullet=bullet.GetComponent<SimpleBullet>();

			// The target distance is held between 2 and attackRange; with attackRange 8, a target
			// 12 away gives 8, so the fourth argument is about 5.33.
			float distance=Mathf.Clamp((transform.position-attackObject.position).magnitude,2f,attackRange);

			simpleBullet.Initial(force,damage,2.5f,distance/1.5f);
			hitted=true;
		}

//アニメーションが終わったかを確認
		if ((normalizedTime > hitTimeEnd)||(normalizedTime < hitTimeBegin && hitted))
			return false;
		else
			return true;
	}

	protected override bool SpecialHitObject(){
		float normalizedTime=animationController.GetSpecialAttackTime();

		if(!hitted && normalizedTime>specialHitTime){
			AttackAround(1f);
			hitted=true;

			if(GlobalManager.useEffects)
				Spawner.Spawn(smashPrefab,transform.position,Quaternion.identity);
			AudioController.GetInstance().Play(attackSound);
		}


//アニメーションが終了したらtrueを返す
		if(hitted)
			return false;
		else
			return true;
	}

	override protected void AttackAround(float times){
	    Collider[] col;
		// The radius is specialHitRange times the multiplier, so 1 gives the plain range.
		col= Physics.OverlapSphere(transform.position,specialHitRange*times);


		for(int i=0;i<col.Length;i++){
			if(col[i].CompareTag("NPC") || col[i].CompareTag("Player")){
				if(col[i].rigidbody){
					Vector3 direction=col[i].transform.position-transform.position;

					// Flattening keeps the push horizontal; a collider at the exact centre gets a
					// zero vector and no push, but it still takes damage.
					direction.y=0;
					direction=direction.normalized;

					Vector3 propulsion=direction*force;
					col[i].rigidbody.AddForceAtPosition(propulsion,col[i].transform.position,ForceMode.Impulse);
				}

				Health health =col[i].GetComponent<Health>();
				if(health)
					health.OnDamage(damage);
			}
		}
	}
}
