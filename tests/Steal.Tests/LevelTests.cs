// In-level play (level start, player movement, weapons and projectiles, pickups, damage and respawn, tutorial
// signs, pause) and the motor and HUD rules they rest on, driven through the host's level scenes.
using System.Linq;
using UnityEngine;
using Xunit;
using steal.audio;
using steal.character;
using steal.character.controller;
using steal.gadget;
using steal.game;
using steal.hud;

/// <summary>
/// Each test begins with Start, which empties PlayerPrefs and restarts the host's game, so no test
/// depends on another's saved money, scores or pages.
/// </summary>
public class LevelTests : GameTest
{
	/// <summary>
	/// The player is looked up by its clone name on every access, so after a death, a respawn or a
	/// retry the helpers reach whichever player object the level holds at that moment.
	/// </summary>
	static GameObject Player { get { return Find("Player(Clone)"); } }
	static Vector3 Pos { get { return Player.transform.position; } }
	static PlayerController Ctrl { get { return Player.GetComponent<PlayerController>(); } }
	/// <summary>
	/// Counts the pause notices in the engine log, so it shows how many times the level really
	/// paused, not how many pause requests were sent.
	/// </summary>
	static int Pauses() { return Engine.log.Count(l => l == "OnPause: True"); }

	/// <summary>
	/// Unlike Press, no frame runs after the release, so the next Frames call is the first one to
	/// see the key up.
	/// </summary>
	static void Hold(KeyCode key, int frames)
	{
		Input.SetKey(key, true);
		Frames(frames);
		Input.SetKey(key, false);
	}

	/// <summary>Walks right until the player is past x, then lets go.</summary>
	static void WalkRightTo(float x)
	{
		Input.SetKey(KeyCode.RightArrow, true);
		// The 900-frame cap keeps a player stuck against something from hanging the test; the 10
		// frames after letting go let it slow down before the next step.
		for (int i = 0; i < 900 && Pos.x < x; i++) Frames(1);
		Input.SetKey(KeyCode.RightArrow, false);
		Frames(10);
	}

	/// <summary>The horizontal speed over the next frames.</summary>
	static float Speed(int frames)
	{
		float x = Pos.x;
		Frames(frames);
		// Distance over elapsed game time: if frameDelta were 1/60, moving 0.75 in 15 frames would
		// give 0.75 / 0.25 = 3 units per second.
		return (Pos.x - x) / (frames * Engine.frameDelta);
	}

	/// <summary>How high the player gets in a jump whose button is held for the given frames.</summary>
	static float Jump(int holdFrames, string down = "key Space down", string up = "key Space up")
	{
		// Samples 60 frames and keeps the highest y, releasing at frame holdFrames; a hold of 60
		// or more is never released. The down and up commands can be keys or touch commands, so
		// the same helper measures both input paths.
		float start = Pos.y, top = start;
		Run(down);
		for (int i = 0; i < 60; i++)
		{
			if (i == holdFrames) Run(up);
			Frames(1);
			top = Mathf.Max(top, Pos.y);
		}
		return top - start;
	}

	static void WaitForGrenade()
	{
		// Polls for up to 150 frames until the grenade object is gone, then fails the test if it
		// still exists.
		for (int i = 0; i < 150 && Find("Grenade(Clone)") != null; i++) Frames(1);
		Assert.Null(Find("Grenade(Clone)"));
	}

	// ---- play --------------------------------------------------------------------------------------

	[Fact]
	public void LevelStartSpawnsPlayerAndFillsHud()
	{
		Start("level1");
		// Set before any frame runs, so the HUD reads this highscore when the level starts.
		PlayerPrefs.SetInt("level1:highscore", 1234);
		Frames(20);
		Assert.Equal(0, Pos.x, 2);
		Assert.InRange(Pos.y, 0.8f, 1.0f);
		Assert.True(Level.isPlayerGrounded);
		Assert.False(Find("Spawnpoint").GetComponent<MeshRenderer>().enabled);
		Assert.Same(Player.transform, Get<GameCamera>("GameCamera").target);
		Assert.Equal(3, Level.gameScore.lives);
		Assert.True(Shown("life1") && Shown("life2") && Shown("life3"));
		AudioSource music = Object.FindObjectOfType<SoundManager>().GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.Equal("ingame", music.clip.name);
		// The count is 1 because Start emptied PlayerPrefs.
		Assert.Equal(1, PlayerPrefs.GetInt("level_start_count"));
		Assert.Equal("$1234", Text("highscoreLabel"));
		Assert.Equal("$0", Text("dollarLabel"));
		Assert.Equal("00:00", Text("timerLabel"));
		Assert.NotNull(Player.GetComponent<CharacterMediator>());
		Assert.NotNull(Find("HUD").GetComponent<HUDViewMediator>());
		float cameraX = Find("GameCamera").transform.position.x;
		WalkRightTo(8);
		Frames(30);
		// The camera must have moved at least 5 units right but stay no more than 5 ahead of the
		// player, so it is following the player.
		Assert.InRange(Find("GameCamera").transform.position.x, cameraX + 5, Pos.x + 5);
		NoErrors();
	}

