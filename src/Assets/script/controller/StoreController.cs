/*
 * Slides the store panel in and out with a TweenPosition and keeps the open and closed flags, the
 * banner position, the shop button and the selected tabs in step. ShowStore sets the tween to run
 * from the current local position to a point increaseStoreTarget units further right and plays it
 * forward; HideStore plays the same tween back. While the store is open the component is enabled,
 * so Update closes it on any touch that InputController does not report as focused.
 */
using UnityEngine;

public class StoreController : Singleton<StoreController>
{
	public GuiTabController firstTabController;
	public GuiTabController weaponTabController;
	
	public float increaseStoreTarget = 285;
	
	private bool m_isShowStore = false;
	private TweenPosition m_storeTween = null;
	
	private bool m_isHideStore = false;
	public bool IsHideStore
	{
		get
		{
			return m_isHideStore;
		}
	}
	
	private void Start()
	{
		m_storeTween = GetComponent<TweenPosition>();
		m_isShowStore = false;
		m_isHideStore = true;
	}
	
	private void Update()
	{
		bool isTap = false;

		if (Input.touchCount > 0)
		{
			isTap = true;
		}
		
		if (isTap == true && Singleton<InputController>.Instance.isFocus == false)
		{
			HideStore();
		}
	}
	
	/// <summary>
	/// Tab names default to empty, and an empty name leaves that tab controller alone. Calling this
	/// while the store is already open only switches tabs and does not replay the tween.
	/// </summary>
	public void ShowStore(string firstTabName = "", string weaponTabName = "")
	{
		if (m_isShowStore == false)
		{
			m_isShowStore = true;
			m_isHideStore = false;
			
			Vector3 fromPosit = transform.localPosition;
			// The start point is read from the current position each time the store opens, so the
			// target is always increaseStoreTarget to the right of wherever the panel sits now.
			m_storeTween.from = fromPosit;

			Vector3 toPosit = fromPosit;
			toPosit.x += increaseStoreTarget;
			m_storeTween.to = toPosit;
			
			m_storeTween.eventReceiver = null;
			
			if (Singleton<BriefingController>.Instance.enabled == false)
			{
				Singleton<MoceanController>.Instance.ShowWhenOpenStore();
			}
			
			m_storeTween.Play(true);
			// Enabling the component starts the Update check that closes the store on a touch.
			enabled = true;
			
			if (firstTabName != string.Empty)
			{
				firstTabController.SelectTab(firstTabName);
			}
			
			if (weaponTabName != string.Empty)
			{
				weaponTabController.SelectTab(weaponTabName);
			}
			
			Singleton<MoneyBar>.Instance.ShowShopButton(false);
		}
		else 
		{
			if (firstTabName != string.Empty)
			{
				firstTabController.SelectTab(firstTabName);
			}
			
			if (weaponTabName != string.Empty)
			{
				weaponTabController.SelectTab(weaponTabName);
			}
		}
	}
	
	/// <summary>
	/// With anim true the tween plays backward and calls HideStoreFinished when done; with anim
	/// false that method is called directly instead.
	/// </summary>
	public void HideStore(bool anim = true)
	{
		if (m_isShowStore == true)
		{
			m_isShowStore = false;
			m_isHideStore = true;
			
			// Disabling here stops the Update touch check until the next ShowStore.
			enabled = false;
			
			if (Singleton<BriefingController>.Instance.enabled == false)
			{
				Singleton<MoceanController>.Instance.ShowWhenCloseStore();
			}
			
			if (anim == true)
			{
				m_storeTween.eventReceiver = gameObject;
				m_storeTween.callWhenFinished = "HideStoreFinished";
				m_storeTween.Play(false);
			}
			else
			{
				HideStoreFinished();
			}
			
			Singleton<MoneyBar>.Instance.ShowShopButton(true);
		}
	}
	
	private void HideStoreFinished()
	{
	}
	
	public void SetEnabledStore(bool isEnabled)
	{
		if (isEnabled == true)
		{
			firstTabController.SetEnabledButtons(true);
			weaponTabController.SetEnabledButtons(true);
		}
		else 
		{
			firstTabController.SetEnabledButtons(false);
			weaponTabController.SetEnabledButtons(false);
		}
	}
}
