/*
 * Companion health. A fatal hit calls OnDie and MissionFail once, unless the stage is won. A hit
 * it survives makes the controller react and may start a stage tutorial. StartRecovery gives a
 * one-time heal rather than ongoing regeneration.
 */
using UnityEngine;

public class NPCHealth : Health {
	
	private PlayerController pc;
	public NPCController controller;
	public ParticleSystem healthParticle;
	
	// Local variable	
	private float regeneratedHealth;
	
	override public void OnDamage (float amount) {
		if(amount <= 0)
			return;
		
		// Damage never turns Update on here, so regeneration runs only after StartRecovery.
		health -= amount;
		
		lastDamageTime = Time.time;
		
		if(health <= 0) {
			health = 0;
			if(!dead && !GameController.GetInstance().isWin) {
				controller.OnDie();
				GameController.GetInstance().MissionFail();	
			}
			dead = true;			
		}
		
		if(!dead) {
			controller.BeAttacked();
			if(!GlobalManager.tutorialList[3] && GameController.GetInstance().getStageType == StageType.defense) {
				GameController.GetInstance().StartTutorial(3);
			} else if(!GlobalManager.tutorialList[7] && GameController.GetInstance().getStageType == StageType.convoy) {
				GameController.GetInstance().StartTutorial(7);
			}
		}
	}
	
	public void StartRecovery () {
		regenerateSpeed = maxHealth * 0.33f;
		regeneratedHealth = 0;
		enabled = true;
		
		if(GlobalManager.useEffects && healthParticle != null)
			healthParticle.Play();
	}
	
#region HealthRecovery
	protected override void Update() {
		if(regenerateSpeed > 0 && !dead) {
			float amount = regenerateSpeed * Time.deltaTime;
			regeneratedHealth += amount;
			// The heal stops after one regenerateSpeed worth, which is 33% of maxHealth, and the
			// last frame is trimmed to hit that amount exactly. For example, maxHealth 300 gives
			// 99 points over about a second, with no cool-time wait.
			if(regeneratedHealth >= regenerateSpeed) {
				amount = Mathf.Max(0, amount - (regeneratedHealth - regenerateSpeed));
				enabled = false;
				if(GlobalManager.useEffects && healthParticle != null)
					healthParticle.Stop();
			}
			health += amount;
		   	if(health > maxHealth) {
				health = maxHealth;
				enabled = false;
				if(GlobalManager.useEffects && healthParticle != null)
					healthParticle.Stop();
			}
		}
	}
#endregion
}
