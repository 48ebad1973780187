/*
 * Maps world x and z onto a 2D array of nodes centred on the origin, one unit per cell. It answers
 * lookups, neighbour checks and blocking updates for the path search. In the bool map, true marks
 * a blocked cell.
 */
using UnityEngine;

public class Grid {
	private Node[,] grid = null;
	private int width;
	private int height;
	private int halfWidth;
	private int halfHeight;
	
	public bool prepared;
	public bool onTop;
	
	/// <summary>
	/// The two arrays pair up by index, each index giving one of the eight neighbour directions.
	/// </summary>
	public int[] neighbourOffsetX = new int[8]{ -1, -1, -1,  0, 0,  1, 1, 1};
	public int[] neighbourOffsetY = new int[8]{ -1,  0,  1, -1, 1, -1, 0, 1};
	
	public Grid() {
		prepared=false;
	}
	
	public void Initialize(bool[,] map, bool onTop) {
		width = map.GetLength(0);
		height = map.GetLength(1);
		halfWidth = width/2;
		halfHeight = height/2;
		
		grid = new Node[width,height];
		
		for(short i=0;i<width;i++) {
			for(short j=0;j<height;j++) {
				grid[i,j] = new Node(i,j, map[i,j]==false);
			}
		}
		prepared = true;
		this.onTop = onTop;
	}
	
	private bool checkPosition(Vector3 position) {
		// The cast truncates toward zero, so with width 40 an x of -3.7 becomes -3 and cell 17,
		// and both -0.5 and 0.5 land in cell 20.
		int cellX = (int)position.x + halfWidth;
		int cellY = (int)position.z + halfHeight;
		return ((cellX>=0 && cellX<width) && (cellY>=0 && cellY<height));
	}
	
	public Node GetNode(Vector3 position) {
		if (checkPosition(position))
			return grid[(int)position.x + halfWidth, (int)position.z + halfHeight];
		else
			return null;
	}
	
	/// <summary>
	/// Walks backwards along faceDir up to ten steps, starting one step behind, and returns the
	/// first in-bounds walkable cell, or null when there is none.
	/// </summary>
	public Node GetNearestNode(Vector3 position, Vector3 faceDir) {
		Node result = null;
		for (int i=0; i<10; i++) {
			position -= faceDir;
			if (checkPosition(position)) {
				result = GetNode(position);
				if (result.walkable)
					break;
			}
		}
		if (result != null && result.walkable == false)
			result = null;
		return result;
	}
	
	public Node GetNeighbour(Node node, int offset) {
		// Does no bounds check; callers test the offset with ValidNode first.
		return grid[node.x + neighbourOffsetX[offset], node.y + neighbourOffsetY[offset]];
	}
	
	/// <summary>
	/// True only when the cell and all eight neighbours are inside the grid and walkable.
	/// </summary>
	public bool couldSetChest (Node node) {
		if (node.walkable == false)
			return false;
		for (int i=0; i<8; i++) {
			if (ValidNode(node, i) == false) {
				return false;
			}
			else {
				Node n = GetNeighbour(node, i);
				if (n.walkable == false)
					return false;
			}
			
		}
		return true;
	}
	
	public bool ValidNode(Node node, int offset) {
		int x = node.x + neighbourOffsetX[offset];
		int y = node.y + neighbourOffsetY[offset];
		return (((x>=0 && x<width)&&(y>=0 && y<height)) && grid[x,y].walkable);
	}
	
	public Vector3 GetVector(Node node) {
		float pointHeight = 0;
		// Sets the point's height to 41.4 when onTop is set, otherwise to zero.
		if (onTop == true)
			pointHeight = 41.4f;
		return new Vector3(node.x - halfWidth, pointHeight, node.y - halfHeight);
	}
	
	public void SetUnwalkableNode(Vector3 position) {
		Node node = GetNode(position);
		if (node != null)
		{
			node.walkable = false;
			SetUnwalkableNode(node, true);
		}
	}
	
	/// <summary>
	/// With recursion set, the cell and each in-bounds walkable neighbour are blocked; the
	/// neighbours are handled without recursion, so only one ring around the cell is affected.
	/// </summary>
	public void SetUnwalkableNode(Node node, bool recursion) {
		node.walkable = false;
		if (recursion)
			for (int i=0; i<8; i++) {
				if (ValidNode(node, i)) {
					Node n = GetNeighbour(node, i);
					SetUnwalkableNode(n, false);
				}
			}
	}
	
	public void SetUnwalkableNode(GameObject door) {
		Collider[] colliders = door.GetComponentsInChildren<Collider>();
		for (int i=0; i<colliders.Length; i++) {
			if (colliders[i].GetType() == typeof(BoxCollider)) {		// only BoxCollider
				// the door need be set door height = 20
				Vector3 pos = colliders[i].bounds.center;
				// Colliders centred above height 20 are taken only by the top grid and those below
				// only by the ground grid.
				if ((pos.y > 20 && onTop==false) 
					|| (pos.y < 20 && onTop==true)) 
					continue;
				
				Vector3 size = colliders[i].bounds.size;
				BoxCollider boxCollider = (BoxCollider)colliders[i];
				Bounds bounds = new Bounds(boxCollider.center, boxCollider.size);
				// The scan covers twice the collider's world extent around its centre. Each cell
				// is tested at its own point and at four half-unit diagonal offsets in the
				// collider's local space, and any hit blocks that cell.
				for (float j=(pos.x - size.x); j<(pos.x + size.x); j++) {
					for (float k=(pos.z - size.z); k<(pos.z + size.z); k++) {
						Vector3 worldPos = new Vector3(j, 0, k);
						if (onTop == true)
							worldPos.y += 41.4f;
						
						for (int sample=0; sample<5; sample++) {
							Vector3 offsetedWorldPos = worldPos;
							switch (sample)
							{
							case 0:
								break;
							case 1:
								offsetedWorldPos += new Vector3(1,0,-1) * (-0.5f);
								break;
							case 2:
								offsetedWorldPos += new Vector3(1,0,1) * (0.5f);
								break;
							case 3:
								offsetedWorldPos += new Vector3(1,0,1) * (-0.5f);
								break;
							case 4:
								offsetedWorldPos += new Vector3(1,0,-1) * (0.5f);
								break;
							}
							offsetedWorldPos = boxCollider.transform.worldToLocalMatrix.MultiplyPoint(offsetedWorldPos);
							if (bounds.Contains(offsetedWorldPos)) {
								Node node = GetNode(worldPos);
								if (node != null)
									node.walkable = false;
								break;
							}
						}
					}
				}
			}
		}
	}

	public bool OnSameNode(Vector3 position1, Vector3 position2) {
		Node node1 = GetNode(position1);
		Node node2 = GetNode(position2);
		if (node1 == null || node2 == null)
			return false;
		if (node1.x == node2.x && node1.y == node2.y)
			return true;
		return false;
	}
}
