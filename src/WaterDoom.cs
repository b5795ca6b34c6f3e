/*
 * Deadly water: collisions make Respawnables respawn or queue objects for destruction five seconds
 * later, and its trigger plays a splash on entry and slows bodies sinking inside it.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterDoom : MonoBehaviour
{
    private List<GameObject> deathQueue = new List<GameObject>();

    private void OnCollisionEnter(Collision col)
    {
        // Objects are queued if they can die but not respawn, or if neither they nor a parent has
        // a Respawnable; a Respawnable that cannot die is left alone.
        if (col.gameObject.GetComponent<Respawnable>() != null)
        {
            if (col.gameObject.GetComponent<Respawnable>().canDie)
            {
                if (!col.gameObject.GetComponent<Respawnable>().canRespawn)
                {
                    deathQueue.Add(col.gameObject);
                    Invoke("Destroy", 5.0f);
                }
                else
                {
                    col.gameObject.GetComponent<Respawnable>().Respawn();
                }
            }
        }
        else if (col.gameObject.GetComponentInParent<Respawnable>() == null)
        {
            deathQueue.Add(col.gameObject);
            Invoke("Destroy", 5.0f);
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        // A collider without a Rigidbody has no body to play the splash on.
        if(col.attachedRigidbody && col.attachedRigidbody.gameObject.GetComponent<HitSoundManager>() != null)
        {
            col.attachedRigidbody.gameObject.GetComponent<HitSoundManager>().PlayDeathAlternative();
        }
    }

    private void OnTriggerStay(Collider col)
    {
        if (col.attachedRigidbody && !col.isTrigger)
        {
            //check vertical speed, apply counter force if going down
            if (col.attachedRigidbody.velocity.y < -0.1f)
            {
                // A force of mass times 5 gives an upward acceleration of 5 units/s², applied only
                // while the body falls faster than 0.1 units per second.
                col.attachedRigidbody.AddForce(Vector3.up * col.attachedRigidbody.mass * 5);
            }
        }
    }

    void Destroy()
    {
        if (deathQueue.Count > 0)
        {
            // Takes the oldest entry, so queued objects are destroyed in arrival order, one per
            // delayed call.
            GameObject target = deathQueue[0];
            deathQueue.RemoveAt(0);
            Destroy(target);
        }
    }
}
