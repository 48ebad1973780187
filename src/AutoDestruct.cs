/*
 * Each time the object is enabled, it waits destructTime seconds and then either just deactivates
 * itself or goes through Spawner.Destory, which pools or destroys it.
 */
using UnityEngine;
using System.Collections;

public class AutoDestruct : MonoBehaviour
{
    public bool notDestroy;
    public float destructTime = 3f;
	
	void OnEnable()
    {
        StartCoroutine(Destruct());
	}
	
	IEnumerator Destruct()
    {
		yield return new WaitForSeconds(destructTime);
        if (notDestroy)
        {
		    gameObject.SetActiveRecursively(false);
        }
        else
        {
            Spawner.Destory(gameObject);
        }
	}
}
