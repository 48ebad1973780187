/*
 * Pulses a tutorial arrow by scaling its x and y through zero. The y sign flips when the
 * GUITexture's pixel inset is not negative along its longer side, so arrows drawn mirrored still
 * pulse the right way.
 */
using UnityEngine;

public class ArrowScaleAnimate : MonoBehaviour
{
	private Vector3 scaleVector;
	
	void Start ()
    {
        if (Mathf.Abs(guiTexture.pixelInset.width) < Mathf.Abs(guiTexture.pixelInset.height))
        {
			if (guiTexture.pixelInset.height < 0)
            {
				scaleVector = new Vector3(0.05f,0.05f,0);
			}
			else
            {
				scaleVector = new Vector3(0.05f,-0.05f,0);
			}
		}
		else
        {
		    if (guiTexture.pixelInset.width < 0)
            {
			    scaleVector = new Vector3(0.05f,0.05f,0);
		    }
            else
            {
				scaleVector = new Vector3(0.05f,-0.05f,0);
			}
		}
		
	}
	
	void Update ()
    {
		// PingPong over 0–1.2 minus 0.6 swings from −0.6 to 0.6, so x scale runs from −0.03 to
		// 0.03, while adding Vector3.forward keeps z at 1.
		transform.localScale = scaleVector * (Mathf.PingPong(Time.realtimeSinceStartup * 2,1.2f) - 0.6f) + Vector3.forward;
	}
}
