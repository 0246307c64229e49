// The host's level scenes (level1, level2, level3 - the pack's levels - and Tutorial, all one layout) and the
// level prefabs (Player, Grenade, Rocket, Explosion, Loot), built in code as the scene files and prefabs would
// hold them; the guard zone and the traps come from LevelContent.cs. No part of the game.
using UnityEngine;
using steal;
using steal.ammo.model;
using steal.ammo.view;
using steal.character;
using steal.character.controller;
using steal.gadget;
using steal.game;
using steal.hud;
using steal.weapon;

public static partial class Scenes
{
	/// <summary>The level prefabs: templates outside the scene; Instantiate makes live copies.</summary>
	static GameObject PlayerTemplate, GrenadeTemplate, RocketTemplate, ExplosionTemplate, LootTemplate;

	/// <summary>
	/// Names of the clips Body adds to the player's Animation. The two sets built in Player point
	/// into this list: each weapon has its own idle, run and shoot clips, and both share jumpUp,
	/// falling and jumpLand.
	/// </summary>
	static readonly string[] HumanClips =
		{ "idleBreathing", "run", "jumpUp", "falling", "jumpLand", "throw", "idleBreathingCarryBazooka", "runCarryBazooka", "shootBazooka" };

	/// <summary>
	/// The fields are filled in this order so that any builder which runs at once finds
	/// ExplosionTemplate already set. RegisterLevelContent must come after LootTemplate, because it
	/// adds that field's current value to GuardLoot directly rather than inside a builder. Called
	/// earlier, the guard's loot would hold null.
	/// </summary>
	static void RegisterLevels()
	{
		ExplosionTemplate = Engine.Template(Explosion);
		GrenadeTemplate = Engine.Template(() => Projectile("Grenade", false));
		RocketTemplate = Engine.Template(() => Projectile("Rocket", true));
		LootTemplate = Engine.Template(() => Loot("Loot"));
		PlayerTemplate = Engine.Template(Player);
		RegisterLevelContent();
		foreach (string scene in new[] { "level1", "level2", "level3", "Tutorial" })
		{
			// Each scene gets a closure over its own name. All four share the Level layout and
			// differ only in how Level tests that name.
			string name = scene;
			Engine.AddScene(name, () => Level(name));
		}
	}

	// ---- prefabs -----------------------------------------------------------------------------------

	static GameObject Explosion()
	{
		var go = new GameObject("Explosion");
		go.Add<ParticleSystem>().duration = 1;
		go.Add<KillParticleSystem>();
		return go;
	}

	/// <summary>The grenade falls in an arc; the rocket flies straight and homes in on enemies.</summary>
	static GameObject Projectile(string name, bool homing)
	{
		var go = new GameObject(name) { layer = Build.ProjectileLayer };
		// The grenade uses gravity, so it flies in an arc. The rocket has gravity off and keeps a
		// straight line unless its homing turns it.
		go.Add<Rigidbody>().useGravity = !homing;
		go.Add<BoxCollider>().size = Vector3.one * 0.2f;
		// The base type is used for the shared settings. The homing branch below casts back to the
		// subtype, which is valid because only that branch adds HomingProjectileModel.
		ProjectileModel model = homing ? go.Add<HomingProjectileModel>() : go.Add<ProjectileModel>();
		// Both the enemy and player bits are set, so the player's own blasts hurt the player too.
		// The mask is (1 << 9) | (1 << 8), which is 512 + 256 = 768.
		model.damageLayers = (1 << Build.EnemyLayer) | (1 << Build.PlayerLayer);
		// Only enemies set it off on touch. Layer 0 (ground, walls, Solid boxes) is not in this
		// mask, unlike the guard's bullet, so here the fuse and the bounce count decide what
		// happens against the level.
		model.explodeOnTouchLayers = 1 << Build.EnemyLayer;
		model.maxBounces = 1;
		model.blastRadius = 2;
		model.damage = 100;
		model.timeout = 3;  // the fuse: a grenade rolling on the ground still goes off
		if (!homing)
		{
			// The grenade's blast throws two more blasts beside it.
			model.spawner.spawnObjects = new[] { ExplosionTemplate, ExplosionTemplate };
			model.spawner.spawnDirectionMode = SpawnDirectionMode.SpreadEvenlyHorizontal;
		}
		else
		{
			var rocket = (HomingProjectileModel)model;
			rocket.lockOnLayers = 1 << Build.EnemyLayer;
			rocket.seekAreaRadius = 5;
			rocket.rotationSpeed = 180;
		}
		// The sound ids "explosion" and "bounce" are among the SoundManager effect ids registered
		// in RegisterMenus.
		var view = go.Add<ProjectileView>();
		view.explosionPrefab = ExplosionTemplate;
		view.OnExplosionSoundID = "explosion";
		view.OnBounceSoundID = "bounce";
		return go;
	}

