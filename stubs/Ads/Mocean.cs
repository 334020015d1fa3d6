// A plain stand-in of the Mocean banner plugin, written for these scripts.
using System.Collections.Generic;
using UnityEngine;

// Reaches no network: each call is logged and kept in calls; Init hands out a new banner index (1, 2, ...)
public static class Mocean
{
	public static readonly List<string> calls = new List<string>();
	private static int s_banners;

	private static void Call(string line)
	{
		calls.Add(line);
		Debug.Log(line);
	}

	public static int Init(int site, int zone, int x, int y, int height)
	{
		int index = ++s_banners;
		Call("Mocean.Init(" + site + ", " + zone + ", " + x + ", " + y + ", " + height + ") = " + index);
		return index;
	}

	public static void Reposition(int index, int x, int y) => Call("Mocean.Reposition(" + index + ", " + x + ", " + y + ")");
	public static void Kill(int index) => Call("Mocean.Kill(" + index + ")");
}
