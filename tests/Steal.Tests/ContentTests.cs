// The level's content: camera, animation, guard, traps, sound, pools, PlayMaker math actions and small tools,
// driven through the host's level1, and the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using steal;
using steal.audio;
using steal.character;
using steal.character.controller;
using steal.game;
using steal.levelmechanics;

public class ContentTests : GameTest
{
	static Transform Player { get { return Find("Player(Clone)").transform; } }
	static int PlayerHealth { get { return Get<PlayerController>("Player(Clone)").health.currentHealth; } }
	static float Fill(string name) { return Get<UISprite>(name).fillAmount; }
	/// <summary>
	/// Turn angle between two rotations, in degrees: for unit quaternions |dot| is the cosine of
	/// half the turn, so 2·acos(|dot|) gives the whole turn. Abs makes q and -q count as the same
	/// rotation, and Min(1, …) keeps a rounded-up dot from turning Acos into NaN. Example: identity
	/// against a 90° turn about z gives dot ≈ 0.7071, acos 45°, doubled 90°.
	/// </summary>
	static float Angle(Quaternion a, Quaternion b) { return 2 * Mathf.Acos(Mathf.Min(1, Mathf.Abs(Quaternion.Dot(a, b)))) * Mathf.Rad2Deg; }

	/// <summary>Damage as an explosion hands it to the object's GameEventListener.</summary>
	static void Hurt(string name, float amount) { Get<GameEventListener>(name).ProcessDamage(new DamageEvent(DamageType.Explosion, amount, 0, Vector3.zero)); }

	/// <summary>Puts the player down at x on the ground and lets the given frames pass.</summary>
	static void Put(float x, int frames, float y = 0.9f) { Player.position = new Vector3(x, y, 0); Frames(frames); }

	/// <summary>Sends SHAKE to the hotspot; true when the camera then jitters.</summary>
	static bool Shakes()
	{
		Transform cam = Find("GameCamera").transform;
		Run("fsm ShakeHotspot SHAKE");
		// The path length frame by frame is summed, not the net displacement, so a jitter that
		// ends near where it began still adds up past 0.5.
		float path = 0;
		for (int i = 0; i < 10; i++)
		{
			Vector3 last = cam.position;
			Frames(1);
			path += (cam.position - last).magnitude;
		}
		return path > 0.5f;
	}

	[Fact]
	public void CameraFollowsPlayerAndShakesOnlyNearAVisibleHotspot()
	{
		Start("level1");
		Frames(5);
		Transform cam = Find("GameCamera").transform;
		// Holds right for 60 frames, then waits 60 more so the camera can settle behind the now
		// still player.
		Run("key RightArrow down", "frames 60", "key RightArrow up", "frames 60");
		Assert.True(Player.position.x > 8);
		Assert.InRange(cam.position.x - Player.position.x, 2.5f, 3.1f);  // caught up, XOffset 3 ahead
		Assert.InRange(cam.position.y - Player.position.y, -0.2f, 0.2f);
		// The third argument is a precision of 3 decimal places, not a tolerance.
		Assert.Equal(-25, cam.position.z, 3);

		Assert.False(Shakes());  // hotspot off screen
		// 90 frames let the camera catch up with the moved player before the shake is tried.
		Put(38, 90);
		Assert.False(Shakes());  // on screen, but 14 from the player
		Put(48, 90);
		// At x 48 the player is close enough to the on-screen hotspot, so SHAKE now makes the
		// camera travel.
		Assert.True(Shakes());
	}

