/*
 * Checks the pooling done through Spawner's static calls. A scene holding one Spawner fills a
 * cache of two copies of a prefab, and Spawn activates those copies at the given pose. Destory,
 * once a frame has run, deactivates a pooled copy and keeps it for the next Spawn, but really
 * destroys an object that no pool handed out.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SpawnerTests : GameTest
{
	[Fact]
	public void SpawnHandsOutPooledCopiesAndDestoryTakesThemBack()
	{
		GameObject prefab = Engine.BuildPrefab(() => new GameObject("Bullet"));
		Engine.BuildScene(() =>
		{
			Spawner spawner = new GameObject("Spawner").AddComponent<Spawner>();
			spawner.caches = new[] { new ObjectCache { prefab = prefab, cacheSize = 2 } };
		});
		// The cache is filled when the scene is built, so both copies exist before any Spawn call.
		Assert.Equal(2, Spawner.GetCacheAmount(prefab));

		GameObject first = Spawner.Spawn(prefab, new Vector3(1, 0, 2));
		GameObject second = Spawner.Spawn(prefab, Vector3.zero, Quaternion.Euler(0, 90, 0));
		Assert.True(first.active && second.active);
		Assert.NotSame(first, second);
		Assert.Equal(new Vector3(1, 0, 2), first.transform.position);

		Spawner.Destory(first);
		// One frame is run before checking, so the copy is examined after the engine has handled
		// the Destory call.
		Engine.Frame();
		Assert.True(first != null && !first.active);
		// The copy just taken back is the one the next Spawn hands out.
		Assert.Same(first, Spawner.Spawn(prefab, Vector3.zero));

		// The pool never grows: with both copies out, a spawn hands out one of them again.
		HashSet<GameObject> handedOut = new HashSet<GameObject> { first, second };
		Assert.Contains(Spawner.Spawn(prefab, Vector3.zero), handedOut);

		// What no pool handed out is really destroyed.
		GameObject stray = new GameObject("Stray");
		Spawner.Destory(stray);
		Engine.Frame();
		// Unity's overloaded == reports a destroyed object as null, so this proves real
		// destruction, while first != null above showed that the pooled copy lived on.
		Assert.True(stray == null);
	}
}
