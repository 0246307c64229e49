// Test helpers: each test starts the host's game afresh (own PlayerPrefs file) and drives it as the host does.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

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
	protected static bool Logged(string text) { return Engine.log.Any(l => l.Contains(text)); }
	protected static void NoErrors() { Assert.DoesNotContain(Engine.log, l => l.StartsWith("[error]")); }

	/// <summary>A key pressed for a frame and released.</summary>
	protected static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		Frames(1);
		Input.SetKey(key, false);
		Frames(1);
	}
}
