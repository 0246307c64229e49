// The host's menu scenes (mainMenu, levelPackSelect, levelSelect_1, EditControls), the level pack they share and
// the "SoundManager" resource, built in code as the scene files and assets would hold them. No part of the game.
using UnityEngine;
using steal;
using steal.audio;
using steal.game;
using steal.menu;

public static partial class Scenes
{
	/// <summary>The game's level pack: set 0 = level1, level2 (open); set 1 = level3 (locked until set 0 is passed).</summary>
	public static LevelPackData Pack;

	/// <summary>
	/// Each id becomes a silent 0.5 s clip in the effect list. The level prefabs' sound ids (jump,
	/// death, shoot, explosion, bounce, spawn, star1 to star3) are among them.
	/// </summary>
	static readonly string[] EffectIds = { "playerSpawning", "playerExitLevel", "star1", "star2", "star3", "jump", "death", "shoot", "explosion", "bounce", "spawn" };
	/// <summary>
	/// The music clips are 10 s long, which Build.Clip turns into 441000 samples at 44100 Hz. A 0.5
	/// s effect is 22050 samples.
	/// </summary>
	static readonly string[] MusicIds = { "menu", "ingame" };

	static void RegisterMenus()
	{
		Pack = ScriptableObject.CreateInstance<LevelPackData>();
		Pack.name = "LevelPack";
		// Set 0 (level1, level2) is unlocked and set 1 (level3) is locked. LevelSelect builds one
		// page per entry in this array.
		Pack.sets = new[] { Set(false, "level1", "level2"), Set(true, "level3") };

		// The SoundManager is registered as a named resource rather than placed in a scene. Its
		// builder fills the effect and music lists in the order of the id arrays.
		Engine.AddResource("SoundManager", Engine.Template(() =>
		{
			var go = new GameObject("SoundManager");
			var sm = go.Add<SoundManager>();
			foreach (string id in EffectIds) sm.effectList.Add(Sound(id, 0.5f));
			foreach (string id in MusicIds) sm.musicList.Add(Sound(id, 10f));
			return go;
		}));

		// The name "levelSelect_1" must match both the LevelPackController's levelSelectScene and
		// the pack view's first scene field. The names given for packs 2 and 3 have no builder
		// here.
		Engine.AddScene("mainMenu", MainMenu);
		Engine.AddScene("levelPackSelect", LevelPackSelect);
		Engine.AddScene("levelSelect_1", LevelSelect);
		Engine.AddScene("EditControls", EditControls);
	}

	static LevelSetData Set(bool locked, params string[] scenes)
	{
		// One LevelDesc is made per scene name, in the order given. With no names, the set has an
		// empty levels array.
		var levels = new LevelDesc[scenes.Length];
		for (int i = 0; i < scenes.Length; i++) levels[i] = new LevelDesc { sceneFile = scenes[i] };
		return new LevelSetData { levels = levels, locked = locked };
	}

	static SoundManager.SoundDesc Sound(string id, float seconds)
	{
		return new SoundManager.SoundDesc { soundId = id, audioClip = Build.Clip(id, seconds) };
	}

	/// <summary>A scene root on the UI layer (Build gives its children the same layer).</summary>
	static GameObject SceneRoot(string name)
	{
		GameObject go = Build.Obj(name);
		// The layer must be set before children are built, because Build.Obj copies a parent's
		// layer only at creation.
		go.layer = Build.UILayer;
		return go;
	}

	static void PackController()
	{
		// The same controller and pack are built into both mainMenu and levelSelect_1.
		var lpc = new GameObject("LevelPackController").Add<LevelPackController>();
		lpc.pack = Pack;
		lpc.levelSelectScene = "levelSelect_1";
	}

	/// <summary>A panel that starts hidden: its buttons take no clicks until the game shows it.</summary>
	static void HiddenPanel(UIPanel panel)
	{
		// The true argument includes colliders on inactive children. The call must come after the
		// panel's buttons are built, since it only turns off colliders that exist at that moment.
		foreach (Collider c in panel.GetComponentsInChildren<Collider>(true)) c.enabled = false;
	}

	// ---- mainMenu ----------------------------------------------------------------------------------