	[Fact]
	public void PlayerClipsFollowControllerAndWeapon()
	{
		Start("level1");
		Frames(20);
		Animation anim = Player.GetComponent<Animation>();
		Assert.True(anim["idleBreathing"].enabled);
		Run("key RightArrow down", "frames 5");
		Assert.True(anim["run"].enabled);
		Assert.False(anim["idleBreathing"].enabled);
		// A 3-frame Space press starts the jump; about 15 frames later the body is coming down,
		// and 20 more have it landed and idle again.
		Run("key RightArrow up", "key Space down", "frames 3", "key Space up");
		Assert.True(anim["jumpUp"].enabled);
		Frames(15);
		Assert.True(anim["falling"].enabled);
		Frames(20);
		Assert.True(anim["idleBreathing"].enabled);

		// With the controller quiet, a landing plays jumpLand and goes back to idle when the clip ends.
		var controller = Get<PlayerController>("Player(Clone)");
		// The controller is switched off so its own events cannot replace the clip the hand-sent
		// OnLanding starts.
		controller.enabled = false;
		controller.controllerMoved.Dispatch(CharacterEvents.OnLanding);
		Frames(10);
		Assert.True(anim["jumpLand"].enabled);
		Assert.False(anim["idleBreathing"].enabled);
		// 25 frames after the landing, jumpLand has run out and idle has taken over.
		Frames(15);
		Assert.False(anim["jumpLand"].enabled);
		Assert.True(anim["idleBreathing"].enabled);
		controller.enabled = true;

		// Picking up the bazooka swaps the clip set, so the same input now plays the carry
		// variants instead.
		Run("send LevelController PickupWeapon bazooka", "key RightArrow down", "frames 5");
		Assert.True(anim["runCarryBazooka"].enabled);
		Assert.False(anim["run"].enabled);
		Run("key RightArrow up", "frames 10");
		Assert.True(anim["idleBreathingCarryBazooka"].enabled);
		NoErrors();
	}

	[Fact]
	public void GuardPatrolsChasesShootsDiesDropsLootAndResets()
	{
		Start("level1");
		Transform guard = Find("Guard").transform;
		var nav = guard.GetComponent<Navigator2>();
		bool onPlatform = false;
		// The guard stays on the platform only briefly, so each frame is sampled and the flag
		// latches once seen.
		for (int i = 0; i < 180; i++)
		{
			Frames(1);
			// Grounded plus the height and x limits tells standing on the platform apart from
			// passing that point mid-jump.
			onPlatform |= nav.isGrounded && guard.position.y > 2.8f && guard.position.x > 26.5f;
		}
		Assert.True(onPlatform);  // walked to Nav2 and jumped up to the platform
		Assert.True(guard.position.x < 26);  // and back toward WP_A
		Assert.Equal("patrol", Get<PlayMakerFSM>("Guard").Fsm.ActiveStateName);

		// Six units along the guard's own forward puts the player straight ahead of it.
		Player.position = guard.position + guard.forward * 6;  // in its cone
		Frames(10);
		Assert.Equal("chase", Get<PlayMakerFSM>("Guard").Fsm.ActiveStateName);
		Frames(30);
		Assert.True(PlayerHealth < 100);  // its bullets hit

		Hurt("Guard", 30);
		// A 30-point hit leaves 0.7 of the bar; the next 70 bring the total damage to 100, which
		// deactivates the guard.
		Assert.Equal(0.7f, Fill("Healthbar"), 3);
		Vector3 deathAt = guard.position;
		Hurt("Guard", 70);
		Assert.False(guard.gameObject.activeSelf);
		Near(deathAt, Find("Loot(Clone)").transform.position);

		// The restart must bring back the same guard object active, at its start, with a full bar
		// and patrolling again.
		Run("send LevelController RestartLevel");
		Assert.True(guard.gameObject.activeSelf);
		Near(new Vector3(16, 1, 0), guard.position);
		Assert.Equal(1, Fill("Healthbar"));
		Assert.Equal("patrol", Get<PlayMakerFSM>("Guard").Fsm.ActiveStateName);
		NoErrors();
	}

