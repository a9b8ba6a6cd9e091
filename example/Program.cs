// The console host: registers the scenes, loads the first one, then runs one command a line
// from standard input (see README.md) until its end, when the application quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		// With no argument, the host starts on the single-player menu scene.
		Shell.Start(args.Length > 0 ? args[0] : "LevelSelector_single");
		string line;
		while ((line = Console.ReadLine()) != null) Shell.Execute(line);
		// End of input quits, so OnApplicationQuit reaches every live behaviour before the process
		// exits.
		Engine.Quit();
	}
}

public static class Shell
{
	/// <summary>
	/// Numbers are read with the invariant culture, so "0.5" parses the same on any machine.
	/// </summary>
	private static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	// A fresh engine with the scenes registered and the given scene loaded.
	public static void Start(string scene)
	{
		Engine.Reset();
		// AddScene appends and scene lookups take the first match, so the scenes are registered
		// only once, however often Start runs.
		if (Engine.SceneCount == 0) Scenes.Register();
		Engine.LoadNow(scene);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Engine.Frame();
	}

	private static float F(string s) { return float.Parse(s, inv); }

	public static void Execute(string line)
	{
		List<string> a = Split(line);
		if (a.Count == 0) return;
		try
		{
			Run(a);
		}
		catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException || ex is IndexOutOfRangeException)
		{
			Console.WriteLine("? " + line);
		}
	}

	private static void Run(List<string> a)
	{
		switch (a[0])
		{
			case "frames": Frames(int.Parse(a[1])); break;
			// Seconds become frames at 30 per second: "wait 0.5" runs 15 frames, and "wait 0.02"
			// rounds 0.6 up to 1.
			case "wait": Frames((int)Math.Round(F(a[1]) * 30)); break;
			case "click":
				// Two words with a number first click a point. Any other argument is taken as a
				// widget's text, and "click" alone counts as malformed.
				if (a.Count == 3 && float.TryParse(a[1], NumberStyles.Float, inv, out float x)) GUI.Click(x, F(a[2]));
				else if (a.Count == 1) throw new FormatException();
				else
				{
					// A written backslash-n becomes a line break, so a label such as Match\nPoint
					// can be named on one line.
					string text = string.Join(" ", a.Skip(1)).Replace("\\n", "\n");
					// A widget that reacts is preferred over a Box or Label with the same text;
					// the click lands at the centre of its rect.
					GUICall call = GUI.lastFrame.FirstOrDefault(c => c.text == text && c.kind != "Box" && c.kind != "Label")
						?? GUI.lastFrame.FirstOrDefault(c => c.text == text);
					if (call == null) Console.WriteLine("no widget shows " + text);
					else GUI.Click(call.rect.x + call.rect.width / 2, call.rect.y + call.rect.height / 2);
				}
				break;
			case "type": GUI.Type(F(a[1]), F(a[2]), string.Join(" ", a.Skip(3))); break;
			case "touch": Input.AddTouch(int.Parse(a[1]), (TouchPhase)Enum.Parse(typeof(TouchPhase), a[2], true), new Vector2(F(a[3]), F(a[4]))); break;
			case "press": Input.Press(a[1]); break;
			case "release": Input.Release(a[1]); break;
			// The axis name is every word but the last, so "axis Mouse X 0.5" sets "Mouse X" to
			// 0.5.
			case "axis": Input.SetAxis(string.Join(" ", a.Skip(1).Take(a.Count - 2)), F(a[a.Count - 1])); break;
			case "platform": Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), a[1], true); break;
			case "screen": Console.Write(Screen()); break;
			case "where":
				GameObject go = GameObject.Find(a[1]);
				if (go == null) Console.WriteLine(a[1] + " not found");
				else Console.WriteLine(a[1] + " at " + go.transform.position + " angles " + go.transform.eulerAngles);
				break;
			case "peer": Scenes.Peer(); break;
			case "drop": if (!Network.Drop(int.Parse(a[1]))) Console.WriteLine("no peer " + a[1]); break;
			// A missing third word defaults to 1, and a missing fourth word defaults to 16.
			case "game": MasterServer.AddGame("ValueSquadStrikeOnline", a[1], a.Count > 2 ? int.Parse(a[2]) : 1, a.Count > 3 ? int.Parse(a[3]) : 16); break;
			// View prints the reason and gives null when there is no connection, object or view,
			// and the pattern match then skips the call.
			case "rpc": if (View(a[1]) is NetworkView target) Network.Arrive(target, a[2], a.Skip(3).ToArray()); break;
			case "sync": if (View(a[1]) is NetworkView synced) Network.Sync(synced, a.Skip(2).ToArray()); break;
			case "pause": Engine.Pause(); break;
			default: Console.WriteLine("unknown command " + a[0]); break;
		}
	}

	// The NetworkView of the named object, where what other peers send arrives once a connection is started.
	private static NetworkView View(string name)
	{
		if (!Network.Started()) { Console.WriteLine("not connected"); return null; }
		GameObject go = GameObject.Find(name);
		if (go == null || go.networkView == null) Console.WriteLine(name + " has no NetworkView");
		return go == null ? null : go.networkView;
	}

	// Words split at spaces; "quoted" ones keep theirs.
	private static List<string> Split(string line)
	{
		List<string> words = new List<string>();
		// Odd pieces after splitting on quotes lay inside quotes, so they are marked with a
		// leading quote and kept whole. For example, type 1 2 "hi there" gives type, 1, 2 and "hi
		// there"; an empty pair of quotes yields an empty word.
		foreach (string part in line.Trim().Split('"').Select((s, i) => i % 2 == 1 ? "\"" + s : s))
		{
			if (part.StartsWith("\"")) words.Add(part.Substring(1));
			else words.AddRange(part.Split(' ', StringSplitOptions.RemoveEmptyEntries));
		}
		return words;
	}

	// The last frame's GUI calls, then each GUIText and GUITexture.
	public static string Screen()
	{
		StringWriter w = new StringWriter();
		// Newlines are escaped so that each widget stays on one output line.
		foreach (GUICall c in GUI.lastFrame) w.WriteLine(c.kind + " " + c.rect + " \"" + Esc(c.text) + "\"");
		foreach (GUIElement e in Engine.Elements())
		{
			if (e is GUIText t) w.WriteLine("GUIText " + t.gameObject.name + " " + t.pixelOffset + " \"" + Esc(t.text) + "\"");
			else if (e is GUITexture x) w.WriteLine("GUITexture " + x.gameObject.name + " " + x.pixelInset + (x.texture ? " [" + x.texture.name + "]" : "") + " a=" + x.color.a.ToString("0.##", inv));
		}
		return w.ToString();
	}

	/// <summary>
	/// A null text prints as empty.
	/// </summary>
	private static string Esc(string s) { return (s ?? "").Replace("\n", "\\n"); }
}
