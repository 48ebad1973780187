/*
 * Shared types: a timed base and tip point pair, a path callback delegate, and enums for path
 * completion and for the queue stages a path passes through.
 */
using UnityEngine;

public struct Point
{
    public float createdTime;

    public Vector3 basePosition;
    public Vector3 tipPosition;
}

public delegate void OnPathDelegate(Path p);

public enum PathCompleteState {
	NotCalculated,
	Error,
	Complete,
	Partial
}

public enum PathState {
	Created,
	PathQueue,
	Processing,
	ReturnQueue,
	Returned
}
