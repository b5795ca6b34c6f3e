/*
 * Spawns prefabs from objectPool at spawnLocation every spawnTime seconds and pushes rigid bodies
 * outward along the line from this object to the spawn point. Spawn reschedules itself on every
 * call, even while inactive, so setting isActive back to true resumes spawning.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameObject parent;
    public Transform spawnLocation;
    public float launchForce;
    public List<GameObject> objectPool = new List<GameObject>();

    public float spawnTime = 5.0f;
    private int counterSpawn;
    public bool randomSpawn = true, isActive = true;

    private void Start()
    {
        Invoke("Spawn", spawnTime);
    }

    void Spawn()
    {
        if (isActive)
        {
            if (randomSpawn)
            {
                counterSpawn = Random.Range(0, objectPool.Count);
            }
            else
            {
                // Sequential mode advances before spawning, so it starts at index 1 and wraps:
                // with 3 prefabs the order is 1, 2, 0, 1.
                counterSpawn++;
                if (counterSpawn >= objectPool.Count)
                {
                    counterSpawn = 0;
                }
            }

            GameObject spawnedObj = Instantiate(objectPool[counterSpawn], spawnLocation.position, spawnLocation.rotation, parent.transform);
            if (spawnedObj.GetComponent<Rigidbody>() != null)
            {
                spawnedObj.GetComponent<Rigidbody>().AddForce((spawnLocation.position - transform.position) * launchForce, ForceMode.Impulse);
            }
        }

        Invoke("Spawn", spawnTime);
    }
}
