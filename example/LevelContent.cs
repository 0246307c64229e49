// The host's level content (guard, traps) of the level scenes and the prefabs they use, built in code as the
// scene files and prefabs would hold them: the guard zone, the traps and the camera shake hotspot. No part of
// the game.
using UnityEngine;
using HutongGames.PlayMaker;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using steal.ammo.model;
using steal.ammo.view;
using steal.character;
using steal.character.controller;
using steal.character.model;
using steal.game;
using steal.levelmechanics;
using steal.weapon;

public static partial class Scenes
{
	/// <summary>The robot clips CharacterView.init sets up.</summary>
	static readonly string[] RobotClips = { "missile_robot_idle", "Jumping", "Falling", "Taking_shot" };

	static GameObject BulletTemplate, CrateTemplate;
	static LootCollection GuardLoot;
	static CharacterAnimSet RobotAnimSet;

	/// <summary>The content's prefabs and assets: the guard's bullet, loot and anim set, the turret's crate.</summary>
	static void RegisterLevelContent()
	{
		BulletTemplate = Engine.Template(() =>
		{
			var go = new GameObject("Bullet") { layer = Build.ProjectileLayer };
			go.Add<Rigidbody>().useGravity = false;
			go.Add<SphereCollider>().radius = 0.1f;
			var model = go.Add<ProjectileModel>();
			model.damageLayers = 1 << Build.PlayerLayer;
			model.explodeOnTouchLayers = 1 | (1 << Build.PlayerLayer);  // Default: walls, ground
			model.blastRadius = 0.5f;
			model.damage = 25;
			model.timeout = 3;
			var view = go.Add<ProjectileView>();
			view.explosionPrefab = ExplosionTemplate;
			view.OnExplosionSoundID = "explosion";
			return go;
		});

		CrateTemplate = Engine.Template(() =>
		{
			var go = new GameObject("Crate");
			go.Add<BoxCollider>().size = Vector3.one * 0.5f;
			go.Add<Rigidbody>();
			return go;
		});

		GuardLoot = ScriptableObject.CreateInstance<LootCollection>();
		GuardLoot.name = "GuardLoot";
		GuardLoot.always.Add(LootTemplate);

		RobotAnimSet = ScriptableObject.CreateInstance<CharacterAnimSet>();
		RobotAnimSet.name = "RobotAnimSet";
		RobotAnimSet.characterType = CharacterAnimSet.TYPE_ROBOT;
		RobotAnimSet.setData = new[]
		{
			new CharacterAnimSet.AnimSet
			{
				name = "robot", idle = "missile_robot_idle", run = "missile_robot_idle", jumpUp = "Jumping",
				falling = "Falling", jumpLand = "missile_robot_idle", shoot = "Taking_shot"
			}
		};
	}

	// ---- the guard zone ----------------------------------------------------------------------------

	/// <summary>The nav graph, the waypoints and the guard who patrols them, chases and shoots the player.</summary>
	static void Guard()
	{
		var graph = new GameObject("NavGraph").Add<NavigationGraph>();
		Transform nav1 = NavPoint("Nav1", graph, 14, 1), nav2 = NavPoint("Nav2", graph, 26, 1),
			nav3 = NavPoint("Nav3", graph, 28, 3), nav4 = NavPoint("Nav4", graph, 30, 3);
		graph.connections.Add(new PointConnection { type = PointConnection.ConnType.Walk, A = nav1, B = nav2 });
		graph.connections.Add(new PointConnection { type = PointConnection.ConnType.Jump, A = nav2, B = nav3 });
		graph.connections.Add(new PointConnection { type = PointConnection.ConnType.Walk, A = nav3, B = nav4 });
		Transform wpA = Build.Obj("WP_A", null, 16, 1).transform, wpB = Build.Obj("WP_B", null, 29, 3).transform;

		GameObject guard = Build.Obj("Guard", null, 16, 1);
		guard.layer = Build.EnemyLayer;
		guard.Add<NPCModel>().waypointList.waypoints = new[] { wpA, wpB };
		guard.Add<Navigator2>();
		var npc = guard.Add<NPCController>();
		LineOfSightCone.LOSProperties los = guard.Add<LineOfSightCone>().properties;
		los.collisionLayer = 1 | (1 << Build.PlayerLayer);  // Default (walls block) + Player
		los.fov = 90;
		los.length = 8;
		los.minDistance = 1;

		Body(guard, RobotClips, RobotAnimSet);
		npc.lootDropper = guard.Add<LootDropper>();
		npc.lootDropper.lootCollection = GuardLoot;

		Fsm fsm = guard.Add<PlayMakerFSM>().Fsm;
		fsm.AddState("patrol",
			new NavigatorSetSpeed { speed = 3 },
			new NavigatorAction { action = NavigatorAction.Action.PatrolWaypoints, waypointPatrolMode = Navigator2.PatrolMode.PingPong },
			new LOSConeIsVisible { trueEvent = new FsmEvent("SEEN"), distanceLessThan = 8 });
		fsm.AddState("chase",
			new NavigatorAction { action = NavigatorAction.Action.ChasePlayer },
			new EnemyShoot(),
			new LOSConeIsVisible { falseEvent = new FsmEvent("LOST"), distanceLessThan = 8 });
		fsm.AddTransition("patrol", "SEEN", "chase");
		fsm.AddTransition("chase", "LOST", "patrol");

		// The gun at chest height, inside the guard's front half (local +z is the facing), shooting straight
		// ahead: its bullet starts clear of a player who stands right in front.
		var gun = Build.Obj("guardGun", guard, 0, 0.3f, 0.3f).Add<ProjectileWeapon>();
		gun.properties.projectilePrefab = BulletTemplate;
		gun.properties.angle = 0;
		gun.properties.projectileSpeed = 12;
		gun.properties.freq = 1;
		gun.OnShootSoundID = "shoot";

		var bar = Build.Obj("Healthbar", guard, 0, 1.5f);
		bar.Add<HealthbarView>().sprite = bar.Add<UISprite>();
		// Turned last: a child parented to a turned object would keep its world rotation.
		guard.transform.rotation = Quaternion.Euler(0, 90, 0);  // facing +x, as the navigator turns it
	}