	/// <summary>
	/// Used both as the loot prefab, placed at the origin, and for the pickups Level places.
	/// Build.Box with trigger moves the object onto the trigger layer.
	/// </summary>
	static GameObject Loot(string name, float x = 0, float y = 0)
	{
		GameObject go = Build.Obj(name, null, x, y);
		Build.Box(go, 0.5f, 0.5f, true);
		go.Add<LootItem>().value = 500;
		return go;
	}

	/// <summary>A character's body: its view with clips and anim set, sounds, capsule and rigidbody.</summary>
	static CharacterView Body(GameObject go, string[] clips, CharacterAnimSet animSet)
	{
		var view = go.Add<CharacterView>();
		view.anim = go.Add<Animation>();
		// Each name becomes an empty 0.5 s clip, registered under the same name that the anim
		// set's entries use.
		foreach (string clip in clips) view.anim.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
		view.animSet = animSet;
		// "death" and "jump" match the SoundManager effect ids. The death effect reuses the
		// explosion prefab.
		view.OnDeathSoundID = "death";
		view.OnJumpSoundID = "jump";
		view.deathFx = ExplosionTemplate;
		go.Add<AudioSource>();
		var capsule = go.Add<CapsuleCollider>();
		capsule.height = 2;
		capsule.radius = 0.5f;
		go.Add<Rigidbody>();
		return view;
	}

	static GameObject Player()
	{
		// Layer 8 is the bit the guard's line of sight and its bullet's damage mask look for.
		var go = new GameObject("Player") { tag = "Player", layer = Build.PlayerLayer };
		go.Add<PlayerController>().defaultWeapon = "none";
		// A fresh, unnamed anim set is made each time this builder runs. Its set names, "grenade"
		// and "bazooka", match the weapon names below.
		var human = ScriptableObject.CreateInstance<CharacterAnimSet>();
		human.characterType = CharacterAnimSet.TYPE_HUMAN;
		human.setData = new[]
		{
			AnimSet("grenade", "idleBreathing", "run", "throw"),
			AnimSet("bazooka", "idleBreathingCarryBazooka", "runCarryBazooka", "shootBazooka")
		};
		Body(go, HumanClips, human);

		Build.Obj("Spine1", go, 0, 0.5f);
		// The grenade is thrown at 45 degrees, speed 8, once per second, with the "shoot" sound.
		// The bazooka fires flat at speed 10 with freq 2 and has no shoot sound id.
		Weapon(go, "grenade", GrenadeTemplate, 45, 8, 1, "shoot");
		Weapon(go, "bazooka", RocketTemplate, 0, 10, 2, null);
		foreach (string weapon in new[] { "grenade", "bazooka" })
		{
			// A mesh view is added for each weapon. Both its nameTag and targetAnimationSet equal
			// the weapon name, which is also the weaponMeshName that Weapon sets and the AnimSet
			// name in the player's set.
			var mesh = Build.Obj(weapon + "Mesh", go).Add<WeaponMeshView>();
			mesh.nameTag = weapon;
			mesh.targetAnimationSet = weapon;
		}
		Build.Obj("shield", go).Add<GadgetMonoBehaviour>().gadgetName = "shield";
		return go;
	}

	static CharacterAnimSet.AnimSet AnimSet(string name, string idle, string run, string shoot)
	{
		return new CharacterAnimSet.AnimSet { name = name, idle = idle, run = run, jumpUp = "jumpUp", falling = "falling", jumpLand = "jumpLand", shoot = shoot };
	}

	/// <summary>A weapon child turned so its forward is +x while the player faces right (the motor turns the root).</summary>
	static void Weapon(GameObject player, string name, GameObject projectile, float angle, float speed, float freq, string shootSound)
	{
		GameObject go = Build.Obj(name, player, 0, 0.5f);
		// A yaw of 90 degrees maps local forward (0,0,1) onto (1,0,0), the +x direction.
		go.transform.localRotation = Quaternion.Euler(0, 90, 0);
		var weapon = go.Add<ProjectileWeapon>();
		weapon.properties.projectilePrefab = projectile;
		weapon.properties.weaponMeshName = name;
		weapon.properties.angle = angle;
		weapon.properties.projectileSpeed = speed;
		weapon.properties.freq = freq;
		weapon.OnShootSoundID = shootSound;
	}

	// ---- the level scenes (creation order is Awake and Start order) ---------------------------------

