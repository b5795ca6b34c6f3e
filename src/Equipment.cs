/*
 * Holds one weapon and one shield for a character, each as an object placed under its own mount
 * point. At start the assigned prefabs are created on the mounts, and the fields then point to
 * those objects; later equipping only works on an empty slot. Activate and deactivate calls are
 * passed to the held Weapon or Shield component. The getters report its stats, with neutral values
 * when nothing is held. Dropping spawns a pickup at the character and empties the slot.
 */
using UnityEngine;

public class Equipment : MonoBehaviour
{
    public GameObject weapon;
    public Transform weaponSite;
    public GameObject shield;
    public Transform shieldSite;
    public GameObject objectContainer;
    public GameObject weaponPickup;
    public bool canDropWeapon = false;
    public GameObject shieldPickup;
    public bool canDropShield = false;

    void Start()
    {
        //  Instantiate weapon into SetWeapon, instantiate shield into SetShield
        SetWeapon();
        SetShield();
    }

    void Update()
    {
        
    }
	
	void SetWeapon()
    {
        // Anything already under the mount is removed so only the new object is left. Destroy
        // waits until the end of the frame, so removing children inside this loop does not upset
        // it.
        foreach (Transform child in weaponSite)
        {
            GameObject.Destroy(child.gameObject);
        }
        if (weapon != null)
        {
            // The field switches here from the prefab to the new object in the scene, which the
            // activate and drop methods later act on.
            weapon = Instantiate(weapon, weaponSite);
            weapon.transform.localPosition = Vector3.zero;

            // Weapons are mounted turned 90 degrees about local x; shields are turned 90 degrees
            // about local z.
            weapon.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
        }
    }

    void SetShield()
    {
        foreach (Transform child in shieldSite)
        {
            GameObject.Destroy(child.gameObject);
        }
        if (shield != null)
        {
            shield = Instantiate(shield, shieldSite);
            shield.transform.localPosition = Vector3.zero;

            shield.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));

        }
    }

    public bool SetWeapon(GameObject weapon)
    {
        // Returns false and changes nothing when a weapon is already held, so the old one must be
        // dropped first. Passing null into an empty slot just clears the mount and returns true.
        if (this.weapon == null)
        {
            foreach (Transform child in weaponSite)
            {
                GameObject.Destroy(child.gameObject);
            }
            this.weapon = null;
            if (weapon != null)
            {
                this.weapon = Instantiate(weapon, weaponSite);
                this.weapon.transform.localPosition = Vector3.zero;

                this.weapon.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool SetShield(GameObject shield)
    {
        // Follows the same rules as the weapon version: it only fills an empty shield slot, and
        // returns false otherwise.
        if (this.shield == null)
        {
            foreach (Transform child in shieldSite)
            {
                GameObject.Destroy(child.gameObject);
            }
            this.shield = null;
            if (shield != null)
            {
                this.shield = Instantiate(shield, shieldSite);
                this.shield.transform.localPosition = Vector3.zero;

                this.shield.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    //  Calls ActivateWeapon function of weapon
    public void ActivateWeapon()
    {
        // Ranged weapons shoot, and are given the container transform when one is set or null when
        // it is not. Other weapons are switched on instead.
        if (weapon != null && weapon.GetComponent<Weapon>() != null)
        {
            if (weapon.GetComponent<Weapon>().isRange)
            {
                //  If this object has a container target...
                if (objectContainer != null)
                {
                    weapon.GetComponent<Weapon>().Shoot(objectContainer.transform);
                }
                else
                {
                    weapon.GetComponent<Weapon>().Shoot(null);
                }
            }
            else
            {
                weapon.GetComponent<Weapon>().ActivateWeapon();
            }
        }
    }

    //  Calls DeactivateWeapon function of weapon
    public void DeactivateWeapon()
    {
        if (weapon != null && weapon.GetComponent<Weapon>() != null)
        {
            weapon.GetComponent<Weapon>().DeactivateWeapon();
        }
    }

    //  Calls ActivateShield function of shield
    public void ActivateShield()
    {
        if (shield != null && shield.GetComponent<Shield>() != null)
        {
            shield.GetComponent<Shield>().ActivateShield();
        }
    }

    //  Calls Deactivateshield function of shield
    public void DeactivateShield()
    {
        if (shield != null && shield.GetComponent<Shield>() != null)
        {
            shield.GetComponent<Shield>().DeactivateShield();
        }
    }

    /// <summary>
    /// With no weapon the cooldown is 0 and the speed is 1. With no shield the resistance is 0, so
    /// callers get a usable number either way.
    /// </summary>
    public float GetWeaponCooldown()
    {
        if (weapon != null && weapon.GetComponent<Weapon>() != null)
        {
            return weapon.GetComponent<Weapon>().cooldown;
        }
        return 0;
    }

    public float GetWeaponSpeed()
    {
        if (weapon != null && weapon.GetComponent<Weapon>() != null)
        {
            return weapon.GetComponent<Weapon>().attackSpeed;
        }
        return 1;
    }

    public float GetShieldResistance()
    {
        if (shield != null && shield.GetComponent<Shield>() != null)
        {
            return shield.GetComponent<Shield>().resistance;
        }
        return 0;
    }

    //  Drops current weapon into scene with possibility to be picked up again
    public void DropWeapon(bool readyPickup)
    {
        // Does nothing unless dropping is allowed and a weapon is held. The pickup settings are
        // written to the weaponPickup object before it is copied, so the new pickup carries them.
        // It appears within 0.2 units of this object on x and z.
        if (canDropWeapon && weapon != null)
        {
            if (weaponPickup.GetComponent<WeaponPickup>() != null)
            {
                weaponPickup.GetComponent<WeaponPickup>().readyPickup = readyPickup;
                weaponPickup.GetComponent<WeaponPickup>().weapon = weapon;
                Instantiate(weaponPickup, transform.position + new Vector3(Random.Range(-0.2f, 0.2f), 0f, Random.Range(-0.2f, 0.2f)), transform.rotation);
            }
            foreach (Transform child in weaponSite)
            {
                GameObject.Destroy(child.gameObject);
            }
            weapon = null;

        }
    }

    //  Drops current shield into scene with possibility to be picked up again
    public void DropShield(bool readyPickup)
    {
        // Follows the same rules as DropWeapon for the shield slot. Destroyable calls both drops
        // with readyPickup set to true when the holder dies.
        if (canDropShield && shield != null)
        {
            if (shieldPickup.GetComponent<ShieldPickup>() != null)
            {
                shieldPickup.GetComponent<ShieldPickup>().readyPickup = readyPickup;
                shieldPickup.GetComponent<ShieldPickup>().shield = shield;
                Instantiate(shieldPickup, transform.position + new Vector3(Random.Range(-0.2f, 0.2f), 0f, Random.Range(-0.2f, 0.2f)), transform.rotation);
            }
            foreach (Transform child in shieldSite)
            {
                GameObject.Destroy(child.gameObject);
            }
            shield = null;
        }
    }
}
