/*
 * About one second after each enable, tells GameController a blood effect is gone and releases
 * itself through Spawner.Destory.
 */
using UnityEngine;

public class ShowBlood : MonoBehaviour
{
	private float startTime;
	
	void OnEnable ()
    {
		startTime = Time.time;
	}
	
    void LateUpdate()
    {
		if (Time.time - startTime > 1f)
        {
			GameController.GetInstance().RemoveBlood();
            Spawner.Destory(gameObject);
		}
	}
}
