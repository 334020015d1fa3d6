using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

//Starts the program as a player does and drives it with typed commands
public static class Game
{
	public static StringBuilder Log;
	public static string PrefsPath;
	static Runner s_runner;

	//a new run on these saved prefs ("key=value" lines); ready: past the preload
	public static void Start(string prefs = "WasBriefing=1", bool ready = true)
	{
		// a new temp file for each Start, so no run sees the prefs of an earlier test; Restart
		// keeps this path and reads what the last run saved.
		PrefsPath = Path.GetTempFileName();
		File.WriteAllText(PrefsPath, prefs);
		Restart(ready);
	}

	//a new run on the prefs the last one saved
	public static void Restart(bool ready = true)
	{
		Log = new StringBuilder();
		// set before the Runner is made, so everything the new run prints goes to the new log.
		Engine.Output = line => Log.AppendLine(line);
		s_runner = new Runner(PrefsPath);
		// cleared before the wait, so the lists hold only what this run calls from here on.
		Chartboost.calls.Clear();
		Flurry.calls.Clear();
		Mocean.calls.Clear();
		if (ready)
		{
			// the preload is still up at 2 s and gone by 6.5 s, as StartTests shows.
			Run("wait 6.5");
		}
	}

	//runs the commands and returns what "show" prints
	public static string Run(params string[] commands)
	{
		foreach (string command in commands)
		{
			s_runner.Execute(command);
		}
		return Runner.Show();
	}

	public static string Saved()
	{
		return File.ReadAllText(PrefsPath);
	}

	public static T Find<T>() where T : Component
	{
		List<T> live = Engine.Live<T>();
		// null when none is live.
		return live.Count > 0 ? live[0] : null;
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Step();
		}
	}
}