	static void Level(string name)
	{
		// The tutorial also gets no LevelConfig and no GA_Controller.
		bool tutorial = name == "Tutorial", quick = name == "level2";  // level2: a short run to the exit, nothing in the way
		new GameObject("LevelRoot").Add<StealLevelRoot>();  // first: its context is the one the player joins

		// The camera sits 25 units back on -z, looking along +z at the level plane. Its mask ~(1
		// << 5) keeps every layer except the UI one, which the HUD camera draws.
		GameObject camera = Build.Obj("GameCamera", null, 0, 1.5f, -25);
		camera.Add<Camera>().cullingMask = ~(1 << Build.UILayer);
		camera.Add<AudioListener>();
		camera.Add<GameCamera>();
		new GameObject("LevelController").Add<LevelController>().playerPrefab = PlayerTemplate;
		if (!tutorial) new GameObject("LevelConfig").Add<LevelConfig>();
		GameObject spawnpoint = Build.Obj("Spawnpoint", null, 0, 1.5f);
		spawnpoint.tag = "Spawnpoint";
		spawnpoint.Add<MeshRenderer>();

		// Centred at x 25 and 70 wide, the ground spans x -10 to 60 with its top at y 0. The
		// walls, 1 wide and 6 high, close both ends: x -11 to -10 and 60 to 61, from y 0 to 6.
		Solid("Ground", 25, -0.5f, 70, 1);
		Solid("WallLeft", -10.5f, 3, 1, 6);
		Solid("WallRight", 60.5f, 3, 1, 6);
		// The platform spans x 27 to 31 with its top at y 2. The guard's Nav3 and Nav4 points
		// stand above it, reached by the jump link.
		Solid("Platform", 29, 1.8f, 4, 0.4f);
		// The exit is at x 12 in level2 and at x 55 elsewhere, short of the right wall at 60. The
		// exit trigger is 1 by 2 units.
		GameObject exit = Build.Obj("Exit", null, quick ? 12 : 55, 1);
		Build.Box(exit, 1, 2, true);
		exit.Add<LevelExit>();
		Loot("Loot1", 3, 1);
		Loot("Loot2", 5, 1);
		Build.Obj("Checkpoint1", null, 8, 1);

		if (!tutorial) new GameObject("GA").Add<GA_Controller>();
		var pools = new GameObject("Pools");
		pools.Add<ObjectPoolManager>().pools = new[] { new PoolDesc { prefab = ExplosionTemplate } };
		pools.Add<GameObjectPool>();
		new GameObject("ITweenPrewarmer").Add<ITweenPrewarmer>();
		new GameObject("LevelGrid").Add<LevelGrid>();
		// Only level1 and level3 get the guard and the traps. The tutorial gets the sign instead,
		// and level2 gets neither.
		if (!tutorial && !quick)
		{
			Guard();
			Traps();
		}
		else if (tutorial)
		{
			GameObject sign = Build.Obj("Sign", null, 4, 1);
			Build.Box(sign, 1, 2, true);
			var post = sign.Add<SignPost>();
			post.captionText = "Welcome, thief";
			post.text = "Run with the arrows, jump with space. Grab the loot and find the exit!";
		}
		Hud();
	}

	/// <summary>
	/// Solid boxes are not triggers and keep layer 0, since they have no parent to copy a layer
	/// from. Layer 0 is the layer the bullet's explode mask and the guard's sight treat as walls.
	/// </summary>
	static void Solid(string name, float x, float y, float w, float h) { Build.Box(Build.Obj(name, null, x, y), w, h); }

