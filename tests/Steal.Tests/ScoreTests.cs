// Jobs 19 (level exit and score), 20 (end-screen actions), 21 (rate prompt), 22 (ads), 25 (analytics) and the
// GameScore rules they rest on, driven through the host's scenes.
using System;
using System.Linq;
using UnityEngine;
using steal.game;
using Xunit;

public class ScoreTests : GameTest
{
	static LevelController Level { get { return Get<LevelController>("LevelController"); } }
	static LevelScoreSettings Settings { get { return Get<LevelConfig>("LevelConfig").scoreSettings; } }
	static float Fill(int star) { return Get<UISprite>("star" + star).fillAmount; }

	/// <summary>From the main menu through the pack and level selection into level1 (menu singletons on).</summary>
	static void PlayFromMenu()
	{
		Start();
		Run("frames 20", "click playBtn", "frames 20", "click pack1Btn", "frames 2", "click levelBtn_level1", "frames 40");
		Assert.True(Level.levelStarted);
	}

	/// <summary>Walks right from the spawnpoint over both loot items ($1000).</summary>
	static void GrabLoot() { Run("key RightArrow down", "frames 45", "key RightArrow up"); }

	/// <summary>Waits until the level has run about `seconds`, then puts the player into the exit trigger.</summary>
	static void ReachExit(float seconds = 1)
	{
		Frames(Math.Max(0, (int)((seconds - Level.levelRuntime) * 30)));
		Find("Player(Clone)").transform.position = new Vector3(55, 1, 0);
		for (int i = 0; i < 10 && !Level.levelPassed; i++) Frames(1);
		Assert.True(Level.levelPassed);
	}

	/// <summary>Drops the player into the acid until it dies; waits out the respawn (or game over) delay.</summary>
	static void Die()
	{
		Find("Player(Clone)").transform.position = new Vector3(44, 1, 0);
		for (int i = 0; i < 200 && Find("Player(Clone)").activeSelf; i++) Frames(1);
		Frames(65);
	}

	// ---- the jobs --------------------------------------------------------------------------------

	[Fact]
	public void LevelExit_FreezesLevel_ShowsScoreAndStars_SavesHighscore()
	{
		Start("level1");
		Frames(10);
		GrabLoot();
		ReachExit(20.3f);

		Assert.Equal(0f, Time.timeScale);
		Assert.True(Find("LevelEnd").activeInHierarchy);
		Assert.Equal("Well done!", Text("endMessage"));
		Assert.Equal(new[] { "$1000", "00:20", "$11500", "$12500" }, new[] { "lootLabel", "timeLabel", "bonusLabel", "totalLabel" }.Select(Text));
		Assert.True(Find("highscoreFlash").activeInHierarchy);
		Assert.Equal(12500, PlayerPrefs.GetInt("level1:highscore"));
		Assert.Equal(1, PlayerPrefs.GetInt("level1:stars"));

		// The star fills in real time while the level stays frozen; only one star is earned.
		var fills = Enumerable.Range(0, 40).Select(i => { Frames(1); return Fill(1); }).ToList();
		Assert.Equal(0f, fills[0]);
		Assert.Contains(fills, f => f > 0 && f < 1);
		Assert.Equal(new[] { 1f, 0f, 0f }, new[] { Fill(1), Fill(2), Fill(3) });
		Assert.Equal(0f, Time.timeScale);
		NoErrors();
	}

	[Fact]
	public void EndScreen_ShareRetryNextAndExit()
	{
		PlayFromMenu();
		GrabLoot();
		ReachExit(20.3f);
		Run("click endShare");
		Assert.True(Logged("putExtra(EXTRA_TEXT, I just robbed $12500 from level1!"));
		Assert.True(Logged("startActivity(android.content.Intent)"));

		Run("click endRetry", "frames 2");
		Assert.False(Find("LevelEnd").activeInHierarchy);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Level.levelPassed);

		ReachExit();
		Run("click endNext", "frames 2");
		Assert.Equal("level2", Application.loadedLevelName);  // level1 passed, level2 not: the set's next level

