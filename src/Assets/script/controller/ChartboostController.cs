/*
 * Wraps the Chartboost ad SDK behind an isEnabled switch. Start initialises the SDK and schedules
 * one interstitial five seconds later, then disables the component so Update does not run. Pause
 * and quit stop or restart the SDK session, and the public methods pass show and cache requests to
 * the SDK only while enabled.
 */
using UnityEngine;

public class ChartboostController : Singleton<ChartboostController>
{
	[HideInInspector]
	public bool isShowenWhenQuit = false;
	
	public bool isEnabled = true;
	
	private bool m_isShowDelay = false;
	private int m_tapCount = 0;
	
	private void Start()
	{
		isShowenWhenQuit = false;
		m_isShowDelay = false;
		
		if (isEnabled)
		{
			Init();
		}
		
		// Turning the component off stops Update, so the tap counter below only runs if another
		// script sets enabled back to true.
		enabled = false;
	}
	
	private void Init()
	{
		Chartboost.Init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE");
		
		Invoke("ShowInterstitial", 5);
	}
	
	private void OnApplicationQuit()
	{
		if (isEnabled)
		{
			Chartboost.StopCB();
		}
	}
	
	private void Update()
	{
		if (isEnabled)
		{
			if (Input.touchCount > 0)
			{
				if (Input.touches[0].phase == TouchPhase.Ended)
				{
					++m_tapCount;
					
					// Every 30 ended touches on the first finger show an interstitial and reset
					// the count.
					if (m_tapCount >= 30)
					{
						ShowInterstitial();
						m_tapCount = 0;
					}
				}
			}
		}
		else 
		{
			enabled = false;
		}
	}
	
	private void OnApplicationPause(bool state)
	{
		if (isEnabled)
		{
			if (state == true)
			{
				Chartboost.StopCB();
			}
			else
			{
				Chartboost.StartCB();
			}
		}
	}
	
	public void UpdateQuit()
	{
		if (isEnabled)
		{
			// Quits only when no interstitial is open, so a call made while an ad is showing does
			// nothing.
			if (Chartboost.InterstitialOpened() == false)
			{
				Application.Quit();
			}
		}
	}
	
	public void ShowInterstitial()
	{
		if (isEnabled)
		{
			Chartboost.ShowInterstitial();
			m_isShowDelay = false;
		}
	}
	
	public void CacheInterstitial()
	{
		if (isEnabled)
		{
			Chartboost.CacheInterstitial();
		}
	}
	
	public void ShowMoreApps()
	{
		if (isEnabled)
		{
			Chartboost.ShowMoreApps();
			// Requests a fresh More Apps cache right after showing, so the next call does not
			// depend on CacheMoreApp being called first.
			Chartboost.CacheMoreApps();
		}
	}
	
	public void CacheMoreApp()
	{
		if (isEnabled)
		{
			Chartboost.CacheMoreApps();
		}
	}
	
	public bool InterstitialOpened()
	{
		if (isEnabled)
		{
			return Chartboost.InterstitialOpened();
		}
		
		return false;
	}
}
