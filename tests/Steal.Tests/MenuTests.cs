// Menus and settings (splash, main menu, sound settings, remove ads, level pack select, level selection,
// edit controls) driven through the host's menu scenes, then the rules they rest on:
// EditControlsView touch areas, LevelPackController.
using System.Collections.Generic;
using steal.audio;
using steal.game;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test restarts the game with empty PlayerPrefs, so menu pages, sound settings and control
/// layouts start from their defaults.
/// </summary>
public class MenuTests : GameTest
{
	/// <summary>
	/// Looked up on every access, so after Host.Start it finds the SoundManager of the restarted
	/// game, not the old one.
	/// </summary>
	static SoundManager Sm { get { return Object.FindObjectOfType<SoundManager>(); } }
	static float Alpha(string panel) { return Get<UIPanel>(panel).alpha; }
	static bool ButtonOn(string name) { return Get<UIButton>(name).enabled; }
	static void Near(float expected, float actual, float tolerance = 0.001f) { Assert.InRange(actual, expected - tolerance, expected + tolerance); }

	// ---- menus -----------------------------------------------------------------------------------

	[Fact]
	public void Splash_FadesPanelsInTurnWithInputOffThenSkipsOnSecondVisit()
	{
		// With splash true the splash is not marked finished, so it plays. The first panel is
		// fading in after 30 frames, the second after 75 more, the background is gone after 80
		// more, and clicks are not delivered until then.
		Start(splash: true);
		Frames(30);
		Assert.True(Alpha("splashFirst") > 0 && Alpha("splashSecond") == 0 && Alpha("splashBackground") == 1);
		Assert.Contains("not delivered", Run("click optionsBtn"));
		Frames(75);
		Assert.True(Alpha("splashFirst") == 0 && Alpha("splashSecond") > 0);
		Assert.Contains("not delivered", Run("click optionsBtn"));
		Frames(80);
		Assert.Equal(0, Alpha("splashBackground"));
		Assert.Equal("clicked optionsBtn", Run("click optionsBtn"));

		// Loading the menu again in the same game does not replay the splash.
		Run("load mainMenu", "frames 1");
		Assert.False(Find("splashFirst").activeSelf);
		Assert.Equal("clicked optionsBtn", Run("click optionsBtn"));
		NoErrors();
	}

	[Fact]
	public void MainMenu_PanelsStackPlayTutorialEditControlsAndQuit()
	{
		Start();
		// The page is set before the menu's first frame, and the menu resets it to 0 during that
		// frame.
		PlayerPrefs.SetInt("level_select_page", 2);
		Frames(1);
		Assert.Equal(0, PlayerPrefs.GetInt("level_select_page", -1));
		AudioSource music = Sm.GetComponent<AudioSource>();
		Assert.True(music.clip.name == "menu" && music.isPlaying);

		// Opening options and going back each cross-fade the panels over 20 frames.
		Run("click optionsBtn", "frames 20");
		Assert.True(Alpha("Options") == 1 && Alpha("mainItems") == 0);
		Press(KeyCode.Escape);
		Frames(20);
		Assert.True(Alpha("Options") == 0 && Alpha("mainItems") == 1);
		Run("click creditsBtn", "frames 20");
		Assert.Equal(1, Alpha("Credits"));
		Run("click IOS_creditsBackBtn", "frames 20");
		Assert.True(Alpha("Credits") == 0 && Alpha("mainItems") == 1);
		// Escape on the bare main menu asks to quit and saves the music volume on the way out.
		Assert.False(Engine.quitRequested);
		Press(KeyCode.Escape);
		Assert.True(Engine.quitRequested && PlayerPrefs.HasKey("music_volume"));

		// Each button is tried from a fresh Start, because each one leaves the menu; the 40 frames
		// let the fade and the load finish.
		foreach (var (button, scene) in new[] { ("playBtn", "levelPackSelect"), ("tutorialBtn", "Tutorial"), ("editControlsBtn", "EditControls") })
		{
			Start();
			Run("frames 1", "click " + button, "frames 40");
			Assert.Equal(scene, Application.loadedLevelName);
		}
		NoErrors();
	}

