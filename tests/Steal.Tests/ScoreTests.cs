// Level exit and score, end-screen actions, rate prompt, ads, analytics, and the
// GameScore rules they rest on, driven through the host's scenes.
using System;
using System.Linq;
using UnityEngine;
using steal.game;
using Xunit;

public class ScoreTests : GameTest
{
	static LevelScoreSettings Settings { get { return Get<LevelConfig>("LevelConfig").scoreSettings; } }
	static float Fill(int star) { return Get<UISprite>("star" + star).fillAmount; }

	/// <summary>The level, with its player spawned.</summary>
	static void Play(string scene)
	{
		Start(scene);
		Frames(10);
	}

	/// <summary>From the main menu through the pack and level selection into level2 (menu singletons on).</summary>
	static void PlayFromMenu()
	{
		Start();
		Run("frames 20", "click playBtn", "frames 20", "click pack1Btn", "frames 2", "click levelBtn_level2", "frames 40");
		Assert.True(Level.levelStarted);
	}

	/// <summary>The walk from the spawnpoint over both loot items ($1000) into level2's exit takes about 2.15 s.</summary>
	const float Walk = 2.15f;

	/// <summary>Waits until the level has run about `seconds` less the walk, then walks right into the exit.</summary>
	static void ReachExit(float seconds = 0)
	{
		Frames(Math.Max(0, (int)((seconds - Walk - Level.levelRuntime) * 30)));
		Run("key RightArrow down");
		for (int i = 0; i < 150 && !Level.levelPassed; i++) Frames(1);
		Run("key RightArrow up");
		Assert.True(Level.levelPassed);
	}

	/// <summary>Takes the bazooka, runs into WallLeft and fires at it: the blast kills the player. Waits out the
	/// respawn (or game over) delay.</summary>
	static void Die()
	{
		Blast("bazooka");
		Assert.False(Find("Player(Clone)").activeSelf);
		Frames(65);
	}

	// ---- level end -------------------------------------------------------------------------------

	[Fact]
	public void LevelExit_FreezesLevel_ShowsScoreAndStars_SavesHighscore()
	{
		Play("level2");
		ReachExit(20.3f);

		Assert.Equal(0f, Time.timeScale);
		Assert.True(Shown("LevelEnd"));
		Assert.Equal("Well done!", Text("endMessage"));
		Assert.Equal(new[] { "$1000", "00:20", "$11500", "$12500" }, new[] { "lootLabel", "timeLabel", "bonusLabel", "totalLabel" }.Select(Text));
		Assert.True(Shown("highscoreFlash"));
		Assert.Equal(12500, PlayerPrefs.GetInt("level2:highscore"));
		Assert.Equal(1, PlayerPrefs.GetInt("level2:stars"));

		// The star fills in real time while the level stays frozen; only one star is earned.
		var fills = Enumerable.Range(0, 40).Select(i => { Frames(1); return Fill(1); }).ToList();
		Assert.Equal(0f, fills[0]);
		Assert.Contains(fills, f => f > 0 && f < 1);
		Assert.Equal(new[] { 1f, 0f, 0f }, new[] { Fill(1), Fill(2), Fill(3) });
		Assert.Equal(0f, Time.timeScale);

		// Retry clears the star's effect: shown again at the next exit, it stays still until its star comes.
		var fx = Get<ParticleSystem>("star1Fx");
		Run("click endRetry", "frames 2");
		float cleared = fx.time;
		ReachExit();
		Frames(3);
		Assert.Equal(cleared, fx.time);
		NoErrors();
	}

	[Fact]
	public void EndScreen_ShareRetryNextAndExit()
	{
		PlayFromMenu();
		ReachExit(20.3f);
		Run("click endShare");
		Assert.True(Logged("putExtra(EXTRA_TEXT, I just robbed $12500 from level2!"));
		Assert.True(Logged("startActivity(android.content.Intent)"));

		Run("click endRetry", "frames 2");
		Assert.False(Shown("LevelEnd"));
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Level.levelPassed);

