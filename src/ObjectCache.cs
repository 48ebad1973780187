/*
 * One pool of the Spawner: cacheSize inactive copies of a prefab, made in Initialize. Copies are
 * handed out round robin, an inactive one first where there is one; Spawner sets the pose and
 * activates it, and Spawner.Destory deactivates it again. A pool never makes more copies.
 */
using UnityEngine;

[System.Serializable]
public class ObjectCache
{
    public GameObject prefab;
    public int cacheSize = 10;

    private GameObject[] objects;
    private int cacheIndex = 0;

    public void Initialize()
    {
        objects = new GameObject[cacheSize];

        for (int i = 0; i < cacheSize; i++)
        {
            objects[i] = Object.Instantiate(prefab, prefab.transform.position, Quaternion.identity) as GameObject;
            objects[i].SetActiveRecursively(false);
            objects[i].name = objects[i].name + i;
        }
    }

    public GameObject GetNextObjectInCache()
    {
        for (int i = 0; i < cacheSize; i++)
        {
            GameObject obj = objects[(cacheIndex + i) % cacheSize];

            if (!obj.active)
            {
                cacheIndex = (cacheIndex + i + 1) % cacheSize;
                return obj;
            }
        }

        // Every copy is out: the next one in turn is taken again.
        GameObject next = objects[cacheIndex];
        cacheIndex = (cacheIndex + 1) % cacheSize;
        return next;
    }
}
