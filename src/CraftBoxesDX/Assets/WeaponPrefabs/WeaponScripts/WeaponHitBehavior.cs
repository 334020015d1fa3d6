/*
 * Runs a thrown weapon that flies, spins and is handed to m_destroyer once it comes to rest.
 * InitWeapon clones the object it is called on, then orients, places and pushes the clone, and
 * returns the clone's Weapon. On the clone, Start adds a spin whose sign depends on which side of
 * the WeaponController's target weapon it starts, and Update ends it after a slow spell longer
 * than liveTime. OnCollisionEnter damages character bones it strikes hard enough and knocks stuck
 * weapons loose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponHitBehavior : WeaponBehavior
{
    /// <summary>
    /// Launch acceleration per unit of direction; a unit direction with no increaseForce gives 7,
    /// or 3.5 when isAddForce is false.
    /// </summary>
    public float shotForce = 7f;
    public float liveTime = 1f;
    public float minVel = 0.8f;
    public Vector3 turque;

    private int charLayer;
    /// <summary>
    /// Base knockback for a struck bone when isCharToRagdoll is set, scaled by a random factor in
    /// OnCollisionEnter.
    /// </summary>
    public float forceHit;
    /// <summary>
    /// Per-axis spread around turque; with turque.x 10 and a factor of 2, Start picks x from 8 to
    /// 12. A zero vector skips randomizing.
    /// </summary>
    public Vector3 randomTorqueFactor = Vector3.zero;
    public Vector3 rotateAngle = Vector3.zero;
    public Weapon.DirType dirType = Weapon.DirType.DT_FORWARD;
    public bool isSetDir;
    public bool isCharToRagdoll;

    private float m_createTime;
    private float m_startSleepTime;
    private bool m_isSleep;
    /// <summary>
    /// Time of the last hit that dealt damage; it starts at 0, so hits in the first 0.6 s of game
    /// time deal none.
    /// </summary>
    private float m_hitTime;

    void Start()
    {
        m_createTime = Time.time;
        m_destroyer.isDestroyImmediately = true;

        Vector3 t = turque;
        if (randomTorqueFactor != Vector3.zero)
        {
            t.x = UnityEngine.Random.Range(t.x - randomTorqueFactor.x, t.x + randomTorqueFactor.x);
            t.y = UnityEngine.Random.Range(t.y - randomTorqueFactor.y, t.y + randomTorqueFactor.y);
            t.z = UnityEngine.Random.Range(t.z - randomTorqueFactor.z, t.z + randomTorqueFactor.z);
        }
        // The spin direction depends on which side of the target weapon the clone starts.
        if (transform.position.x < Singleton<WeaponController>.Instance.targetWeapon.transform.position.x)
        {
            t *= -1;
        }
        rigidbody.AddTorque(t, ForceMode.Acceleration);
        charLayer = Singleton<WeaponController>.Instance.layerChar;
    }

    void Update()
    {
        // Two-state rest timer: the first slow frame records the time, and a frame at or above
        // minVel clears it. With minVel 0.8 and liveTime 1, a weapon that drops below 0.8 at t = 5
        // and stays slow reaches m_destroyer.Destroy on the first frame after t = 6.
        if (m_isSleep == false)
        {
            if (rigidbody.velocity.magnitude < minVel)
            {
                m_startSleepTime = Time.time;
                m_isSleep = true;
            }
        }
        else
        {
            if (rigidbody.velocity.magnitude >= minVel)
                m_isSleep = false;
            else
            {
                if (Time.time - m_startSleepTime > liveTime)
                {
                    m_destroyer.Destroy();
                }
            }
        }
    }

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
        // The axis is read before this rotation, so the rotation only shows in later calls, and
        // each call rotates the transform again.
        if (rotateAngle != Vector3.zero)
        {
            this.transform.Rotate(rotateAngle);
        }
        return dir;
    }

    public override bool IsSetDir()
    {
        return isSetDir;
    }
    // 오브젝트 생성해서 카메라 시선 방향으로 날린다
    public override Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true)
    {
        GameObject obj = (GameObject)GameObject.Instantiate(this.gameObject);
        if (isSetDir)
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
        return obj.GetComponent<Weapon>();
    }

    void OnCollisionEnter(Collision collision)
    {
        // Character hits pass three filters: layer, the 0.6 s cooldown, and an impact sum above
        // 3.5; only then are damage, money and the cooldown restart applied.
        if (collision.collider.gameObject.layer == charLayer)
        {
            if (Time.time - m_hitTime > 0.6f)
            {
                CharacterBone charBone = collision.collider.GetComponent<CharacterBone>();
                if (charBone)
                {
                    if (collision.impactForceSum.magnitude > 3.5f)
                    {
                        Vector3 camDir = CameraDirection();
                        m_hitTime = Time.time;
                        charBone.Damage(damage, collision.contacts[0].point, camDir);
                        m_weapon.EarnMoney();
                        if (isCharToRagdoll)
                        {
                            // The first ragdolling hit frees the ragdoll and shoves the bone 2.5
                            // to 3 times forceHit, along the line from weapon to bone; a character
                            // already in ragdoll gets 0.4 to 0.7 times.
                            if (charBone.character.charState != Character.CharState.CS_RAGDOLL_FREE)
                            {
                                charBone.character.RagdollFreeEnabled();
                                Vector3 force = (charBone.transform.position - transform.position).normalized;
                                charBone.rigidbody.AddForce(force * forceHit * UnityEngine.Random.Range(2.5f, 3f));
                            }
                            else
                            {
                                Vector3 force = (charBone.transform.position - transform.position).normalized;
                                charBone.rigidbody.AddForce(force * forceHit * UnityEngine.Random.Range(0.4f, 0.7f));
                            }
                        }
                        else
                        {
                            // Only an animated character reacts; the side comes from comparing x
                            // with the target weapon, and an already-set hit state is not set
                            // again.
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
                    }
                }
            }
        }
        else if (collision.collider.gameObject.layer == 10) // Weapon
        {
            // An impact above 4 on a stuck weapon turns its physics back on and unparents it from
            // the bone. It is then flung along the negated contact normal with a random upward
            // boost.
            if (collision.impactForceSum.magnitude > 4f)
            {
                Weapon hitWeapon = collision.collider.GetComponent<Weapon>();
                if (hitWeapon)
                {
                    if (hitWeapon.type == Weapon.WeaponType.WT_STUCK)
                    {
                        hitWeapon.rigidbody.isKinematic = false;
                        hitWeapon.gameObject.layer = 15; // stuck(physics)
                        hitWeapon.CharCollisionDelay(0.7f);

                        hitWeapon.gameObject.transform.parent = null;
                        Vector3 normal = collision.contacts[0].normal;
                        Vector3 collisionForce = -normal * UnityEngine.Random.Range(80f, 120f);
                        collisionForce.y += UnityEngine.Random.Range(120f, 180f);
                        hitWeapon.rigidbody.AddForce(collisionForce, ForceMode.Acceleration);

                        // Drops it from the singleton Character's stuckWeapons so that list no
                        // longer holds a loosened weapon.
                        WeaponStuckBehavior b = hitWeapon.behavior as WeaponStuckBehavior;
                        Singleton<Character>.Instance.stuckWeapons.Remove(b);
                    }
                }
            }
        }
    }
}
