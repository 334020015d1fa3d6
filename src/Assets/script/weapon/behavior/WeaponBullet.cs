/*
 * Moves a bullet or grenade each physics step and resolves its first collision. On that hit, a
 * bullet damages and pushes the CharacterBone it strikes, or knocks loose a stuck weapon, then
 * spawns a hit effect and destroys itself. A grenade instead sweeps a sphere, throws ragdolls and
 * weapons outward, damages only the first bone it finds and is destroyed a second later. Init sets
 * the direction, damage and power scale.
 */
using UnityEngine;

public class WeaponBullet : MonoBehaviour
{
	public float speed = 0.1f;
	public float expPower = 100;
	public float explodeRadius = 1.0f;
	public float speedY = 5;
	public int charLayer;
	public bool isGranate = false;
	
	public GameObject granateParticlePrefab;
	
	public LayerMask mask;
	
	public GameObject hitParticle;
	public GameObject hitOnCharParticle;
	
	private float power = 1;
	
	[HideInInspector]
	public WeaponShotBehavior weaponShotBehavior;
	
	[HideInInspector]
	public bool isCharToRagdoll = false;
	
	[HideInInspector]
	public float bulletDamage = 0;
	
	private Vector3 m_direction;
	private GameObject m_flameParticle;
	
	private bool m_isHit = false;
	
	private float m_startTime = 0;
	
	private void Start()
	{
		m_isHit = false;
		m_startTime = Time.time;
	}
	
	private void FixedUpdate()
	{
		Vector3 posit = transform.position;
		// Example: with speed 0.1 the object moves 0.1 units against transform.forward on every
		// FixedUpdate, and grenades also drop speedY.
		posit -= transform.forward * speed;
		
		if (isGranate == true)
		{
			posit.y -= speedY;
		}
		
		transform.position = posit;
		
		// Any projectile still alive ten seconds after Start is destroyed.
		if (Time.time - m_startTime > 10.0f)
		{
			Destroy(gameObject);
		}
	}

