using UnityEngine;

/**
 * Time.timeScale = 0일때 Particle System을 위한 클래스
 * 
 *
 **/
public class RealTimeParticle : MonoBehaviour
{
	private float				lastTime;	//한 Frame 전 시간
	
	private float				startTime;	//파편이 날기 시작한 시간
	
	private void Awake()
	{
		enabled = false;
	}
	
	private void Update()
	{
		float	dTime = Time.realtimeSinceStartup - lastTime;
		
		lastTime = Time.realtimeSinceStartup;
		
		//시작한 뒤 0.5초 이전이면 파편이 날리는 중
		if(Time.realtimeSinceStartup - startTime < 0.5)
		{
			particleSystem.Simulate(dTime * 2.0f);			
		}
		//시작한 뒤 0.5초 ~ 1초까지 파편들이 떨어진 중
		else if(Time.realtimeSinceStartup - startTime < 1.0f)
		{
			particleSystem.Simulate(dTime);
		}
		//1초 후 파편들이 사라짐
		else
		{
			particleSystem.Clear();
		}
	}
	
	public void Play()
	{
		startTime = lastTime = Time.realtimeSinceStartup;
		enabled = true;
	}
}
