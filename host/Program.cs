// The start: does the engine's part for this game (registers the scene builders, loads Intro, runs frames).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using StandIn;
using UnityEngine;

/// <summary>
/// Reads the command-line options into run settings and queued input, then registers the three
/// scene builders, starts at Intro, runs frames for the given seconds and shuts down. An unknown
/// option ends the run with code 2, and help ends it with 0. Without --server, the server folder is
/// stubs/server under the nearest directory above that holds Game.sln.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		float seconds = 10f;
		string save = Path.Combine(Directory.GetCurrentDirectory(), "save");
		string server = null;
		bool serverGiven = false;
		List<string[]> taps = new List<string[]>(), keys = new List<string[]>(), types = new List<string[]>();
		for (int i = 0; i < args.Length; i++)
		{
			string a = args[i];
			string v = i + 1 < args.Length ? args[i + 1] : null;
			switch (a)
			{
				// Each option that takes a value reads v and advances i, so the value is never
				// read as an option.
				case "--seconds": seconds = ParseFloat(v); i++; break;
				case "--tap": taps.Add(SplitAt(v)); i++; break;
				case "--key": keys.Add(SplitAt(v)); i++; break;
				case "--type": types.Add(SplitAt(v)); i++; break;
				// Pauses are queued at once, while taps, keys and typing are only collected here
				// and queued after the save and server paths are set.
				case "--pause": Engine.QueuePause(ParseFloat(v)); i++; break;
				case "--save": save = v; i++; break;
				case "--server": server = v; serverGiven = true; i++; break;
				case "--cloud": Engine.CloudFolder = Path.GetFullPath(v); i++; break;
				case "--server-date": Engine.ServerDate = DateTime.ParseExact(v, "yyyy-MM-dd", CultureInfo.InvariantCulture); i++; break;
				case "--help": case "-h":
					Console.WriteLine("usage: Host [--seconds N] [--tap T[@X,Y[,SECONDS]]]... [--key T@KEYNAME]... [--type T@TEXT]... [--pause T]... [--save DIR] [--server DIR] [--server-date YYYY-MM-DD] [--cloud DIR]");
					return 0;
				default: Console.Error.WriteLine("unknown option: " + a); return 2;
			}
		}
		if (!serverGiven)
		{
			// Searches upward from the working directory first, then from the executable's folder.
			string root = FindRepo(Directory.GetCurrentDirectory()) ?? FindRepo(AppContext.BaseDirectory);
			if (root != null) server = Path.Combine(root, "stubs", "server");
		}
		Engine.SavePath = Path.GetFullPath(save);
		Engine.ServerFolder = server == null ? null : Path.GetFullPath(server);

		foreach (string[] t in taps)
		{
			float time = ParseFloat(t[0]);
			// "2.5@300,400,0.2" queues a tap at 2.5 s at 300,400 with 0.2 as its third value (0
			// when omitted); "3" alone queues a plain tap at 3 s.
			if (t.Length > 1)
			{
				string[] xy = t[1].Split(',');
				Engine.QueueTap(time, ParseFloat(xy[0]), ParseFloat(xy[1]), xy.Length > 2 ? ParseFloat(xy[2]) : 0f);
			}
			else Engine.QueueTap(time);
		}
		// The key name is matched ignoring case, so "1@space" queues KeyCode.Space at 1 s.
		foreach (string[] k in keys) Engine.QueueKey(ParseFloat(k[0]), (KeyCode)Enum.Parse(typeof(KeyCode), k[1], true));
		foreach (string[] t in types) Engine.QueueType(ParseFloat(t[0]), t.Length > 1 ? t[1] : "");

		RegisterScenes();
		Engine.Start("Intro");
		Engine.RunSeconds(seconds);
		Engine.Shutdown();
		return 0;
	}

	/// <summary>One builder per scene that the code loads.</summary>
	public static void RegisterScenes()
	{
		Engine.RegisterScene("Intro", IntroScene.Build);
		Engine.RegisterScene("TitleScreen", TitleScreenScene.Build);
		Engine.RegisterScene("Level", LevelScene.Build);
	}

	static float ParseFloat(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

	static string[] SplitAt(string s)
	{
		// Splits only at the first '@', so "2@a@b" gives "2" and "a@b"; with no '@' the result has
		// one element.
		int at = s.IndexOf('@');
		return at < 0 ? new[] { s } : new[] { s.Substring(0, at), s.Substring(at + 1) };
	}

	static string FindRepo(string dir)
	{
		// Stops at the filesystem root, where Parent is null, and then returns null.
		for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
		return null;
	}
}