	[Fact]
	public void TrapsHurtReturnTurnAndSpawn()
	{
		Start("level1");
		Transform mover = Find("Mover").transform, turret = Find("Turret").transform;
		// Sixty frames let the laser reach its steady two-point beam before it is read.
		Frames(60);
		LineRenderer beam = Get<LineRenderer>("LaserTrap");
		Assert.Equal(2, beam.positionCount);  // emitter, ground
		Near(new Vector3(40, 0, 0), beam.GetPosition(1));
		Put(40, 1);
		// With the player in the beam for one frame, the line shrinks to a single point.
		Assert.Equal(1, beam.positionCount);  // stops at the player it hurts
		// The player has lost at least 10 health and is still alive.
		Assert.InRange(PlayerHealth, 1, 90);
		Run("fsm LaserTrap OFF", "frames 1");
		Assert.Equal(0, beam.positionCount);

		Put(44, 1);
		int before = PlayerHealth;
		// Health read three times 6 frames apart, strictly falling each time, shows damage that
		// repeats rather than a single hit.
		Frames(6);
		int early = PlayerHealth;
		Frames(6);
		Assert.True(before > early && early > PlayerHealth && PlayerHealth > 0);  // acid hurts over time

		Assert.True(mover.position.x > 47.5f);  // moved away
		Run("send LevelController RestartLevel");
		// RestartLevel puts the mover back at its start; ten frames later it has moved on again.
		Near(new Vector3(47, 3, 0), mover.position);
		Frames(10);
		Assert.True(mover.position.x > 47.2f);  // and moves again

		// Each component of the turret's forward lies within 0.01 of the unit direction to the
		// player.
		Near((Player.position - turret.position).normalized, turret.forward, 0.01f);  // turned toward the player
		// The Spawn message carries its position as the text "50,4,0".
		Run("send Turret Spawn 50,4,0", "frames 1");
		Rigidbody crate = Find("Crate(Clone)").rigidbody;
		Assert.True(crate.velocity.x < -1);  // thrown forward (-x)
		Assert.Contains(Object.FindObjectOfType<SoundManager>().GetComponentsInChildren<AudioSource>(), a => a.isPlaying && a.clip.name == "spawn");
	}

	[Fact]
	public void PooledEffectsByIdAndOneLoopingMusicTrack()
	{
		Start("level1");
		Frames(2);
		var sounds = Object.FindObjectOfType<SoundManager>();
		AudioSource music = sounds.GetComponent<AudioSource>();
		// The music source sits on the manager itself, so it is left out; only the child sources
		// count as effects.
		System.Func<AudioSource[]> playing = () => sounds.GetComponentsInChildren<AudioSource>().Where(a => a != music && a.isPlaying).ToArray();
		Assert.Equal("ingame", music.clip.name);
		Assert.True(music.isPlaying && music.loop);

		AudioSource spawned = playing().Single();  // the level start's, from the pool, at the spawnpoint
		Assert.Equal("playerSpawning", spawned.clip.name);
		Assert.Same(sounds.transform, spawned.transform.parent);
		Near(new Vector3(0, 1.5f, 0), spawned.transform.position);
		// An unknown id starts nothing: still just the one effect playing.
		sounds.SpawnSound("noSuchSound", Vector3.zero);
		Assert.Single(playing());

		Frames(20);
		Assert.Empty(playing());
		Assert.False(spawned.gameObject.activeSelf);  // back in the pool
		sounds.SpawnSound("jump", new Vector3(3, 1, 0));
		// The effect handed back to the pool is the very instance reused for the next sound.
		Assert.Same(spawned, playing().Single());  // and handed out again

		sounds.PlayMusic("menu");
		Assert.Equal("menu", music.clip.name);
		// Changing the track reuses the one AudioSource on the manager rather than adding another.
		Assert.Single(sounds.GetComponents<AudioSource>());
		sounds.PlayMusic("noSuchTrack");
		Assert.True(music.isPlaying && music.clip.name == "menu");
		Assert.True(Logged("no musicId  noSuchTrack found!"));
	}

