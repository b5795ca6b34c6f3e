/*
 * Projectile behaviour: for a set time after it starts, each collision pushes the struck rigidbody
 * away from the projectile along the ground plane, lifts it a little and plays its hit sound. It
 * also passes damage to the nearest Destroyable on the struck object or its parents. A Man on the
 * struck body takes its resistance off the push. After the lifetime the projectile stays in the
 * scene, but its collisions do nothing.
 */
using UnityEngine;

public class Ammo : MonoBehaviour
{
    public float lifetime = 3f;
    public float force = 2f;
    public float damage = 2f;
    bool isActive = true;

    void Start()
    {
        // The timer is set here, so SetLifetime only changes how long the projectile is active if
        // it is called before Start runs.
        Invoke("DeactivateSelf", lifetime);
    }

    public void SetLifetime(float life)
    {
        lifetime = life;
    }

    void DeactivateSelf()
    {
        isActive = false;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (isActive)
        {
            if (collision.rigidbody != null)
            {
                float directForce = force;
                if (collision.rigidbody.gameObject.GetComponent<Man>() != null)
                {
                    directForce -= collision.rigidbody.gameObject.GetComponent<Man>().GetResistance();
                    // Without this clamp, resistance above the force would pull the body toward
                    // the projectile. For example, force 2 against resistance 3 gives 0.
                    if (directForce < 0)
                    {
                        directForce = 0;
                    }
                }

                float xPos = gameObject.transform.position.x;
                float zPos = gameObject.transform.position.z;

                float xTarget = collision.gameObject.transform.position.x;
                float zTarget = collision.gameObject.transform.position.z;

                float xDir = Mathf.Abs(xPos - xTarget);
                float zDir = Mathf.Abs(zPos - zTarget);

                float totalDir = xDir + zDir;

                float xSign = 1;
                float zSign = 1;

                if (xPos > xTarget)
                {
                    xSign = -1;
                }
                if (zPos > zTarget)
                {
                    zSign = -1;
                }
                // Each axis gets its share of the offset, signed away from the projectile. With
                // directForce 1.5 and equal x and z offsets, each axis gets 0.75 and the upward
                // part below is 0.3.
                float xF = totalDir > 0 ? (xDir / totalDir) * xSign * directForce : 0;
                float zF = totalDir > 0 ? (zDir / totalDir) * zSign * directForce : 0;
                collision.rigidbody.AddForce(xF, directForce / 5, zF, ForceMode.Impulse);
                if (collision.gameObject.GetComponent<HitSoundManager>() != null)
                {
                    collision.gameObject.GetComponent<HitSoundManager>().PlayHit();
                }
            }

            // Damage still applies when the struck object has no rigidbody.
            if (collision.gameObject.GetComponentInParent<Destroyable>() != null)
            {
                collision.gameObject.GetComponentInParent<Destroyable>().Break(damage);
            }
        }
    }
}
