/*
 * Enemy health that passes every hit to the AI. The one-argument overload counts as a normal gun
 * hit. The search-cancel flag is set even for zero or blocked damage. At zero, ai.OnDie is called.
 */
using UnityEngine;

public class EnemyHealth : Health {
	
	[SerializeField]
	private AITemplate ai;
	
	override public void OnDamage (float amount){
		OnDamage(amount, false, true);
	}
	
	override public void OnDamage (float amount, bool superAttacked, bool attackedByGun){
		ai.SetSearchCancelFlag();
		
		if(amount <= 0 || ai.isInvincible)
			return;
			
		health -= amount;
		
		lastDamageTime = Time.time;
		
		ai.BeHitted(attackedByGun);

		// Instantly regenerate gains while injured
		if(regenerateSpeed > 0) 
			enabled = true;
		
		if(health <= 0) {
			health = 0;
			enabled = false;
			dead = true;
			ai.OnDie(superAttacked);
		}		
	}
}
