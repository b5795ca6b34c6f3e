/*
 * Asks the scene manager to change scene once a Player-tagged collider enters.
 */
using UnityEngine;

public class FinishPoint : MonoBehaviour
{
    public PASceneManager sm;
    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            sm.ChangeScene();
        }
    }
}
