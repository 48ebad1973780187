/*
 * Player health. A hit flashes the hurt overlay. At zero it kills the player through pc.OnDie.
 * Below 40% of max it starts tutorial 4. The screen shakes once on falling below 66% and once on
 * falling below 33%.
 */
using UnityEngine;

public class PlayerHealth : Health {
	
	public bool isInvinsible;
	public PlayerController pc;
	
	// it is used to count shake screen
	// default 0, if health is less than 66%, instantly plus 1, if it is less than 33%, instantly plus 1, and then second one.
	private int shakeTimes;
	
	private float percent40Health;
	
	protected override void Start (){
		isInvinsible = false;
		shakeTimes = 0;
	}
	
	public override void ResetHealthLevel (int level) {
		base.ResetHealthLevel (level);
		
		// This is set only here, so it stays zero until ResetHealthLevel runs.
		percent40Health = maxHealth * 40 / 100;
	}
	
	override public void OnDamage (float amount) {
		if(amount <= 0 || isInvinsible)
			return;
		
		health -= amount;
		
		lastDamageTime = Time.time;
		
		// set color of hurt texture
		GameController.GetInstance().ShowGetHurt();
		
		// Instantly regenerate gains while injured
		if(regenerateSpeed > 0) 
			enabled = true;
		
		if(health <= 0) {
			health = 0;
			enabled = false;
			dead = true;
			pc.OnDie();
		} else if(health < percent40Health && !GlobalManager.tutorialList[4]) {
			GameController.GetInstance().StartTutorial(4);
		}
		
		// The else-if allows one shake per hit. If max 100 drops straight to 20, the screen shakes
		// once, and the next hit shakes it again.
		if(health < maxHealth * 0.66f && shakeTimes == 0) {
			GameController.GetInstance().HealthShakeScreen();
			shakeTimes ++ ;
		} else if(health < maxHealth * 0.33f && shakeTimes == 1) {
			GameController.GetInstance().HealthShakeScreen();
		    shakeTimes ++ ;
		}
	}
}