	[Fact]
	public void PoolsHandOutReuseAndGrow()
	{
		Start("level1");
		Frames(1);
		var manager = Get<ObjectPoolManager>("Pools");
		Assert.Same(manager, ObjectPoolManager.instance);
		// No pool is set up for Crate, so the lookup gives null.
		Assert.Null(manager.GetPool("Crate"));
		Pool pool = manager.GetPool("Explosion");
		Transform pools = manager.transform;
		// The Explosion pool starts with 10 instances made ahead of time, each parented under
		// Pools.
		Assert.Equal(10, pools.childCount);

		// Instances come out inactive; the caller activates them.
		GameObject first = pool.GetInstance();
		Assert.False(first.activeSelf);
		Assert.Same(pools, first.transform.parent);
		// The instance just released is the next one handed out.
		pool.Release(first);
		Assert.Same(first, pool.GetInstance());
		var rest = Enumerable.Range(0, 10).Select(i => pool.GetInstance()).ToList();
		// With all 10 first instances out, the eleventh request makes a new one, raising the child
		// count to 11.
		Assert.Equal(11, rest.Append(first).Distinct().Count());  // the eleventh is made anew
		Assert.Equal(11, pools.childCount);

		var objects = Get<GameObjectPool>("Pools");
		GameObject prefab = manager.pools[0].prefab;
		// This pool holder has no Explosion pool yet, so it returns null and logs an error.
		Assert.Null(objects.Instantiate(prefab, Vector3.one, Quaternion.identity));
		Assert.True(Logged("[error] no pool for Explosion found!"));
		// Adding 2 puts 13 children under Pools; the second AddPool under the same prefab name
		// adds none.
		objects.AddPool(prefab, 2);
		objects.AddPool(prefab, 5);  // the same name again: ignored
		Assert.Equal(13, pools.childCount);
		// Instantiating through the pool gives an active instance, still under Pools, at the
		// requested position.
		GameObject boom = objects.Instantiate(prefab, new Vector3(1, 2, 0), Quaternion.identity);
		Assert.True(boom.activeSelf);
		Assert.Same(pools, boom.transform.parent);
		Near(new Vector3(1, 2, 0), boom.transform.position);
	}

	[Fact]
	public void RandomActionsInAPlayMakerFsm()
	{
		Start("level1");
		var coin = new RandomBool();
		var real = new RandomFloat();
		var die = new RandomInt();
		var fullDie = new RandomInt();
		// Reset gives each action the default values it would get when added in the editor.
		foreach (FsmStateAction action in new FsmStateAction[] { coin, real, die, fullDie }) action.Reset();  // as the editor adds them
		real.min = 2;
		real.max = 3;
		die.min = fullDie.min = 1;
		// With max 3 exclusive, die only yields 1 and 2; fullDie sets inclusiveMax, so it yields
		// 1, 2 and 3.
		die.max = fullDie.max = 3;
		fullDie.inclusiveMax = true;
		Fsm fsm = new GameObject("Dice").AddComponent<PlayMakerFSM>().Fsm;
		fsm.AddState("roll", coin, real, die, fullDie);
		// A transition from the state to itself makes each ROLL event enter the state again and
		// rerun all four actions.
		fsm.AddTransition("roll", "ROLL", "roll");
		Frames(1);

		var coins = new HashSet<bool>();
		var dice = new HashSet<int>();
		var fullDice = new HashSet<int>();
		// If every value is equally likely, 200 rolls miss one of fullDie's three faces with a
		// chance of about 3·(2/3)^200 ≈ 2e-35, so the set checks below are effectively certain.
		for (int i = 0; i < 200; i++)
		{
			Run("fsm Dice ROLL");
			coins.Add(coin.storeResult.Value);
			Assert.InRange(real.storeResult.Value, 2, 3);
			dice.Add(die.storeResult.Value);
			fullDice.Add(fullDie.storeResult.Value);
		}
		Assert.Equal(2, coins.Count);
		Assert.Equal(new[] { 1, 2 }, dice.OrderBy(v => v));
		Assert.Equal(new[] { 1, 2, 3 }, fullDice.OrderBy(v => v));
		NoErrors();
	}

