/*
 * Shared health base class. Subclasses override OnDamage and turn the component on. Update then
 * regenerates once regenerateCoolTime has passed, and turns itself off when health is full.
 */
using UnityEngine;

public abstract class Health : MonoBehaviour {
	
	public float healthUp;
	
	public float baseHealth = 100;
	
	public float regenerateSpeed;
	// how long take to recuperate, for instance, suppose that cool time value is 5, start regenerate health after 5 seconds
	public float regenerateCoolTime = 3;
	
	[HideInInspector]
	public bool dead;
	
	protected float health;
	protected float maxHealth;
	
	// When I am shooted, change this value, Use for regenerate system
	protected float lastDamageTime;
	
	public float getHealth {
		get { return health; }
	}
	
	public float getMaxHealth {
		get { return maxHealth; }
	}
	
	// Use for Regenerate (because remove hard code)
	void Awake() {
		// Starting disabled keeps Update idle until damage or recovery turns it on.
		enabled = false;
		health = maxHealth = baseHealth;
	}
	
	protected virtual void Start (){
	}
	
	
	// Don't increase health
	public void Restart () {
		health = maxHealth = baseHealth;
		dead = false;
	}
	
	public void Restart (float times) {
		health = maxHealth = baseHealth * times;
		dead = false;
	}
	
	virtual public void ResetHealthLevel (int level) {
		enabled = false;
		
		dead = false;
		// regenerateSpeed is read as a percent of maxHealth per second and turned into points. For
		// example, baseHealth 100, healthUp 20 and level 2 give maxHealth 140, and a speed of 5
		// becomes 7 per second.
		health = maxHealth = baseHealth + healthUp * level;
		if(regenerateSpeed > 0) {
			regenerateSpeed = regenerateSpeed / 100 * maxHealth;
		}
	}
	
	public virtual void OnDamage (float amount) {
			
	}
	
	public virtual void OnDamage (float amount, bool superAttacked, bool attackedByGun) {
			
	}

	public void OnRecovery (float amount) {
		if(amount <= 0)
			return ;
		
		health += amount;
		
		if(regenerateSpeed > 0) 
			enabled = true;
		
		// Overshooting clamps to maxHealth and switches regeneration off again. Any positive
		// health clears dead.
		if(health > maxHealth) {
			health = maxHealth;
			enabled = false;
		}
		
		if(health > 0) {
			dead = false;
		}
	}
	
	public void OnRecoveryAll () {
		health = maxHealth;
		enabled = false;
		dead = false;
	}

#region HealthRegularlyRegenerateControl
	protected virtual void Update() {
		if(regenerateSpeed > 0) {
			// The cool time counts from the last hit. With 3 seconds, a hit at 10s delays
			// regeneration until 13s.
			if(Time.time > lastDamageTime + regenerateCoolTime) {
				health += regenerateSpeed * Time.deltaTime;
			   	if(health > maxHealth) {
					health = maxHealth;
					enabled = false;
				}
				if(health > 0) {
					dead = false;
				}
			}
		}
	}	
#endregion
}
