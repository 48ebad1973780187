/*
 * Grows a shock wave once SetShockWave enables it, starting flat at size × (0.1, 1, 0.1) and
 * multiplying its scale each frame by 1 plus speed × frame time, until lifeTime passes and
 * Spawner.Destory is called.
 */
using UnityEngine;

/**
 * Explode 효과를 연출하기 위한 클래스  
 * 
 *
 **/
public class ShockWaveAnimate : MonoBehaviour
{
	private float						waveSpeed;
	
	private float						startTime;
	
	private float						lifeTime;
	
	private void Awake()
	{
		enabled = false;
	}
	
	private void Update()
	{
		transform.localScale *= 1.0f + Time.deltaTime * waveSpeed;
		
		if(Time.time > startTime + lifeTime)
		{
			Spawner.Destory(gameObject);
			
			enabled = false;
		}
	}
	
	public void SetShockWave(float size, float speed, float lifeTime)
	{
		transform.localScale = new Vector3(0.1f, 1.0f, 0.1f) * size;
		
		this.waveSpeed = speed;
		
		this.lifeTime = lifeTime;
		
		startTime = Time.time;
		
		enabled = true;
	}
}
