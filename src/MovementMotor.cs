/*
 * Input or AI scripts fill these shared direction fields and motors read them; the speed setters
 * do nothing here and are overridden by the motors that use them.
 */
using UnityEngine;

// Base class for all movement motors
// Handles directional values and setting the player in the desired direction
public class MovementMotor : MonoBehaviour {
	// These vectors are in the player's coordinate system, but different from the player's local transform
	// Individual scripts need to decide what kind of direction they provide

	[HideInInspector]
	public Vector3 movementDirection;
	[HideInInspector]
	public Vector3 movementTarget;
	[HideInInspector]
	public Vector3 facingDirection;
	
	public virtual void SetSpeed(float speed) {
	}
	
	public virtual void SetRotateSpeed(float rotateSpeed) {
	}
}
