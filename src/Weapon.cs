/*
 * Holds a weapon's stats and two attack paths: Shoot launches a projectile, and the trigger
 * handler applies knockback and damage to anything touched while ActivateWeapon has turned hits
 * on. Knockback uses force minus the struck Man's resistance, while damage goes unchanged to a
 * Destroyable in the hit object's parents.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public float force = 3;
    public float damage = 3;
    public float attackSpeed = 1f;
    public float cooldown = 0.2f;
    public float range = 10;
    public bool isRange;

    public GameObject ammo;

    bool isWeaponActivated;

    public void DeactivateWeapon()
    {
        isWeaponActivated = false;
    }

    public void ActivateWeapon()
    {
        isWeaponActivated = true;
    }

    public void Shoot(Transform objectContainer)
    {
        GameObject InstanceAmmo;

        if (objectContainer != null)
        {
            // The projectile starts one unit along the weapon's up axis and is made a child of the
            // container when one is given.
            InstanceAmmo = Instantiate(ammo, transform.position + transform.up, transform.rotation, objectContainer.transform);
        }
        else
        {
            InstanceAmmo = Instantiate(ammo, transform.position + transform.up, transform.rotation);
        }

        // The ammo prefab must carry Ammo and Rigidbody components. range sets both the lifetime
        // and the launch impulse, so range 10 gives a lifetime of 5 and an impulse of 10.
        InstanceAmmo.GetComponent<Ammo>().SetLifetime(range / 2);

        InstanceAmmo.GetComponent<Rigidbody>().AddForce(transform.up * range, ForceMode.Impulse);
    }

    private void OnTriggerEnter(Collider collision)
    {
        if (isWeaponActivated)
        {
            if (collision.attachedRigidbody != null)
            {
                float force = this.force;

                // Man is looked up on the Rigidbody's object, so colliders on a character's child
                // objects still get its resistance.
                if(collision.attachedRigidbody.gameObject.GetComponent<Man>() != null)
                {
                    force -= collision.attachedRigidbody.gameObject.GetComponent<Man>().GetResistance();

                    if(force < 0)
                    {
                        force = 0;
                    }
                }

                float x1, z1, x2, z2, distanceX, distanceZ, totalDistance, xdir, zdir, xforce, zforce;
                x1 = gameObject.transform.position.x;
                z1 = gameObject.transform.position.z;
                x2 = collision.gameObject.transform.position.x;
                z2 = collision.gameObject.transform.position.z;

                distanceX = Mathf.Abs(x1 - x2);
                distanceZ = Mathf.Abs(z1 - z2);
                totalDistance = distanceX + distanceZ;
                xdir = 1;
                zdir = 1;

                if (x1 > x2)
                {
                    xdir = -1;
                }
                if (z1 > z2)
                {
                    zdir = -1;
                }
                // Each axis gets its share of the Manhattan offset, so offsets of 2 and 2 with
                // force 3 give 1.5 on x and 1.5 on z, plus 0.6 lift.
                xforce = totalDistance > 0 ? (distanceX / totalDistance) * xdir * force : 0;
                zforce = totalDistance > 0 ? (distanceZ / totalDistance) * zdir * force : 0;
                
                collision.attachedRigidbody.AddForce(xforce, force / 5, zforce, ForceMode.Impulse);

                if (collision.gameObject.GetComponent<HitSoundManager>() != null)
                {
                    collision.gameObject.GetComponent<HitSoundManager>().PlayHit();
                }
            }

            if (collision.GetComponentInParent<Destroyable>() != null)
            {
                collision.GetComponentInParent<Destroyable>().Break(damage);
            }
        }
    }
}
