/*
 * Runs one A* search over the active grid, spread across frames. Initialize picks the start and
 * end cells and seeds the heap. CalculateStep expands nodes until the search is done or out of
 * time, then builds the point list. Reset clears the state so the same object serves the next
 * request, and the callback runs once per request, on failure or success.
 */
using UnityEngine;
using System.Collections.Generic;

public class Path {
	public OnPathDelegate callback;
	
	private PathState state;
	
	private PathCompleteState _pathCompleteState;
	
	public PathPoints pathPoints;
	
	private Node currentNode;
	public Node startNode;
	public Node endNode;
	public bool calculatePartial;
	private int searchedNodes;
	private BinaryHeapM heap = new BinaryHeapM(128);
	List<Node> closeList = new List<Node>();
	private int stepCount;
	
	public Path() {
		Reset();
	}
	
	public void PushNode(Node node) {
		heap.Add(node);
	}
	
	public Node PopNode() {
		return heap.Remove();
	}
	
	public BinaryHeapM GetHeap() {
		return heap;
	}
	
	public void RebuildHeap() {
		heap.Rebuild();
	}
	
	public bool HeapEmpty() {
		return heap.numberOfItems<=0;
	}
	
	public void HeapClear() {
		heap.Clear();
	}
	
	/** How far the path has been executed */
	public PathState pathState {
		get {
			return state;
		}
	}
	
	public PathCompleteState completeState {
		get {
			return _pathCompleteState;
		}
		protected set {
			_pathCompleteState = value;
		}
	}
	
	public void Reset() {
		state = PathState.Created;
		_pathCompleteState = PathCompleteState.NotCalculated;
		currentNode = null;
		// Clears the flags on the nodes still open in the heap and on those this search closed.
		while (!HeapEmpty())
			PopNode().open = false;
		for (int i=0; i<closeList.Count; i++) {
			closeList[i].open = closeList[i].close = false;
		}
		closeList.Clear();
		startNode = null;
		endNode = null;
		calculatePartial = false;
		searchedNodes = 0;
	}
	
	public void Initialize(Vector3 startPosition, Vector3 endPosition, Vector3 startPositionFaceDir, OnPathDelegate callback) {
		startNode = AstarPath.active.grid.GetNode(startPosition);
		endNode = AstarPath.active.grid.GetNode(endPosition);
		this.callback = callback;
		
		if (startNode == null || endNode == null) {
			_pathCompleteState = PathCompleteState.Error;
			callback(this);
			state = PathState.Returned;
			return;
		}
		
		if (startNode.walkable == false) {
			// An unwalkable start is replaced by the nearest walkable cell behind the facing
			// direction.
			startNode = AstarPath.active.grid.GetNearestNode(startPosition, startPositionFaceDir);
			if (startNode == null) {
				_pathCompleteState = PathCompleteState.Error;
				callback(this);
				state = PathState.Returned;
				Debug.Log("ERROR POS: " + startPosition + " " + startPositionFaceDir);
				return;
			}
		}
		
		if (endNode.walkable == false) {
			calculatePartial = true;
		}
		
		startNode.parent = null;
		currentNode = startNode;
		currentNode.g = 0;
		currentNode.f = 0;
		// The heuristic is Manhattan distance times 10: start (2,3) and end (5,7) give (3 + 4) ×
		// 10 = 70.
		currentNode.h = (short)((Mathf.Abs(endNode.x-currentNode.x) + Mathf.Abs(endNode.y-currentNode.y))*10);
		
		PushNode(currentNode);
		currentNode.open = true;
		state = PathState.Processing;
		stepCount=0;
	}
	
