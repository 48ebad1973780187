/*
 * Shows a GUIText that shrinks from beginSize to middleSize, holds for stayTime, then shrinks
 * toward endSize and hides itself. Show restarts the sequence, and Awake keeps the text hidden and
 * idle until then.
 */
using UnityEngine;

public class WaveTextAnimate : MonoBehaviour
{
	public Vector3		beginSize			= new Vector3(2.0f, 3.5f, 1.0f);
	
	public Vector3		middleSize			= new Vector3(0.2f, 0.35f, 1.0f);
	
	public Vector3		endSize				= new Vector3(0.02f, 0.03f, 1.0f);
	
	public float		stayTime;
	
	private float		scaleSpeed			= 2.0f;
	
	private float		reachMiddleTime;
	
	private float		startTime;
	
	private void Awake()
	{
		transform.localScale = beginSize;
		
		enabled = false;
		
		guiText.enabled = false;
	}
	
	private void Update()
	{
		Vector3 scale = transform.localScale;
		
		if(scale.x > middleSize.x)
		{
			transform.localScale = Vector3.Lerp(transform.localScale, middleSize, Mathf.Clamp01((Time.time - startTime) * scaleSpeed));
			
			// At scaleSpeed 2 the factor reaches 1 after 0.5 s, landing exactly on middleSize and
			// starting the hold.
			if(transform.localScale.x <= middleSize.x)
			{				
				startTime		= Time.time;
				
				reachMiddleTime	= Time.time;
			}
		}
		else
		{
			if(Time.time > reachMiddleTime + stayTime)
			{
				// Stops once x is at most endSize.x + 0.02, which is 0.04 by default.
				if(scale.x > endSize.x + 0.02f)
				{
					// startTime equals reachMiddleTime here, so subtracting stayTime restarts the
					// factor from zero when the hold ends.
					transform.localScale = Vector3.Lerp(transform.localScale, endSize, Mathf.Clamp01((Time.time - startTime - stayTime) * scaleSpeed));
				}
				else
				{
					enabled = false;

					guiText.enabled = false;
				}
			}
		}	
	}
	
	public void Show(string text)
	{	
		transform.localScale	= beginSize;
		
		enabled					= true;
		
		guiText.text			= text;
		
		guiText.enabled			= true;
		
		startTime				= Time.time;	
	}
}
