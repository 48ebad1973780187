/*
 * Places an arrow-and-content indicator: SetTransform moves the whole object and turns only the
 * arrow container, and both renderers start hidden.
 */
using UnityEngine;

public class IndicatorTransformController : MonoBehaviour {
	
	public Transform arrowContainer;
	public Renderer arrowGuitexture;
	public Renderer contentGuitexture;
	
	/// <summary>
	/// Reads only the content renderer; SetVisible keeps both renderers in step.
	/// </summary>
	public bool isVisible{
		get{
			return contentGuitexture.enabled;
		}
	}
	

	void Awake () {
		arrowGuitexture.enabled = false;
		contentGuitexture.enabled = false;	
		arrowContainer.transform.rotation = Quaternion.identity;
		// Scales x and z by screen width over 800, leaving y at 1.
		transform.localScale = new Vector3(transform.localScale.x * Screen.width / 800f, 1, transform.localScale.z * Screen.width / 800f);
	}
	
	public void SetVisible(bool on){
		arrowGuitexture.enabled = contentGuitexture.enabled = on;
	}
	
	public void SetTransform(Vector3 pos, Quaternion rot){
		transform.position = pos;
		arrowContainer.transform.rotation = rot;
	}
	
	public void SetMaterial(Material mat){
		contentGuitexture.sharedMaterial = mat;
	}
}
