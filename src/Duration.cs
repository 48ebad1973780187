/*
 * A health variant whose response to damage depends on DurationType. When health runs out, a
 * Gun locks the player's melee and may start tutorial 2, and a Melee cancels the melee attack.
 * An NPC not marked isTest dies and fails the mission, unless the stage is already won. Hits an
 * NPC survives call BeAttacked and may start stage tutorials.
 */
using UnityEngine;

public class Duration : Health {
	
	public DurationType type;
	// enemy only
	public bool isTest;
	private PlayerController pc;
	
	// NPC only
	public NPCController controller;
	
	override public void OnDamage (float amount) {
		// The player is found by tag on the first call, before the zero-amount check.
		if(!pc)
			pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
		if(amount <= 0)
			return;
			
		health -= amount;
		
		lastDamageTime = Time.time;
		// Instantly regenerate gains while injured
		if(regenerateSpeed > 0) 
			enabled = true;
		if(health <= 0) {
			health = 0;
			if(type == DurationType.Gun) {
				pc.OnLockMelee();
				if(!GlobalManager.tutorialList[2]) {
					GameController.GetInstance().StartTutorial(2);
				}
			} else if(type == DurationType.Melee) {
				pc.OnCancelMeleeAttack();
				
			} else if(type == DurationType.NPC && !isTest && !dead && !GameController.GetInstance().isWin) {
				controller.OnDie();
				GameController.GetInstance().MissionFail();
			}
			dead = true;
		}
		
		if(!dead && type == DurationType.NPC) {
			controller.BeAttacked();
			if(!GlobalManager.tutorialList[3] && GameController.GetInstance().getStageType == StageType.defense) {
				GameController.GetInstance().StartTutorial(3);
			} else if(!GlobalManager.tutorialList[7] && GameController.GetInstance().getStageType == StageType.convoy) {
				GameController.GetInstance().StartTutorial(7);
			}
		}
	}
	
	public void StartRecovery() {
		regenerateSpeed = maxHealth * 0.33f;
		enabled = true;
	}
}
