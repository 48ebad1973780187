/*
 * Pulsing hint light whose width swings between 0.8 and 1.3 and height between 8 and 13. The
 * destination material is set per instance, and the weapon material is shared.
 */
using UnityEngine;

public class HintLightAnimate : MonoBehaviour {
	public Material destMat;
	public Material weaponMat;
	
	public Renderer hintTexture;

	private void OnEnable(){
		transform.localScale = new Vector3(0.1f, 1, 0.1f) * 5;
   	}
	
	// Update is called once per frame
	void Update () {
		transform.localScale = new Vector3(0.1f, 1, 0.1f) * (Mathf.PingPong(Time.time * 5, 5) + 8);
	}
	
	public void ChangeDestMat(){
		renderer.material = destMat;
	}
	
	public void ChangeWeaponMat() {
		renderer.sharedMaterial = weaponMat;
	}
}
