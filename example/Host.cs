// The host: the engine's part and no more. It registers the game's scenes (built in code, see
// *Scenes.cs) and prefabs, starts the first scene, runs the frame loop and turns typed commands into
// device input and the messages scene content would send. No part of the game.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Host
{
	public const string Help =
		"commands: frames [n] | key <KeyCode> down|up | touch [x y ...] | click <name> | drag <name> <dx> <dy>\n" +
		"  | slider <name> <0..1> | toggle <name> on|off | pause | resume | send <name> <message> [text|x,y,z|@object]\n" +
		"  | fsm <name> <event> | show [name] | load <scene> | quit | help";

	/// <summary>A fresh engine with the game's scenes and prefabs, in the given scene; on a device, as the Android player.</summary>
	public static void Start(string scene = "mainMenu", bool device = false)
	{
		Engine.Reset();
		if (device)
		{
			Application.isEditor = false;
			Application.platform = RuntimePlatform.Android;
		}
		Scenes.Register();
		Engine.LoadScene(scene);
	}

	public static GameObject Find(string name) { return Engine.Find(name); }

	/// <summary>Runs one typed command and returns what it reports (the game logs on its own).</summary>
	public static string Execute(string line)
	{
		string[] a = (line ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return "empty command ignored (type help)";
		try
		{
			switch (a[0].ToLowerInvariant())
			{
				case "frames":
					Engine.Frames(a.Length > 1 ? int.Parse(a[1]) : 1);
					return string.Format(CultureInfo.InvariantCulture, "{0} t={1:0.00}s frame {2}", Application.loadedLevelName, Time.time, Time.frameCount);
				case "key":
					Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true), a.Length < 3 || a[2] == "down");
					return "key " + a[1] + " " + (a.Length < 3 ? "down" : a[2]);
				case "touch":
					Input.SetTouches(Enumerable.Range(0, (a.Length - 1) / 2).Select(i => new Vector2(F(a[1 + 2 * i]), F(a[2 + 2 * i]))).ToArray());
					return "touches: " + (a.Length - 1) / 2;
				case "click":
					return UICamera.Click(Need(a, 1)) ? "clicked " + a[1] : "click on " + a[1] + " not delivered";
				case "drag":
					return UICamera.Drag(Need(a, 1), new Vector2(F(a[2]), F(a[3]))) ? "dragged " + a[1] : "drag of " + a[1] + " not delivered";
				case "slider":
					Need(a, 1).GetComponent<UISlider>().value = F(a[2]);
					return Show(a[1]);
				case "toggle":
					Need(a, 1).GetComponent<UIToggle>().value = a[2] == "on";
					return Show(a[1]);
				case "pause":
				case "resume":
					Engine.PauseApplication(a[0] == "pause");
					return "application " + (a[0] == "pause" ? "paused" : "resumed");
				case "send":
					Need(a, 1).SendMessage(a[2], Arg(a.Length > 3 ? string.Join(" ", a.Skip(3)) : null));
					return "sent " + a[2] + " to " + a[1];
				case "fsm":
					Need(a, 1).GetComponent<PlayMakerFSM>().SendEvent(a[2]);
					return Show(a[1]);
				case "show":
					return a.Length > 1 ? Show(a[1]) : string.Format(CultureInfo.InvariantCulture, "scene {0} t={1:0.00}s timeScale={2}", Application.loadedLevelName, Time.time, Time.timeScale);
				case "load":
					if (!Engine.HasScene(a[1])) return "unknown scene " + a[1];
					Engine.LoadScene(a[1]);
					return "loaded " + a[1];
				case "quit":
					Engine.quitRequested = true;
					return "bye";
				case "help":
					return Help;
				default:
					return "unknown command " + a[0] + " ignored (type help)";
			}
		}
		catch (IndexOutOfRangeException) { return "missing argument for " + a[0] + " (type help)"; }
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is NullReferenceException || e is OverflowException)
		{
			return a[0] + ": " + e.Message;
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>A message argument: "@name" is that object's transform (as a trigger hands over its own),
	/// "x,y,z" a point, anything else the text.</summary>
	static object Arg(string s)
	{
		if (s == null) return null;
		if (s.StartsWith("@")) return Need(new[] { s.Substring(1) }, 0).transform;
		string[] p = s.Split(',');
		if (p.Length == 3 && p.All(x => float.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
			return new Vector3(F(p[0]), F(p[1]), F(p[2]));
		return s;
	}

	static GameObject Need(string[] a, int i)
	{
		GameObject go = Find(a[i]);
		if (go == null) throw new ArgumentException("no object named " + a[i]);
		return go;
	}

	/// <summary>The state of a named object: active, position, rotation and what its widgets and parts hold.</summary>
	public static string Show(string name)
	{
		GameObject go = Find(name);
		if (go == null) return "no object named " + name;
		var sb = new StringBuilder();
		sb.AppendFormat("{0}: active={1} pos={2} rot={3}", name, go.activeInHierarchy, go.transform.position, go.transform.eulerAngles);
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c is UILabel) sb.AppendFormat(" text=\"{0}\"", ((UILabel)c).text);
			else if (c is UIPanel) sb.AppendFormat(CultureInfo.InvariantCulture, " alpha={0:0.00}", ((UIPanel)c).alpha);
			else if (c is UISprite) sb.AppendFormat(CultureInfo.InvariantCulture, " fill={0:0.00} alpha={1:0.00} visible={2}", ((UISprite)c).fillAmount, ((UISprite)c).alpha, ((UISprite)c).enabled);
			else if (c is UIToggle) sb.AppendFormat(" value={0}", ((UIToggle)c).value);
			else if (c is UISlider) sb.AppendFormat(CultureInfo.InvariantCulture, " value={0:0.00}", ((UISlider)c).value);
			else if (c is UIButton) sb.AppendFormat(" button={0}", ((UIButton)c).enabled ? "enabled" : "disabled");
			else if (c is Collider) sb.AppendFormat(" collider={0}", ((Collider)c).enabled ? "on" : "off");
			else if (c is Animation) sb.AppendFormat(" playing={0}", string.Join(",", ((Animation)c).Cast<AnimationState>().Where(s => s.enabled).Select(s => s.name)));
			else if (c is PlayMakerFSM) sb.AppendFormat(" state={0}", ((PlayMakerFSM)c).Fsm.ActiveStateName);
			else if (c is AudioSource && ((AudioSource)c).clip != null) sb.AppendFormat(" audio={0}:{1}", ((AudioSource)c).clip.name, ((AudioSource)c).isPlaying ? "playing" : "stopped");
		}
		return sb.ToString();
	}
}

public static class Program
{
	/// <summary>The argument "device" starts the game as the Android player (touch buttons instead of keys).</summary>
	public static void Main(string[] args)
	{
		bool device = args.Contains("device");
		Host.Start("mainMenu", device);
		Console.WriteLine("Game started in mainMenu" + (device ? " as the Android player" : "") + ". " + Host.Help);
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
			Console.WriteLine(Host.Execute(line));
	}
}
