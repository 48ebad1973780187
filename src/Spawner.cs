/*
 * Front end for object pooling. A scene-wide static instance sets up its ObjectCache pools in
 * Awake and keeps a Hashtable of pooled instances it has handed out. Spawn finds the prefab's
 * cache and reactivates the next cached object at the given pose; if no cache matches, or no
 * spawner exists, it instantiates a fresh copy. Destory deactivates objects this spawner has
 * handed out and truly destroys anything else, so pooled objects must be released through it
 * rather than through Destroy.
 */
using UnityEngine;
using System.Collections;

public class Spawner : MonoBehaviour
{
    public static Spawner spawner;
	public ObjectCache[] caches ;
	public Hashtable activeCachedObjects ;
	
    void Awake()
    {
        spawner = this;
		int capacity = 0;
		
		// 初始化各对象池
		for (int i = 0; i < caches.Length; i++)
        {
			caches[i].Initialize();
			
			capacity += caches[i].cacheSize;
		}
		
		// Sized to the total of all cache sizes, since at most that many pooled objects can be
		// marked in use.
		activeCachedObjects = new Hashtable(capacity);
    }
    
    public static int GetCacheAmount(GameObject prefab)
    {
        for (int i = 0; i < spawner.caches.Length; i++)
        {
            if (spawner.caches[i].prefab == prefab)
            {
                return spawner.caches[i].cacheSize;
            }
        }
        // Prefabs without a cache report 0.
        return 0;
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position,Quaternion rotation)
    {
        ObjectCache cache = null;
        if (spawner)
        {
            // Find the pool this prefab is from
            for (int i = 0; i < spawner.caches.Length; i++)
            {
                // The loop does not stop at the first match, so if two caches share a prefab the
                // last one is used.
                if (spawner.caches[i].prefab == prefab)
                {
                    cache = spawner.caches[i];
                }
            }
        }
        // Original object, spawn it first, then cache it
        if (cache == null)
        {
            return Instantiate(prefab, position, rotation) as GameObject;
        }

        GameObject g = cache.GetNextObjectInCache();
        g.transform.position = position;
        g.transform.rotation = rotation;
        g.SetActiveRecursively(true);
        // The key is never removed afterwards; Destory only sets it to false. So any object once
        // spawned from a cache keeps being deactivated rather than destroyed.
        spawner.activeCachedObjects[g] = true;

        return g;
    }
    
    public static GameObject Spawn(GameObject prefab, Vector3 position)
    {
		
        ObjectCache cache = null;
        if (spawner)
        {
            // Find the pool this prefab is from
            for (int i = 0; i < spawner.caches.Length; i++)
            {
                if (spawner.caches[i].prefab == prefab)
                {
                    cache = spawner.caches[i];
                }
            }
        }
        // Original object, spawn it first, then cache it
        if (cache == null)
        {
            return Instantiate(prefab, position, Quaternion.identity) as GameObject;
        }

        GameObject g = cache.GetNextObjectInCache();
        // This overload leaves a reused object's rotation as it was when it was last active, while
        // fresh copies get the identity rotation.
        g.transform.position = position;
        g.SetActiveRecursively(true);
        spawner.activeCachedObjects[g] = true;

        return g;
    }
    
    public static void Destory(GameObject objectToDestory)
    {
        // The check uses ContainsKey, not the stored flag, so an object that was already released
        // is deactivated again instead of destroyed.
        if (spawner && spawner.activeCachedObjects.ContainsKey(objectToDestory))
        {
            objectToDestory.SetActiveRecursively(false);
            spawner.activeCachedObjects[objectToDestory] = false;
        }
        else
        {
            Destroy(objectToDestory);
        }
    }
}
