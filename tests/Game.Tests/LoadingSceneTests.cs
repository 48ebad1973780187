/*
 * Checks the loading scene "UI": a registered builder makes its object and three dots, the scene
 * is loaded and the engine clock is stepped. The dots light one by one. The next scene asked for
 * is "kitchen" after about two seconds on a first launch, or "newUI" at once when
 * GlobalManager.loadKitchen is false.
 */
using UnityEngine;
using Xunit;

public class LoadingSceneTests : GameTest
{
	/// <summary>
	/// The loading scene "UI": EmptySceneStartGame with its own GUITexture and three dots.
	/// </summary>
	internal static GUITexture[] Build()
	{
		GameObject loading = new GameObject("Loading");
		loading.AddComponent<GUITexture>();
		EmptySceneStartGame start = loading.AddComponent<EmptySceneStartGame>();
		// The dots are assigned inside the scene builder, right after AddComponent, so they are in
		// place before any frame runs.
		start.dot = new GUITexture[3];
		for (int i = 0; i < 3; ++i)
			start.dot[i] = new GameObject("dot" + i).AddComponent<GUITexture>();
		return start.dot;
	}

	[Fact]
	public void FirstLaunchBlinksTheDotsThenAsksForTheGameSceneAfterTwoSeconds()
	{
		GUITexture[] dots = null;
		Engine.RegisterScene("UI", () => dots = Build());
		Application.LoadLevel("UI");
		Engine.Frame();
		Engine.Frame();
		Assert.False(dots[0].enabled);

		// The dots light up at 0.55 s (dot 0) and 1.05 s (dot 1). At 1.85 s nothing else is
		// loaded, and by 2.15 s "kitchen" is.
		Engine.Run(0.55f);
		Assert.True(dots[0].enabled && !dots[1].enabled);
		Engine.Run(0.5f);
		Assert.True(dots[1].enabled && !dots[2].enabled);
		Engine.Run(0.8f);
		Assert.Equal(new[] { "UI" }, Engine.loadedScenes);

		Engine.Run(0.3f);
		Assert.Equal(new[] { "UI", "kitchen" }, Engine.loadedScenes);
		Assert.False(GlobalManager.loadKitchen);
		Assert.True(GlobalManager.inMainGame);
	}

	[Fact]
	public void ComingBackFromAStageAsksForTheMenuSceneAtOnce()
	{
		GlobalManager.loadKitchen = false;
		Engine.RegisterScene("UI", () => Build());
		Application.LoadLevel("UI");
		Engine.Run(0.1f);
		Assert.Equal(new[] { "UI", "newUI" }, Engine.loadedScenes);
		Assert.False(GlobalManager.inMainGame);
	}
}