		ReachExit();
		Run("click endNext", "frames 2");
		Assert.Equal("level1", Application.loadedLevelName);  // level2 passed, level1 not: back to the set's first level

		Run("load level2", "frames 5");
		PlayerPrefs.SetInt("level_select_page", 1);
		ReachExit();
		Run("click endExit", "frames 5");
		Assert.Equal("levelSelect_1", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("level_select_page"));  // level2's page
		Assert.Equal(1f, Get<UIPanel>("Page0").alpha);
		Assert.Equal(0f, Get<UIPanel>("Page1").alpha);
		NoErrors();
	}

	[Fact]
	public void RatePopup_FromFourthStart_YesRatesAndContinuesOnResume_NeverAgain()
	{
		PlayFromMenu();
		PlayerPrefs.SetInt("level1:highscore", 1);  // level1 passed: level2 leads on to the next set
		Run("load level2", "frames 2", "load level2", "frames 5");
		Assert.Equal(3, PlayerPrefs.GetInt("level_start_count"));
		ReachExit();
		Run("click endExit", "frames 5");
		Assert.Equal("levelSelect_1", Application.loadedLevelName);  // third start: no popup
		Run("click levelBtn_level2", "frames 40");
		Assert.Equal(4, PlayerPrefs.GetInt("level_start_count"));

		ReachExit();
		Run("click endNext", "frames 20");
		Assert.Equal("level2", Application.loadedLevelName);
		Assert.False(Shown("LevelEnd"));
		Assert.Equal(1f, Get<UIPanel>("RatePopup").alpha);
		Run("click rateYes", "frames 5");
		Assert.True(Logged("UniRate stand-in: the store page would open"));
		Assert.Equal("level2", Application.loadedLevelName);
		Run("pause", "resume", "pause", "resume", "frames 2");  // the second trip away does not continue again
		Assert.Single(Engine.log, l => l.Contains("Loading next level"));
		Assert.Equal("level3", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("rated"));

		Run("load level2", "frames 5");
		ReachExit();
		Run("click endNext", "frames 2");
		Assert.Equal("level3", Application.loadedLevelName);  // answered: no popup any more
		NoErrors();
	}

	[Fact]
	public void Ads_InterstitialsAtLevelCompleteAndLevelExit_NoVideo()
	{
		PlayFromMenu();
		ReachExit();
		Run("click endNext", "frames 2");
		Assert.True(Logged("blank interstitial shows at Level Complete"));
		Assert.Equal("level1", Application.loadedLevelName);

		Run("frames 5", "click pauseBtn", "frames 2", "click pauseExit", "frames 2");
		Assert.True(Logged("blank interstitial shows at Quit"));
		Assert.Equal("levelSelect_1", Application.loadedLevelName);

		Assert.False(AdManager.IsTimeToShowVideo());
		Assert.True(Logged("IsVideoAvailable"));
		NoErrors();
	}

	[Fact]
	public void Analytics_LevelEventsReportedWithGAController_WarningWithout()
	{
		Play("level2");
		Die();
		Assert.True(Logged("GA design event Level:PlayerDead:level2"));
		ReachExit(20.3f);
		Assert.True(Logged("GA design event Level:Passed:level2: 10000"));  // $1000 loot, 40 s under par, 2 lives
		Run("click endShare", "click endRetry", "frames 2");
		Assert.True(Logged("GA design event Share:Score:level2"));
		Assert.True(Logged("GA design event Level:Started:level2"));
		Assert.False(Logged("GA controller NOT found"));

		Play("Tutorial");
		Assert.True(Logged("[warning] GA controller NOT found"));
		Die();
		Assert.False(Logged("GA design event"));
	}

	// ---- the rules they rest on ------------------------------------------------------------------

	[Fact]
	public void Bonus_OnlySecondsUnderPar_PlusLivesLeft()
	{
		Play("level2");
		Die();  // 2 lives left
		Settings.parTime = 5;
		ReachExit(20.3f);
		Assert.Equal("$1000", Text("lootLabel"));
		Assert.Equal("$5000", Text("bonusLabel"));  // over par: no time bonus, never a negative one
		Assert.Equal("$6000", Text("totalLabel"));
	}

	[Fact]
	public void Stars_ByThresholds_FilledOneAfterAnother()
	{
		Play("level2");
		Settings.parTime = 0;  // total = 3 lives x 2500, plus the $1000 loot on the first run only
		for (int stars = 0; stars < 4; stars++)
		{
			if (stars > 0) Run("click endRetry", "frames 5");
			int total = stars == 0 ? 8500 : 7500;
			Settings.oneStarThreshold = total + 1 - stars;  // star n's threshold: just reached for n = stars
			Settings.twoStarThreshold = total + 2 - stars;
			Settings.threeStarThreshold = total + 3 - stars;
			ReachExit();
			Assert.Equal("$" + total, Text("totalLabel"));
			for (int i = 0; i < 45; i++)
			{
				Frames(1);
				Assert.True(Fill(2) == 0 || Fill(1) == 1, "star 2 fills before star 1 is full");
				Assert.True(Fill(3) == 0 || Fill(2) == 1, "star 3 fills before star 2 is full");
			}
			Assert.Equal(Enumerable.Range(1, 3).Select(s => s <= stars ? 1f : 0f), new[] { Fill(1), Fill(2), Fill(3) });
		}
	}

	[Fact]
	public void Highscore_LowerRunLeavesSavedHighscoreAndStars()
	{
		Play("level2");
		ReachExit(20.3f);
		Run("click endRetry", "frames 2");
		Assert.Equal("$12500", Text("highscoreLabel"));

		ReachExit(20.3f);  // the loot is gone: $11500
		Assert.Equal("$11500", Text("totalLabel"));
		Assert.False(Shown("highscoreFlash"));
		Assert.Equal(12500, PlayerPrefs.GetInt("level2:highscore"));
		Assert.Equal(1, PlayerPrefs.GetInt("level2:stars"));
	}

	[Fact]
	public void GameOver_AfterAPassedRun_SharesFailedRobbery()
	{
		Play("level2");
		ReachExit();
		Run("click endRetry", "frames 2");
		Die();
		Die();
		Die();
		Assert.Equal("Game Over!", Text("endMessage"));
		Assert.Equal("$0", Text("totalLabel"));
		Run("click endShare");
		Assert.True(Logged("EXTRA_TEXT, Arghh! I tried to rob level2 and failed."));
		Assert.False(Logged("I just robbed"));
	}

	[Fact]
	public void RatePopup_NoContinuesAtOnce()
	{
		PlayFromMenu();
		Run("load level2", "frames 2", "load level2", "frames 2", "load level2", "frames 5");
		ReachExit();
		Run("click endExit", "frames 20", "click rateNo", "frames 20");
		Assert.Equal("levelSelect_1", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("rated"));
	}

	[Fact]
	public void RemoveAds_OwnedProductHidesButtonsAndStopsInterstitials()
	{
		Start();
		AndroidInAppPurchaseManager.instance.inventory.AddPurchasedForTest("remove_ads");
		Run("frames 20", "click unlockFullGameBtn", "frames 5");
		Assert.False(UnityEngine.Object.FindObjectOfType<IAPManager>().areAdsEnabled() || AdManager.showInterstitials);
		Assert.False(Find("unlockFullGameBtn").activeSelf || Find("unlockFullGameBtn3").activeSelf);
		Run("click playBtn", "frames 20", "click pack1Btn", "frames 2", "click levelBtn_level2", "frames 40");
		ReachExit();
		Run("click endNext", "frames 2");
		Assert.Equal("level1", Application.loadedLevelName);
		Run("frames 5", "click pauseBtn", "frames 2", "click pauseExit", "frames 2");
		Assert.Equal("levelSelect_1", Application.loadedLevelName);
		Assert.False(Logged("blank interstitial"));
		NoErrors();
	}
}
