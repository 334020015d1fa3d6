/*
 * Sits on each ragdoll bone and forwards damage to its Character, scaled by powerDamage.
 * Collisions with the location layer above minImpactForce also add money, knock stuck weapons off
 * through HitOnGround and may play sparks. GetSide tells Character which side of the bone a hit
 * point lies on for decal placement.
 */
using UnityEngine;

public class CharacterBone : MonoBehaviour
{
	public  Character  	character;
	public float minImpactForce;
	public float powerDamage;
	public float minImpactForcePlaySpark;
	
	public enum BoneDecalSide
	{
		BDS_BACK_FRONT,
		BDS_CUBE_SIDE
	}
	public BoneDecalSide boneDecalSide;
	
	private Transform cachedTransform;
    /// <summary>
    /// Hides Component.transform with a reference cached on first use.
    /// </summary>
    public new  Transform transform {
        get
        {
            if(cachedTransform == null)
                cachedTransform = base.transform;
            return cachedTransform;
        }
    }
	
    void OnCollisionEnter(Collision collision)
    {
           if (collision.collider.gameObject.layer == Singleton<ScreenColliders>.Instance.numLocationLayer)
           {
                
		       // Damage is magnitude × powerDamage × 0.02, e.g. 50 × 2 × 0.02 = 2, while
		       // HitOnGround gets the raw magnitude.
		       float impactForceSum = collision.impactForceSum.magnitude;
		       if(impactForceSum > minImpactForce)
		       {
					// The camera ray through the contact point supplies the hit direction.
					Vector3 screenPoint = Camera.main.WorldToScreenPoint(collision.contacts[0].point);
					Ray ray = Camera.main.ScreenPointToRay(screenPoint);
					character.Damage(this, impactForceSum * powerDamage * 0.02f, collision.contacts[0].point, ray.direction);
					Singleton<MoneyBar>.Instance.AddMoney(2);
					character.HitOnGround(impactForceSum);
					if(impactForceSum > minImpactForcePlaySpark)
						Singleton<EmitterManager>.Instance.Play( collision.contacts[0].point);
		       }
           }	
    }
	
	public void Damage(float damage)
	{
		character.Damage(damage*powerDamage);
	}
	public void Damage(float damage, Vector3 point, Vector3 direction)
	{
		character.Damage(this, damage*powerDamage, point, direction);
	}
	
	/// <summary>
	/// angleCos holds an angle in degrees, 0 to 180, between the bone's up axis and the direction
	/// to the point. Front-back bones switch to back above 99°; cube bones split on the sign of the
	/// dot with forward, using 45°/125° on one side and 55°/110° on the other.
	/// </summary>
	public bool GetSide(Vector3 point, out DecalSystem.SideDecal side)
	{
		side = DecalSystem.SideDecal.SD_BACK;
		Vector3 dirPointToBone = (point - transform.position).normalized;
		float angleCos = Vector3.Angle(transform.up, dirPointToBone);
		if(boneDecalSide == BoneDecalSide.BDS_BACK_FRONT)
		{
			if(angleCos > 99)
			{
				side = DecalSystem.SideDecal.SD_BACK;
			}
			else
			{
				side = DecalSystem.SideDecal.SD_FRONT;
			}
			return true;
		}
		
		float dotProduct = Vector3.Dot(transform.forward, dirPointToBone);
		if(dotProduct >= 0) // left
		{
			if(angleCos > 125)
			{
				side = DecalSystem.SideDecal.SD_BACK;
			}
			else if(angleCos > 45)
			{
				side = DecalSystem.SideDecal.SD_LEFT;
			}
			else if(angleCos >= 0)
			{
				side = DecalSystem.SideDecal.SD_FRONT;
			}
		}
		else // right
		{
			if(angleCos > 110)
			{
				side = DecalSystem.SideDecal.SD_BACK;
			}
			else if(angleCos > 55)
			{
				side = DecalSystem.SideDecal.SD_RIGHT;
			}
			else if(angleCos >= 0)
			{
				side = DecalSystem.SideDecal.SD_FRONT;
			}
		}			
		
		return true;
	}
	
}
