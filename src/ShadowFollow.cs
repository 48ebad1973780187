/*
 * Each frame, places this object under the target, offset by height along the target's up vector
 * and held 0.1 above GameController's plane height. When effects are off, it stays where it was.
 */
using UnityEngine;

public class ShadowFollow : MonoBehaviour
{
	public Transform target ;
	public float height;
	
	private Vector3 tmpPosition ;
	
	void Update()
    {
        if (!GlobalManager.useEffects)
        {
            return;
        }
		tmpPosition = target.position + target.up * height;
		transform.position = new Vector3(tmpPosition.x,0.1f + GameController.GetInstance().planeHeight,tmpPosition.z);
	}
}
