/*
 * Sets its own Rigidbody to kinematic at start, so forces and collisions do not move it.
 */
using UnityEngine;

public class Ground : MonoBehaviour
{
    void Start()
    {
        GetComponent<Rigidbody>().isKinematic = true;
    }

    void Update()
    {
        
    }
}
