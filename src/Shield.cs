/*
 * Applies knockback and breakage to colliders entering its trigger, but only between
 * ActivateShield and DeactivateShield. The push is its force minus the struck Man's resistance,
 * floored at 0, split across x and z away from the shield, with a fifth of it as lift.
 */
using UnityEngine;

public class Shield : MonoBehaviour
{
    public float force = 5;
    bool isShieldActivated = false;

    public float resistance = 5;

    public void DeactivateShield()
    {
        isShieldActivated = false;
    }

    public void ActivateShield()
    {
        isShieldActivated = true;
    }

    private void OnTriggerEnter(Collider collision)
    {
        if (isShieldActivated)
        {
            if (collision.attachedRigidbody != null)
            {
                float force = this.force;

                // Man is looked up on the collider's own object, so a Man that sits on a parent of
                // the collider gets no resistance reduction here.
                if (collision.gameObject.GetComponent<Man>() != null)
                {
                    force -= collision.gameObject.GetComponent<Man>().GetResistance();

                    if (force < 0)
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
                // Direction is split by the Manhattan share of each axis; a target at the same x
                // and z gives no sideways push.
                xforce = totalDistance > 0 ? (distanceX / totalDistance) * xdir * force : 0;
                zforce = totalDistance > 0 ? (distanceZ / totalDistance) * zdir * force : 0;



                // With force 5 and no resistance, the upward impulse is 1.
                collision.attachedRigidbody.AddForce(xforce, force / 5, zforce, ForceMode.Impulse);

                if (collision.gameObject.GetComponent<HitSoundManager>() != null)
                {
                    collision.gameObject.GetComponent<HitSoundManager>().PlayHit();
                }
            }

            // Breakage happens whether or not the collider has a Rigidbody. Outside the block
            // above, force refers to the field again, so Break gets the full configured force.
            if (collision.GetComponentInParent<Destroyable>() != null)
            {
                collision.GetComponentInParent<Destroyable>().Break(force);
            }
        }

    }
}
