/*
 * Moves to the target's position on every late update and stays put while no target is set.
 */
using UnityEngine;

public class LevelSelectedLightFollow : MonoBehaviour {
	private Transform target;
	
	void LateUpdate () {
		if( target )
			transform.position = target.position;
	}
	
	public void SetTarget( Transform target ) {
		this.target = target;
	}
}
