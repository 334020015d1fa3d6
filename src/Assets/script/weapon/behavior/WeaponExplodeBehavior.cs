/*
 * Turns a weapon into a timed explosive. The explosion fires once time seconds have passed since
 * Start, or 0.05 to 0.1 s after any collision more than 0.2 s after Start. Explode runs once. It
 * plays sound and a particle, ragdolls and pushes CharacterBones and weapons within explodeRadius,
 * and sets off other explosives. Then it hides the weapon and has the Destroyer remove it a second
 * later. InitWeapon clones this object to make the projectile.
 */
using UnityEngine;

public class WeaponExplodeBehavior : WeaponBehavior
{
	public float time = 2;
	public float explodeRadius = 1;
	public float expPower = 1000;
	public float shotForce = 7;
	
	public Weapon.DirType dirType = Weapon.DirType.DT_FORWARD;
	
	public bool isSetDir = false;
	
	public LayerMask mask;
	
	private float m_startTime = 0;
	private bool m_isExploded = false;
	
	public GameObject particle;
	
	private void Start()
	{
		m_startTime = Time.time;
		m_destroyer.isDestroyImmediately = true;
	}
	
	private void Update()
	{
		// After the timer runs out, Update calls Explode every frame; the m_isExploded guard makes
		// those extra calls return at once.
		if (Time.time - m_startTime > time)
		{
			Explode();
		}
	}
	
	public void Explode()
	{
		if (m_isExploded == false)
		{
			// The flag is set before the sweep, so when a chained explosive calls back into this
			// one, the call returns at once and mutual chains do not recurse.
			m_isExploded = true;
			
			if (audio)
			{
				Singleton<AudioSystem>.Instance.Play(audio, true, false);
			}
			
			if (particle)
			{
				GameObject par = (GameObject ) Instantiate(particle);
				par.transform.position = transform.position;
			}
			
			Ray ray = new Ray(transform.position, Vector3.up);
			RaycastHit[] hits = Physics.SphereCastAll(ray, explodeRadius, 0, mask);
			
			uint count = 0;

			foreach (RaycastHit hit in hits)
			{
				CharacterBone charBone = hit.collider.GetComponent<CharacterBone>();
				
				if (charBone)
				{
					Vector3 dir = (charBone.transform.position - transform.position).normalized;
					float dist	= Vector3.Distance(charBone.transform.position, transform.position);
					float power = explodeRadius + 0.5f - dist;
					
					charBone.character.RagdollFreeEnabled(true);
					charBone.rigidbody.AddForce(dir * power * expPower);
					
					// Only the first bone found is damaged and pays out. The damage direction is
					// the camera ray through the hit point.
					if (count == 0)
					{
						//smooth camera focus
						Vector3 dirCam = CameraDirection(hit.point);
						charBone.Damage(damage, hit.point, dirCam);
						m_weapon.EarnMoney();
						++count;
					}
				}
				else 
				{
					Weapon weapon = hit.collider.GetComponent<Weapon>();
					
					if (weapon && weapon != this)
					{
						Vector3 dir = (weapon.transform.position - transform.position).normalized;
						float dist	= Vector3.Distance(weapon.transform.position, transform.position);
						float strong = explodeRadius + 0.5f - dist;
						
						if (weapon.type == Weapon.WeaponType.WT_EXPLODE)
						{
							weapon.GetComponent<WeaponExplodeBehavior>().Explode();
						}
						else 
						{
							weapon.rigidbody.isKinematic = false;
							weapon.gameObject.layer = 10;
							weapon.CharCollisionDelay(0.4f);
							weapon.gameObject.transform.parent = null;
							// Example: with radius 1, distance 0.5 and expPower 1000, strong is 1,
							// so the acceleration is 100 to 200 along dir.
							weapon.rigidbody.AddForce(dir * strong * expPower * Random.Range(0.1f, 0.2f), ForceMode.Acceleration);
						}
					}
				}
			}
			
			m_weapon.Hide();
			
			// The weapon is hidden at once and removed by the Destroyer one second later.
			m_destroyer.Invoke("Destroy", 1);
		}
	}
	
	/// <summary>
	/// dirType picks which local axis follows the drag direction, and GetForward reads the same
	/// axis back.
	/// </summary>
	public override void UpdateForward(Vector3 dir)
	{
		switch (dirType) 
		{
		case Weapon.DirType.DT_FORWARD:
			transform.forward = dir;
			break;
		case Weapon.DirType.DT_UP:
			transform.up = dir;
			break;
		case Weapon.DirType.DT_RIGHT:
			transform.right = dir;
			break;
		default:
			break;
		}
	}
	
	public override Vector3 GetForward()
	{
		Vector3 forward = Vector3.zero;
		
		switch (dirType) 
		{
		case Weapon.DirType.DT_FORWARD:
			forward = transform.forward;
			break;
		case Weapon.DirType.DT_UP:
			forward = transform.up;
			break;
		case Weapon.DirType.DT_RIGHT:
			forward = transform.right;
			break;
		default:
			break;
		}
		
		return forward;
	}
	
	public override bool IsSetDir()
	{
		return isSetDir;
	}
	
	public override Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true)
	{
		// Clones this whole object, so the template's inspector values carry over to the
		// projectile.
		GameObject bullet = (GameObject) Instantiate(gameObject);
		bullet.transform.position = position;
		
		if (isAddForce == true)
		{
			// Example: for direction (0,0,1), shotForce 7 and no extra force, the acceleration is
			// 7 along z, or 3.5 when isAddForce is false.
			bullet.rigidbody.AddForce(direction * shotForce + increaseForce, ForceMode.Acceleration);
		}
		else 
		{
			bullet.rigidbody.AddForce((direction * (shotForce * 0.5f)) + increaseForce, ForceMode.Acceleration);
		}
		
		return bullet.GetComponent<Weapon>();
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		// Collisions in the first 0.2 s after Start do not trigger the explosion.
		if (Time.time - m_startTime > 0.2f)
		{
			Invoke("Explode", UnityEngine.Random.Range(0.05f, 0.1f));
		}
	}
}
