/*
 * Runs grid path requests one at a time. Queued quests wait until the single Path is idle, and
 * each frame the path advances by one time-limited step. Once the result is returned the path is
 * reset, so the next quest starts on a later frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AstarPath : MonoBehaviour {
	public static AstarPath active;
	
	private Path path;
	public Grid grid;
	public float maxTimeScale = 0.8f;
	
	private Queue<Quest> questQueue = new Queue<Quest>();
	
	public class Quest
	{
		public Transform src;
		public Transform des;
		public OnPathDelegate onPathComplete;
		public float enqueueTime;
	}
	
	void Awake () {
		AstarPath.active = this;
		path = new Path();
		grid = new Grid();
		questQueue.Clear();
	}
	
	public bool InitializeGrid(bool[,] map, bool onTop) {
		if (AstarPath.active==null)
			return false;
		grid.Initialize(map, onTop);
		return true;
	}
	
	void Update () {
		if (grid.prepared==false)
			return;
		if (path.pathState==PathState.Created && questQueue.Count>0)
		{
			Quest quest = questQueue.Dequeue();
			// Source and destination positions are read at dequeue time, not when the quest was
			// added.
			path.Initialize(quest.src.position, quest.des.position, quest.src.forward, quest.onPathComplete);
		}
		if (path.pathState==PathState.Processing)
		{
			long targetTick = System.DateTime.UtcNow.Ticks + (long)(Time.deltaTime*100);
			path.CalculateStep(targetTick);
		}
		if (path.pathState==PathState.Returned)
			path.Reset();
	}
	
	public void AddQeust(Transform source, Transform destination, OnPathDelegate onPathComplete, float time) {
		
		// While useEffects is off, requests are dropped and their callback never runs.
		if (GlobalManager.useEffects == false)
			return;
		
		Quest quest = new Quest();
		quest.src = source;
		quest.des = destination;
		quest.onPathComplete = onPathComplete;
		quest.enqueueTime = time;
		questQueue.Enqueue(quest);
	}
}
