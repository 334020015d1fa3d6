/*
 * Places a Mocean banner at one of two screen heights, chosen by whether the store panel is open.
 * Init must be called explicitly because Start does nothing. Init converts viewport heights to
 * pixel rows through uiCamera, creates the banner and keeps its index, and the reposition and kill
 * methods act only after that.
 */
using System;
using UnityEngine;

public class MoceanController : Singleton<MoceanController>
{
	private const int MOCEAN_SITE_ID = 0;
	private const int MOCEAN_ZONE_ID = 0;

	public Camera uiCamera;

	public bool isEnabled = true;

	private int m_banerIndex = 0;

	private bool m_isInitialised = false;
	
	private int posYOnStore;
	private int posYWithoutStore;
	
	private void Start()
	{
		
	}

	public void Init()
	{
		if (isEnabled)
		{
			Vector3 onLogo = uiCamera.ViewportToScreenPoint(new Vector3(0.0f, 0.195f, 0.0f));
			Vector3 withoutLogo = uiCamera.ViewportToScreenPoint(new Vector3(0.0f, 0.15f, 0.0f));
			
			// Example: on a 1000-pixel-tall screen these rows are 195 and 150.
			posYOnStore = Convert.ToInt32(onLogo.y);
			posYWithoutStore = Convert.ToInt32(withoutLogo.y);
			
			m_banerIndex = Mocean.Init(MOCEAN_SITE_ID, MOCEAN_ZONE_ID, 0, 77, 30);
			m_isInitialised = true;
			
			ShowWhenCloseStore();
		}
	}

	public void Kill()
	{
		if (isEnabled && m_isInitialised)
		{
			Mocean.Kill(m_banerIndex);
		}
	}

	private void OnApplicationQuit()
	{
		if (isEnabled && m_isInitialised)
		{
			Kill();
		}
	}
	
	public void ShowWhenOpenStore()
	{
		if (isEnabled && m_isInitialised)
		{
			Mocean.Reposition(m_banerIndex, 0, posYOnStore);
		}
	}
	
	public void ShowWhenCloseStore()
	{
		if (isEnabled && m_isInitialised)
		{
			Mocean.Reposition(m_banerIndex, 0, posYWithoutStore);
		}
	}
}