	/// <summary>The HUD: its widgets first, then HUDViewNGUI (its init uses them), then StealHudRoot last.</summary>
	static void Hud()
	{
		GameObject hud = Build.Obj("HUD", null, 0, 100);
		// The layer is set before any child is made, because Build.Obj copies the parent's layer
		// at creation. Every HUD widget therefore lands on the UI layer. Placing the HUD at y 100
		// keeps it away from the level geometry.
		hud.layer = Build.UILayer;
		Camera cam = Build.UICam("UICamera", hud);
		UILabel weaponName = Build.Label("weaponNameLabel", hud), levelNumber = Build.Label("levelNumberLabel", hud),
			highscore = Build.Label("highscoreLabel", hud), dollars = Build.Label("dollarLabel", hud), timer = Build.Label("timerLabel", hud);
		UISprite weaponBar = Build.Sprite("weaponBar", hud);
		var lives = new GameObject[3];
		for (int i = 0; i < lives.Length; i++) lives[i] = Build.Sprite("life" + (i + 1), hud).gameObject;
		GameObject pauseBtn = Build.Button("pauseBtn", hud), retryBtn = Build.Button("retryBtn", hud);

		GameObject p = Build.Panel("PauseMenu", hud).gameObject;
		var pause = new PauseMenuView
		{
			pauseRoot = p, soundFxToggle = Build.Toggle("pauseSoundFx", p), musicToggle = Build.Toggle("pauseMusic", p),
			retryButton = Build.Button("pauseRetry", p), continueButton = Build.Button("pauseContinue", p),
			exitButton = Build.Button("pauseExit", p), musicVolumeSlider = Build.Slider("pauseMusicVolume", p),
			soundVolumeSlider = Build.Slider("pauseSoundVolume", p)
		};

		GameObject e = Build.Panel("LevelEnd", hud).gameObject;
		var end = new HUDLevelEndScreen
		{
			levelEndRoot = e, lootLabel = Build.Label("lootLabel", e), timeLabel = Build.Label("timeLabel", e),
			bonusLabel = Build.Label("bonusLabel", e), totalScoreLabel = Build.Label("totalLabel", e),
			levelEndMessage = Build.Label("endMessage", e), resetLevelButton = Build.Button("endRetry", e),
			exitButton = Build.Button("endExit", e), nextButton = Build.Button("endNext", e),
			shareButton = Build.Button("endShare", e), highscoreFlash = Build.Sprite("highscoreFlash", e).gameObject,
			scoreStarView = Stars(e)
		};

		GameObject pop = Build.Panel("Popup", hud).gameObject;
		var popup = new PopupView
		{
			root = pop, caption = Build.Label("popupCaption", pop), text = Build.Label("popupText", pop),
			closeBtn = Build.Button("popupClose", pop)
		};

		var rate = Build.Panel("RatePopup", hud, 0).gameObject.Add<RatePopupView>();
		rate.yesBtn = Build.Button("rateYes", rate.gameObject);
		rate.noBtn = Build.Button("rateNo", rate.gameObject);

		// The touch buttons as EditControls lays them out.
		GameObject controls = Build.Obj("Controls", hud);
		var touch = controls.Add<TouchController>();
		touch.cam = cam;
		// The anchor at (0.8, -1.2) and the four EditControlsView default positions repeat the
		// EditControls layout, so the in-game buttons sit where that screen places them by
		// default.
		GameObject anchor = Build.Obj("Anchor", controls, 0.8f, -1.2f);
		touch.buttons.Add(TouchBtn("touchLeft", anchor, TouchController.TouchKey.Left, EditControlsView.LEFT_BTN_DEFAULT_LOCALPOS));
		touch.buttons.Add(TouchBtn("touchRight", anchor, TouchController.TouchKey.Right, EditControlsView.RIGHT_BTN_DEFAULT_LOCALPOS));
		touch.buttons.Add(TouchBtn("touchJump", anchor, TouchController.TouchKey.Jump, EditControlsView.JUMP_BTN_DEFAULT_LOCALPOS));
		touch.buttons.Add(TouchBtn("touchShoot", anchor, TouchController.TouchKey.Shoot, EditControlsView.SHOOT_BTN_DEFAULT_LOCALPOS));

		var view = hud.Add<HUDViewNGUI>();
		view.weaponNameLabel = weaponName;
		view.weaponBar = weaponBar;
		view.levelNumberLabel = levelNumber;
		view.highscoreLabel = highscore;
		view.dollarLabel = dollars;
		view.timerLabel = timer;
		view.pauseView = pause;
		view.levelEndScreen = end;
		view.popupView = popup;
		view.rateView = rate;
		view.controlsRoot = controls;
		view.popupRoot = pop;
		view.pauseButton = pauseBtn;
		view.retryButton = retryBtn;
		view.lives = lives;
		hud.Add<StealHudRoot>();  // last: the HUD's views register at their Start, once the player exists
	}

	/// <summary>
	/// Index i gets the sprite "star{i+1}", a particle child that does not play on awake, and the
	/// sound id "star{i+1}". All three arrays are sized 3 to match, and the ids are SoundManager
	/// effect ids.
	/// </summary>
	static ScoreStarsView Stars(GameObject parent)
	{
		var stars = Build.Obj("Stars", parent).Add<ScoreStarsView>();
		stars.scoreStars = new UISprite[3];
		stars.starParticleFx = new ParticleAnimator[3];
		stars.soundFxIds = new string[3];
		for (int i = 0; i < 3; i++)
		{
			string id = "star" + (i + 1);
			stars.scoreStars[i] = Build.Sprite(id, stars.gameObject);
			GameObject fx = Build.Obj(id + "Fx", stars.gameObject);
			fx.Add<ParticleSystem>().playOnAwake = false;
			stars.starParticleFx[i] = fx.Add<ParticleAnimator>();
			stars.soundFxIds[i] = id;
		}
		return stars;
	}

	static TouchController.TouchButtonDesc TouchBtn(string name, GameObject anchor, TouchController.TouchKey key, Vector3 pos)
	{
		// The touch button uses the same collider and sprite spot as EditControls, with a
		// TouchButton added and keyed by the TouchKey.
		return new TouchController.TouchButtonDesc { name = key, button = TouchSpot(name, anchor, pos).Add<TouchButton>() };
	}
}
