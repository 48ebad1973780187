using System.Collections.Generic;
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
		Vector3[] points = Find(At(-5, 5), At(5, 5));

		// The turn points run from the goal back toward the start; each leg is a straight line of
		// free cells, and one of them passes below the wall's end.
		Assert.Equal(new Vector3(5, 0, 5), points[0]);
		AssertWay(points, new Vector3(-5, 0, 5));
		Assert.Contains(points, p => p.z < -8 && p.y >= 0);
	}

	[Fact]
	public void SearchAfterSearchOnOneGridEachGoesRoundTheTablesToItsGoal()
	{
		// Round tables on an 81 x 61 floor; forty requests one after another, each goal within 25.
		int[,] tables = { { -20, 10, 6 }, { 0, -5, 8 }, { 22, 8, 5 }, { 15, -20, 4 }, { -25, -15, 5 } };
		BuildGrid(81, 61, (x, z) =>
		{
			for (int i = 0; i < tables.GetLength(0); i++)
			{
				if (Sq(x - 40 - tables[i, 0]) + Sq(z - 30 - tables[i, 1]) <= Sq(tables[i, 2]))
					return true;
			}
			return false;
		});
		System.Random random = new System.Random(1);
		for (int i = 0; i < 40; i++)
		{
			Vector3 from = FreeCell(random), to;
			do
				to = FreeCell(random);
			while ((to - from).magnitude > 25);
			Vector3[] points = Find(At(from.x, from.z), At(to.x, to.z));
			Assert.Equal(to, points[0]);
			AssertWay(points, from);
		}
	}

	[Fact]
	public void ASearchOutOfTimeEveryFrameGoesOnWhereItStoppedAndFindsTheWay()
	{
		// Counters across the floor on every other row, their gaps at alternate ends: one lane
		// winding 800 cells up. AstarPath gives each frame a moment; past it the search stops
		// after 500 nodes and goes on from there the next frame.
		BuildGrid(41, 41, (x, z) => z % 2 == 1 && x != (z % 4 == 1 ? 40 : 0));
		Path path = new Path();
		PathCompleteState state = PathCompleteState.NotCalculated;
		path.Initialize(new Vector3(-20, 0, -20), new Vector3(-20, 0, 20), Vector3.forward, p => state = p.completeState);
		int frames = 0;
		for (; path.pathState == PathState.Processing; frames++)
			path.CalculateStep(0);
		Assert.Equal(PathCompleteState.Complete, state);
		Assert.True(frames > 1);
	}

	[Fact]
	public void ASearchRoundAWallOfMoreThan5000NodesGoesOnFrameByFrameAndFindsTheWay()
	{
		// A cup 81 wide and 91 deep round the start, open at the bottom; the goal is above its top,
		// so the search fills the cup's 7000 cells before it goes out below. The budget of a frame
		// is a few ticks: the search stops after 500 nodes each frame, never reaching the 5000
		// nodes that end a search with time left.
		BuildGrid(121, 121, (x, z) => (x == 20 || x == 100) && z >= 10 && z <= 100 || z == 100 && x >= 20 && x <= 100);
		PathCompleteState state = PathCompleteState.NotCalculated;
		astar.AddQeust(At(0, -40), At(0, 50), p => state = p.completeState, 0);
		int frames = 0;
		for (; state == PathCompleteState.NotCalculated && frames < 100; frames++)
			Engine.Frame();
		Assert.Equal(PathCompleteState.Complete, state);
		Assert.True(frames > 10);
	}

	[Fact]
	public void AStartOnABlockedCellMovesBackToTheNearestFreeOneAndABlockedGoalGetsAPartialWay()
	{
		// A round table of radius 5 at the origin.
		BuildGrid(61, 41, (x, z) => Sq(x - 30) + Sq(z - 20) <= 25);
		// Standing in its edge facing it (+z): the way starts from the first free cell behind.
		Vector3[] points = Find(At(0, -4), At(0, 10));
		Assert.Equal(new Vector3(0, 0, 10), points[0]);
		AssertWay(points, new Vector3(0, 0, -6));

		// Asked for the table's middle: the way ends at the first cell within 20 (Manhattan) of it.
		points = Find(At(-25, 1), At(0, 0));
		Assert.Equal(19, Mathf.Abs(points[0].x) + Mathf.Abs(points[0].z));
		AssertWay(points, new Vector3(-25, 0, 1));
	}

	[Fact]
	public void RequestsAreServedOneAFrameInTheOrderTheyCameFromWhereTheSeekerIsThen()
	{
		BuildGrid(41, 41, (x, z) => false);
		List<Vector3[]> served = new List<Vector3[]>();
		Transform seeker = At(0, 0);
		for (int i = 1; i <= 3; i++)
			astar.AddQeust(seeker, At(5 * i, 0), p => served.Add((Vector3[])p.pathPoints.points.Clone()), 0);
		seeker.position = new Vector3(0, 0, 10);
		for (int i = 1; i <= 3; i++)
		{
			Engine.Frame();
			Assert.Equal(i, served.Count);
			Assert.Equal(new Vector3(5 * i, 0, 0), served[i - 1][0]);
			AssertWay(served[i - 1], seeker.position);
		}

		// With the effects off, requests are dropped.
		GlobalManager.useEffects = false;
		astar.AddQeust(seeker, At(5, 5), p => served.Add(null), 0);
		Engine.Run(0.1f);
		Assert.Equal(3, served.Count);
	}

	[Fact]
	public void AnEnemyStuckAtATableAsksForAWayRoundAndFollowsItToThePlayer()
	{
		GameScene scene = GameScene.Load(1, maxEnemies: 0);
		scene.Play();
		// The scene's table on the map's blocked cells x 8..16, z 5..11 is between the enemy and the player.
		scene.player.transform.position = new Vector3(12, 0, 0);
		scene.game.SpawnEnemy(0, new Vector3(12, 0, 20));
		Engine.Frame();
		Transform enemy = scene.Enemies()[0].transform;

		// It walks into the table and stays stuck there for a second.
		Assert.True(GameScene.RunUntil(() => enemy.position.z < 12.5f, 5));
		float stuck = Time.time;
		Assert.True(GameScene.RunUntil(() => Mathf.Abs(enemy.position.x - 12) > 1, 5));
		Assert.True(Time.time - stuck > 1);
		// Then it goes round the side of the table and bites.
		Assert.True(GameScene.RunUntil(() => enemy.position.z < 5, 8));
		Assert.True(Mathf.Abs(enemy.position.x - 12) > 4);
		Assert.True(GameScene.RunUntil(() => scene.player.playerHealth < 120, 5));
	}

	private static int Sq(int n)
	{
		return n * n;
	}

	private Vector3 FreeCell(System.Random random)
	{
		Vector3 p;
		do
			p = new Vector3(random.Next(-38, 39), 0, random.Next(-28, 29));
		while (!astar.grid.GetNode(p).walkable);
		return p;
	}

	/// <summary>
	/// The turn points of a way found from one transform to the other within a few frames.
	/// </summary>
	private Vector3[] Find(Transform from, Transform to)
	{
		PathCompleteState state = PathCompleteState.NotCalculated;
		Vector3[] points = null;
		astar.AddQeust(from, to, p => { state = p.completeState; points = (Vector3[])p.pathPoints.points.Clone(); }, 0);
		Assert.True(GameScene.RunUntil(() => points != null, 0.2f));
		Assert.Equal(PathCompleteState.Complete, state);
		return points;
	}

	/// <summary>
	/// The turn points (from the goal back, ended by y &lt; 0) and then start are joined by straight
	/// lines of free cells.
	/// </summary>
	private void AssertWay(Vector3[] points, Vector3 start)
	{
		int i = 1;
		for (; points[i].y >= 0; i++)
			AssertFreeLine(points[i - 1], points[i]);
		AssertFreeLine(points[i - 1], start);
	}

	private void AssertFreeLine(Vector3 a, Vector3 b)
	{
		Vector3 step = new Vector3(Mathf.Clamp(b.x - a.x, -1, 1), 0, Mathf.Clamp(b.z - a.z, -1, 1));
		for (Vector3 p = a; p != b; p += step)
			Assert.True(astar.grid.GetNode(p).walkable, "blocked cell at " + p);
	}
}