	static Transform NavPoint(string name, NavigationGraph graph, float x, float y)
	{
		GameObject go = Build.Obj(name, graph.gameObject, x, y);
		go.Add<NavigationPoint>();
		return go.transform;
	}

	// ---- the traps ---------------------------------------------------------------------------------

	/// <summary>Laser, acid, moving trap, turret and the camera shake hotspot, left to right.</summary>
	static void Traps()
	{
		GameObject laser = Build.Obj("LaserTrap", null, 40, 3);
		laser.transform.rotation = Quaternion.Euler(90, 0, 0);  // forward points down
		var trap = laser.Add<LaserTrap>();
		trap.reflectLayer = 1;
		trap.damageLayer = 1 << Build.PlayerLayer;
		trap.maxReflection = 2;
		trap.startColor = trap.endColor = Color.red;
		Fsm laserFsm = laser.Add<PlayMakerFSM>().Fsm;
		laserFsm.AddState("on", new LaserBeamAction { laserActivated = true });
		laserFsm.AddState("off", new LaserBeamAction { laserActivated = false });
		laserFsm.AddTransition("on", "OFF", "off");
		laserFsm.AddTransition("off", "ON", "on");

		GameObject acid = Build.Obj("Acid", null, 44, 0.5f);
		Build.Box(acid, 2, 1, true);
		acid.Add<DamageOverTime>().damagePerSecond = 40;

		// The mover's tween is made before the ResetTrap: Start order = creation order, and the
		// ResetTrap's Start saves the tweeners the HOTweenComponent's Start generates.
		GameObject moving = Build.Obj("MovingTrap", null, 47, 3);
		GameObject mover = Build.Obj("Mover", moving);
		mover.Add<HOTweenComponent>().tweenDatas.Add(new HOTweenData { to = new Vector3(50, 3, 0), duration = 1.5f, loops = -1, loopType = LoopType.Yoyo });
		Build.Box(mover, 1, 1);
		moving.Add<ResetTrap>();

		GameObject turret = Build.Obj("Turret", null, 50, 4);
		turret.transform.rotation = Quaternion.Euler(0, -90, 0);  // facing -x, toward the player coming from the left
		turret.Add<RotateTowardsProxy>();
		turret.Add<PlayMakerFSM>().Fsm.AddState("aim",
			new RotateTowardsTarget { rotationSpeed = 90, maxClockwiseRotation = 45, maxCounterClockwiseRotation = 45 });
		var spawner = turret.Add<Spawner>();
		spawner.prefab = CrateTemplate;
		spawner.forwardForce = 300;
		spawner.OnSpawnSoundID = "spawn";

		GameObject hotspot = Build.Obj("ShakeHotspot", null, 52, 1);
		Fsm shakeFsm = hotspot.Add<PlayMakerFSM>().Fsm;
		shakeFsm.AddState("idle");
		shakeFsm.AddState("shake", new CameraShakeByDistance { hotspot = hotspot, hotspotRadius = 10 });
		shakeFsm.AddTransition("idle", "SHAKE", "shake");
		shakeFsm.AddTransition("shake", "SHAKE", "shake");
	}
}