		Run("load level3", "frames 5");
		ReachExit();
		Run("click endExit", "frames 5");
		Assert.Equal("levelSelect_1", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("level_select_page"));
		Assert.Equal(1f, Get<UIPanel>("Page1").alpha);
		Assert.Equal(0f, Get<UIPanel>("Page0").alpha);
		NoErrors();
	}

	[Fact]
	public void RatePopup_FromFourthStart_YesRatesAndContinuesOnResume_NeverAgain()
	{
		PlayFromMenu();
		Run("load level1", "frames 2", "load level1", "frames 5");
		Assert.Equal(3, PlayerPrefs.GetInt("level_start_count"));
		ReachExit();
		Run("click endNext", "frames 2");
		Assert.Equal("level2", Application.loadedLevelName);  // third start: no popup
		Assert.Equal(4, PlayerPrefs.GetInt("level_start_count"));

		Frames(5);
		ReachExit();
		Run("click endNext", "frames 20");
		Assert.Equal("level2", Application.loadedLevelName);
		Assert.False(Find("LevelEnd").activeInHierarchy);
		Assert.Equal(1f, Get<UIPanel>("RatePopup").alpha);
		Run("click rateYes", "frames 5");
		Assert.True(Logged("UniRate stand-in: the store page would open"));
		Assert.Equal("level2", Application.loadedLevelName);
		Run("pause", "resume", "frames 2");
		Assert.Equal("level3", Application.loadedLevelName);  // set 0 passed: the next set
		Assert.Equal(1, PlayerPrefs.GetInt("rated"));

		Frames(5);
		ReachExit();
		Run("click endNext", "frames 2");
		Assert.Equal("level1", Application.loadedLevelName);  // answered: no popup any more
		NoErrors();
	}

	[Fact]
	public void Ads_InterstitialsAtLevelCompleteAndLevelExit_NoVideo()
	{
		PlayFromMenu();
		ReachExit();
		Run("click endNext", "frames 2");
		Assert.True(Logged("blank interstitial shows at Level Complete"));
		Assert.Equal("level2", Application.loadedLevelName);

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
		Start("level1");
		Frames(10);
		Die();
		Assert.True(Logged("GA design event Level:PlayerDead:level1"));
		ReachExit(20.3f);
		Assert.True(Logged("GA design event Level:Passed:level1: 9000"));  // 40 s under par, 2 lives, no loot
		Run("click endShare", "click endRetry", "frames 2");
		Assert.True(Logged("GA design event Share:Score:level1"));
		Assert.True(Logged("GA design event Level:Started:level1"));
		Assert.False(Logged("GA controller NOT found"));

		Start("Tutorial");
		Frames(10);
		Assert.True(Logged("[warning] GA controller NOT found"));
		ReachExit();
		Assert.False(Logged("GA design event"));
	}

	// ---- the rules they rest on ------------------------------------------------------------------

	[Fact]
	public void Bonus_OnlySecondsUnderPar_PlusLivesLeft()
	{
		Start("level1");
		Frames(10);
		Die();  // 2 lives left
		GrabLoot();
		Settings.parTime = 5;
		ReachExit(20.3f);
		Assert.Equal("$1000", Text("lootLabel"));
		Assert.Equal("$5000", Text("bonusLabel"));  // over par: no time bonus, never a negative one
		Assert.Equal("$6000", Text("totalLabel"));
	}

	[Fact]
	public void Stars_ByThresholds_FilledOneAfterAnother()
	{
		Start("level1");
		Frames(10);
		Settings.parTime = 0;  // total = 3 lives x 2500 = 7500 every run
		int[][] thresholds = { new[] { 7501, 7502, 7503 }, new[] { 7500, 7501, 7502 }, new[] { 1, 7500, 7501 }, new[] { 1, 2, 7500 } };
		for (int stars = 0; stars < 4; stars++)
		{
			if (stars > 0) Run("click endRetry", "frames 5");
			Settings.oneStarThreshold = thresholds[stars][0];
			Settings.twoStarThreshold = thresholds[stars][1];
			Settings.threeStarThreshold = thresholds[stars][2];
			ReachExit();
			Assert.Equal("$7500", Text("totalLabel"));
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
		Start("level1");
		Frames(10);
		GrabLoot();
		ReachExit(20.3f);
		Run("click endRetry", "frames 2");
		Assert.Equal("$12500", Text("highscoreLabel"));

		ReachExit(20.3f);  // the loot is gone: $11500
		Assert.Equal("$11500", Text("totalLabel"));
		Assert.False(Find("highscoreFlash").activeInHierarchy);
		Assert.Equal(12500, PlayerPrefs.GetInt("level1:highscore"));
		Assert.Equal(1, PlayerPrefs.GetInt("level1:stars"));
	}

	[Fact]
	public void GameOver_AfterAPassedRun_SharesFailedRobbery()
	{
		Start("level1");
		Frames(10);
		ReachExit();
		Run("click endRetry", "frames 2");
		Die();
		Die();
		Die();
		Assert.Equal("Game Over!", Text("endMessage"));
		Assert.Equal("$0", Text("totalLabel"));
		Run("click endShare");
		Assert.True(Logged("EXTRA_TEXT, Arghh! I tried to rob level1 and failed."));
		Assert.False(Logged("I just robbed"));
	}

	[Fact]
	public void RatePopup_NoContinuesAtOnce()
	{
		PlayFromMenu();
		Run("load level1", "frames 2", "load level1", "frames 2", "load level1", "frames 5");
		ReachExit();
		Run("click endExit", "frames 20", "click rateNo", "frames 20");
		Assert.Equal("levelSelect_1", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("rated"));
	}

	[Fact]
	public void Ads_NoneOnceRemoveAdsIsOwned()
	{
		Start();
		AndroidInAppPurchaseManager.instance.inventory.AddPurchasedForTest("remove_ads");
		Run("frames 20", "click unlockFullGameBtn", "frames 5");
		Assert.False(Find("unlockFullGameBtn").activeSelf);
		Run("click playBtn", "frames 20", "click pack1Btn", "frames 2", "click levelBtn_level1", "frames 40");
		ReachExit();
		Run("click endNext", "frames 2");
		Assert.Equal("level2", Application.loadedLevelName);
		Run("frames 5", "click pauseBtn", "frames 2", "click pauseExit", "frames 2");
		Assert.Equal("levelSelect_1", Application.loadedLevelName);
		Assert.False(Logged("blank interstitial"));
		NoErrors();
	}
}