	[Fact]
	public void SoundSettings_MuteRestoresVolumesMusicIsCappedAndSavedForTheNextStart()
	{
		Start();
		Frames(1);
		SoundManager sm = Sm;
		AudioSource music = sm.GetComponent<AudioSource>();
		// Music plays at maxMusicVolume times the setting, so a slider value of 0.5 gives 0.5 ×
		// maxMusicVolume on the source.
		Assert.True(sm.soundVolume == 1 && sm.musicVolume == 1);  // no saved settings
		Near(sm.maxMusicVolume, music.volume);
		Run("click optionsBtn", "frames 20", "slider musicVolume 0.5", "slider soundFxVolume 0.3");
		Near(0.5f * sm.maxMusicVolume, music.volume);
		Near(0.3f, sm.soundVolume);

		// Muting sound effects sets the volume and its slider to 0; unmuting brings back the
		// earlier 0.3.
		Run("click soundFxToggle");
		Assert.True(sm.isSoundFxMuted && sm.soundVolume == 0 && Get<UISlider>("soundFxVolume").value == 0);
		Run("click soundFxToggle");
		Assert.True(!sm.isSoundFxMuted && sm.soundVolume == 0.3f);
		Run("click musicFxToggle");
		Assert.True(sm.isMusicMuted && music.volume == 0);
		Run("click musicFxToggle");
		Assert.False(sm.isMusicMuted);
		Near(0.5f, sm.musicVolume);
		Near(0.5f * sm.maxMusicVolume, music.volume);
		Run("click musicFxToggle", "pause", "resume", "click musicFxToggle");  // muted while the app was away
		Near(0.5f, sm.musicVolume);
		Run("click IOS_optionBackBtn", "frames 20");  // closing the options saves

		Host.Start("mainMenu");  // the same PlayerPrefs
		Frames(1);
		Near(0.5f, Sm.musicVolume);
		Near(0.3f, Sm.soundVolume);
		Near(0.5f, Get<UISlider>("musicVolume").value);
		Near(0.3f, Get<UISlider>("soundFxVolume").value);

		// Saved while muted: the next start is muted, and unmuting gives the levels back.
		Run("click optionsBtn", "frames 20", "click soundFxToggle", "click musicFxToggle", "click IOS_optionBackBtn", "frames 20");
		Host.Start("mainMenu");
		Frames(1);
		// Settings saved while muted come back muted with both volumes at 0, yet unmuting still
		// restores 0.3 and 0.5.
		Assert.True(Sm.isSoundFxMuted && Sm.isMusicMuted && Sm.soundVolume == 0 && Sm.musicVolume == 0);
		Run("click optionsBtn", "frames 20", "click soundFxToggle", "click musicFxToggle");
		Near(0.3f, Sm.soundVolume);
		Near(0.5f, Sm.musicVolume);
		NoErrors();
	}

	[Fact]
	public void RemoveAds_UnpaidPurchaseAnsweredOncePerRequestKeepsAds()
	{
		Start();
		Frames(1);
		IAPManager iap = Object.FindObjectOfType<IAPManager>();
		var answers = new List<bool>();
		// Records every answer the store gives, so the test can check that each request gets
		// exactly one.
		iap.onRemoveAdsPurchased += answers.Add;
		Run("click unlockFullGameBtn");
		// Both unlock buttons are turned off while the request is pending and back on within 5
		// frames; the single false answer leaves ads and interstitials on.
		Assert.False(ButtonOn("unlockFullGameBtn") || ButtonOn("unlockFullGameBtn3"));
		Frames(5);
		Assert.True(ButtonOn("unlockFullGameBtn") && ButtonOn("unlockFullGameBtn3") && Find("unlockFullGameBtn").activeSelf);
		Assert.Equal(new[] { false }, answers);
		Assert.True(iap.isInitialized && iap.areAdsEnabled() && AdManager.showInterstitials);
		Run("click unlockFullGameBtn", "frames 5");  // the store is set up once
		Assert.Equal(new[] { false, false }, answers);
		Assert.True(iap.areAdsEnabled());
		NoErrors();
	}

