using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each method plays its assigned AudioSource only when that source is set and the shared
/// TempDataSaver.sfx flag is true.
/// </summary>
public class HitSoundManager : MonoBehaviour
{
    public AudioSource hit;
    public AudioSource death;
    public AudioSource deathAlternative;

    public void PlayHit() 
    {
        if (hit != null && TempDataSaver.sfx)
        {
            // The source is enabled before Play because Unity does not play a disabled
            // AudioSource.
            hit.enabled = true;
            hit.Play();
        }
    }

    public void PlayDeath()
    {
        if (death != null && TempDataSaver.sfx)
        {
            death.enabled = true;
            death.Play();
        }
    }

    public void PlayDeathAlternative()
    {
        if (deathAlternative != null && TempDataSaver.sfx)
        {
            deathAlternative.enabled = true;
            deathAlternative.Play();
        }
    }
}
