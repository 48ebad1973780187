/*
 * Emits particles for one second after each enable, then hands the object to Spawner.Destory.
 */
using UnityEngine;
using System.Collections;

public class ExplosionController : MonoBehaviour {
	public ParticleEmitter emitter;

	private void OnEnable() {
		emitter.emit = true;
		StartCoroutine(Destruct());
	}	
	
	private IEnumerator Destruct () {
		yield return new WaitForSeconds(1f);
		emitter.emit = false;
		Spawner.Destory(gameObject);
	}		
}