	[Fact]
	public void SmallTools()
	{
		Start("level1");
		Frames(2);
		// Example: (1.3, 0.2, -0.6) snaps to (1.5, 0, -0.5).
		Near(new Vector3(1.5f, 0, -0.5f), Get<LevelGrid>("LevelGrid").SnapToGrid(null, new Vector3(1.3f, 0.2f, -0.6f)));

		// An explosion made outside the pool removes itself: still there after 20 frames, gone
		// after 40.
		GameObject boom = Object.Instantiate(Get<ObjectPoolManager>("Pools").pools[0].prefab);
		Frames(20);
		Assert.True(boom != null);
		Frames(20);
		Assert.True(boom == null);  // gone when its particles ended (1 s)

		Transform bar = Find("Healthbar").transform;
		// The healthbar keeps a world rotation of identity even though the guard it sits on is
		// turned.
		Assert.Equal(Quaternion.identity, bar.rotation);  // upright on the turned guard
		var healthbar = bar.GetComponent<HealthbarView>();
		// SetValue clamps to the range 0 to 1: 1.5 fills the bar fully and -0.5 empties it.
		healthbar.SetValue(1.5f);
		Assert.Equal(1, Fill("Healthbar"));
		healthbar.SetValue(-0.5f);
		Assert.Equal(0, Fill("Healthbar"));

		Assert.False(Find("grenadeMesh").activeSelf);
		Assert.False(Find("bazookaMesh").activeSelf);
		// Picking up the grenade shows only the grenade mesh; the bazooka mesh stays hidden.
		Run("send LevelController PickupWeapon grenade");
		Assert.True(Find("grenadeMesh").activeSelf);
		Assert.False(Find("bazookaMesh").activeSelf);

		// Each node's OnDrawGizmos has to leave Gizmos.color as it found it.
		Color gizmo = Gizmos.color;
		foreach (string node in new[] { "Nav1", "Nav2", "Nav3", "Nav4" })
		{
			Assert.NotNull(Get<NavigationPoint>(node));
			Run("send " + node + " OnDrawGizmos");
		}
		Assert.Equal(gizmo, Gizmos.color);

		Assert.True(Logged("Itween warmup done"));
		// The iTween component lerps its object to the target and then destroys only itself, so
		// the prewarmer object remains at the origin.
		Frames(100);
		Assert.NotNull(Find("ITweenPrewarmer"));
		Near(Vector3.zero, Find("ITweenPrewarmer").transform.position);
		NoErrors();
	}

	// ---- rules ----------------------------------------------------------------------------------