	[Fact]
	public void LevelPackSelect_PackLoadsLevelSelectBackAndEscapeLoadMenu()
	{
		Start("levelPackSelect");
		Frames(1);
		// Without a purchase, the remove-ads button is shown.
		Assert.True(Find("removeAdsBtn").activeSelf);
		Run("click pack1Btn", "frames 2");
		Assert.Equal("levelSelect_1", Application.loadedLevelName);

		Start("levelPackSelect");
		Run("frames 1", "click packBack", "frames 2");
		Assert.Equal("mainMenu", Application.loadedLevelName);
		Start("levelPackSelect");
		Frames(1);
		Press(KeyCode.Escape);
		Frames(5);
		Assert.Equal("mainMenu", Application.loadedLevelName);
		Assert.False(Logged("Application.Quit"));  // the menu never sees the release

		Start("levelPackSelect");
		// The remove_ads purchase is marked as owned in the store's inventory, so clicking the
		// button hides it.
		AndroidInAppPurchaseManager.instance.inventory.AddPurchasedForTest("remove_ads");
		Run("frames 1", "click removeAdsBtn", "frames 5");
		Assert.False(Find("removeAdsBtn").activeSelf);
		NoErrors();
	}

	[Fact]
	public void LevelSelection_LabelsLockingPagesLoadingAndBack()
	{
		Start("levelSelect_1");
		// The prefs are set and then the scene is reloaded, so the labels read them: 2 stars shows
		// as "**", and level2, with nothing saved, shows "-" and "$0".
		PlayerPrefs.SetInt("level1:stars", 2);
		PlayerPrefs.SetInt("level1:highscore", 1200);
		Run("load levelSelect_1", "frames 1");
		Assert.Equal(new[] { "**", "$1200", "-", "$0" }, new[] { Text("stars_level1"), Text("highscore_level1"), Text("stars_level2"), Text("highscore_level2") });
		Assert.True(Alpha("Page0") == 1 && Alpha("Page1") == 0);

		// Page 1 is locked at this point: its unlock popup is shown, and clicks on its level
		// buttons are not delivered.
		Run("click nextBtn0");
		Assert.True(Alpha("Page0") == 0 && Alpha("Page1") == 1 && Alpha("unlockLevelsPopup") == 1);
		Assert.Contains("not delivered", Run("click levelBtn_level3"));
		Run("click prevBtn1");
		Assert.True(Alpha("Page0") == 1 && Alpha("unlockLevelsPopup") == 0);
		Run("click levelBtn_level2", "frames 10");
		Assert.Equal("levelSelect_1", Application.loadedLevelName);  // the page and the loading text fade first
		Frames(30);
		Assert.Equal("level2", Application.loadedLevelName);

		// Giving level2 a highscore unlocks page 1, and a saved page of 1 makes the screen open on
		// that page with level3's button clickable.
		PlayerPrefs.SetInt("level2:highscore", 300);
		PlayerPrefs.SetInt("level_select_page", 1);
		Run("load levelSelect_1", "frames 1");
		Assert.True(Alpha("Page1") == 1 && Alpha("unlockLevelsPopup") == 0 && Get<Collider>("levelBtn_level3").enabled);
		// Escape on the level select returns to the pack select.
		Press(KeyCode.Escape);
		Frames(20);
		Assert.Equal("levelPackSelect", Application.loadedLevelName);
		NoErrors();
	}

	[Fact]
	public void EditControls_DragResetAndBackSaveTheLayoutTheLevelUses()
	{
		Start("EditControls");
		Frames(1);
		EditableButton jump = Get<EditableButton>("jumpBtn");
		Run("drag leftBtn -138 200", "frames 1");  // above the jump button
		Assert.NotEqual(EditControlsView.LEFT_BTN_DEFAULT_LOCALPOS, Find("leftBtn").transform.localPosition);
		// With the left button above it, the jump button's touch area stops short instead of
		// reaching 200 pixels.
		Assert.True(jump.areaRect.height < 200, "jump area " + jump.areaRect);
		Run("click resetControlsBtn", "frames 1");
		Near(EditControlsView.LEFT_BTN_DEFAULT_LOCALPOS, Find("leftBtn").transform.localPosition);
		Assert.Equal(Screen.height - 40, jump.areaRect.height);

		Run("drag jumpBtn 48 24", "frames 1");  // 240 pixels a world unit
		Vector3 moved = Find("jumpBtn").transform.localPosition;
		// The 48 and 24 pixel drag moves the button by 48/240 = 0.2 and 24/240 = 0.1 world units.
		Near(EditControlsView.JUMP_BTN_DEFAULT_LOCALPOS + new Vector3(0.2f, 0.1f, 0), moved);
		Rect area = jump.areaRect;
		Run("click backToMenuBtn", "frames 1");
		Assert.Equal("mainMenu", Application.loadedLevelName);
		// Going back to the menu saves the jump button's position and touch area under the JUMP
		// key.
		Near(moved, StorageUtil.GetVector3("JUMP"));
		Assert.Equal(area, StorageUtil.GetRect("JUMP"));

		// The level places the touch jump button at the saved position, and the untouched left
		// button at its default.
		Run("load level1", "frames 1");
		Near(moved, Find("touchJump").transform.localPosition);
		Near(EditControlsView.LEFT_BTN_DEFAULT_LOCALPOS, Find("touchLeft").transform.localPosition);
		NoErrors();
	}