	static void MainMenu()
	{
		GameObject root = SceneRoot("MainMenu");
		root.Add<StealMainMenuRoot>();  // first: its context (and the SoundManager) exists before the views

		Camera cam = Build.UICam("UICamera", root);
		var splash = cam.gameObject.Add<SplashScreen>();
		// The splash panels are children of the camera object and hang off the SplashScreen
		// component.
		splash.background = Build.Panel("splashBackground", cam.gameObject);
		splash.first = Build.Panel("splashFirst", cam.gameObject);
		splash.second = Build.Panel("splashSecond", cam.gameObject);
		splash.uicam = cam.GetComponent<UICamera>();
		foreach (UIPanel p in new[] { splash.background, splash.first, splash.second }) p.gameObject.SetActive(false);  // shown by a first splash only

		new GameObject("IAPManager").Add<IAPManager>();
		new GameObject("AdManager").Add<AdManager>();
		PackController();

		// mainItems keeps the default alpha of 1, so it is the only main menu panel visible at
		// start. Options, Credits and loadingTxt start at alpha 0.
		var view = Build.Obj("MainMenuView", root).Add<MainMenuView>();
		GameObject v = view.gameObject;
		view.mainItems = Build.Panel("mainItems", v);
		GameObject main = view.mainItems.gameObject;
		view.playBtn = Build.Button("playBtn", main);
		view.playBtn2 = Build.Button("playBtn2", main);
		view.editControlsBtn = Build.Button("editControlsBtn", main);
		view.optionsBtn = Build.Button("optionsBtn", main);
		view.creditsBtn = Build.Button("creditsBtn", main);
		view.tutorialBtn = Build.Button("tutorialBtn", main);
		view.unlockFullGameBtn = Build.Button("unlockFullGameBtn", main);

		view.options = Build.Panel("Options", v, 0);
		GameObject options = view.options.gameObject;
		view.soundFxToggle = Build.Toggle("soundFxToggle", options);
		view.soundFxVolume = Build.Slider("soundFxVolume", options);
		view.musicFxToggle = Build.Toggle("musicFxToggle", options);
		view.musicVolume = Build.Slider("musicVolume", options);
		view.unlockFullGameBtn3 = Build.Button("unlockFullGameBtn3", options);
		view.IOS_optionBackBtn = Build.Button("IOS_optionBackBtn", options);
		// Run after all six option widgets are added, so each of their colliders is turned off.
		HiddenPanel(view.options);

		view.credits = Build.Panel("Credits", v, 0);
		Build.Label("creditsText", view.credits.gameObject, "Steal - the credits");
		view.IOS_creditsBackBtn = Build.Button("IOS_creditsBackBtn", view.credits.gameObject);
		HiddenPanel(view.credits);

		// Hidden through alpha only. It holds a label and no collider, so HiddenPanel has nothing
		// to turn off here.
		view.loadingTxt = Build.Panel("loadingTxt", v, 0);
		Build.Label("loadingTxtLabel", view.loadingTxt.gameObject, "Loading...");
	}

	// ---- levelPackSelect ---------------------------------------------------------------------------

	static void LevelPackSelect()
	{
		GameObject root = SceneRoot("LevelPackSelect");
		Build.UICam("UICamera", root);
		new GameObject("IAPManager").Add<IAPManager>();  // a duplicate of the menu's destroys itself

		var view = Build.Obj("LevelPackSelectView", root).Add<LevelPackSelectView>();
		view.levelSelectPanel = Build.Panel("levelSelectPanel", view.gameObject);
		GameObject panel = view.levelSelectPanel.gameObject;
		view.backButton = Build.Button("packBack", panel);
		view.removeAdsButton = Build.Button("removeAdsBtn", panel);
		view.levelPackButton1 = Build.Button("pack1Btn", panel);
		view.levelPackButton2 = Build.Button("pack2Btn", panel);
		view.levelPackButton3 = Build.Button("pack3Btn", panel);
		view.levelSelectScene1 = "levelSelect_1";
		view.levelSelectScene2 = "levelSelect_2";  // packs 2 and 3 are not built
		view.levelSelectScene3 = "levelSelect_3";
	}

	// ---- levelSelect_1 -----------------------------------------------------------------------------

