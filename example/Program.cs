// The example program: plays the player's part for the game's scripts on the Unity engine stand-in.
// It builds the scenes, starts scene 0, runs 50 frames a second and takes one typed command a line.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		// A second copy in the same folder can keep its own saved name and colour in another file.
		if (args.Length > 0) PlayerPrefs.file = args[0];
		Scenes.Register();
		Engine.Start(0);
		var clock = Stopwatch.StartNew();
		// The boot scene loads the title before the first command is read.
		for (int i = 0; i < 3; i++) Frame(clock);

		var lines = new BlockingCollection<string>();
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		while (!Engine.quit) {
			string line;
			if (lines.TryTake(out line)) {
				if (!Run(line.Trim(), clock)) break;
			} else if (lines.IsCompleted) {
				break;
			} else {
				Frame(clock);
			}
		}
		Network.Disconnect();
		return 0;
	}

	// Runs one frame, then waits until its 20 ms are up.
	static void Frame(Stopwatch clock)
	{
		Engine.Step();
		long due = (long)(Engine.frameCount * Time.fixedDeltaTime * 1000);
		long left = due - clock.ElapsedMilliseconds;
		if (left > 0) Thread.Sleep((int)left);
	}

	static bool Run(string line, Stopwatch clock)
	{
		string[] words = line.Split(' ', 2);
		string rest = words.Length > 1 ? words[1] : "";
		switch (words[0]) {
			case "key": Input.Press(rest); break;
			case "hold": Input.Hold(rest); break;
			case "release": Input.Release(rest); break;
			case "axis":
				string[] axis = rest.Split(' ');
				Input.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
				break;
			case "click":
				string[] at = rest.Split(' ');
				GUI.Click(float.Parse(at[0], CultureInfo.InvariantCulture), float.Parse(at[1], CultureInfo.InvariantCulture));
				break;
			case "type": GUI.Type(rest); break;
			case "wait":
				int frames = (int)Math.Round(double.Parse(rest, CultureInfo.InvariantCulture) / Time.fixedDeltaTime);
				for (int i = 0; i < frames && !Engine.quit; i++) Frame(clock);
				return true;
			case "gui":
				Console.WriteLine("GUI:");
				foreach (string control in GUI.lastFrame) Console.WriteLine("  " + control);
				return true;
			case "objects":
				Console.WriteLine("Objects:");
				foreach (string o in Engine.ObjectList()) Console.WriteLine("  " + o);
				return true;
			case "quit": return false;
			case "": return true;
			default:
				Console.WriteLine("Unknown command: " + words[0]);
				return true;
		}
		// Input reaches the game in the frame that follows it.
		Frame(clock);
		return true;
	}
}
