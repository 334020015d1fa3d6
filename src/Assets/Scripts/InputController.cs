/*
 * Turns touches into ragdoll dragging and weapon actions on the Character and WeaponController,
 * and handles the Escape key. UpdateMobile reads at most the first two touches. A touch that
 * begins outside the UI either grabs the ragdoll or, if no other finger holds the weapon, becomes
 * the weapon finger. Shoot-type weapons aim while the weapon finger is held and deactivate on
 * release; other weapons launch on release, as a swipe from the start point or as a tap at the
 * release point. UpdateStandalone does the same with the mouse, keeping state in slot 0 of
 * m_touches.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputController : Singleton<InputController>
{
	public GuiPopupWindow guiPopupWindow;

	public struct TouchInfo
	{
		public int index;
		
		public Vector3 beganPos;
		public float beganTime;
		public bool isSlide;

		public int fingerId;

		public bool isRagdoll;
		public bool isShotWeapon;

		public float time;
		public Vector3 pos;
	}

	public bool isRagdollControlEnabled = true;
	public bool isWeaponControlEnabled = true;

	/// <summary>
	/// Only slot 0 is used in this code, by the mouse path.
	/// </summary>
	private TouchInfo[] m_touches = new TouchInfo[25];

	private List<int> m_ragdolDragTouches = new List<int>();
	private List<int> m_shotWeaponTouches = new List<int>();
	private List<TouchInfo> m_flyWeaponTouches = new List<TouchInfo>();

	private bool m_isFocus;
	/// <summary>
	/// While m_isFocusUpdate is false, which LateUpdate resets every frame, each read recomputes
	/// the value through IsFocus.
	/// </summary>
	public bool isFocus
	{
		get
		{
			if(!m_isFocusUpdate)
			{
				m_isFocus = IsFocus();
			}

			return m_isFocus;
		}
		set
		{
			m_isFocus = value;
		}
	}
	private bool m_isFocusUpdate; 

	private Character m_character;
	private WeaponController m_weaponController;

	private bool m_isShotWeaponInit = false;
	/// <summary>
	/// Finger id of the touch that owns the weapon, or -1 when none does; only one finger owns it
	/// at a time.
	/// </summary>
	private int m_weaponTouchIndex;
	/// <summary>
	/// Finger id of the touch dragging the ragdoll, or -1. A value of 0 or more also lets weapon
	/// launches repeat while m_isInitWeapon is set.
	/// </summary>
	private int m_rabdolDragTouchIndex;

	private Vector3 m_weaponTouchBeganPos;
	private float m_weaponTouchBeganTime;
	/// <summary>
	/// Set when a weapon touch ends more than 25 px away after 0.9 s or longer, which suppresses
	/// the tap launch. It is cleared on the next weapon touch that begins.
	/// </summary>
	private bool m_isOverDistFlyWeapon = false;
	/// <summary>
	/// Stays true after a launch until no fingers are down, allowing one launch per gesture unless
	/// the ragdoll is being dragged.
	/// </summary>
	private bool m_isInitWeapon = false;
	private bool m_isShotWeaponActive = false;
	private float deltaPosMagn;
	private int fingerId;

	void Start () 
	{
		m_character = Singleton<Character>.Instance;
		m_weaponController = Singleton<WeaponController>.Instance;

		for (int i = 0; i < m_touches.Length; i++) 
		{
			m_touches[i] = new TouchInfo();
		}

		m_isShotWeaponInit = false;
		m_weaponTouchIndex = -1;
		m_rabdolDragTouchIndex = -1;
	}

	private List<TouchInfo> m_touchInfoList = new List<TouchInfo>();
	private List<int> m_indexRemoveList = new List<int>();
	void Update () 
	{
		// Escape acts only after the briefing has finished. It closes the popup first, then the
		// store, and otherwise shows the quit prompt.
		if(Input.GetKeyDown(KeyCode.Escape) && Singleton<BriefingController>.Instance.wasBriefing)
		{
			if(guiPopupWindow.gameObject.activeInHierarchy)
			{
				guiPopupWindow.OnPushedClose();
			}
			else if(!Singleton<StoreController>.Instance.IsHideStore)
			{
				Singleton<StoreController>.Instance.HideStore(true);
			}
			else
			{
				guiPopupWindow.UpdateShowQuit();
			}
		}

		UpdateMobile();
	}

	void LateUpdate()
	{
		m_isFocusUpdate = false;
	
	}

	/// <summary>
	/// Only the first touch is checked, so the mouse never counts. The result is true when a
	/// 1000-unit ray from the UI camera hits a collider on that camera's culling mask.
	/// </summary>
	public bool IsFocus()
	{	
		bool res = false;
	
		Vector3 pressPosition = Vector3.zero;		
		bool isPressed = false;			
		if (Input.touchCount > 0)
		{
			isPressed = true;
			pressPosition = Input.touches[0].position;
		}

		if (isPressed)
		{
			Ray ray = UICamera.currentCamera.ScreenPointToRay(pressPosition);
			bool isCollider = Physics.Raycast(ray, 1000, UICamera.currentCamera.cullingMask);
			if (isCollider)
			{	
				 res = true;
			}
		}

		return res;
	}

	/// <summary>
	/// Mouse version of UpdateMobile. A press is recorded in slot 0, so the hold and release
	/// branches can tell a swipe from a click.
	/// </summary>
	void UpdateStandalone()
	{
	    if (Input.GetMouseButtonDown(0))
	    {
			bool isRabdollControl = false;
			if(!isFocus)
			{
			    if (isRagdollControlEnabled && m_character.PickRagdoll(Input.mousePosition))
			    {
					if(m_character.charState != Character.CharState.CS_RAGDOLL_DRAG)
					{
						if(m_character.UpdatePickRagdoll(Input.mousePosition))
						{
							// The ragdoll is dragged only if it is not already being dragged and
							// both pick checks succeed.
							m_character.SetState(Character.CharState.CS_RAGDOLL_DRAG);	
							isRabdollControl = true;
						}
					}
			    }

				if(isWeaponControlEnabled)
				{
					SetTouchInfo(0, Input.mousePosition, Time.time, false);

					m_isShotWeaponInit = false;
					if(!isRabdollControl && !isFocus)
					{
						Weapon weapon = m_weaponController.GetCurrentWeapon();
						if (weapon != null && weapon.type == Weapon.WeaponType.WT_SHOOT)
						{
							// With a shoot-type weapon, aiming starts on the press and continues
							// while held only if it started here.
							m_weaponController.ShotWeaponUpdate(Input.mousePosition, true);
							m_isShotWeaponInit = true;
						}
					}
				}
			}
	    }
	    else if (m_character.charState == Character.CharState.CS_RAGDOLL_DRAG && isRagdollControlEnabled)
	    {
			if(Input.GetMouseButton(0))
			{
		       	m_character.UpdateDragRagdoll(Input.mousePosition);
			}
			else
			{
				m_character.SetState(Character.CharState.CS_RAGDOLL_FREE);
			}
	    }
	    else if(isWeaponControlEnabled)
	    {
			if(Input.GetMouseButtonUp(0))
			{
				m_isShotWeaponInit = false; 
				if (!m_touches[0].isSlide)
		       	{
					// If the hold branch has not already launched a swipe, a non-shoot weapon
					// launches at the release point.
					if (!isFocus && m_weaponController.GetCurrentWeapon() != null && m_weaponController.GetCurrentWeapon().type != Weapon.WeaponType.WT_SHOOT)
			       	{
		           		m_weaponController.InitWeapon(Input.mousePosition);
		           	}
		       	}

				m_weaponController.ShotWeaponSetActive(false);
			}
			else if(Input.GetMouseButton(0))
			{	
				if(m_weaponController.GetCurrentWeapon() == null)
				{
					return;
				}

				if(m_weaponController.GetCurrentWeapon().type == Weapon.WeaponType.WT_SHOOT)
				{
					if(m_isShotWeaponInit)
					{
						m_weaponController.ShotWeaponUpdate(Input.mousePosition, false);
					}
				}
				else if(!m_touches[0].isSlide && !isFocus)
				{
					// Within 0.9 s of the press, moving more than 25 px marks slot 0 as a slide
					// and launches once from the press point to the current point. The slide flag
					// stops repeats and the release-point launch.
					if(Time.time - m_touches[0].time < 0.9f)
					{
						float dist = Vector3.Distance (Input.mousePosition, m_touches[0].pos);
			            if(dist > 25.0f)
						{
							SetTouchInfoSlide(0, true);
			                m_weaponController.InitWeapon(Input.mousePosition, m_touches[0].pos);
						}
					}
				}	
			}			
	    }   
	}

	void UpdateMobile()
	{     
		if(Input.touchCount == 0)
		{
			m_isInitWeapon = false;
		}

		for (int i = 0; i < Input.touchCount; i++) 
		{
			// Touches after the second one are ignored.
			if(i >= 2)
			{
				break;
			}
		    var touch = Input.touches[i];
			bool isRabdollControl = false;
		    if (touch.phase == TouchPhase.Began)
		    {
				if(!isFocus)
				{
				    // A touch grabs the ragdoll only when no drag is running and both pick checks
				    // pass; its finger id then owns the drag.
				    if (isRagdollControlEnabled && m_character.charState != Character.CharState.CS_RAGDOLL_DRAG && m_character.PickRagdoll(touch.position)
				        && m_character.UpdatePickRagdoll(touch.position))
				    {
					    m_rabdolDragTouchIndex = touch.fingerId;
						m_character.SetState(Character.CharState.CS_RAGDOLL_DRAG);
						isRabdollControl = true;
				    }
				    
					// A touch for which IsClosePositionToChar is true does not claim the weapon.
					if (!isRabdollControl && isWeaponControlEnabled && !m_weaponController.IsClosePositionToChar(touch.position))
					{
				    	Weapon weapon = m_weaponController.GetCurrentWeapon();
						bool isTouchShotWeapon = false;
						// A second finger cannot take over the weapon while one holds it.
						// Shoot-type weapons start aiming at once, and other weapons record the
						// start point and time.
						if(m_weaponTouchIndex == -1)
						{
					    	if (weapon != null && weapon.type == Weapon.WeaponType.WT_SHOOT)
							{
								m_weaponController.ShotWeaponUpdate(touch.position, true);
								m_weaponTouchIndex = touch.fingerId;
								isTouchShotWeapon = true;
							}

							if(!isTouchShotWeapon)
							{
								m_weaponTouchIndex = touch.fingerId;
								m_weaponTouchBeganPos = touch.position;
								m_weaponTouchBeganTime = Time.time;
							}
						}
								
						// Reset on every began weapon touch, even when another finger already owns
						// the weapon.
						m_isOverDistFlyWeapon = false;
			    	}
				}
			}
			else
			{
				switch(touch.phase)
				{
					case TouchPhase.Ended:
					case TouchPhase.Canceled:
						if(m_rabdolDragTouchIndex == touch.fingerId)
						{
							m_character.SetState(Character.CharState.CS_RAGDOLL_FREE);
							m_rabdolDragTouchIndex = -1;
						}
						else if(isWeaponControlEnabled && touch.fingerId == m_weaponTouchIndex)
						{
							bool isTouchShotWeapon = false;
							Weapon weapon = m_weaponController.GetCurrentWeapon();
							if (weapon != null && weapon.type == Weapon.WeaponType.WT_SHOOT)
							{
								m_weaponController.ShotWeaponSetActive(false);
								isTouchShotWeapon = true;
							}

							// Example: a touch that starts at (100,100) and ends at (160,100)
							// after 0.4 s moved 60 px, so it launches from start to end. Ending at
							// (110,100) after 0.3 s moves only 10 px and launches at the end
							// point. Ending at (160,100) after 1.2 s sets m_isOverDistFlyWeapon,
							// and nothing launches.
							if(!isFocus && !isTouchShotWeapon)
							{
								if(!m_weaponController.IsClosePositionToChar(m_weaponTouchBeganPos))
								{
									bool isShot = false;

									float screenDist = Vector3.Distance(touch.position, m_weaponTouchBeganPos);
									if(Time.time - m_weaponTouchBeganTime < 0.9f)
									{
										if(screenDist > 25.0f)
										{
											if(!m_isInitWeapon || m_rabdolDragTouchIndex >= 0)
											{
												m_weaponController.InitWeapon(touch.position, m_weaponTouchBeganPos);
												m_isInitWeapon = true;
											}
											isShot = true;
										}
									}
									else
									{
										if(screenDist > 25.0f)
										{
											m_isOverDistFlyWeapon = true;	
										}
									}
									
									if(!isShot && !m_isOverDistFlyWeapon)
									{
										if(!m_isInitWeapon || m_rabdolDragTouchIndex >= 0)
										{
											m_weaponController.InitWeapon(touch.position);
											m_isInitWeapon = true;
										}
									}
								}
							}

							// The weapon finger's claim is released so that the next touch can
							// take it.
							m_weaponTouchIndex = -1;
						}
						else if(touch.fingerId == m_weaponTouchIndex)
						{
							// With weapon control off, the claim is still released so that it does
							// not block later touches.
							m_weaponTouchIndex = -1;
						}
						break;
					case TouchPhase.Stationary:
					case TouchPhase.Moved:
						if(m_rabdolDragTouchIndex == touch.fingerId)
						{
							// The ragdoll follows only on Moved; a Stationary touch leaves it in
							// place.
							if(isRagdollControlEnabled && m_character.charState == Character.CharState.CS_RAGDOLL_DRAG && touch.phase == TouchPhase.Moved)
							{
	            				m_character.UpdateDragRagdoll(touch.position);
							}
						}
						else if(isWeaponControlEnabled && m_weaponTouchIndex == touch.fingerId)
		        		{
							Weapon weapon = m_weaponController.GetCurrentWeapon();
							if (weapon != null && weapon.type == Weapon.WeaponType.WT_SHOOT)
							{
								m_weaponController.ShotWeaponUpdate(touch.position, false);
							}
		        		}
						break;
				}
			}
		}
	}

	/// <summary>
	/// Returns false and a default Touch when no current touch has that finger id.
	/// </summary>
	public bool GetTouchByFinger(int index, out Touch touch)
	{
		bool res = false;
		touch = new Touch();
		foreach (var t in Input.touches) 
		{
			if(t.fingerId == index)
			{
				touch = t;
				res = true;
				break;
			}
		}
		return res;
	}

	/// <summary>
	/// Returns the isSlide value of the first m_flyWeaponTouches entry with a matching index, and
	/// false when there is none or the list is empty.
	/// </summary>
	public bool IsTouchInfoContains(int index)
	{
		foreach (var info in m_flyWeaponTouches) 
		{
			if(info.index == index)
			{
				if(info.isSlide)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		return false;
	}

	public void SetTouchInfo(int index, Vector3 position, float time, bool isSlide)
	{
		// TouchInfo is a struct, so the entry is copied, changed and written back.
		TouchInfo tempInfo = m_touches[index];
		
		tempInfo.pos = position;
		tempInfo.time = time;
		tempInfo.isSlide = isSlide;

		m_touches[index] = tempInfo;
	}
	public void SetTouchInfoSlide(int index, bool isSlide)
	{
		TouchInfo tempInfo = m_touches[index];

		tempInfo.isSlide = isSlide;

		m_touches[index] = tempInfo;
	}
	
	public void MoreApps()
	{
		Singleton<ChartboostController>.Instance.ShowMoreApps();	
	}
}
