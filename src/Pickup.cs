/*
 * A spinning pickup that creates its item as a child and removes itself when a Player-tagged
 * collider enters its trigger while readyPickup is set. Leaving the trigger sets readyPickup back
 * to true.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
    public GameObject item;
    float rotCounter;
    public bool readyPickup = true;

    // Start is called before the first frame update
    void Start()
    {
        item = Instantiate(item, this.transform);
        item.transform.localPosition = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        transform.rotation = Quaternion.Euler(new Vector3(0, rotCounter, 0));
        // Turns one degree per frame, wrapped so the angle stays below 360.
        rotCounter++;

        if(rotCounter >= 360)
        {
            rotCounter -= 360;
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if(col.gameObject.tag == "Player" && readyPickup)
        {
            Destroy(this.gameObject);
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
