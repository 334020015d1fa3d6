/*
 * Spawns and aims weapons at the character from touch input. Start fills a name lookup from the
 * weapons array, selects the start weapon and registers with the SliderController. OnSlide then
 * spawns one thrown weapon per gesture at the slide's start point, pointing along the slide, when
 * that start lies farther than minDistToCharacter from targetWeapon. A shooting weapon is kept as
 * a single live instance that ShotWeaponUpdate moves toward the touch point and fires. Screen
 * positions become world points in the plane of targetWeapon, with the camera-to-target z distance
 * used as depth.
 */
using UnityEngine;
using System.Collections.Generic;

//The weapon controller
//Work with slider
//Init weapon
//Set weapon
public class WeaponController : Singleton<WeaponController>, ISlideListener
{
	#region PROPERTIES
	//Set all weapon objects
	public Weapon []weapons;
	
	//Set weapon on start
	public string setActiveWeaponNameOnStart;
	
	//Reference on character
	public Character character;
	
	//When we must init weapon
	public float minDistToCharacter;
	
	//Reference on slider
	public SliderController sliderController;

	//Target weapon. Just transform position
	public Transform targetWeapon;
	
	public JointObject jointObject;
	
	public int layerChar;
	public int layerWeaponNoCollideChar;
	public int layerLocation;
	
	#endregion
	
	#region PRIVATE PROPERTIES
	//Reference on current weapon
	private Weapon m_currWeaponPrefab;

	//Can we init slide weapon
	private bool m_isSlideWeaponInit;
	
	//The character position
	private Transform charTransform;
	
	//All weapons collection
	private Dictionary<string, Weapon> m_weapons = new Dictionary<string, Weapon>();
	
	//Current weapon name
	private string m_currWeaponName;
	
	//Shot weapon
	private Weapon m_shotWeapon;
	private bool m_isDown;
	private bool m_isNearChar;
	
	//Slide on character
	private bool m_isCharDragRagdoll;
	private bool m_isSlideOnChar;
	private bool m_wasSliding;

	private bool m_isFirstDown;
	
	#endregion

	//Return true if we pressed near character
	public bool IsClosePositionToChar(Vector3 startPos)
	{
		//Begin position
		Vector3 beginPos = Camera.main.ScreenToWorldPoint(new Vector3(startPos.x, startPos.y, Camera.main.transform.position.z - targetWeapon.position.z));
		// The projected point is pinned to the target's z, so the distance is measured within that
		// plane.
		beginPos.z = targetWeapon.position.z;			
		
		//Distance
		float dist = Vector3.Distance(beginPos, targetWeapon.position);
		// The result is true when the press lands within minDistToCharacter of targetWeapon,
		// boundary included.
		if (dist > minDistToCharacter)
		{
			return false;
		}
		
		return true;
	}

	//Touch down
	public void OnSlideBegin(Vector3 pos)
	{
	}
	
	//Slide
	public void OnSlide(Vector3 startPos, Vector3 currPos, SliderTouch touch)
	{	
		// Only one weapon is spawned per gesture, because m_isSlideWeaponInit stays set until
		// OnSlideEnd. Slides are also ignored while a UI widget has focus, while this component is
		// disabled (no weapon chosen), or while the character is dragged as a ragdoll.
		if (m_isSlideWeaponInit == true ||
		    Singleton<InputController>.Instance.isFocus == true ||
			enabled == false ||
			character.charState == Character.CharState.CS_RAGDOLL_DRAG)
		{
			return;
		}
		
		//Target position
		Vector3 targetPos = Camera.main.ScreenToWorldPoint(new Vector3(currPos.x, currPos.y, Camera.main.transform.position.z - targetWeapon.position.z));
		targetPos.z = targetWeapon.position.z;
		
		//Begin position
		Vector3 beginPos = Camera.main.ScreenToWorldPoint(new Vector3(startPos.x, startPos.y, Camera.main.transform.position.z - targetWeapon.position.z));
		beginPos.z = targetWeapon.position.z;			
		
		//Distance
		float dist = Vector3.Distance(beginPos, targetWeapon.position);
		
		// Shooting weapons never spawn here, and slides that start near the character are ignored.
		if (m_currWeaponPrefab != null && m_currWeaponPrefab.type != Weapon.WeaponType.WT_SHOOT && dist > minDistToCharacter)
		{
			Vector3 direction = (targetPos - beginPos).normalized;
			Vector3 increaseForce = new Vector3(0, 0, 0);
			
			// A normalized direction has y of exactly ±1 only when it points straight up or down;
			// x is then set to 0.02 so the direction is not purely vertical.
			if (direction.y >= 1 || direction.y <= -1)
			{
				if (direction.x <= 0)
				{
					direction.x = 0.02f;
				}
			}
			
			// increaseForce is zero and isAddForce false, unlike the tap variants, which add an
			// upward push.
			Weapon weapon = InitWeapon(beginPos, direction, increaseForce, false);
			
			//Send slide
			touch.beginPos = Camera.main.ScreenToWorldPoint(new Vector3(touch.beginPos.x, touch.beginPos.y, Camera.main.transform.position.z - targetWeapon.position.z));
			touch.beginPos.z = targetWeapon.position.z;
			weapon.sliderTouch = touch;
			
			if (weapon)
			{
				m_isSlideWeaponInit = true;
				
				character.isSlapped = false;
			}
		}	
	}
	
