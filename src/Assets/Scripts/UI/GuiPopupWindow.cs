/*
 * Shows one modal popup at a time from a shared set of buttons and message sprites, choosing the
 * child objects whose array index equals the WindowType value. ShowWindow turns the store off
 * while the popup is up, and HideWindow turns it back on and deactivates the popup after a short
 * delay. The right button acts by the current type: it opens the money store, quits the
 * application after a delay, or just closes. UpdateShowQuit works in two steps: the first call
 * shows an interstitial ad, and later calls show the quit popup once that ad is no longer open.
 */
using UnityEngine;

public class GuiPopupWindow : MonoBehaviour 
{
	//Enum Type
	public enum WindowType
	{
		/// <summary>
		/// These values double as indices into leftButtons, rightButtons and messageImages, so the
		/// arrays must follow the same order: PWT_QUIT is 0, PWT_NEED_MONEY 1, PWT_MONEY 2.
		/// </summary>
		PWT_QUIT = 0,
		PWT_NEED_MONEY,
		PWT_MONEY,
	};
	
	//Closed Button
	public UIImageButton []leftButtons;
	public UIImageButton []rightButtons;
	
	//Message images
	public UISprite []messageImages;
	
	/// <summary>
	/// Set once UpdateShowQuit has requested the interstitial; Hide clears it, so the next back-out
	/// shows the ad again.
	/// </summary>
	[HideInInspector]
	public bool isShowInterstitialOnQuit;

	private WindowType m_windowType; //Current Window
	private int m_previewIndex;
	
	public WindowType Type
	{
		get
		{
			return m_windowType;
		}
	}
	

	void Awake()
	{
		m_previewIndex = 0;
		m_windowType = WindowType.PWT_QUIT;
		
		isShowInterstitialOnQuit = false;
	}
	
	// Use this for initialization
	void Start () 
	{
		//Position
		Vector3 pos = transform.localPosition;
		pos.y = 0;
		transform.localPosition = pos;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	//Show window
	public void ShowWindow(WindowType type)
	{
		gameObject.SetActive(true);
		
		// Example: PWT_MONEY gives index 2, so only element 2 of each array is activated and every
		// other non-null element is deactivated; null slots are skipped.
		int index = (int)type;
		
		//Disable store
		Singleton<StoreController>.Instance.SetEnabledStore(false);
		
		//Init buttons
		for (int i = 0; i < leftButtons.Length; i++)
		{
			if (leftButtons[i] != null)
			{
				if (i == index)
				{
					leftButtons[i].gameObject.SetActive(true);
				}
				else 
				{
					leftButtons[i].gameObject.SetActive(false);
				}
			}
		}
		
		for (int i = 0; i < rightButtons.Length; i++)
		{
			if (rightButtons[i] != null)
			{
				if (i == index)
				{
					rightButtons[i].gameObject.SetActive(true);
				}
				else 
				{
					rightButtons[i].gameObject.SetActive(false);
				}
			}
		}
		
		for (int i = 0; i < messageImages.Length; i++)
		{
			if (messageImages[i] != null)
			{
				if (i == index)
				{
					messageImages[i].gameObject.SetActive(true);
				}
				else 
				{
					messageImages[i].gameObject.SetActive(false);
				}
			}
		}
		
		m_windowType = type;
		switch (type)
		{
		case WindowType.PWT_NEED_MONEY:
			break;
		case WindowType.PWT_QUIT:
			break;
		}
	}
	
	//Hide
	public void HideWindow()
	{
		// The object is deactivated 0.05 s later through Invoke, while the store is turned back on
		// at once.
		Invoke("Hide", 0.05f);
		
		Singleton<StoreController>.Instance.SetEnabledStore(true);
	}
	
	//Hide
	void Hide()
	{
		gameObject.SetActive(false);
		
		isShowInterstitialOnQuit = false;
	}
	
	public void OnPushedClose()
	{
		HideWindow();
	}
	
	public void OnPushedLeftButton()
	{
		HideWindow();
	}
	
	public void OnPushedRightButton()
	{
		switch(m_windowType)
		{
		case WindowType.PWT_NEED_MONEY:
			Singleton<StoreController>.Instance.ShowStore("MoneyButton", string.Empty);
			HideWindow();
			break;
		case WindowType.PWT_QUIT:
			// Quit runs 0.2 s later through Invoke; the popup is not hidden on this path.
			Invoke("Quit", 0.2f);
			enabled = true;
			break;
		case WindowType.PWT_MONEY:
			HideWindow();
			break;
		}
	}
	
	public void UpdateShowQuit()
	{	
		if (isShowInterstitialOnQuit == false) 
		{
			Singleton<ChartboostController>.Instance.ShowInterstitial();
			isShowInterstitialOnQuit = true;
		}
		else if (Chartboost.InterstitialOpened() == false)
		{
			// Reached only on a later call, once the ad from the first call is no longer open.
			ShowWindow(WindowType.PWT_QUIT);
		}
	}

	void Quit()
	{
		Application.Quit();
	}
}