	public void CalculateStep(long targetTick) {
		stepCount++;
		Grid grid = AstarPath.active.grid;
		int counter = 0;

		// first find the fastest way
		while (_pathCompleteState == PathCompleteState.NotCalculated) {
			searchedNodes++;
			// When the end is blocked, any cell with h under 200 is accepted, that is a Manhattan
			// distance of fewer than 20 cells.
			if (currentNode == endNode || (calculatePartial && currentNode.h < 200)) {
				_pathCompleteState = PathCompleteState.Complete;
				break;
			}
			if (HeapEmpty()) {
				_pathCompleteState = PathCompleteState.Error;
				break;
			}
			currentNode = PopNode();
			currentNode.close = true;
			closeList.Add(currentNode);

			int cntNeighbor=0;
			for (int i=0; i<8; i++) {
				if (grid.ValidNode(currentNode, i)) {
					cntNeighbor ++;
				}
			}

			for (int i=0; i<8; i++) {
				if (grid.ValidNode(currentNode, i)) {
					Node neighbor = grid.GetNeighbour(currentNode, i);
					if (neighbor.close == true) {
						continue;
					}
					int currentX = neighbor.x;
					int currentY = neighbor.y;
					// Straight moves cost 10 and diagonal moves cost 14.
					int updateG = currentNode.g + ((currentX-currentNode.x==0 || currentY-currentNode.y==0)?10:14);
					if (neighbor.open == false || updateG < neighbor.g) {
						// The stored g is scaled by the walkable neighbour count over 9: with 8
						// open neighbours, a cost of 24 becomes 21.
						neighbor.g = (short)(updateG * (cntNeighbor/9.0f));
						neighbor.h = (short)((Mathf.Abs(endNode.x-neighbor.x) + Mathf.Abs(endNode.y-neighbor.y))*10);
						neighbor.f = (short)(neighbor.g + neighbor.h);
						neighbor.parent = currentNode;
						if (neighbor.open == false) {
							PushNode(neighbor);
							neighbor.open = true;
						}
						else {
							RebuildHeap();
						}
					}
				}
			}
			// The clock is read only after more than 500 nodes, between nodes. If time is left the
			// count restarts, and more than 5000 searched nodes end the search as an error.
			if (counter > 500) {
				if (System.DateTime.UtcNow.Ticks >= targetTick) {
					return;
				}
				else {
					counter = 0;
					if (searchedNodes > 5000) {
						_pathCompleteState = PathCompleteState.Error;
						break;
					}
				}
			}
			counter ++;
		}

		// second dealing with path
		int checkNumber = -1;
		if (_pathCompleteState == PathCompleteState.Complete) {
			Node currentNodeCopyForLength = currentNode;
			int length = 0;
			while (currentNodeCopyForLength != null) {
				length ++;
				currentNodeCopyForLength = currentNodeCopyForLength.parent;
			}
			pathPoints = PathListPool.GetPathList();
			pathPoints.points[0] = -Vector3.up;
			// set a limit
			if (length > pathPoints.points.Length * 1.5f) {
				for (int i=0; i<(length - pathPoints.points.Length * 1.5f); i++) {
					if (currentNode == null)
						break;
					currentNode = currentNode.parent;
				}
			}
			int j = 0;
			while (currentNode != null) {
				while (currentNode.parent != null) {
					// Encodes the step to the parent as a number from 0 to 8; dx 1 and dy 0 give
					// 5. Runs of the same step are skipped, so only turns are written, ordered
					// from the end toward the start.
					int tempCheckNumber = currentNode.x - currentNode.parent.x
						+ (currentNode.y - currentNode.parent.y)*3 + 4;
					if (tempCheckNumber == checkNumber) {
						currentNode = currentNode.parent;
						continue;
					}
					else {
						pathPoints.points[j++] = grid.GetVector(currentNode);
						checkNumber = tempCheckNumber;
						break;
					}
				}
				currentNode = currentNode.parent;
				if (j >= pathPoints.points.Length-1)
					break;
			}
			// A point of minus up marks the end of the list; the loop stops one slot early to
			// leave room for it.
			pathPoints.points[j] = -Vector3.up;
		}
		callback(this);
		state = PathState.Returned;
	}
}
