/*
 * A component whose Start and Update have empty bodies.
 */
using UnityEngine;

public class ChangeChestTexture : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
