// Test helpers: each test starts the host's game afresh (own PlayerPrefs file) and drives it as the host does.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using steal.character.controller;
using steal.game;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
	static readonly string Prefs = Path.Combine(Path.GetTempPath(), "steal-tests-" + Environment.ProcessId + ".txt");

	static GameTest()
	{
		Environment.SetEnvironmentVariable("STEAL_PLAYERPREFS", Prefs);
		Engine.echo = false;
	}

	/// <summary>A fresh game in the scene, with empty PlayerPrefs; the menu's splash only runs when asked.</summary>
	protected static void Start(string scene = "mainMenu", bool splash = false)
	{
		File.Delete(Prefs);
		typeof(SplashScreen).GetField("_isFinished", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, !splash);
		Host.Start(scene);
	}

	/// <summary>Runs host commands, one a line, and returns their answers.</summary>
	protected static string Run(params string[] commands) { return string.Join("\n", commands.Select(Host.Execute)); }
	protected static void Frames(int count) { Engine.Frames(count); }
	protected static GameObject Find(string name) { return Host.Find(name); }
	protected static T Get<T>(string name) { return Find(name).GetComponent<T>(); }
	protected static string Text(string label) { return Get<UILabel>(label).text; }
	protected static bool Shown(string name) { return Find(name).activeInHierarchy; }
	protected static bool Logged(string text) { return Engine.log.Any(l => l.Contains(text)); }
	protected static void NoErrors() { Assert.DoesNotContain(Engine.log, l => l.StartsWith("[error]")); }
	protected static LevelController Level { get { return Get<LevelController>("LevelController"); } }
	protected static void Near(Vector3 want, Vector3 got, float tolerance = 0.001f) { Assert.True((want - got).magnitude < tolerance, "want " + want + ", got " + got); }

	/// <summary>A key pressed for a frame and released.</summary>
	protected static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		Frames(1);
		Input.SetKey(key, false);
		Frames(1);
	}

	/// <summary>A "touch" command on the centres of the named HUD touch buttons, as their TouchButtons see them.</summary>
	protected static string Touch(params string[] buttons)
	{
		string command = "touch";
		foreach (string name in buttons)
		{
			var button = Get<TouchButton>(name);
			Vector3 p = button.cam.WorldToScreenPoint(button.boxCollider.bounds.center);
			command += string.Format(CultureInfo.InvariantCulture, " {0} {1}", p.x, p.y);
		}
		return command;
	}

	protected static void Shoot() { Run(Touch("touchShoot"), "frames 2", "touch", "frames 1"); }

	/// <summary>Takes the weapon, runs into the left wall and fires at it: the blast comes back at the player.</summary>
	protected static void Blast(string weapon = "grenade")
	{
		Run("send LevelController PickupWeapon " + weapon, "key LeftArrow down", "frames 110", "key LeftArrow up");
		Shoot();
		for (int i = 0; i < 120 && Get<PlayerController>("Player(Clone)").health.currentHealth == 100; i++) Frames(1);
		Frames(2);
	}
}
