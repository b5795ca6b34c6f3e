/*
 * Health model for breakable objects. Break takes off resistance and adds the rest of the force to
 * a damage total, which drains by a set amount every frame. When the total reaches endurance the
 * object dies: its equipment is dropped and a respawn is asked for. Its children get working
 * colliders and rigidbodies and are moved out, and a death sound plays. Then either the whole
 * object is destroyed, or only its physics and this component are removed.
 */
using UnityEngine;

public class Destroyable : MonoBehaviour
{
    public float endurance = 5f;
    public float regen = 0.5f;
    public float resistance = 0f;
    public float childObjectMass = 0.5f;
    public bool destroyParent = false;
    public Transform container;
    private float damageTaken = 0;

    void Update()
    {
        // The drain is regen per frame, not per second, and a total that goes below zero is set
        // back to zero on the next frame. For example, damage 2 with regen 0.5 is gone after four
        // frames, so small hits only kill when several land close together.
        if (damageTaken <= 0.0f) 
        {
            damageTaken = 0.0f;
        }
        else
        {
            damageTaken -= regen;
        }
    }

    public void Break(float force)
    {
        float additionalResistance = 0;
        if (gameObject.GetComponent<Man>() != null)
        {
            additionalResistance = gameObject.GetComponent<Man>().GetResistance();
        }
        // Resistance from a Man on this object adds to the fixed resistance. For example, force 25
        // against resistances 0 and 3 gives 22 damage.
        float damage = force - (additionalResistance + resistance);
        if (damage < 0.0f)
        {
            damage = 0.0f;
        }
        damageTaken += damage;

        //  DEATH
        if (damageTaken >= endurance)
        {
            if (gameObject.GetComponent<Equipment>() != null)
            {
                Equipment equipment = gameObject.GetComponent<Equipment>();
                equipment.DeactivateShield();
                equipment.DeactivateWeapon();
                equipment.DropWeapon(true);
                equipment.DropShield(true);
            }

            if (gameObject.GetComponent<Respawnable>() != null)
            {
                gameObject.GetComponent<Respawnable>().RespawnClone(2f);
            }

            // Only children that have a collider gain a rigidbody, with mass childObjectMass.
            // Children that already have one keep it unchanged.
            foreach (Transform child in transform)
            {
                bool hasSimpleCollider = false;
                if (child.gameObject.GetComponent<Collider>() != null)
                {
                    hasSimpleCollider = true;
                    child.gameObject.GetComponent<Collider>().enabled = true;
                }
                if (child.gameObject.GetComponent<Rigidbody>() == null)
                {
                    if (hasSimpleCollider)
                    {
                        child.gameObject.AddComponent<Rigidbody>();
                        child.gameObject.GetComponent<Rigidbody>().mass = childObjectMass;
                    }
                }
            }

            int children = transform.childCount;
            // The loop runs backwards because each child that gets a new parent leaves this
            // transform's child list, which would shift the indices in a forward loop. The
            // children are moved here, outside the foreach above, so that loop's walk over the
            // children is not upset.
            for (int i = children - 1; i >= 0; --i)
            {
                if (container != null)
                {
                    transform.GetChild(i).transform.parent = container;
                }
                else
                {
                    transform.GetChild(i).transform.parent = transform.parent;
                }
            }

            if (gameObject.GetComponent<HitSoundManager>() != null)
            {
                gameObject.GetComponent<HitSoundManager>().PlayDeath();
            }

            // Without destroyParent, the object stays as a plain shell: only its rigidbody,
            // collider and this component are removed.
            if (!destroyParent)
            {
                if (gameObject.GetComponent<Rigidbody>() != null)
                {
                    Destroy(gameObject.GetComponent<Rigidbody>());
                }
                if (gameObject.GetComponent<Collider>() != null)
                {
                    Destroy(gameObject.GetComponent<Collider>());
                }
                Destroy(gameObject.GetComponent<Destroyable>());
            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            if (gameObject.GetComponent<HitSoundManager>() != null)
            {
                gameObject.GetComponent<HitSoundManager>().PlayHit();
            }
        }
    }



    public float CheckDamage()
    {
        return damageTaken;
    }
}