	public void Init(Vector3 dir, float damage, float bulletPower)
	{
		m_direction = dir;
		transform.forward = m_direction;
		
		bulletDamage = damage;
		// expPower is multiplied, not set, so each Init call compounds the scale; for example, 100
		// with bulletPower 2 becomes 200.
		expPower *= bulletPower;
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		// m_isHit lets only the first collision count; later contacts are ignored.
		if (m_isHit == false)
		{
			m_isHit = true;
				
			CharacterBone charBone = null;
				
			if (collision.collider.gameObject.layer == charLayer)
			{
				if (isGranate == false)
				{
					charBone = collision.collider.GetComponent<CharacterBone>();
					
					if (charBone != null)
					{
						//smooth camera focus
						charBone.Damage(bulletDamage, collision.contacts[0].point, weaponShotBehavior.CameraDirection());
						
						// When isCharToRagdoll is set, the bone's character becomes a free ragdoll
						// and the bone is pushed away from the bullet.
						if (isCharToRagdoll == true)
						{
							charBone.character.RagdollFreeEnabled(true);
							Vector3 dir = (charBone.transform.position - transform.position).normalized;
							charBone.rigidbody.AddForce(dir * expPower);
						}
						
						weaponShotBehavior.weapon.EarnMoney();
						
						// Non-kinematic bones get an acceleration along -forward. Kinematic bones
						// on an animated character instead play a hit animation, chosen by side:
						// with the target weapon at x 0, a bullet at x 0.3 plays the right hit.
						if (charBone.rigidbody.isKinematic == false)
						{
							charBone.rigidbody.AddForce(transform.forward * (-expPower), ForceMode.Acceleration);
						}
						else
						{
							if (charBone.character.charState == Character.CharState.CS_ANIM)
							{
								float weaponPositionX = Singleton<WeaponController>.Instance.targetWeapon.transform.position.x;
								
								if (transform.position.x > weaponPositionX)
								{
									charBone.character.SetAnimState(Character.CharAnimState.CAS_RIGHT_HIT, 0);
								}
								else 
								{
									charBone.character.SetAnimState(Character.CharAnimState.CAS_LEFT_HIT, 0);
								}
							}
						}
					}
				}
			}
			else if (isGranate == false)
			{
				Weapon weapon = collision.collider.GetComponent<Weapon>();
				
				if (weapon)
				{
					Vector3 dir = transform.forward;
					
					// A stuck weapon hit by a bullet is detached, made dynamic and given a 0.7 s
					// layer delay; one already on layer 15 is skipped.
					if (weapon.type == Weapon.WeaponType.WT_STUCK && collision.collider.gameObject.layer != 15)
					{
						weapon.rigidbody.isKinematic = false;
						weapon.gameObject.layer = 15;
						weapon.CharCollisionDelay(0.7f);
						weapon.gameObject.transform.parent = null;
						
						Vector3 vec = dir * expPower * -UnityEngine.Random.Range(0.1f, 0.2f);
						// Example: with expPower 100 the kick is 10 to 20 against the bullet's
						// forward, plus 120 to 200 upward, applied at the contact point.
						vec.y += UnityEngine.Random.Range(120f, 200f);
						
						weapon.rigidbody.AddForceAtPosition(vec, collision.contacts[0].point, ForceMode.Acceleration);
					}
				}
			}
			
			if (isGranate == true)
			{
				Ray ray = new Ray(transform.position, Vector3.up);
				RaycastHit[] hits = Physics.SphereCastAll(ray, explodeRadius, 0, mask);
				
				uint count = 0;
				
				if (audio)
				{
					Singleton<AudioSystem>.Instance.Play(audio, true, false);
				}
				
				foreach (RaycastHit hit in hits)
				{
					charBone = hit.collider.GetComponent<CharacterBone>();

					if (charBone)
					{
						Vector3 dir = (charBone.transform.position - transform.position).normalized;
						float dist	= Vector3.Distance(charBone.transform.position, transform.position);
						// Force falls off with distance. With radius 1, a bone 0.3 away gets 1.2
						// times expPower, one 1.5 away gets none, and farther bones get a negative
						// factor.
						float power = explodeRadius + 0.5f - dist;
						
						charBone.character.RagdollFreeEnabled(true);
						charBone.rigidbody.AddForce(dir * power * expPower);
						
						// Only the first bone in the hit list takes damage and earns money; the
						// rest are only pushed.
						if (count == 0)
						{
							//smooth camera focus
							charBone.Damage(bulletDamage, hit.point, weaponShotBehavior.CameraDirection());
							weaponShotBehavior.weapon.EarnMoney();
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
							
							// Explosive weapons in range set off their own explosion. Other
							// weapons are detached, made dynamic, given a 0.4 s layer delay and
							// pushed with a random 0.1 to 0.25 share of the force.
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
								weapon.rigidbody.AddForce(dir * strong * expPower * UnityEngine.Random.Range(0.1f, 0.25f), ForceMode.Acceleration);
							}
						}
					}
				}
				
				if (granateParticlePrefab != null)
				{
					GameObject granatePar = (GameObject) Instantiate(granateParticlePrefab);
					granatePar.transform.position = transform.position;
					granatePar.particleSystem.Play();
				}
				
				gameObject.transform.position = new Vector3(10, 200000, 20000);
				collider.enabled = false;
				rigidbody.isKinematic = true;
				gameObject.SetActiveRecursively(true);
				
				// The grenade stays for one second with its collider off and physics kinematic
				// before Free destroys it.
				Invoke("Free", 1);
			}
			else //shoot bullet
			{
				bool isHitOnChar = false;
				
				if (hitOnCharParticle != null)
				{
					bool isUseOtherParticleOnBulletHit = false;
					
					if (charBone != null)
					{
						isUseOtherParticleOnBulletHit = charBone.character.isUseOtherParticleOnBulletHit;
					}
					
					
					// The alternative hit particle is used only when the struck character opts in
					// and the collider is on the character layer; otherwise the generic
					// hitParticle plays, if one is set.
					if (isUseOtherParticleOnBulletHit == true && collision.collider.gameObject.layer == charLayer)
					{
						GameObject hitOnCharPar = (GameObject) Instantiate(hitOnCharParticle);
						hitOnCharPar.transform.position = transform.position;
						hitOnCharPar.particleSystem.Play();
						
						isHitOnChar = true;
					}
				}
				
				if (isHitOnChar == false)
				{
					if (hitParticle != null)
					{
						GameObject hitPar = (GameObject) Instantiate(hitParticle);
						hitPar.transform.position = transform.position;
						hitPar.particleSystem.Play();
					}
				}
				
				// A bullet is destroyed immediately after its first collision.
				Free();
			}
		}
	}
	
	public void Free()
	{
		Destroy(gameObject);
	}
}
