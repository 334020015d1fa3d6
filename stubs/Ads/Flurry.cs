// A plain stand-in of the Flurry analytics plugin, written for these scripts.
using System.Collections.Generic;
using UnityEngine;

// Reaches no network: each call is logged and kept in calls
public static class Flurry
{
	public static readonly List<string> calls = new List<string>();

	private static void Call(string line)
	{
		calls.Add(line);
		Debug.Log(line);
	}

	public static void StartSession(string apiKey) => Call("Flurry.StartSession(" + apiKey + ")");
	public static void EndSession() => Call("Flurry.EndSession");
	public static void LogEvent(string eventName, bool timed) => Call("Flurry.LogEvent(" + eventName + ", " + timed + ")");
}
