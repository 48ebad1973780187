/*
 * Drives the menu scene built by MenuScene with clicks, drags and the back key, then checks which
 * menus are open or enabled, what PlayerPrefs holds and what the audio sources do. Most tests go
 * in through MenuScene.Enter, so the main menu already takes input. A click is a press, held
 * frames and a release, and Engine.Run lets slides and fades finish before the next input. The
 * Android test checks the bridge calls recorded by AndroidCalls.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Main button 4 opens the options, and one second lets them come in before they are clicked.
	/// </summary>
	private static MenuScene OpenOptions()
	{
		MenuScene scene = MenuScene.Enter();
		MenuScene.Click(scene.main, 4);
		Engine.Run(1f);
		return scene;
	}

	[Fact]
	public void EnteringReadsTheDataAnimatesTheTitleSlidesTheMainMenuInThenPlaysTheMusic()
	{
		MenuScene scene = MenuScene.Load();
		// After 0.1 s the main menu is active but still at x 0.5. By 3 s in total it has slid to
		// the origin and the music has started at volume 0.4.
		Engine.Run(0.1f);
		Assert.Equal(7, GlobalManager.playerAttribute.Count);
		Assert.True(GlobalManager.firstOpenGame && PlayerPrefs.HasKey("_FIRST_OPEN_GAME"));
		Assert.True(scene.main.gameObject.active);
		Assert.Equal(new Vector3(0.5f, 0f, 0f), scene.main.transform.position);
		Assert.True(scene.title.titleBackground.enabled && !scene.title.titleHole.enabled);
		Assert.False(scene.ui.backgroundMusic.isPlaying);

		Engine.Run(2.9f);
		BackgroundTitleController title = scene.title;
		foreach (GUITexture part in new[] { title.titleBackground, title.titleBottom, title.titleTop, title.titleHole })
			Assert.True(part.enabled && part.transform.localScale == Vector3.zero);
		Assert.Same(title.gunClip, scene.ui.enterSound.clip);
		Assert.Equal(Vector3.zero, scene.main.transform.position);
		Assert.True(scene.ui.backgroundMusic.isPlaying);
		Assert.Equal(0.4f, scene.ui.backgroundMusic.volume);
	}

	[Fact]
	public void EscapeOpensTheQuitDialogCancelOrEscapeCloseItAndConfirmFadesOutAndQuits()
	{
		MenuScene scene = MenuScene.Enter();
		// The first Escape opens the quit dialog and disables the main menu, and the pair that
		// follows shows Escape both opens and closes it.
		MenuScene.Escape();
		Assert.True(scene.quit.gameObject.active && !scene.main.enabled);
		MenuScene.Click(scene.quit, 2);
		Assert.True(!scene.quit.gameObject.active && scene.main.enabled);
		MenuScene.Escape();
		MenuScene.Escape();
		Assert.True(!scene.quit.gameObject.active && scene.main.enabled);

		MenuScene.Escape();
		// Button 0 confirms: the interlude texture shows with input blocked, and the quit comes
		// only after half a second.
		MenuScene.Click(scene.quit, 0);
		Assert.True(scene.ui.interludeGUITexture.enabled && !scene.ui.canTouchButton);
		Assert.False(Application.quitCalled);
		Engine.Run(0.5f);
		Assert.True(Application.quitCalled);
		PlayerPrefs.path = PlayerPrefs.path; // read back what the quit wrote
		Assert.Equal(1, PlayerPrefs.GetInt("_FIRST_OPEN_GAME", 0));
	}

	[Fact]
	public void OptionsToggleAutoAimSetTheVolumesByDraggingAndCloseToTheMainMenu()
	{
		MenuScene scene = OpenOptions();
		Assert.True(scene.options.gameObject.active && !scene.main.enabled);
		GUITexture check = scene.options.buttons[1].buttonGUITexture;
		MenuScene.Click(scene.options, 1);
		Assert.True(!GlobalManager.autoAim && !check.enabled && PlayerPrefs.GetInt("_AUTO_AIM", 1) == 0);
		MenuScene.Click(scene.options, 1);
		Assert.True(GlobalManager.autoAim && check.enabled && PlayerPrefs.GetInt("_AUTO_AIM", 0) == 1);

		// The tracks answer 40 px beyond each end; the value runs along the track itself.
		Rect music = MenuScene.RectOf(scene.options, 2);
		// A point a quarter along the inner track stores 25 and sets the music source to 0.25.
		// Three quarters along the sound track stores 75.
		MenuScene.Drag(MenuScene.Centre(scene.options, 2), new Vector2(music.x + 40f + (music.width - 80f) * 0.25f, music.y + 5f));
		Assert.Equal(25f, PlayerPrefs.GetFloat("_MUSIC_VOLUME", 0f));
		Assert.Equal(0.25f, scene.ui.backgroundMusic.volume);
		Rect se = MenuScene.RectOf(scene.options, 3);
		MenuScene.Drag(MenuScene.Centre(scene.options, 3), new Vector2(se.x + 40f + (se.width - 80f) * 0.75f, se.y + 5f));
		Assert.Equal(75f, PlayerPrefs.GetFloat("_SE_VOLUME", 0f));
		foreach (AudioSource sound in new[] { scene.ui.buttonSound, scene.ui.enterSound, scene.ui.slashSound })
			Assert.Equal(0.75f, sound.volume);
		// The sound drag leaves the music value at 25.
		Assert.Equal(25f, GlobalManager.musicVolume);

		MenuScene.Click(scene.options, 0);
		Assert.True(!scene.options.gameObject.active && scene.main.enabled);
	}

	[Fact]
	public void HelpPagesSlideByNextAndPreviousWithTheEndsGreyedAndCloseBackToOptions()
	{
		MenuScene scene = OpenOptions();
		MenuScene.Click(scene.options, 6);
		Assert.True(scene.help.gameObject.active && !scene.options.enabled);
		Engine.Run(1f);
		TutorialSlider pages = scene.help.tutorialSlider;
		// Previous on the first page neither moves nor slides, and next on page 1 is likewise
		// ignored, so the help has two pages.
		MenuScene.Click(scene.help, 0);
		Assert.True(pages.curPage == 0 && !pages.isSliding);

		MenuScene.Click(scene.help, 1);
		Assert.True(pages.curPage == 1 && pages.isSliding);
		Engine.Run(1f);
		// Each page is one unit wide, so page 1 sits at local x -1.
		Assert.Equal(new Vector3(-1f, 0f, 0f), pages.transform.localPosition);
		MenuScene.Click(scene.help, 1);
		Assert.True(pages.curPage == 1 && !pages.isSliding);
		MenuScene.Click(scene.help, 0);
		Engine.Run(1f);
		Assert.Equal(Vector3.zero, pages.transform.localPosition);

		MenuScene.Click(scene.help, 2);
		Assert.True(!scene.help.gameObject.active && scene.options.enabled);
	}

	[Fact]
	public void CreditsOpenFromOptionsAndCloseBackToThem()
	{
		MenuScene scene = OpenOptions();
		MenuScene.Click(scene.options, 7);
		Assert.True(scene.credits.gameObject.active && !scene.options.enabled);
		Engine.Run(1f);
		MenuScene.Click(scene.credits, 0);
		Assert.True(!scene.credits.gameObject.active && scene.options.enabled);
	}

	[Fact]
	public void TheBackKeyLeadsFromOffersLevelsAndOptionsToTheMainMenuAndFromHelpAndCreditsToOptions()
	{
		// With stage 4 open the limited offer pops up once the menu is in.
		PlayerPrefs.SetInt("_STAGE_LEVEL_3", 0);
		MenuScene scene = MenuScene.Enter();
		Assert.True(scene.limited.gameObject.active && !scene.main.enabled);
		Engine.Run(1f);
		MenuScene.Escape();
		Assert.True(!scene.limited.gameObject.active && scene.main.enabled);

		MenuScene.Click(scene.main, 0);
		// Two seconds cover the level menu's transition. After it, the main menu's object is
		// inactive, not just disabled.
		Engine.Run(2f);
		Assert.True(scene.level.gameObject.active && !scene.main.gameObject.active);
		MenuScene.Escape();
		Engine.Run(2f);
		Assert.True(!scene.level.gameObject.active && scene.main.gameObject.active);

		MenuScene.Click(scene.main, 4);
		Engine.Run(1f);
		// Options buttons 6 and 7 open help and credits. Escape from either leads back to the
		// options, and one more Escape leads to the main menu.
		foreach (int page in new[] { 6, 7 })
		{
			MenuScene.Click(scene.options, page);
			Engine.Run(1f);
			MenuScene.Escape();
			Assert.True(!scene.help.gameObject.active && !scene.credits.gameObject.active && scene.options.enabled);
		}
		MenuScene.Escape();
		Assert.True(!scene.options.gameObject.active && scene.main.enabled);
	}

	[Fact]
	public void OnAndroidTheMenuWaitsOutTheFakeLoadingAndMoreGamesAndRateReachTheBridge()
	{
		Application.platform = RuntimePlatform.Android;
		System.Collections.Generic.List<string> calls = AndroidCalls();
		MenuScene scene = MenuScene.Load();
		// At 4.9 s the main menu is still hidden behind the fake loading, and by 7.9 s the bridge
		// has been told to hide it.
		Engine.Run(4.9f);
		Assert.False(scene.main.gameObject.active);
		Assert.DoesNotContain("internalHideFakeLoading", calls);
		Engine.Run(3f);
		Assert.Contains("internalHideFakeLoading", calls);
		Assert.True(scene.main.enabled);
		calls.Clear();
		foreach (int button in new[] { 2, 5 })
		{
			scene.ui.buttonSound.Stop();
			MenuScene.Click(scene.main, button);
			Assert.True(scene.ui.buttonSound.isPlaying && scene.main.enabled);
		}
		MenuScene.Escape();
		scene.ui.buttonSound.Stop();
		MenuScene.Click(scene.quit, 1);
		Assert.True(scene.ui.buttonSound.isPlaying && scene.quit.gameObject.active);
		Assert.False(Application.quitCalled);
		Assert.Empty(Application.openedURLs);
		// The calls follow the clicks in order: main button 2 and the quit dialog's button 1 both
		// ask for more games, main button 5 asks for the market, and the Escape between them asks
		// twice whether a full-screen ad is ready. None of them opens a URL or quits.
		Assert.Equal(new[] { "internalMoreGames", "internalDirectToMarket", "internalIsFullScreenSmallReady",
			"internalIsFullScreenSmallReady", "internalMoreGames" }, calls);
	}

	[Fact]
	public void AClickOnAButtonsEdgeOrReleasedAfterDraggingOffItDoesNothing()
	{
		MenuScene scene = MenuScene.Enter();
		Rect options = MenuScene.RectOf(scene.main, 4);
		// A press on the left edge itself misses, and so does a drag that leaves the button by 30
		// px before release. The scale staying zero shows no press animation is left behind.
		MenuScene.Click(new Vector2(options.x, options.y + options.height / 2f));
		MenuScene.Drag(MenuScene.Centre(scene.main, 4), new Vector2(options.x - 30f, options.y));
		Assert.False(scene.options.gameObject.active);
		Assert.False(scene.ui.buttonSound.isPlaying);
		Assert.Equal(Vector3.zero, scene.main.buttons[4].buttonGUITexture.transform.localScale);
	}

	[Fact]
	public void NoButtonAnswersWhileAFadeRuns()
	{
		MenuScene scene = MenuScene.Enter();
		// Button 0 starts the fade to the level menu and blocks input, so the options click is
		// dropped.
		MenuScene.Click(scene.main, 0);
		Assert.False(scene.ui.canTouchButton);
		MenuScene.Click(scene.main, 4);
		Engine.Run(2f);
		Assert.True(scene.level.gameObject.active && !scene.options.gameObject.active);
	}

	[Fact]
	public void TheVolumeStaysWithinZeroAndAHundred()
	{
		MenuScene scene = OpenOptions();
		Rect music = MenuScene.RectOf(scene.options, 2);
		// A drag 100 px past the right end clamps the music to 100 (volume 1), and 100 px before
		// the left end clamps the sound to 0.
		MenuScene.Drag(MenuScene.Centre(scene.options, 2), new Vector2(music.x + music.width + 100f, music.y));
		Assert.Equal(100f, GlobalManager.musicVolume);
		Assert.Equal(1f, scene.ui.backgroundMusic.volume);
		Rect se = MenuScene.RectOf(scene.options, 3);
		MenuScene.Drag(MenuScene.Centre(scene.options, 3), new Vector2(se.x - 100f, se.y));
		Assert.Equal(0f, GlobalManager.seVolume);
		Assert.Equal(0f, scene.ui.buttonSound.volume);
	}
}
