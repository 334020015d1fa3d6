/*
 * Runs a thrown weapon that sticks into a character. Launch and spin work as for the thrown
 * weapon, and InitWeapon also plays the clone's audio. Sticking is done by Skuck, called from
 * OnCollisionEnter when there is no WeaponStuckTrigger and from that trigger otherwise. A stuck
 * weapon is kinematic, parented to the bone and listed in the character's stuckWeapons, at most
 * ten. StartDestroy acts once, on coming to rest, hitting the location layer or eviction from that
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponStuckBehavior : WeaponBehavior
{
    public float liveTime = 0;
    public Vector3 turque;
    public bool isSetDir;
    public Vector3 randomTorqueFactor = Vector3.zero;
    public float shotForce = 7f;
    public Vector3 rotateAngle = Vector3.zero;
    public Weapon.DirType dirType = Weapon.DirType.DT_FORWARD;
    /// <summary>
    /// Damage for each character collision when a trigger does the sticking; zero or less turns
    /// this contact damage off.
    /// </summary>
    public float damageHit;

    private int charLayer;
    private int locationLayer;
    private int weaponNoCharCollide;
    private float m_destroyTime = 0;
    /// <summary>
    /// Reset while kinematic, so a weapon knocked loose gets a fresh 2.5 s before the rest check
    /// applies.
    /// </summary>
    private float m_createTime = 0;
    private float m_destroyDelay = 0;
    /// <summary>
    /// Makes StartDestroy schedule the delayed m_destroyer.Destroy only once.
    /// </summary>
    private bool m_isStartDestroy = false;
    /// <summary>
    /// Found on this object or a child; if none exists, any character collision sticks the weapon
    /// directly.
    /// </summary>
    private WeaponStuckTrigger stuckTrigger;

    void Start()
    {
        m_createTime = Time.time;
        
        charLayer = Singleton<WeaponController>.Instance.layerChar;
        locationLayer = Singleton<WeaponController>.Instance.layerLocation;
        weaponNoCharCollide = Singleton<WeaponController>.Instance.layerWeaponNoCollideChar;

        Vector3 t = turque;
        if (randomTorqueFactor != Vector3.zero)
        {
            t.x = UnityEngine.Random.Range(t.x - randomTorqueFactor.x, t.x + randomTorqueFactor.x);
            t.y = UnityEngine.Random.Range(t.y - randomTorqueFactor.y, t.y + randomTorqueFactor.y);
            t.z = UnityEngine.Random.Range(t.z - randomTorqueFactor.z, t.z + randomTorqueFactor.z);
        }
        if (transform.position.x < Singleton<WeaponController>.Instance.targetWeapon.transform.position.x)
        {
            t *= -1;
        }
        rigidbody.AddTorque(t, ForceMode.Acceleration);

        m_destroyer.isDestroyImmediately = true;
        stuckTrigger = GetComponentInChildren<WeaponStuckTrigger>();
    }

    void FixedUpdate()
    {
        // After 2.5 s of free flight, a speed under 0.4 starts destruction with no delay; a stuck
        // weapon keeps pushing the timer forward instead.
        if (Time.time - m_createTime > 2.5f)
        {
            if (rigidbody.isKinematic == false)
            {
                if (rigidbody.velocity.magnitude < 0.4f)
                {
                    StartDestroy(0);
                }
            }
            else
            {
                m_createTime = Time.time;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Collisions are ignored once the weapon is stuck and kinematic.
        if (rigidbody.isKinematic == false)
        {
            if (collision.collider.gameObject.layer == charLayer)
            {
                if (stuckTrigger == null)
                {
                    Skuck(collision.collider.gameObject, collision.contacts[0].point);
                }
                else
                {
                    // Damage and EarnMoney(0.5f) happen on every such collision, while the hit
                    // animation needs an impact sum above 2.5.
                    if (damageHit > 0)
                    {
                        CharacterBone charBone = collision.collider.GetComponent<CharacterBone>();
                        if (charBone)
                        {
                            if (collision.impactForceSum.magnitude > 2.5f)
                            {
                                if (charBone.character.charState == Character.CharState.CS_ANIM)
                                {
                                    float targetPosx = Singleton<WeaponController>.Instance.targetWeapon.transform.position.x;
                                    if (transform.position.x > targetPosx)
                                    {
                                        if (charBone.character.charAnimStae != Character.CharAnimState.CAS_RIGHT_HIT)
                                        {
                                            charBone.character.SetAnimState(Character.CharAnimState.CAS_RIGHT_HIT);
                                        }
                                    }
                                    else
                                    {
                                        if (charBone.character.charAnimStae != Character.CharAnimState.CAS_LEFT_HIT)
                                        {
                                            charBone.character.SetAnimState(Character.CharAnimState.CAS_LEFT_HIT);
                                        }
                                    }
                                }
                            }

                            charBone.Damage(damageHit);
                            m_weapon.EarnMoney(0.5f);
                        }
                    }
                }
            }
            else if (Time.time - m_createTime > 0.2f && collision.collider.gameObject.layer == locationLayer)
            {
                StartDestroy(0.1f);
            }
        }
    }

    IEnumerator CorutineWaitDestroy(float delay)
    {
        yield return new WaitForSeconds(delay);
        m_destroyer.Destroy();
    }

    /// <summary>
    /// A kinematic weapon is still listed in the singleton Character's stuckWeapons, so it is taken
    /// out first; removing an absent entry just returns false.
    /// </summary>
    public void StartDestroy(float delay)
    {
        if (!m_isStartDestroy)
        {
            m_isStartDestroy = true;
            if (rigidbody.isKinematic)
                Singleton<Character>.Instance.stuckWeapons.Remove(this);
            StartCoroutine(CorutineWaitDestroy(delay));
        }
    }

    /// <summary>
    /// Aligns, adds rotateAngle, positions, then pushes with direction times shotForce plus
    /// increaseForce, halving shotForce when isAddForce is false.
    /// </summary>
    public override Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true)
    {
        GameObject obj = (GameObject)GameObject.Instantiate(this.gameObject);

        if (isSetDir == true)
        {
            switch (dirType)
            {
                case Weapon.DirType.DT_FORWARD:
                    obj.transform.forward = direction;
                    break;
                case Weapon.DirType.DT_UP:
                    obj.transform.up = direction;
                    break;
                case Weapon.DirType.DT_RIGHT:
                    obj.transform.right = direction;
                    break;
            }
        }
        if (rotateAngle != Vector3.zero)
        {
            obj.transform.Rotate(rotateAngle);
        }
        obj.transform.position = position;
        if (isAddForce)
            obj.rigidbody.AddForce(direction * shotForce + increaseForce, ForceMode.Acceleration);
        else
            obj.rigidbody.AddForce(direction * (shotForce * 0.5f) + increaseForce, ForceMode.Acceleration);

        if (obj.audio)
        {
            Singleton<AudioSystem>.Instance.Play(obj.audio, true, false);
        }
        return obj.GetComponent<Weapon>();
    }

    /// <summary>
    /// Unlike GetForward, this reapplies rotateAngle after aligning, so the offset stays relative
    /// to dir.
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
        }
        if (rotateAngle != Vector3.zero)
        {
            this.transform.Rotate(rotateAngle);
        }
    }

    public override Vector3 GetForward()
    {
        Vector3 dir = Vector3.zero;
        switch (dirType)
        {
            case Weapon.DirType.DT_FORWARD:
                dir = transform.forward;
                break;
            case Weapon.DirType.DT_UP:
                dir = transform.up;
                break;
            case Weapon.DirType.DT_RIGHT:
                dir = transform.right;
                break;
        }
        return dir;
    }

    public override bool IsSetDir()
    {
        return isSetDir;
    }

    /// <summary>
    /// The weapon becomes a child of the bone, stops simulating and moves to the
    /// no-character-collision layer, which also makes WeaponStuckTrigger ignore later contacts.
    /// </summary>
    public void Skuck(GameObject collider, Vector3 point)
    {
        if (collider.gameObject.layer == charLayer)
        {
            transform.parent = collider.transform;
            rigidbody.isKinematic = true;
            gameObject.layer = weaponNoCharCollide; // char no collider

            CharacterBone charBone = collider.GetComponent<CharacterBone>();
            if (m_weapon.stuckTrigger != null)
            {
                m_weapon.stuckTrigger.collider.enabled = false;
            }
            // With ten already listed, the oldest is taken out and scheduled for destruction 0.5
            // to 1 s later, so the list holds ten after the Add. Exceptions from that call are
            // swallowed.
            if (charBone.character.stuckWeapons.Count > 9)
            {
                var bef = charBone.character.stuckWeapons[0];
                charBone.character.stuckWeapons.RemoveAt(0);
                try
                {
                    bef.StartDestroy(UnityEngine.Random.Range(0.5f, 1f));
                }
                catch
                {
                }
            }
            charBone.character.stuckWeapons.Add(this);
            // Pushes the bone with acceleration 200 along the line from the weapon to the bone.
            Vector3 force = (charBone.transform.position - transform.position).normalized;
            charBone.rigidbody.AddForce(force * 200, ForceMode.Acceleration);

            // Hit animation side is picked as in contact damage: by this weapon's x against the
            // target weapon's x.
            if (charBone.character.charState == Character.CharState.CS_ANIM)
            {
                float targetPosx = Singleton<WeaponController>.Instance.targetWeapon.transform.position.x;
                if (transform.position.x > targetPosx)
                {
                    if (charBone.character.charAnimStae != Character.CharAnimState.CAS_RIGHT_HIT)
                    {
                        charBone.character.SetAnimState(Character.CharAnimState.CAS_RIGHT_HIT);
                    }
                }
                else
                {
                    if (charBone.character.charAnimStae != Character.CharAnimState.CAS_LEFT_HIT)
                    {
                        charBone.character.SetAnimState(Character.CharAnimState.CAS_LEFT_HIT);
                    }
                }
            }
            // Damage lands at the contact point, with the camera direction taken from that point.
            Vector3 camDir = CameraDirection(point);
            charBone.Damage(damage, point, camDir);
            m_weapon.EarnMoney();
        }
    }
}
