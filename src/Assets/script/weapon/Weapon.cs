/*
 * Holds the shared state of a weapon and hands its behaviour to the WeaponBehavior on the same
 * object. InitWeapon asks the behaviour to spawn a weapon and then initialises that weapon's
 * behaviour. Update runs two timed effects. After CharCollisionDelay expires it restores the
 * original layer. For half a second after sliderTouch is set, it accelerates the body toward the
 * finger while the touch keeps moving.
 */
using UnityEngine;
using System;

public class Weapon : MonoBehaviour 
{
	public enum DirType
	{
		DT_UP,
		DT_FORWARD,
		DT_RIGHT,
	}
	
	public enum WeaponType
	{
		WT_HIT,
		WT_STUCK,
		WT_SHOOT,
		WT_EXPLODE,
	}
	
	public WeaponType type = WeaponType.WT_HIT;

	public int money;
	public int price;
	
	public Renderer[] renderers;
	
	[HideInInspector]
	public int userDataInt = 0;
	
	private float m_charCollideDelayStartTime = 0;
	private float m_charCollideDelay = 0;
	private bool m_isCharCollide = false;
	public bool isCharCollide
	{
		get
		{
			return m_isCharCollide;
		}
	}
	
	private int m_layer = 0;
	
	private WeaponBehavior m_behavior = null;
	/// <summary>
	/// Fetched on first use if Awake has not cached it yet.
	/// </summary>
	public WeaponBehavior behavior
	{
		get
		{
			if (m_behavior == null)
			{
				m_behavior = GetComponent<WeaponBehavior>();
			}
			
			return m_behavior;
		}
	}

	[HideInInspector]
	private WeaponStuckTrigger m_stuckTrigger = null;
	public WeaponStuckTrigger stuckTrigger
	{
		get
		{
			if (m_stuckTrigger == null)
			{
				m_stuckTrigger = gameObject.GetComponentInChildren<WeaponStuckTrigger>();
			}

			return m_stuckTrigger;
		}
	}
	
	private int m_money;
	

	private SliderTouch m_sliderTouch = null;
	/// <summary>
	/// Setting a touch arms the drag steering in Update; the flag is cleared when the half-second
	/// window ends or the touch stops moving.
	/// </summary>
	public SliderTouch sliderTouch
	{
		get
		{
			return m_sliderTouch;
		}
		set
		{
			m_sliderTouch = value;
			isSetSliderTouch = true;
		}
	}

	private bool isSetSliderTouch = false;

	private void Awake()
	{
		m_layer = gameObject.layer;
		
		if (m_behavior == null)
		{
			m_behavior = GetComponent<WeaponBehavior>();
		}
		
		// Copies the inspector reward at Awake, so EarnMoney uses this value and does not see
		// later changes to money.
		m_money = money;
		isSetSliderTouch = false;
	}
	
	private void Update()
	{
		if (m_isCharCollide == true)
		{
			// The layer is restored only once the delay has passed and the body is non-kinematic;
			// m_isCharCollide stays true, so this check keeps running every frame after that.
			if (Time.time - m_charCollideDelayStartTime > m_charCollideDelay && rigidbody.isKinematic == false)
			{
				gameObject.layer = m_layer;
				
				if (type == WeaponType.WT_STUCK && stuckTrigger != null)
				{
					stuckTrigger.collider.enabled = true;
				}
			}
		}
		
		if (isSetSliderTouch == true)
		{
			// Example: with beginTime 3.0, steering stops once Time.time passes 3.5 and gravity is
			// turned back on.
			if (Time.time - m_sliderTouch.beginTime > 0.5f)
			{
				isSetSliderTouch = false;
				rigidbody.useGravity = true;
			}
			else
			if (Input.touchCount > sliderTouch.idTouch)
			{
				if (Input.touches[sliderTouch.idTouch].phase == TouchPhase.Moved)
				{
					rigidbody.useGravity = false;
					
					// The depth passed to ScreenToWorldPoint is the camera z minus the target
					// weapon z, and the result is pinned to the target's z, so the drag direction
					// lies in that plane.
					Vector3 posit = Camera.main.ScreenToWorldPoint(new Vector3(Input.touches[sliderTouch.idTouch].position.x, Input.touches[sliderTouch.idTouch].position.y, Camera.main.transform.position.z - Singleton<WeaponController>.Instance.targetWeapon.position.z));
					posit.z = Singleton<WeaponController>.Instance.targetWeapon.position.z;
					
					Vector3 dir = (posit - m_sliderTouch.beginPos).normalized;
					
					rigidbody.AddForce(dir * 80, ForceMode.Acceleration); 
					
					//update forward vector rotation
					if (m_behavior.IsSetDir() == true)
					{
						m_behavior.UpdateForward(dir);
					}
					
				}
				else 
				{
					isSetSliderTouch = false;
					rigidbody.useGravity = true;
				}
			}
		}
	}
	
	public void EarnMoney(float fold = 1)
	{
		// Example: m_money 10 with fold 1.5 gives 15; Convert.ToInt32 rounds halves to even, so
		// 2.5 becomes 2.
		int add =  System.Convert.ToInt32(m_money * fold);
		Singleton<MoneyBar>.Instance.AddMoney(add);
	}
	
	public void CharCollisionDelay(float delay)
	{
		m_charCollideDelayStartTime = Time.time;
		m_charCollideDelay = delay;
		
		m_isCharCollide = true;
	}
	
	/// <summary>
	/// Calls InitBehavior on the weapon the behaviour returns; for WeaponExplodeBehavior that is a
	/// new instance cloned from this object.
	/// </summary>
	public Weapon InitWeapon(Vector3 pos, Vector3 dir, Vector3 increaseForce, bool isAddForce = true)
	{
		Weapon weapon = behavior.InitWeapon(pos, dir, increaseForce, isAddForce);
		weapon.InitBehavior();
		
		return weapon;
	}
	
	public void InitBehavior()
	{
		m_behavior = GetComponent<WeaponBehavior>();
		m_behavior.Init();
	}
	
	public void Destroy()
	{
		behavior.Destroy();
	}
	
	public void Shotting()
	{
		behavior.Shotting(transform.forward);
	}
	
	/// <summary>
	/// Makes the object invisible and inert without destroying it: renderers and collider are
	/// switched off and physics is made kinematic.
	/// </summary>
	public void Hide()
	{
		foreach (Renderer rend in renderers)
		{
			rend.enabled = false;
		}
		
		collider.enabled = false;
		rigidbody.isKinematic = true;
	}
}