	[Fact]
	public void NavigationGraph_PathsNearestAndEscapeNodes()
	{
		Start("level1");
		var graph = Get<NavigationGraph>("NavGraph");
		PathNode nav1 = graph.GetNearestNode(new Vector3(14, 1, 0)), nav4 = graph.GetNearestNode(new Vector3(30, 3, 0));
		var path = new List<PathNode>();
		// The path is filled from the goal back to the start: Nav4 first, Nav1 last.
		Assert.True(graph.FindPath(nav1, nav4, ref path));
		Assert.Same(nav4, path.First());
		Assert.Same(nav1, path.Last());
		float[] steps = path.Zip(path.Skip(1), (a, b) => (a.Position - b.Position).magnitude).ToArray();
		Assert.Equal(15, steps.Length);  // 12 walk steps to Nav2, the jump, 2 walk steps on the platform
		// Exactly one step of √8 ≈ 2.83, the jump; every other step is 1 unit.
		Assert.Single(steps, s => Mathf.Abs(s - Mathf.Sqrt(8)) < 0.01f);
		Assert.Equal(14, steps.Count(s => Mathf.Abs(s - 1) < 0.01f));
		// A node that is not part of the graph cannot be reached, so FindPath returns false.
		Assert.False(graph.FindPath(nav1, new PathNode(new Vector3(40, 1, 0)), ref path));

		Near(new Vector3(20, 1, 0), graph.GetNearestNode(new Vector3(20.3f, 1.4f, 0)).Position);
		// (14, 2.5) is out of the default search range, but within a range of 2 its nearest node
		// is Nav1.
		Assert.Null(graph.GetNearestNode(new Vector3(14, 2.5f, 0)));
		Assert.Same(nav1, graph.GetNearestNode(new Vector3(14, 2.5f, 0), 2));
		// The escape node is the far end: near Nav1 it is Nav4, and near Nav4 it is Nav1.
		Assert.Same(nav4, graph.GetEscapeNode(new Vector3(15, 1, 0)));
		Assert.Same(nav1, graph.GetEscapeNode(new Vector3(29, 3, 0)));

		// A walk of seven 1-unit steps (cost 7) beside a detour of two 3.5-unit jumps (cost 24), and a jump
		// link far off whose padded bounds corner at (68, -2) has no node within 25.
		var go = new GameObject("TestGraph");
		// The connections are filled in while the object is inactive; it is activated only after
		// all four are added.
		go.SetActive(false);
		var test = go.AddComponent<NavigationGraph>();
		System.Func<float, float, Transform> point = (x, y) => { var t = new GameObject("P").transform; t.position = new Vector3(x, y, 0); return t; };
		Transform s = point(100, 0), e = point(100, 7), detour = point(100, 3.5f);
		test.connections.Add(new PointConnection { type = PointConnection.ConnType.Walk, A = s, B = e });
		test.connections.Add(new PointConnection { type = PointConnection.ConnType.Jump, A = s, B = detour });
		test.connections.Add(new PointConnection { type = PointConnection.ConnType.Jump, A = detour, B = e });
		test.connections.Add(new PointConnection { type = PointConnection.ConnType.Jump, A = point(70, 40), B = point(130, 20) });
		go.SetActive(true);
		Assert.True(test.FindPath(test.GetNearestNode(s.position), test.GetNearestNode(e.position), ref path));
		// Start plus seven 1-unit nodes: the cheaper walk (7) wins over the jump detour (24).
		Assert.Equal(8, path.Count);  // the walk
		Near(new Vector3(130, 20, 0), test.GetEscapeNode(s.position).Position);
	}

	[Fact]
	public void LineOfSightCone_SeesThePlayerOnlyInRangeInFovAndUnblocked()
	{
		Start("level1");
		Frames(5);
		Run("send Guard OnVisibleOff");  // the navigator pauses: the guard stands, facing +x
		var cone = Get<LineOfSightCone>("Guard");
		Vector3 guard = cone.transform.position;
		// Puts the player at an offset from the guard, lets 2 frames pass, and then reads the
		// cone's sight flag.
		System.Func<float, float, bool> sees = (dx, dy) => { Put(guard.x + dx, 2, guard.y + dy); return cone.isPlayerOnSight; };
		Assert.True(sees(4, 0));
		Assert.False(sees(9.5f, 0));  // beyond its length 8
		Assert.False(sees(-4, 0));  // behind
		// (2, 3) lies atan(3/2) ≈ 56.3° above the guard's facing, beyond the 45° half angle.
		Assert.False(sees(2, 3));  // above the 45 degree half angle
		// Back in view again, so no earlier miss stays latched.
		Assert.True(sees(4, 0));

		var wall = new GameObject("TestWall");
		// A box 0.5 wide, 4 tall and 2 deep halfway to the player, at x + 2, blocks the sight
		// line.
		wall.transform.position = guard + new Vector3(2, 0, 0);
		wall.AddComponent<BoxCollider>().size = new Vector3(0.5f, 4, 2);
		Assert.False(sees(4, 0));
	}

