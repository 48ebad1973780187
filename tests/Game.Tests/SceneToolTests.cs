/*
 * Builds scene tools directly in the test engine and checks what they produce: a stage laid out by
 * StageGenerator from stage data that GlobalManager reads, the text FPSDisplay shows after three
 * seconds, and the mesh, texture and log output of GenMesh, GenTexture and ReadMeshValue.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The tools a scene holds: the stage layout from its data, the frame-time display, the mesh and texture helpers.
/// </summary>
public class SceneToolTests : GameTest
{
	[Fact]
	public void StageGeneratorLaysOutAStageFromItsData()
	{
		// The stage data is read through GlobalManager, so it is initialized first.
		GlobalManager.Initialize();
		GameObject npc = Engine.BuildPrefab(() => new GameObject("NPC"));
		GameObject node = Engine.BuildPrefab(() => new GameObject("Test_node"));
		GameObject player = new GameObject("Player");
		// The Player-tagged object is the one the stage data moves to the start position checked
		// below.
		player.tag = "Player";
		StageGenerator generator = new GameObject("Stage").AddComponent<StageGenerator>();
		generator.reference = new[] { npc, node };
		generator.doors = new[] { new GameObject("Door0"), new GameObject("Door1") };
		generator.stops = new[] { new GameObject("Stop0"), new GameObject("Stop1") };
		// Called after the references, doors and stops are assigned and before any stage is read.
		generator.Initialize();

		// The convoy stage: its Big_Chest has no reference prefab, so its entry stays empty.
		generator.ReadStageInfo(GlobalManager.ReadStageInfo(3, false));
		Assert.Equal(StageType.convoy, generator.type);
		Assert.Equal(new Vector3(-36, 0, -6), player.transform.position);
		Assert.Equal(5, generator.staticObjects.Length);
		Assert.Null(generator.staticObjects[2]);
		// Four children for five entries, since the empty entry makes none.
		Assert.Equal(4, generator.transform.childCount);
		StaticProperty first = generator.staticObjects[0];
		Assert.True(first.tr.parent == generator.transform && first.tr.position == new Vector3(-40, 0, -10) && first.health == 300);
		Assert.True(first.tr.forward == Vector3.right);
		Assert.True(generator.staticObjects[4].tr.position == new Vector3(40, 0, -10) && generator.staticObjects[4].health == 100);
		Assert.Equal(4, generator.refreshPos.Length);
		Assert.True(generator.doors[0].active && !generator.doors[1].active && generator.stops[0].active && !generator.stops[1].active);
		Assert.False(generator.hasBoundary);

		// The collection stage replaces every child and sets the boundary.
		generator.ReadStageInfo(GlobalManager.ReadStageInfo(4, false));
		Assert.Equal(0, generator.transform.childCount);
		// Reading a new stage destroys the old objects, which Unity's == then reports as null.
		Assert.True(first.tr == null && generator.staticObjects.Length == 0);
		Assert.True(generator.hasBoundary);
		Assert.Equal(new Vector4(-40, 30, 40, -30), generator.boundary);
	}

	[Fact]
	public void FPSDisplayShowsTheSmoothedFrameTime()
	{
		GUIText text = new GameObject("FPS").AddComponent<GUIText>();
		text.gameObject.AddComponent<FPSDisplay>();
		Engine.Run(3f);
		// 1000 / 60 rounds to 16.7 ms.
		Assert.Equal("16.7 ms 60 fps", text.text);
	}

	[Fact]
	public void MeshAndTextureHelpersBuildWhatTheySay()
	{
		Screen.width = 1600;
		GameObject indicator = null;
		Engine.BuildScene(() =>
		{
			indicator = new GameObject("Indicator");
			indicator.AddComponent<MeshFilter>();
			indicator.AddComponent<MeshRenderer>();
			indicator.AddComponent<GenMesh>().size = 1;
		});
		MeshFilter filter = indicator.GetComponent<MeshFilter>();
		MeshRenderer renderer = indicator.GetComponent<MeshRenderer>();
		Assert.False(renderer.enabled);
		Assert.Equal(new[] { new Vector3(-2, 0, -2), new Vector3(-2, 0, 2), new Vector3(2, 0, 2), new Vector3(2, 0, -2) }, filter.mesh.vertices);
		Assert.Equal(new[] { 0, 1, 2, 2, 3, 0 }, filter.mesh.triangles);

		indicator.AddComponent<ReadMeshValue>();
		GenTexture gen = indicator.AddComponent<GenTexture>();
		Engine.Frame();
		Assert.True(gen.texture.width == 1025 && gen.texture.height == 1025);
		// ReadMeshValue logs each vertex in Vector3's one-decimal text form.
		Assert.Equal(new[] { "(-2.0, 0.0, -2.0)", "(-2.0, 0.0, 2.0)", "(2.0, 0.0, 2.0)", "(2.0, 0.0, -2.0)" }, Debug.logs);
	}
}
