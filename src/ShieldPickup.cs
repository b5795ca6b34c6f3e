/*
 * A spinning pickup holding an instantiated shield as its child. When a Player-tagged collider
 * with Equipment enters while readyPickup is set, it offers that shield through SetShield and
 * removes itself only if SetShield returns true.
 */
using UnityEngine;

public class ShieldPickup : MonoBehaviour
{
    public GameObject shield;
    float rotCounter;
    public bool readyPickup = true;

    // Start is called before the first frame update
    void Start()
    {
        shield = Instantiate(shield, this.transform);
        shield.transform.localPosition = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        transform.rotation = Quaternion.Euler(new Vector3(0, rotCounter, 0));
        rotCounter++;

        if (rotCounter >= 360)
        {
            rotCounter -= 360;
        }
    }


    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player" && readyPickup)
        {
            if(col.gameObject.GetComponent<Equipment>() != null)
            {
                // On a false return the pickup stays, so the player can try again on a later
                // entry.
                if(col.gameObject.GetComponent<Equipment>().SetShield(shield))
                {
                    Destroy(this.gameObject);
                }
            }
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            readyPickup = true;
        }
    }
}