	[Fact]
	public void Navigator2_LoopReturnsToTheFirstWaypointAndASingleWaypointHolds()
	{
		Start("level1");
		Frames(5);
		Transform guard = Find("Guard").transform, wpA = Find("WP_A").transform, mid = new GameObject("WP_Mid").transform;
		mid.position = new Vector3(20, 1, 0);
		var nav = guard.GetComponent<Navigator2>();
		nav.PatrolWaypoints(new[] { wpA, mid }, Navigator2.PatrolMode.Loop);
		bool atMid = false, backAtA = false;
		for (int i = 0; i < 200; i++)
		{
			Frames(1);
			// The flags latch in order: first near WP_Mid at x 20, then back near WP_A, so a
			// single visit cannot pass.
			atMid |= guard.position.x > 18.5f;
			backAtA |= atMid && guard.position.x < 17.5f;
		}
		Assert.True(backAtA);

		nav.PatrolWaypoints(new[] { wpA });
		Frames(60);
		// With one waypoint the guard holds near WP_A instead of wandering off.
		Assert.InRange(guard.position.x, 15, 17.5f);
		NoErrors();
	}

	[Fact]
	public void RotateTowardsTarget_TurretNeverTurnsPastItsLimits()
	{
		Start("level1");
		Transform turret = Find("Turret").transform;
		// The starting rotation; `most` records the furthest turn away from it over all frames.
		Quaternion aim = turret.rotation;
		Frames(1);  // the player drops in
		float most = 0;
		System.Action<float> watch = height =>
		{
			for (int i = 0; i < 60; i++)
			{
				// The player is set back to this point every frame, so gravity never gets to move
				// it.
				Player.position = new Vector3(48, height, 0);  // held there
				Frames(1);
				most = Mathf.Max(most, Angle(aim, turret.rotation));
			}
		};
		watch(1);  // left of and steeply below the turret: counter-clockwise, toward the player, to the limit
		// Forward at (-0.7071, -0.7071, 0) is 45° below -x, the counter-clockwise limit.
		Near(new Vector3(-0.7071f, -0.7071f, 0), turret.forward, 0.01f);
		watch(12);  // steeply above it: clockwise, past the start to the other limit
		Near(new Vector3(-0.7071f, 0.7071f, 0), turret.forward, 0.01f);
		// Over both watches the turn never went beyond 45° from the start, give or take rounding.
		Assert.InRange(most, 44.9f, 45.01f);

		// A second turret whose clockwise side is free (360): the counter-clockwise limit still holds.
		var free = new GameObject("FreeTurret");
		free.transform.position = turret.position;
		free.transform.rotation = aim;
		free.AddComponent<RotateTowardsProxy>();
		free.AddComponent<PlayMakerFSM>().Fsm.AddState("aim",
			new RotateTowardsTarget { rotationSpeed = 90, maxClockwiseRotation = 360, maxCounterClockwiseRotation = 45 });
		watch(1);
		Near(new Vector3(-0.7071f, -0.7071f, 0), free.transform.forward, 0.01f);
		watch(12);  // clockwise, past 45, all the way to the player
		// With its clockwise limit at 360, the free turret keeps turning until it faces the
		// player.
		Near((Player.position - free.transform.position).normalized, free.transform.forward, 0.01f);
	}

	/// <summary>A child prefab with a rigidbody and no collider, so the children never bump into each other.</summary>
	static GameObject Kid;

	/// <summary>Three (or count) rigidbody children thrown by a GrenadeChildSpawner in that mode from a blast at `at`.</summary>
	static List<Rigidbody> Throw(SpawnDirectionMode mode, Vector3 at, int count = 3, float turn = 0, Vector3 offset = default(Vector3))
	{
		// Old children are destroyed at once, not at frame end, so the search below finds only the
		// new ones.
		foreach (Rigidbody old in Object.FindObjectsOfType<Rigidbody>().Where(r => r.name == "Kid(Clone)")) Object.DestroyImmediate(old.gameObject);
		Transform blast = new GameObject("Blast").transform;
		blast.position = at;
		// A turn about Y swings the blast's forward out of +x.
		blast.rotation = Quaternion.Euler(0, turn, 0);
		new GrenadeChildSpawner { spawnObjects = Enumerable.Repeat(Kid, count).ToArray(), spawnDirectionMode = mode, spawnObjectOffset = offset }.Spawn(blast);
		return Object.FindObjectsOfType<Rigidbody>().Where(r => r.name == "Kid(Clone)").ToList();
	}

