/*
 * Starts a Flurry analytics session and logs an application-start event when enabled, ends the
 * session on pause or quit and starts it again on resume, and OpenStore logs a store-open event.
 */
using UnityEngine;

public class FlurryController : Singleton<FlurryController>
{
	public bool isEnabled = true;
	
	private void Start()
	{
		if (isEnabled)
		{
			Flurry.StartSession("YOUR_FLURRY_API_KEY");
			Flurry.LogEvent("Start_Application", true);
		}
	}

	private void OnApplicationQuit()
	{
		if (isEnabled)
		{
			Flurry.EndSession();
		}
	}

	private void OnApplicationPause(bool state)
	{
		if (isEnabled)
		{
			if (state == true)
			{
				Flurry.EndSession();
			}
			else
			{
				Flurry.StartSession("YOUR_FLURRY_API_KEY");
			}
		}
	}
	
	public void OpenStore()
	{
		if (isEnabled)
		{
			Flurry.LogEvent("Open_Store", true);
		}
	}
}