	static void LevelSelect()
	{
		// PackController is built before the view, matching mainMenu's order of controller first.
		GameObject root = SceneRoot("LevelSelect");
		Build.UICam("UICamera", root);
		PackController();

		var view = Build.Obj("LevelSelectionView", root).Add<LevelSelectionView>();
		GameObject v = view.gameObject;
		view.loadingText = Build.Panel("loadingText", v, 0);
		Build.Label("loadingTextLabel", view.loadingText.gameObject, "Loading...");
		view.upgradeScreen = Build.Panel("upgradeScreen", v, 0);
		view.upgradeBackButton = Build.Button("upgradeBackButton", view.upgradeScreen.gameObject);
		view.unlockGameButton = Build.Button("unlockGameButton", view.upgradeScreen.gameObject);
		view.unlockLevelsPopup = Build.Panel("unlockLevelsPopup", v, 0);
		Build.Label("unlockLevelsText", view.unlockLevelsPopup.gameObject, "Pass every level of the previous set to unlock these");
		view.backToLevelSelectButton = Build.Button("backToLevelSelectButton", v);

		// One page per set ("Page0", "Page1": the view sorts pages by name), its level buttons direct children.
		int number = 1;
		// Pages get a next button on all but the last and a prev button on all but the first. With
		// two sets, Page0 holds only nextBtn0 and Page1 holds only prevBtn1.
		for (int i = 0; i < Pack.sets.Length; i++)
		{
			GameObject page = Build.Panel("Page" + i, v, 0).gameObject;
			var p = page.Add<LevelSelectionPage>();
			if (i < Pack.sets.Length - 1) p.nextButton = Build.Button("nextBtn" + i, page);
			if (i > 0) p.prevButton = Build.Button("prevBtn" + i, page);
			foreach (LevelDesc level in Pack.sets[i].levels)
			{
				GameObject go = Build.Button("levelBtn_" + level.sceneFile, page);
				var b = go.Add<LevelSelectionButton>();
				b.sceneName = level.sceneFile;
				b.stars = Build.Label("stars_" + level.sceneFile, go);
				b.highscore = Build.Label("highscore_" + level.sceneFile, go);
				// The number keeps counting across pages, so level1, level2 and level3 show 1, 2
				// and 3.
				Build.Label("LevelNumber", go, (number++).ToString());  // found by name by the button
			}
		}
	}

	// ---- EditControls ------------------------------------------------------------------------------

	static void EditControls()
	{
		GameObject root = SceneRoot("EditControls");
		root.Add<UIRoot>();
		var view = root.Add<EditControlsView>();
		Build.UICam("UICamera", root);

		// The touch-button layout the level HUD shares: the game's default positions under one anchor.
		GameObject anchor = Build.Obj("Anchor", root, 0.8f, -1.2f);
		// Each editable button starts at the game's default local position under the anchor, the
		// same spot the level HUD's TouchBtn uses for that key.
		view.jumpBtn = TouchSpot("jumpBtn", anchor, EditControlsView.JUMP_BTN_DEFAULT_LOCALPOS).Add<EditableButton>();
		view.shootBtn = TouchSpot("shootBtn", anchor, EditControlsView.SHOOT_BTN_DEFAULT_LOCALPOS).Add<EditableButton>();
		view.leftBtn = TouchSpot("leftBtn", anchor, EditControlsView.LEFT_BTN_DEFAULT_LOCALPOS).Add<EditableButton>();
		view.rightBtn = TouchSpot("rightBtn", anchor, EditControlsView.RIGHT_BTN_DEFAULT_LOCALPOS).Add<EditableButton>();

		// The UI camera's orthographic size of 1 shows y from -1 to 1. At y 0.85 these two buttons
		// sit near the top, on the left and right.
		view.backToMenuBtn = Build.Button("backToMenuBtn", root, -1.2f, 0.85f);
		view.resetControlsBtn = Build.Button("resetControlsBtn", root, 1.2f, 0.85f);
	}

	/// <summary>A touch button as EditControls lays it out.</summary>
	static GameObject TouchSpot(string name, GameObject anchor, Vector3 pos)
	{
		// The collider is 0.3 by 0.3, with a sprite child named after the spot plus "Sprite".
		// Callers add either EditableButton or TouchButton to the returned object.
		GameObject go = Build.Obj(name, anchor, pos.x, pos.y, pos.z);
		go.Add<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.1f);
		Build.Sprite(name + "Sprite", go);
		return go;
	}
}
