/*
 * Keeps an exponential moving average of frame time, moving 10% toward each new delta, and shows
 * it in the GUIText as milliseconds and fps. Example: an average of 0.0167 s shows 16.7 ms and 60
 * fps.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	private float deltaTime;
	
	void Update()
    {
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
        
		guiText.text = msec.ToString("f1") + " ms " + fps.ToString("f0") + " fps";
	}
	
}
