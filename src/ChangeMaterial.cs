/*
 * Switches this object's shared material to the alternate one and back to the original.
 */
using UnityEngine;

public class ChangeMaterial : MonoBehaviour {
	
	public Material originMaterial;
	public Material newMaterial;
	
	public void Change() {
		renderer.sharedMaterial = newMaterial;
	}
	
	public void Recover() {
		renderer.sharedMaterial = originMaterial;
	}
}
