/*
 * Melee foe whose swing hits one target inside a forward cone during the hit window, and which
 * spawns tiny aubergines through the game controller.
 */
using UnityEngine;

public class AIAubergine : AITemplate {
	public GameObject tinyAubergine;

	private bool soundPlayed;

	override public bool HitObject(){
		float normalizedTime=animationController.GetAttackTime();

		// This flag is reset before each swing's hit window, so the attack sound plays once per
		// swing even when the swing misses.
		if(normalizedTime<hitTimeBegin)
			soundPlayed=false;
//ダメージ処理
		if(!hitted && normalizedTime>hitTimeBegin){
			if(!soundPlayed){
				AudioController.GetInstance().Play(attackSound);
				soundPlayed=true;
			}

			Vector3 direction=attackObject.position-transform.position;
			direction.y=0;

			float sqrDistance=direction.sqrMagnitude-attackObject.collider.bounds.extents.z;
			float cosTheta=Vector3.Dot(transform.forward,direction);
			// cosTheta is forward dotted with the unscaled direction, so squaring it against half
			// the squared distance keeps roughly a 90 degree cone; a target 4 ahead and 1 aside
			// with extents.z 0.5 gives 16 > 8.25.
			if(cosTheta>0 && sqrDistance<attackRange*attackRange && cosTheta*cosTheta>0.5f*sqrDistance){
				if(attackObject.rigidbody){
					Vector3 propulsion=direction.normalized*force;
					attackObject.rigidbody.AddForceAtPosition(propulsion,attackObject.position,ForceMode.Impulse);

				}

				if(targetHealth)
					targetHealth.OnDamage(damage);

				hitted=true;
				soundPlayed=false;
			}
		}

//アニメーションが終わったかを確認
		if ((normalizedTime > hitTimeEnd)||(normalizedTime < hitTimeBegin && hitted))
			return false;
		else
			return true;
	}

	override protected void SpawnTiny () {
		GameController.GetInstance().SpawnTinyEnemy(tinyAubergine,transform.position,5,entity.isBoss);
	}
}
