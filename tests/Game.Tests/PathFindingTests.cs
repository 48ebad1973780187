using UnityEngine;
using Xunit;

public class PathFindingTests : GameTest
{
	private AstarPath astar;

	/// <summary>
	/// A scene with AstarPath on a map of width x height cells, blocked where blocked says.
	/// </summary>
	private void BuildGrid(int width, int height, System.Func<int, int, bool> blocked)
	{
		Engine.BuildScene(() => astar = new GameObject("A*").AddComponent<AstarPath>());
		bool[,] map = new bool[width, height];
		for (int x = 0; x < width; x++)
			for (int z = 0; z < height; z++)
				map[x, z] = blocked(x, z);
		astar.InitializeGrid(map, false);
	}

	private Transform At(float x, float z)
	{
		Transform t = new GameObject("At").transform;
		t.position = new Vector3(x, 0, z);
		return t;
	}

	[Fact]
	public void TheOpenListHandsOutNodesInOrderOfF()
	{
		Path path = new Path();
		short[] costs = { 50, 20, 70, 10, 40, 30, 60 };
		Node[] nodes = new Node[costs.Length];
		for (short i = 0; i < costs.Length; i++)
		{
			nodes[i] = new Node(i, 0, true) { f = costs[i] };
			path.PushNode(nodes[i]);
		}
		nodes[2].f = 5;
		path.RebuildHeap();

		Assert.Same(nodes[2], path.PopNode());
		short last = 0;
		while (!path.HeapEmpty())
		{
			Node node = path.PopNode();
			Assert.True(node.f >= last);
			last = node.f;
		}
		Assert.Equal(60, last);
	}

	[Fact]
	public void ASearchGoesRoundBlockedCellsToTheGoal()
	{
		// A wall at x = 0 from z = -8 up to the top edge: the way round is below it.
		BuildGrid(21, 21, (x, z) => x == 10 && z >= 2);
		PathCompleteState state = PathCompleteState.NotCalculated;
		Vector3[] points = null;
		astar.AddQeust(At(-5, 5), At(5, 5), p => { state = p.completeState; points = (Vector3[])p.pathPoints.points.Clone(); }, 0);
		Engine.Run(0.2f);

		Assert.Equal(PathCompleteState.Complete, state);
		Assert.Equal(new Vector3(5, 0, 5), points[0]);
		// The turn points run from the goal back toward the start; each leg is a straight line of
		// free cells, and one of them passes below the wall's end.
		Vector3 from = points[0];
		bool wentRound = false;
		for (int i = 1; points[i].y >= 0; i++)
		{
			AssertFreeLine(from, points[i]);
			wentRound |= points[i].z < -8;
			from = points[i];
		}
		AssertFreeLine(from, new Vector3(-5, 0, 5));
		Assert.True(wentRound);
	}

	private void AssertFreeLine(Vector3 a, Vector3 b)
	{
		Vector3 step = new Vector3(Mathf.Clamp(b.x - a.x, -1, 1), 0, Mathf.Clamp(b.z - a.z, -1, 1));
		for (Vector3 p = a; p != b; p += step)
			Assert.True(astar.grid.GetNode(p).walkable, "blocked cell at " + p);
	}
}