	// ---- rules -----------------------------------------------------------------------------------

	[Fact]
	public void EditControls_AreaStretchesToLimitsAndStopsHalfwayOrAtOverlappingNeighbour()
	{
		Start("EditControls");
		Frames(1);
		EditableButton jump = Get<EditableButton>("jumpBtn"), left = Get<EditableButton>("leftBtn");
		Assert.True(jump.areaRect.y == Screen.height - 40 && jump.areaRect.height == Screen.height - 40);  // up to top - 40, down to 0

		Run("drag leftBtn -138 200", "frames 1");  // above the jump button with a gap
		// Here areaRect.y is the top of an area and y minus height is its bottom. With a gap
		// between the buttons, the two areas meet halfway: jump's area runs from the midpoint down
		// to 0, and left's runs from the midpoint up to the top limit.
		float half = (jump.rectBounds.yMax + left.rectBounds.yMin) / 2;
		Near(half, jump.areaRect.y, 2);
		Assert.Equal(jump.areaRect.y, jump.areaRect.height);
		Near(half, left.areaRect.y - left.areaRect.height, 2);
		Assert.Equal(Screen.height - 40, left.areaRect.y);

		// Once the buttons overlap, each area stops at the other button's edge instead of the
		// midpoint.
		Run("drag leftBtn 0 -160", "frames 1");  // overlapping the jump button's top
		Near(jump.rectBounds.yMax, jump.areaRect.y, 1);
		Near(left.rectBounds.yMin, left.areaRect.y - left.areaRect.height, 1);
	}

	[Fact]
	public void LevelPackController_LockingNextLevelAndPages()
	{
		Start("levelSelect_1");
		LevelPackController lpc = Object.FindObjectOfType<LevelPackController>();
		// Set 0 starts open and set 1 locked; unlockAll overrides the lock only while it is set.
		Assert.False(lpc.IsLevelSetLocked(0));
		Assert.True(lpc.IsLevelSetLocked(1));
		lpc.unlockAll = true;
		Assert.False(lpc.IsLevelSetLocked(1));
		lpc.unlockAll = false;
		Assert.Equal("level2", lpc.GetNextLevel("level1"));
		Assert.Equal("level1", lpc.GetNextLevel("level2"));  // end of an unfinished set: back to its first
		Assert.Equal("level1", lpc.GetNextLevel("Tutorial"));
		// level3 is on page 1, and an unknown scene gives -1.
		Assert.Equal(1, lpc.GetLevelPageByScene("level3"));
		Assert.Equal(-1, lpc.GetLevelPageByScene("nowhere"));

		// A highscore for level1 alone leaves set 1 locked; it opens once level2 also has one.
		PlayerPrefs.SetInt("level1:highscore", 100);
		Assert.True(lpc.IsLevelSetLocked(1));
		PlayerPrefs.SetInt("level2:highscore", 100);
		Assert.False(lpc.IsLevelSetLocked(1));
		Assert.Equal("level3", lpc.GetNextLevel("level2"));  // end of a finished set: the next set
		PlayerPrefs.SetInt("level3:highscore", 100);
		Assert.Equal("level1", lpc.GetNextLevel("level3"));  // the very end: the pack's first level
	}
}