	[Fact]
	public void GrenadeChildSpawner_ModesPlaceAndPushChildren()
	{
		Start("level1");
		Frames(1);
		// The child has no collider, so the physics step's sweep finds no contacts for it and it
		// moves freely by its velocity.
		Kid = Engine.Template(() => { var go = new GameObject("Kid"); go.AddComponent<Rigidbody>(); return go; });
		var at = new Vector3(20, 5, 0);

		List<Rigidbody> kids = Throw(SpawnDirectionMode.SpreadDown, at);
		Assert.All(kids, k => Near(at, k.position));
		Frames(1);  // pushes down, sideways -1, 0, 1 (centred) times 5
		// By the physics step, velocity gains force × dt once (mass 1, acceleration cleared
		// afterwards), so a sideways force of ±5 gives ±0.1 when the step is 0.02.
		Assert.Equal(new[] { -0.1f, 0f, 0.1f }, kids.Select(k => (float)System.Math.Round(k.velocity.x, 3)));
		Assert.All(kids, k => Assert.True(k.velocity.y < -0.9f));

		kids = Throw(SpawnDirectionMode.SpreadToSides, at);
		Frames(1);
		Assert.Equal(new[] { -0.2f, 0f, 0.2f }, kids.Select(k => (float)System.Math.Round(k.velocity.x, 3)));
		Assert.All(kids, k => Assert.Equal(0, k.velocity.y));

		kids = Throw(SpawnDirectionMode.Star, at, 4, 90);  // forward +x, turning toward +y
		Vector3[] rays = { Vector3.right, Vector3.up, Vector3.left, Vector3.down };
		// Each child starts 1 unit out along its own ray.
		for (int i = 0; i < 4; i++) Near(at + rays[i], kids[i].position);
		Frames(1);
		// The loose 0.45 tolerance leaves room for what one step of gravity adds.
		for (int i = 0; i < 4; i++) Near(rays[i] * 0.2f, kids[i].velocity, 0.45f);

		kids = Throw(SpawnDirectionMode.SpreadEvenlyHorizontal, at);
		// Children are centred on the blast and set 1 unit apart.
		Assert.Equal(new[] { 19f, 20f, 21f }, kids.Select(k => k.position.x));
		kids = Throw(SpawnDirectionMode.SpreadEvenlyHorizontal, new Vector3(59.2f, 3, 0));  // WallRight from x 60
		// Centred, the three would be at 58.2, 59.2 and 60.2; the one at 60.2 falls inside the
		// wall and is dropped.
		Assert.Equal(new[] { 58.2f, 59.2f }, kids.Select(k => (float)System.Math.Round(k.position.x, 3)));
		kids = Throw(SpawnDirectionMode.SpreadEvenlyHorizontal, new Vector3(-9.3f, 3, 0));  // WallLeft up to x -10
		// Likewise -10.3 lies past the left wall, leaving -9.3 and -8.3.
		Assert.Equal(new[] { -9.3f, -8.3f }, kids.Select(k => (float)System.Math.Round(k.position.x, 3)));

		kids = Throw(SpawnDirectionMode.SpreadEvenlyVertical, at, offset: new Vector3(0, 0.5f, 0));
		// Centred on 5 at 4, 5 and 6, then moved up by the 0.5 offset.
		Assert.Equal(new[] { 4.5f, 5.5f, 6.5f }, kids.Select(k => k.position.y));
		kids = Throw(SpawnDirectionMode.SpreadEvenlyVertical, new Vector3(20, 0.8f, 0));  // the ground's top at 0
		// The third place, -0.2, is below the ground's top at 0 and is dropped.
		Assert.Equal(new[] { 0.8f, 1.8f }, kids.Select(k => (float)System.Math.Round(k.position.y, 3)));
	}
}
