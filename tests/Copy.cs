// Another copy of the program, started as a process in the test's working folder and fed typed commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;

sealed class Copy : IDisposable
{
	readonly Process process;
	readonly List<string> output = new List<string>();

	public Copy(string prefsFile)
	{
		var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Directory.GetCurrentDirectory() };
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
		info.ArgumentList.Add(prefsFile);
		process = Process.Start(info);
		process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
		process.BeginOutputReadLine();
	}

	public void Send(params string[] commands)
	{
		foreach (string c in commands) process.StandardInput.WriteLine(c);
		process.StandardInput.Flush();
	}

	/// <summary>Sends "gui" or "objects" and gives the lines printed under its heading, while this copy runs on.</summary>
	public List<string> Ask(string command)
	{
		int from;
		string header = command == "gui" ? "GUI:" : "Objects:";
		lock (output) from = output.Count;
		Send(command);
		Play.Until(() => { lock (output) return output.Skip(from).Contains(header); }, command + " answers");
		Play.Seconds(0.2f);
		lock (output) return output.Skip(from).SkipWhile(l => l != header).Skip(1).TakeWhile(l => l.StartsWith("  ")).Select(l => l.Trim()).ToList();
	}

	/// <summary>Asks again and again, while this copy runs on, until a line that it prints starts so.</summary>
	public void Shows(string command, string start)
	{
		Play.Until(() => Ask(command).Any(l => l.StartsWith(start)), "the other copy shows " + start, 20);
	}

	public void Dispose()
	{
		if (!process.HasExited) {
			Send("quit");
			if (!process.WaitForExit(5000)) process.Kill();
		}
	}

	/// <summary>The typed commands that join the host at 127.0.0.1 from the title.</summary>
	public static Copy Joining(string prefsFile)
	{
		Copy c = new Copy(prefsFile);
		c.Send("key escape", "wait 0.6", "click 65 220", "click 70 237", "type 127.0.0.1", "click 70 277");
		return c;
	}
}
