/*
 * Drives a rigidbody from the direction fields of the base motor. Each frame it turns the body
 * toward its look or move direction. Each physics step it pushes the velocity toward walking, dash
 * or slowed attack speed, reading the player's state flags.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]

public class FreeMovementMotor : MovementMotor {
	private PlayerController pc;
	
	public float walkingSpeed = 5.0f;
	public float dashingSpeed = 10.0f;
	public float exSpeed = 0.1f;
	public float walkingSnappyness = 50.0f;
	public float rotateSpeed = 1000.0f;
	
	void Start() {
		pc = this.GetComponent<PlayerController>();
	}

	void Update() {
		// && binds before ||, so this reads as (invincible during one of these melee types) or
		// won, dead or failed.
		if (pc.isInvincible == true && (pc.meleeType == MeleeType.Princk || pc.meleeType == MeleeType.Slash || pc.meleeType == MeleeType.SlashDouble)
			|| pc.isWin || pc.isDead || pc.isFail)
			return;
		// Decide what the character is looking at
		// (i.e. what directional vector is our character facing at)
		Vector3 lookingDirection = facingDirection;
		// If we don't look at a direction, use current movement direction
		if (lookingDirection == Vector3.zero) 
			lookingDirection = movementDirection;
		if (lookingDirection != Vector3.zero) 
		{
			Quaternion rotation = Quaternion.LookRotation(lookingDirection);
			Quaternion q = transform.rotation;
			q = Quaternion.Slerp(q, rotation, 12 * Time.deltaTime);
			Vector3 angles = q.eulerAngles;
			// Keeps only the yaw, so the body never tilts.
			angles.x = angles.z = 0.0f;
			transform.rotation = Quaternion.Euler(angles);
		}
	}
	
	void FixedUpdate () {
		movementDirection.Normalize();
		Vector3 desiredVelocity = movementDirection * walkingSpeed;
		if (pc.isDash == true) {
			desiredVelocity = transform.forward * dashingSpeed;
		}
		else if (pc.isAttacking == true && pc.isInvincible==false) {
			// Attacking slows movement to 70%, except during a melee that can't be used now.
			if (pc.isMelee==false || pc.canUseMelee==true)
				desiredVelocity *= 0.7f;
		}
		
		// Get the acceleration
		Vector3 acceleration = desiredVelocity - rigidbody.velocity;
		
		// need not care gravity in most time
		if (rigidbody.useGravity==true)
			acceleration.y = 0;
		// Example: a desired x of 5 and a current x of 3 give (5 - 3) × 50 = 100 units per second
		// squared for this step.
		rigidbody.AddForce(acceleration * walkingSnappyness, ForceMode.Acceleration);
		
		if (rigidbody.angularVelocity != Vector3.zero) {
			rigidbody.angularVelocity = Vector3.zero;
		}
	}
	
	public override void SetSpeed(float speed) {
		walkingSpeed = speed;
		dashingSpeed = speed * 2f;
	}
	
	public override void SetRotateSpeed(float rotateSpeed) {
		this.rotateSpeed = rotateSpeed;
	}
}
