/*
 * The open list of the A* search: a binary min-heap of nodes on f. It grows past the capacity it
 * starts with. Rebuild re-orders the whole heap after a node's f dropped in place.
 */
using UnityEngine;

public class BinaryHeapM {
	public int numberOfItems;
	private Node[] binaryHeap;
	
	public BinaryHeapM(int capacity) {
		binaryHeap = new Node[capacity];
		numberOfItems = 0;
	}
	
	public void Clear() {
		numberOfItems = 0;
	}
	
	public void Add(Node node) {
		if (numberOfItems == binaryHeap.Length) {
			System.Array.Resize(ref binaryHeap, binaryHeap.Length * 2);
		}
		binaryHeap[numberOfItems] = node;
		SiftUp(numberOfItems);
		numberOfItems++;
	}
	
	/** Takes out the node with the lowest f, null when empty */
	public Node Remove() {
		if (numberOfItems == 0) {
			return null;
		}
		Node top = binaryHeap[0];
		numberOfItems--;
		binaryHeap[0] = binaryHeap[numberOfItems];
		binaryHeap[numberOfItems] = null;
		SiftDown(0);
		return top;
	}
	
	public void Rebuild() {
		for (int i=numberOfItems/2-1; i>=0; i--) {
			SiftDown(i);
		}
	}
	
	private void SiftUp(int i) {
		while (i > 0) {
			int parent = (i-1)/2;
			if (binaryHeap[parent].f <= binaryHeap[i].f) {
				break;
			}
			Swap(i, parent);
			i = parent;
		}
	}
	
	private void SiftDown(int i) {
		while (true) {
			int smallest = i;
			int left = i*2+1;
			int right = left+1;
			if (left < numberOfItems && binaryHeap[left].f < binaryHeap[smallest].f) {
				smallest = left;
			}
			if (right < numberOfItems && binaryHeap[right].f < binaryHeap[smallest].f) {
				smallest = right;
			}
			if (smallest == i) {
				break;
			}
			Swap(i, smallest);
			i = smallest;
		}
	}
	
	private void Swap(int a, int b) {
		Node tmp = binaryHeap[a];
		binaryHeap[a] = binaryHeap[b];
		binaryHeap[b] = tmp;
	}
}
