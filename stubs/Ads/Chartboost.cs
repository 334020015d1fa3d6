// A plain stand-in of the Chartboost plugin, written for these scripts.
using System.Collections.Generic;
using UnityEngine;

// Reaches no network: each call is logged and kept in calls; no ad is ever shown
public static class Chartboost
{
	public static readonly List<string> calls = new List<string>();

	private static void Call(string line)
	{
		calls.Add(line);
		Debug.Log(line);
	}

	public static void Init(string appId, string appSignature) => Call("Chartboost.Init(" + appId + ", " + appSignature + ")");
	public static void StartCB() => Call("Chartboost.StartCB");
	public static void StopCB() => Call("Chartboost.StopCB");
	public static void ShowInterstitial() => Call("Chartboost.ShowInterstitial");
	public static void CacheInterstitial() => Call("Chartboost.CacheInterstitial");
	public static void ShowMoreApps() => Call("Chartboost.ShowMoreApps");
	public static void CacheMoreApps() => Call("Chartboost.CacheMoreApps");

	public static bool InterstitialOpened()
	{
		Call("Chartboost.InterstitialOpened");
		return false;
	}
}
