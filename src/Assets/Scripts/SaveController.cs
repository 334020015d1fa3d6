/*
 * Saves the money bar and heart button state on quit and on every pause after the first; the first
 * pause callback is skipped.
 */
using UnityEngine;

public class SaveController : MonoBehaviour {

	private bool isFirstPaused;
	private void OnApplicationQuit()
	{
		Singleton<MoneyBar>.Instance.Save();
		Singleton<HeartButton>.Instance.Save();
	}

	private void OnApplicationPause()
	{
		if(!isFirstPaused)
		{
			isFirstPaused = true;
		}
		else
		{
			Singleton<MoneyBar>.Instance.Save();
			Singleton<HeartButton>.Instance.Save();
		}
	}
}
