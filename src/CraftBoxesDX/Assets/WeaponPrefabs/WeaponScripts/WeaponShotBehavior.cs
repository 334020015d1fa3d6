/*
 * Runs a gun that spawns bullet objects rather than flying itself. InitWeapon leaves an inactive
 * clone at the position, and Init then builds four muzzle flashes, which needs targetBullet. Each
 * Shotting call fires only when bulletTime has passed since the last shot. It recoils, spawns
 * shotCount bullets and, if bulletTargets is non-empty, a staggered burst of three. Shots count
 * toward bulletCount, and Update ends the reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponShotBehavior : WeaponBehavior
{
    public float reloadTime = 0.24f;    // 재장전 대기시간 
    public float recoilFactor = 0.05f;  // 총 뒤로 밀리는 힘 
    /// <summary>
    /// Also the minimum interval between shots; Start sets the clock, so the first shot waits this
    /// long too.
    /// </summary>
    public float bulletTime;    // 총알생성시간
    public float bulletPower = 1f;
    /// <summary>
    /// Range added to each bullet direction's x and y; with min (-0.1, 0) and max (0.1, 0.05), x
    /// shifts up to 0.1 either way and y rises up to 0.05.
    /// </summary>
    public Vector2 rndMinBulletDir = Vector2.zero; // 총알 발사 방향 (난수 적용)
    public Vector2 rndMaxBulletDir = Vector2.zero; // 총알 발사 방향 (난수 적용)
    /// <summary>
    /// Range from x to y subtracted from each bullet's speed; zero leaves it as it is.
    /// </summary>
    public Vector2 rndBulletSpeed = Vector2.zero;
    public GameObject shotParticlePrefab;

    public int shotCount = 1;
    public int bulletCount;
    public WeaponBullet bulletObject;
    public Transform targetBullet;
    public Transform[] bulletTargets;
    public bool isCharToRagdoll;
    public AudioClip audioClip;

    private float m_createBulletTime;
    private int m_shootedBulletCount = 0;
    private bool m_isReloading = false;
    private float m_reloadBeginTime;
    private List<GameObject> m_shotParticels = new List<GameObject>();

    void Start()
    {
        m_createBulletTime = Time.time;
        m_destroyer.isDestroyImmediately = true;
    }

    void Update()
    {
        if (m_isReloading)
        {
            if (Time.time - m_reloadBeginTime > reloadTime)
            {
                m_isReloading = false;
                m_shootedBulletCount = 0;
            }
        }
    }

    /// <summary>
    /// Left inactive, so the clone's Start and Update run only once the caller activates it;
    /// direction, increaseForce and isAddForce have no effect here.
    /// </summary>
    public override Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true)
    {
        GameObject obj = (GameObject)GameObject.Instantiate(this.gameObject);
        obj.transform.position = position;
        obj.SetActive(false);
        return obj.GetComponent<Weapon>();
    }   

    public override void Destroy()
    {
        foreach (var obj in m_shotParticels)
        {
            GameObject.Destroy(obj);
        }
        m_destroyer.Destroy();
    }

    public override void Shotting(Vector3 dir)
    {
        if (!m_isReloading)
        {
            if (Time.time - m_createBulletTime > bulletTime)
            {
                // Counts shots, not bullets: with bulletCount 3 and shotCount 5, three shots of
                // five bullets go out before reloading. Zero disables reloading.
                if (bulletCount > 0)
                    m_shootedBulletCount++;

                if (audioClip != null)
                {
                    Singleton<WeaponAudio>.Instance.audio.clip = audioClip;
                    Singleton<AudioSystem>.Instance.Play(Singleton<WeaponAudio>.Instance.audio, true, false);
                }

                Vector3 dirRvs = transform.forward;
                transform.position -= dirRvs * recoilFactor;
                m_createBulletTime = Time.time;

                for (int i = 0; i < shotCount; i++)
                {
                    Vector3 hitDir = transform.forward * -1;
                    if (rndMinBulletDir != Vector2.zero || rndMaxBulletDir != Vector2.zero)
                    {
                        hitDir.x += UnityEngine.Random.Range(rndMinBulletDir.x, rndMaxBulletDir.x);
                        hitDir.y += UnityEngine.Random.Range(rndMinBulletDir.y, rndMaxBulletDir.y);
                    }

                    // 총알 생성 
                    CreateBullet(hitDir, -1, i < 1);
                }

                if (bulletTargets.Length > 0)
                {
                    StartCoroutine(CreateBullets());
                }
            }

            if (bulletCount > 0)
            {
                if (m_shootedBulletCount >= bulletCount)
                {
                    m_isReloading = true;
                    m_reloadBeginTime = Time.time;
                }
            }
        }
    }

    /// <summary>
    /// Fires at bulletTargets indices 2, 1 and 3 modulo the array length, 30 to 50 ms apart; with
    /// two targets that is 0, 1, 1. Each of these bullets plays its own flash.
    /// </summary>
    public IEnumerator CreateBullets()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.03f, 0.05f));
        CreateBullet((transform.forward * -1), 2 % bulletTargets.Length);
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.03f, 0.05f));
        CreateBullet((transform.forward * -1), 1 % bulletTargets.Length);
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.03f, 0.05f));
        CreateBullet((transform.forward * -1), 3 % bulletTargets.Length);
    }
    // 총알 생성 
    public void CreateBullet(Vector3 bulletDir, int targetCount = -1, bool isParticlePlay = true)
    {
        // A targetCount of -1 spawns at targetBullet; other values pick that entry of
        // bulletTargets.
        GameObject go = (GameObject)GameObject.Instantiate(bulletObject.gameObject);
        WeaponBullet bullet = go.GetComponent<WeaponBullet>();
        bullet.Init(bulletDir, damage, bulletPower);
        bullet.weaponShotBehavior = this;
        bullet.isCharToRagdoll = isCharToRagdoll;
        if (targetCount >= 0)
        {
            bullet.transform.position = bulletTargets[targetCount].position;
        }
        else
        {
            bullet.transform.position = targetBullet.position;
        }

        if (rndBulletSpeed != Vector2.zero)
        {
            bullet.speed -= UnityEngine.Random.Range(rndBulletSpeed.x, rndBulletSpeed.y);
        }

        if (isParticlePlay)
        {
            // Takes the first stopped flash; if all four are playing, none is shown. Only burst
            // flashes are moved; others stay where Init placed them.
            foreach (var obj in m_shotParticels)
            {
                if (obj.particleSystem.isStopped)
                {
                    obj.SetActive(true);
                    obj.particleSystem.Play();
                    if (targetCount >= 0)
                    {
                        obj.transform.position = bulletTargets[targetCount].position;
                    }
                    break;
                }
            }
        }
    }

    public override void Init()
    {
        if (shotParticlePrefab != null)
        {
            for (int i = 0; i < 4; ++i)
            {
                GameObject go = (GameObject)GameObject.Instantiate(shotParticlePrefab);
                go.SetActive(false);
                go.transform.parent = this.gameObject.transform;
                go.transform.localPosition = targetBullet.localPosition;
                m_shotParticels.Add(go);
            }
        }
        m_isReloading = false;
    }
}
