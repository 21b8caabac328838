// Runs the game as the example program does, in a fresh working folder holding the shipped levels.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	static bool registered;
	public static List<string> log = new List<string>();

	public static string Folder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "racing-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		foreach (string f in Directory.GetFiles(AppContext.BaseDirectory).Where(f => f.EndsWith(".lvl") || Path.GetFileName(f) == "levels.xml"))
			File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
		Directory.SetCurrentDirectory(dir);
		return dir;
	}

	/// <summary>Starts scene 0 and runs until the title is up.</summary>
	public static void Start()
	{
		Folder();
		if (!registered) {
			Scenes.Register();
			registered = true;
		}
		log.Clear();
		Engine.log = log.Add;
		Engine.Start(0);
		Seconds(0.1f);
	}

	public static void Seconds(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / Time.fixedDeltaTime); i++) Engine.Step();
	}

	public static List<string> Gui { get { return GUI.lastFrame; } }

	/// <summary>The on-screen rect of the control drawn with that text in the last frame.</summary>
	public static Rect Find(string control, string text)
	{
		string line = Gui.FirstOrDefault(l => l.StartsWith(control + " \"" + text + "\""));
		Assert.True(line != null, control + " \"" + text + "\" is not drawn:\n" + string.Join("\n", Gui));
		Match m = Regex.Match(line, @" \((-?[\d.]+), (-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\)");
		Func<int, float> n = i => float.Parse(m.Groups[i].Value, System.Globalization.CultureInfo.InvariantCulture);
		return new Rect(n(1), n(2), n(3), n(4));
	}

	/// <summary>Clicks the middle of the control and runs the frame that takes the click.</summary>
	public static void Click(string control, string text)
	{
		Rect r = Find(control, text);
		GUI.Click(r.x + r.width / 2, r.y + r.height / 2);
		Seconds(0.1f);
	}

	public static void Click(float x, float y)
	{
		GUI.Click(x, y);
		Seconds(0.1f);
	}

	public static void Type(string text)
	{
		GUI.Type(text);
		Seconds(0.04f);
	}

	/// <summary>Runs frames in real time, so that other copies keep pace, until the condition holds.</summary>
	public static void Until(Func<bool> condition, string what, float seconds = 15)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!condition()) {
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting until " + what + ":\n" + string.Join("\n", Gui));
			Engine.Step();
			System.Threading.Thread.Sleep(20);
		}
	}

	public static void Key(string name)
	{
		Input.Press(name);
		Seconds(0.02f);
	}
}

static class Menu
{
	public static MapEditor Editor { get { return GameObject.FindWithTag("MapEditor").GetComponent<MapEditor>(); } }
	public static LevelIO.Level Previewed { get { return LevelIO.LevelLoader.LevelFromString(Editor.GetCurrentLevelString()); } }

	/// <summary>From the title: escape, then the menu button once it has slid in.</summary>
	public static void Open(string button)
	{
		Play.Key("escape");
		Play.Seconds(0.5f);
		Play.Click("Button", button);
	}

	/// <summary>Hosts alone and begins the race; returns when scene 3 is up.</summary>
	public static void Race()
	{
		Open("Host Game");
		Play.Seconds(0.1f);
		Play.Click("Button", "BEGIN");
		Play.Seconds(0.1f);
		Assert.Equal(3, Application.loadedLevel);
	}
}