	//Slide end 
	public void OnSlideEnd(Vector3 pos)
	{
		// Ending a gesture sets character.isSlapped and lets the next slide spawn a weapon again.
		character.isSlapped = true;
		m_isSlideWeaponInit = false;
	}
	
	public void SlideOnChar()
	{
		m_isSlideOnChar = true;
	}

	public void OnTap(Vector3 pos)
	{
	}
	
	void OnEnable()
	{
		m_isSlideOnChar = false;
		m_isCharDragRagdoll = false;
	}
	
	//In Start
	void Start()
	{
		//Reset
		enabled = false;
		
		// The component is disabled first; SetWeapon turns it back on only for a non-empty start
		// name.
		charTransform = character.transform;
		
		//Get all weapons
		InitOnStart();
		
		//Set current weapon
		SetWeapon(setActiveWeaponNameOnStart);
		// SetWeapon already records a non-empty name; with an empty name no weapon is chosen and
		// the component stays disabled.
		m_currWeaponName = setActiveWeaponNameOnStart;
		
		character.eventOnSlideOnChar += SlideOnChar;
		sliderController.AddListener(this);
	}
	
	void Update()
	{
	}
	
	//Init on start
	void InitOnStart()
	{
		foreach (Weapon weapon in weapons)
		{
			// Keys are the Weapon names; a duplicate name makes Dictionary.Add throw.
			m_weapons.Add(weapon.name, weapon);
		}
	}
	
	//Change current weapon
	public void SetWeapon(string name)
	{
		if (name != string.Empty)
		{
			// Choosing the current weapon again does nothing, so the shooting instance is not
			// rebuilt.
			if (name != m_currWeaponName)
			{
				//Set current weapon
				m_currWeaponPrefab = m_weapons[name];
				m_currWeaponName = name;
				
				if (m_currWeaponPrefab.type == Weapon.WeaponType.WT_SHOOT)
				{
					// Only one shooting instance exists: the old one is destroyed before a new one
					// is created at the origin.
					if (m_shotWeapon)
					{
						m_shotWeapon.Destroy();
						m_shotWeapon = null;
					}
					
					m_shotWeapon = m_currWeaponPrefab.InitWeapon(Vector3.zero, Vector3.zero, Vector3.zero, true);
				}
				else
				{
					if (m_shotWeapon)
					{
						// Switching to a thrown weapon hides the shooting instance without
						// destroying it; ShotWeaponUpdate or ShotWeaponSetActive can show it
						// again.
						m_shotWeapon.gameObject.SetActive(false);
					}
				}
				
				enabled = true;
			}
		}
		else
		{
			enabled = false;
		}
	}
	
