/*
 * Returns an object to its latest checkpoint, spending one shared life per respawn, and loads
 * QuestFailed when no lives remain. Respawn moves the object itself, while RespawnClone spawns a
 * copy that appears after a delay.
 */
using UnityEngine;

public class Respawnable : MonoBehaviour
{
    public bool canDie = false, canRespawn = false;
    public Transform spawnPosition;
    public GameObject model;
    public PASceneManager sm;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SetRespawn(Transform pos)
    {
        // The previous checkpoint is turned off first, so registering the same checkpoint again
        // still leaves it lit.
        if (spawnPosition != null)
        {
            spawnPosition.gameObject.GetComponent<CheckPoint>().DeactivateCheckPoint();
        }
        spawnPosition = pos;
        spawnPosition.gameObject.GetComponent<CheckPoint>().ActivateCheckPoint();
    }

    public void Respawn()
    {
        // life is the static TempDataSaver.life, shared by every Respawnable: with 1 life left the
        // object moves and life drops to 0, and the next call fails the quest.
        if (TempDataSaver.life > 0)
        {
            TempDataSaver.life--;
            transform.position = spawnPosition.position;
        }
        else if (sm != null)
        {
            sm.ChangeScene("QuestFailed");
        }
    }

    public void RespawnClone(float delay)
    {
        if (TempDataSaver.life > 0)
        {
            TempDataSaver.life--;
            // obj starts as this object: if the source carries a disabled Man component no copy is
            // made, and the block below deactivates this object and schedules its own reactivation
            // instead.
            GameObject obj = transform.gameObject;

            if (model != null)
            {
                if (model.GetComponent<Man>() != null)
                {
                    if (model.GetComponent<Man>().enabled)
                    {
                        obj = Instantiate(model, spawnPosition.position, transform.rotation, transform.parent);
                    }
                }
                else
                {
                    obj = Instantiate(model, spawnPosition.position, transform.rotation, transform.parent);
                }
            }
            else
            {
                if (gameObject.GetComponent<Man>() != null)
                {
                    if (gameObject.GetComponent<Man>().enabled)
                    {
                        obj = Instantiate(gameObject, spawnPosition.position, transform.rotation, transform.parent);
                    }
                }
                else
                {
                    obj = Instantiate(gameObject, spawnPosition.position, transform.rotation, transform.parent);
                }
            }

            if (obj != null && obj.GetComponent<Respawnable>() != null)
            {
                // The copy starts inactive, and its own Reactivate shows it after delay seconds.
                obj.SetActive(false);
                obj.GetComponent<Respawnable>().Reactivate(delay);
            }
        }
        else if (sm != null)
        {
            sm.ChangeScene("QuestFailed");
        }
    }

    public void Reactivate(float delay)
    {
        Invoke("InstantReactivate", delay);
    }

    void InstantReactivate()
    {
        gameObject.SetActive(true);
    }
}
