/*
 * Hands out reusable 50-slot Vector3 buffers from a locked stack, creating a new one only when the
 * stack is empty and counting every creation. Callers get a buffer with its recycled flag cleared
 * and must return it with Recycle. GetSize reads the count without taking the lock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PathPoints
{
	public bool recycled;
	public Vector3[] points = new Vector3[50];
}
	
public static class PathListPool
{
	static Stack<PathPoints> pool = new Stack<PathPoints>();
	static int totalCreated ;
	
	public static void Recycle (PathPoints path)
	{
		lock (pool)
		{
			path.recycled = true;
			pool.Push (path);
		}
	}
	
	public static int GetTotalCreated()
	{
		return totalCreated;
	}

	public static int GetSize()
	{
		return pool.Count;
	}
	
	public static PathPoints GetPathList ()
	{
		lock (pool)
		{
			PathPoints pathList ;
			if (pool.Count > 0)
            {
				pathList = pool.Pop ();
			}
            else
            {
				pathList = new PathPoints();
				
				totalCreated++;
			}
			
			pathList.recycled = false;
			return pathList;
		}
	}
}
