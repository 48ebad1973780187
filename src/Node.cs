/*
 * A grid cell with walkability, search flags, g, h and f costs, and a parent link for tracing a
 * path back.
 */
using UnityEngine;

public class Node {
	public short x;
	public short y;
	
	public bool walkable;
	public bool open;
	public bool close;

	public short g;
	public short h;
	public short f;

	public Node parent;
	
	public Node(short x, short y, bool walkable) {
		this.x = x;
		this.y = y;
		this.walkable = walkable;
		open = close = false;
	}
}
