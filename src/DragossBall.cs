/*
 * Fireball that lives for a set time, then stops, turns off gravity, becomes a trigger and either
 * explodes or fades. An exploding ball grows in steps to scale 8 and then shrinks. It also spawns
 * three to five small copies of itself nearby, which only fade, and plays a death sound. A fading
 * ball shrinks to nothing and is destroyed five seconds later. Solid contact before that pushes
 * rigidbodies away and deals 10 damage. Once its collider is a trigger, anything that enters gets
 * an explosion push and 25 damage.
 */
using UnityEngine;

public class DragossBall : MonoBehaviour
{
    public Rigidbody rbody;
    public Collider col;
    public Light lite;
    public TrailRenderer trail;
    public float lifetime = 5f;
    public bool explode = true;
    public HitSoundManager hitSound;
    bool isExploding;

    void Start()
    {
        Invoke("Die", lifetime);
        if (explode)
        {
            // Small copies skip this sound, because explode is already false when their Start
            // runs.
            hitSound.PlayHit();
        }
    }

    void Update()
    {
        
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }

    void Die()
    {
        col.isTrigger = true;
        rbody.useGravity = false;
        rbody.velocity = Vector3.zero;
        isExploding = true;
        

        if (explode)
        {
            InvokeRepeating("Expand", 0, 0.01f);

            // The integer Range excludes its upper bound, so 3 to 5 copies are made.
            int num = Random.Range(3, 6);
            for (int i = 0; i < num; i++)
            {
                

                // Each copy starts from this object as it is now. It gets a random offset of up to
                // 3 units on each axis and a random scale from 0.1 to 0.3, and is set to fade
                // after 1 second instead of exploding.
                GameObject clone = Instantiate(gameObject, transform.position, transform.rotation);
                clone.transform.position = new Vector3(clone.transform.position.x + Random.Range(-3f, 3f), clone.transform.position.y + Random.Range(-3f, 3f), clone.transform.position.z + Random.Range(-3f, 3f));
                float x = Random.Range(0.1f, 0.3f);
                clone.transform.localScale = new Vector3(x, x, x);
                if (clone.GetComponent<DragossBall>() != null)
                {
                    clone.GetComponent<DragossBall>().explode = false;
                    clone.GetComponent<DragossBall>().lifetime = 1f;
                    clone.GetComponent<DragossBall>().trail.startWidth = x;
                    clone.GetComponent<DragossBall>().trail.time = 1f;
                }
            }

            if (hitSound != null)
            {
                hitSound.PlayDeath();
            }
        }
        else
        {
            InvokeRepeating("Shrink", 0, 0.01f);
        }


    }

    void Shrink()
    {
        lite.range = transform.localScale.x*10;
        lite.intensity = 1;
        // Each tick takes 0.1 off every axis. For example, a copy at scale 0.25 reaches zero or
        // below on the third tick and is destroyed five seconds after that.
        transform.localScale = new Vector3(transform.localScale.x - 0.1f, transform.localScale.y - 0.1f, transform.localScale.z - 0.1f);
        if (transform.localScale.x <= 0)
        {
            CancelInvoke("Shrink");
            Invoke("DestroySelf", 5f);
        }
    }

    void Expand()
    {
        lite.range = transform.localScale.x * 10;
        lite.intensity = 1 + transform.localScale.x * 0.5f;
        transform.localScale = new Vector3(transform.localScale.x + 0.5f, transform.localScale.y + 0.5f, transform.localScale.z + 0.5f);
        // Each tick adds 0.5, so a ball starting at scale 1 reaches 8 after 14 ticks and then
        // starts shrinking. The light range stays at ten times the scale.
        if (transform.localScale.x >= 8)
        {
            CancelInvoke("Expand");
            InvokeRepeating("Shrink", 0, 0.01f);
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.attachedRigidbody != null && isExploding)
        {
            // The radius is the current scale, so the push reaches further as the explosion grows.
            collision.attachedRigidbody.AddExplosionForce(25f, transform.position, transform.localScale.x, 0.5f, ForceMode.Impulse);
        }
        if (collision.gameObject.GetComponentInParent<Destroyable>() != null)
        {
            collision.gameObject.GetComponentInParent<Destroyable>().Break(25);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.rigidbody != null)
        {
            float xPos = gameObject.transform.position.x;
            float zPos = gameObject.transform.position.z;

            float xTarget = collision.gameObject.transform.position.x;
            float zTarget = collision.gameObject.transform.position.z;

            float xDir = Mathf.Abs(xPos - xTarget);
            float zDir = Mathf.Abs(zPos - zTarget);

            // The horizontal direction is split by the share of each axis, e.g. dx 3 and dz 1
            // gives 7.5 and 2.5 with a force of 10; both zero gives no sideways push.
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
            float xF = totalDir > 0 ? (xDir / totalDir) * xSign * 10 : 0;
            float zF = totalDir > 0 ? (zDir / totalDir) * zSign * 10 : 0;
            collision.rigidbody.AddForce(xF, 5, zF, ForceMode.Impulse);
        }

        if (collision.gameObject.GetComponentInParent<Destroyable>() != null)
        {
            collision.gameObject.GetComponentInParent<Destroyable>().Break(10);
        }
    } 
}
