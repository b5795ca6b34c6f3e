/*
 * Marks a respawn point: a Respawnable entering this trigger registers its transform, and
 * Respawnable.SetRespawn then lights this glow with a hit sound and unlights the previous point.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
    private bool isActive = false;
    public GameObject glow;

    public HitSoundManager soundManager;

    public void ActivateCheckPoint()
    {
        soundManager.PlayHit();
        isActive = true;
        glow.SetActive(isActive);
    }

    public void DeactivateCheckPoint()
    {
        isActive = false;
        glow.SetActive(isActive);
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.GetComponent<Respawnable>() != null)
        {
            col.gameObject.GetComponent<Respawnable>().SetRespawn(gameObject.transform);
        }
    }
}
