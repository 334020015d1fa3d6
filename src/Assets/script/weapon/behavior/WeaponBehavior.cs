/*
 * Base class for weapon behaviours. At Awake it attaches a Destroyer, finds the Weapon on the same
 * object and caches the main camera transform. Its virtual methods do nothing or return null, a
 * zero vector or false until a subclass overrides them. CameraDirection(point) gives the direction
 * of the ray from the main camera through a world point, and the parameterless overload returns
 * the camera's forward axis.
 */
using UnityEngine;

public class WeaponBehavior : MonoBehaviour
{
	protected Destroyer m_destroyer = null;
	
	protected Weapon m_weapon = null;
	public Weapon weapon
	{
		get
		{
			return m_weapon;
		}
	}
	
	public float damage = 1;
	
	private void Awake()
	{
		m_destroyer = gameObject.AddComponent<Destroyer>();
		m_weapon = gameObject.GetComponent<Weapon>();
		
		cameraTransform = Camera.main.transform;
	}
	
	public virtual Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true)
	{
		return null;
	}
	
	public virtual void Destroy()
	{
		
	}
	
	public virtual void Shotting(Vector3 dir)
	{
		
	}
	
	public virtual void Init()
	{
		
	}
	
	public virtual void UpdateForward(Vector3 dir)
	{

	}
	
	public virtual Vector3 GetForward()
	{
		return Vector3.zero;
	}
	
	public virtual bool IsSetDir()
	{
		return false;
	}

	public virtual Vector3 CameraDirection(Vector3 point)
	{
		Vector3 dir = Vector3.zero;
		Vector3 screenPos = Camera.main.WorldToScreenPoint(point);
		dir = Camera.main.ScreenPointToRay(screenPos).direction.normalized;
		
		return dir;
	}
	
	
	private Transform cameraTransform;
	
	public virtual Vector3 CameraDirection()
	{
		return cameraTransform.forward;
	}
}