	//Init weapon
	public Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true)
	{
		return m_currWeaponPrefab.InitWeapon(position, direction, increaseForce, isAddForce);
	}
	
	public Weapon InitWeapon(Vector3 position)
	{
		//Target position
		Vector3 targetPos = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, Camera.main.transform.position.z - targetWeapon.position.z));
		targetPos.z = targetWeapon.position.z;
			
		//Destination
		Vector3 destPos = targetWeapon.position;
		// The direction points from the touch point toward the target, so this variant throws at
		// the character from where the player tapped.
		Vector3 direction = (destPos - targetPos).normalized;
			
		//Distance
		float dist	= Vector3.Distance(targetPos, targetWeapon.position);	
		Vector3 increaseForce = new Vector3(0, 0, 0);
		// The extra upward force grows with distance: 2 world units away gives between 70 and 90.
		increaseForce.y += dist * Random.Range(35.0f, 45.0f);
		
		if (direction.y >= 1 || direction.y <= -1)
		{
			if (direction.x <= 0)
			{
				direction.x = 0.02f;
			}
		}
		
		return m_currWeaponPrefab.InitWeapon(targetPos, direction, increaseForce, true);
	}
	
	public Weapon InitWeapon(Vector3 position, Vector3 beginPos)
	{
		//Target position
		Vector3 targetPos = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, Camera.main.transform.position.z - targetWeapon.position.z));
		targetPos.z = targetWeapon.position.z;
			
		//Begin position
		Vector3 firstPos = Camera.main.ScreenToWorldPoint(new Vector3(beginPos.x, beginPos.y, Camera.main.transform.position.z - targetWeapon.position.z));
		firstPos.z = targetWeapon.position.z;
		
		//Destination
		Vector3 direction = (targetPos - firstPos).normalized;
			
		//Distance
		float dist	= Vector3.Distance(targetPos, targetWeapon.position);	
		Vector3 increaseForce = new Vector3(0, 0, 0);
		increaseForce.y += dist * Random.Range(35.0f, 45.0f);
		
		if (direction.y >= 1 || direction.y <= -1)
		{
			if (direction.x <= 0)
			{
				direction.x = 0.02f;
			}
		}
		
		return m_currWeaponPrefab.InitWeapon(firstPos, direction, increaseForce, true);
	}
	
	public void UpdateWeaponShot(Vector3 screenPosition)
	{
		if (m_currWeaponPrefab != null && m_currWeaponPrefab.type == Weapon.WeaponType.WT_SHOOT)
		{
			Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, Camera.main.transform.position.z - targetWeapon.position.z));
			// Moves the shooting instance straight to the touch point, with no smoothing, aiming
			// or firing.
			m_shotWeapon.gameObject.transform.position = pos;
		}
	}
	
	public string GetCurrentWeaponName()
	{
		// Needs a weapon to have been chosen; m_currWeaponPrefab is null until then.
		return m_currWeaponPrefab.name;
	}
	
	public Weapon GetCurrentWeapon()
	{
		return m_currWeaponPrefab;
	}
	
	public void ShotWeaponSetActive(bool active)
	{
		if (m_shotWeapon != null) 
		{
			m_shotWeapon.gameObject.SetActive(active);
		}
	}
	
	public void ShotWeaponUpdate(Vector3 position, bool immediatelySet = false)
	{
		Vector3 targetPos = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, Camera.main.transform.position.z - targetWeapon.position.z));
		targetPos.z = targetWeapon.position.z;
		
		Vector3 aimPos = targetWeapon.position;
		// The weapon aims at a point 0.2 below the target.
		aimPos.y -= 0.2f;
		
		if (m_shotWeapon.gameObject.active == false)
		{
			m_shotWeapon.gameObject.SetActive(true);
		}
		
		// The target height is held at 0.45 or above.
		if (targetPos.y < 0.45f)
		{
			targetPos.y = 0.45f;
		}
		
		if (Character.Instance.charState == Character.CharState.CS_RAGDOLL_FREE)
		{
			// While the character is a free ragdoll, target points below or slightly above it and
			// close in x are raised. Example: dy 0.2 and dx 0.5 raise y by (1-0.5)*(1-0.2)*1.05 =
			// 0.42.
			float dy = targetPos.y - targetWeapon.position.y;
			
			float distY = 1;
			
			if (dy < distY)
			{
				float dx = Mathf.Abs(targetPos.x - targetWeapon.position.x);
				float maxH = 1;
				
				if (dx < maxH)
				{
					targetPos.y += (maxH - dx) * (distY - dy) * 1.05f;
				}
			}
		}
		
		Vector3 direction = (aimPos - targetPos).normalized;
		
		if (immediatelySet == true) 
		{
			m_shotWeapon.gameObject.transform.position = targetPos;
		}
		else
		{
			// Without immediatelySet the weapon eases toward the target, closing a fraction
			// 5*deltaTime of the gap each frame.
			m_shotWeapon.gameObject.transform.position = Vector3.Lerp(m_shotWeapon.gameObject.transform.position, targetPos, Time.deltaTime * 5);
		}
		
		m_shotWeapon.gameObject.transform.forward = direction;
		
		// Shotting is called on each call, after position and facing are set.
		m_shotWeapon.Shotting();
	}
}