	[Fact]
	public void PlayerWalksJumpsLandsAndStopsAtWalls()
	{
		Start("level1");
		Frames(20);
		float rest = Pos.y, cap = Ctrl.movementProperties.maxWalkingSpeed;
		Input.SetKey(KeyCode.RightArrow, true);
		// After 3 frames the speed is above zero but below half the cap, so the player speeds up
		// gradually instead of jumping to full speed.
		Assert.InRange(Speed(3), 0.1f, cap / 2);
		Frames(27);
		Assert.InRange(Speed(15), cap * 0.95f, cap * 1.01f);
		Input.SetKey(KeyCode.RightArrow, false);
		// Facing is a yaw of 0 when moving right and 180 after 5 frames of left.
		Assert.Equal(0, Player.transform.eulerAngles.y, 1);
		Hold(KeyCode.LeftArrow, 5);
		Assert.Equal(180, Player.transform.eulerAngles.y, 1);
		Frames(20);

		// A jump held for 40 frames must beat a 1-frame tap by more than a unit, so releasing
		// early cuts the jump short.
		float held = Jump(40);
		Assert.Equal(rest, Pos.y, 2);  // landed
		Assert.True(Level.isPlayerGrounded);
		float tapped = Jump(1);
		Assert.True(held > tapped + 1, "held jump " + held + " vs tapped " + tapped);

		Hold(KeyCode.LeftArrow, 150);
		Assert.InRange(Pos.x, -9.8f, -9.5f);  // WallLeft's face is at -10
		NoErrors();
	}

	[Fact]
	public void GrenadeExplodesDamagesUnlessWalledAndVanishesOnRestart()
	{
		Start("level1");
		Get<PlayMakerFSM>("Guard").enabled = false;  // the guard stays at its post
		Frames(20);
		Run("send LevelController PickupWeapon grenade");
		Assert.Equal(1, Level.currentWeaponRechargeRate);  // charged before the first shot
		var guard = Get<NPCController>("Guard");
		// A thin temporary wall is placed between the player and the guard, so the first blast
		// stops at it.
		GameObject wall = Build.Obj("TestWall", null, 14.5f, 1.5f);
		Build.Box(wall, 0.2f, 3);
		WalkRightTo(7);

		Shoot();
		Assert.NotNull(Find("Grenade(Clone)"));
		// Firing drains the weapon bar almost to empty; once the grenade is gone it reads full
		// again.
		Assert.InRange(Get<UISprite>("weaponBar").fillAmount, 0, 0.2f);
		WaitForGrenade();
		Assert.Equal(2, Object.FindObjectsOfType<KillParticleSystem>().Length);  // its blast and the child on the free side
		Assert.Equal(100, guard.health.currentHealth);  // the wall took it
		Assert.Equal(1, Get<UISprite>("weaponBar").fillAmount, 3);

		// With the wall removed, the second grenade reaches the guard.
		Object.Destroy(wall);
		Frames(2);
		Shoot();
		WaitForGrenade();
		Assert.True(guard.health.isDead);
		Assert.Equal(4, Object.FindObjectsOfType<KillParticleSystem>().Length);  // blast, both children, the guard's death

		// 40 frames let the weapon recharge, so the third shot leaves a grenade in flight for the
		// retry to clear.
		Frames(40);
		Shoot();
		Assert.NotNull(Find("Grenade(Clone)"));
		Run("click retryBtn", "frames 1");
		Assert.Null(Find("Grenade(Clone)"));
		NoErrors();
	}

