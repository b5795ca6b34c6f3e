/*
 * Plays the character's one-shot sounds when Man asks, each only when its AudioSource is set and
 * TempDataSaver.sfx is on. Footsteps are limited by a call counter instead of a timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManSoundManager : MonoBehaviour
{
    public float speed = 3;
    public AudioSource jump;
    public AudioSource land;
    public AudioSource dash;
    public AudioSource attack;
    public List<AudioSource> footsteps = new List<AudioSource>();

    float delayfootsteps;

    // Start is called before the first frame update
    void Start()
    {
        delayfootsteps = 60 / speed; 
    }

    public void PlayFootsteps()
    {
        // Footsteps count calls, one per frame of walking: speed 3 gives 20 calls between steps,
        // and half speed 1.5 gives 40. Each reset uses the speed current at that moment.
        delayfootsteps--;
        if(footsteps.Count > 0 && delayfootsteps <= 0 && TempDataSaver.sfx)
        {
            footsteps[Random.Range(0, footsteps.Count)].Play();
            delayfootsteps = 60 / speed;
        }
    }

    public void PlayJump()
    {
        if(jump != null && TempDataSaver.sfx)
        {
            jump.Play();
        }
    }
    public void PlayLand()
    {
        if (land != null && TempDataSaver.sfx)
        {
            land.Play();
        }
    }
    public void PlayDash()
    {
        if (dash != null && TempDataSaver.sfx)
        {
            dash.Play();
        }
    }

    public void PlayAttack()
    {
        if (attack != null && TempDataSaver.sfx)
        {
            attack.Play();
        }
    }
}
