/*
 * Sticks the parent WeaponStuckBehavior into a character when this trigger enters a
 * character-layer collider, using the trigger's own position as the hit point.
 */
using UnityEngine;

public class WeaponStuckTrigger : MonoBehaviour
{
    public float minForce = 0.16f;
    private WeaponStuckBehavior stuckBehavior;
    private int defLayer;

    void Start()
    {
        stuckBehavior = transform.parent.gameObject.GetComponent<WeaponStuckBehavior>();
        defLayer = gameObject.layer;
    }

    void Update()
    {
        
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == Singleton<WeaponController>.Instance.layerChar)
        {
            // Skipped once the weapon is kinematic or on the no-collision layer, so a stuck weapon
            // does not stick again.
            if (stuckBehavior.rigidbody.isKinematic == false && stuckBehavior.gameObject.layer != Singleton<WeaponController>.Instance.layerWeaponNoCollideChar)
            {
                stuckBehavior.Skuck(other.gameObject, transform.position);
            }
        }
    }
}