	[Fact]
	public void PickupsArmShieldAndPay()
	{
		Start("level1");
		Frames(20);
		// The shoot button sprite stays transparent until a weapon is held.
		Assert.Equal(0, Get<UISprite>("touchShootSprite").alpha);
		Run("send LevelController PickupWeapon grenade");
		Assert.Equal("grenade", Text("weaponNameLabel"));
		Assert.Equal(1, Get<UISprite>("touchShootSprite").alpha);
		// Walking to x 3 collects Loot1, worth $500, and removes it from the scene.
		WalkRightTo(3);
		Assert.Equal("$500", Text("dollarLabel"));
		Assert.Null(Find("Loot1"));

		Run("send LevelController PickupGadget shield");
		var shield = Get<GadgetMonoBehaviour>("shield");
		Assert.True(shield.isStarted);
		Blast();
		Assert.Equal(50, Ctrl.health.currentHealth);  // the grenade's 100, halved
		Assert.True(Player.activeSelf);
		// 300 frames outlast the shield, which must then report itself finished.
		Frames(300);
		Assert.True(shield.isFinished);
		NoErrors();
	}

	[Fact]
	public void DeathCostsLifeRespawnsAtCheckpointThenGameOver()
	{
		Start("level1");
		Frames(20);
		Run("send LevelController PickupWeapon grenade");
		WalkRightTo(3);
		Run("send LevelController SetCheckpoint @Checkpoint1");  // $500 and the grenade
		WalkRightTo(5);
		Assert.Equal("$1000", Text("dollarLabel"));

		// The bazooka's blast kills the player at full health, which costs one life and hides the
		// third life icon.
		Blast("bazooka");
		Assert.False(Player.activeSelf);
		Assert.Equal(2, Level.gameScore.lives);
		Assert.False(Shown("life3"));
		Assert.True(Shown("life2"));
		Run("click pauseBtn", "click retryBtn", "frames 1");  // a dead player can neither pause nor retry
		Assert.Equal(1, Time.timeScale);
		Assert.False(Shown("PauseMenu"));
		Assert.False(Player.activeSelf);
		Assert.Equal(2, Level.gameScore.lives);
		// After 64 frames the player is back at the checkpoint's x of 8, with the checkpoint's
		// money and weapon, not the $1000 it had when it died.
		Frames(64);
		Assert.True(Player.activeSelf);
		Assert.Equal(8, Pos.x, 1);
		Assert.Equal("$500", Text("dollarLabel"));
		Assert.Equal("grenade", Ctrl.currentWeaponName);
		Assert.Equal("grenade", Text("weaponNameLabel"));

		// Two more deaths, each followed by a respawn wait, use up the last two lives; the wait
		// after the third death ends in game over with time stopped.
		Blast();
		Frames(65);
		Blast();
		Assert.False(Shown("life1"));
		Frames(65);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Shown("LevelEnd"));
		Assert.Equal("Game Over!", Text("endMessage"));
		// On the game-over screen the pause button does nothing, and Escape leaves for the level
		// select.
		Run("click pauseBtn");
		Assert.False(Shown("PauseMenu"));
		Press(KeyCode.Escape);
		Assert.Equal("levelSelect_1", Application.loadedLevelName);
		NoErrors();
	}

	[Fact]
	public void TutorialSignShowsPopupOnceAndHidesControls()
	{
		Start("Tutorial");
		Frames(20);
		Assert.False(Shown("Popup"));
		// The first tutorial sign triggers at about x 3.3.
		WalkRightTo(3.3f);
		Assert.True(Shown("Popup"));
		Assert.Equal("Welcome, thief", Text("popupCaption"));
		Assert.StartsWith("Run with the arrows", Text("popupText"));
		// The jump control is hidden while the popup is open and comes back when the popup closes.
		Assert.False(Get<UISprite>("touchJumpSprite").enabled);
		Run("click popupClose");
		Assert.False(Shown("Popup"));
		Assert.True(Get<UISprite>("touchJumpSprite").enabled);
		// Walking back and past the sign again must not reopen the popup.
		Hold(KeyCode.LeftArrow, 30);
		WalkRightTo(4.5f);
		Assert.False(Shown("Popup"));
		NoErrors();
	}

	[Fact]
	public void PauseStopsTimeAndSoundAndMenuResumesRetriesExits()
	{
		Start();  // from the menu: its LevelPackController and AdManager go along into the level
		Run("load level1", "frames 20", "click pauseBtn");
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(0, AudioListener.volume);
		Assert.True(Shown("PauseMenu"));
		Run("click pauseContinue");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(1, AudioListener.volume);
		Assert.False(Shown("PauseMenu"));

		Press(KeyCode.Escape);
		Assert.Equal(0, Time.timeScale);
		Run("click pauseBtn");
		Assert.Equal(2, Pauses());  // the button does not pause a paused level again
		Press(KeyCode.Escape);
		Assert.Equal(1, Time.timeScale);
		// An app-level pause and resume leaves the level paused with its menu showing, even though
		// the level was running before.
		Run("pause", "resume");
		Assert.Equal(0, Time.timeScale);
		Assert.True(Shown("PauseMenu"));

		Run("click pauseContinue");
		WalkRightTo(3);
		// Retry puts the player back at x 0 with no money and time running.
		Run("click pauseBtn", "click pauseRetry", "frames 2");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0, Pos.x, 1);
		Assert.Equal("$0", Text("dollarLabel"));

		Run("click pauseBtn", "click pauseExit", "frames 1");
		Assert.Equal("levelSelect_1", Application.loadedLevelName);
		// Leaving through the pause menu resets the saved level-select page to 0.
		Assert.Equal(0, PlayerPrefs.GetInt("level_select_page", -1));
		NoErrors();
	}

	// ---- rules ------------------------------------------------------------------------------------

	[Fact]
	public void MotorOnTouchDeviceCapsSpeedShortensReleasedJumpAndRestsOnLanding()
	{
		Start("level1");
		// Makes the game behave as if running on an Android device, so the motor is driven by the
		// touch buttons.
		Application.isEditor = false;
		Application.platform = RuntimePlatform.Android;
		Frames(20);
		var tuning = Ctrl.movementProperties;
		// Lowering the walking cap to 3 and the air cap to 2 keeps the two caps far enough apart
		// to tell which one applies.
		tuning.maxWalkingSpeed = 3;
		tuning.maxHorizAirSpeed = 2;
		float rest = Pos.y;

		Run(Touch("touchRight"), "frames 30");
		Assert.Equal(tuning.maxWalkingSpeed, Speed(15), 1);
		Run(Touch("touchRight", "touchJump"), "frames 3");
		Assert.InRange(Speed(6), 1.5f, 2.05f);  // the air cap
		Run("touch", "frames 60");
		Assert.Equal(rest, Pos.y, 2);

		string jump = Touch("touchJump");
		// A held touch jump must come close to longJumpHeight, while a 1-frame tap still reaches
		// at least minJumpHeight.
		Assert.InRange(Jump(40, jump, "touch"), tuning.longJumpHeight - 0.3f, tuning.longJumpHeight + 0.05f);
		Assert.Equal(rest, Pos.y, 2);
		Assert.InRange(Jump(1, jump, "touch"), tuning.minJumpHeight, tuning.minJumpHeight + 0.5f);
		Assert.Equal(rest, Pos.y, 2);
		Assert.True(Level.isPlayerGrounded);
		Frames(30);
		Assert.Equal(rest, Pos.y, 2);  // rests: no sinking, no bounce
		NoErrors();
	}

	[Fact]
	public void EscapeClosesPopupFirstAndLeavesPassedLevel()
	{
		Start("Tutorial");
		Frames(20);
		WalkRightTo(3.3f);
		Assert.True(Shown("Popup"));
		// With the popup open, Escape only closes it: the controls come back and the level is not
		// paused.
		Press(KeyCode.Escape);
		Assert.False(Shown("Popup"));
		Assert.True(Get<UISprite>("touchJumpSprite").enabled);
		Assert.Equal(1, Time.timeScale);
		Assert.False(Shown("PauseMenu"));

		// x 54.5 is past the tutorial's end, which marks the level passed; after that the pause
		// button no longer pauses and Escape leaves for the level select.
		WalkRightTo(54.5f);
		Assert.True(Level.levelPassed);
		Run("click pauseBtn");
		Assert.False(Shown("PauseMenu"));
		Assert.Equal(0, Pauses());
		Press(KeyCode.Escape);
		Assert.Equal("levelSelect_1", Application.loadedLevelName);
		NoErrors();
	}
}
